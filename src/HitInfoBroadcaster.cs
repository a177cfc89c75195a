/*
 * Bundles a raycast hit with its direction, force, damage and attacking MarineController, and lets
 * listeners subscribe to a TakeHitInfo event that receives it wrapped in event args.
 */
using UnityEngine;

public class HitInfo {
	public RaycastHit hit;
	public Vector3 dir;
	public float force;
	public float damage;
	public MarineController damagedBy;

	public HitInfo(RaycastHit _hit, Vector3 _dir, float _force, float _damage, MarineController _damagedBy) {
		hit = _hit;
		dir = _dir;
		force = _force;
		damage = _damage;
		damagedBy = _damagedBy;
	}
}

public class HitInfoEventArgs : System.EventArgs {
	public HitInfo hitInfo;
	
	public HitInfoEventArgs(HitInfo hi) {
		hitInfo = hi;
	}
}

public class HitInfoBroadcaster : MonoBehaviour {
	public delegate void HitInfoEventHandler(object sender, HitInfoEventArgs e);
	public event HitInfoEventHandler TakeHitInfo;

	/// <summary>
	/// Checks for subscribers first, because raising an event with no handlers would throw a null
	/// reference.
	/// </summary>
	void EventTakeHitInfo(HitInfo hitInfo) {
		if (TakeHitInfo != null) {
			TakeHitInfo(this, new HitInfoEventArgs(hitInfo));
		}
	}
}
