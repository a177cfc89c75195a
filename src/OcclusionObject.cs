using UnityEngine;

/// <summary>
/// Holds an occlusion amount for this object; nothing shown here reads it.
/// </summary>
public class OcclusionObject : MonoBehaviour {
	
	public float occlusionValue = 2;
		
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
