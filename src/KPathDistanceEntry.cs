using UnityEngine;
/// <summary>
/// A node path and its summed length.
/// </summary>
public class KPathDistanceEntry {
	public Transform[] path;
	public float distance;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The distance is the sum of the gaps between neighbours; points 0, 3 and 7 along a line give
	/// 3 + 4 = 7. One or zero points give 0.
	/// </summary>
	public void InitializeDistance () {
		distance = 0;
		for(int i = 0; i < path.Length; i++)
		{
			if(i > 0)
			{
				distance = distance + Vector3.Distance(path[i].transform.position, path[i-1].transform.position);
			}
		}
	}
}
