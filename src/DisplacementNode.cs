/*
 * Graph node for DisplacementAStar: G, H, F and parent hold per-search scores, and
 * childrenDistance holds edge lengths read by the same index as children.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplacementNode : MonoBehaviour 
{
	public Transform parent;
	public float G;
	public float H;
	public float F;
	public float movementCost;
	public bool isListener;
	public List<DisplacementNode> children = new List<DisplacementNode>();
	public List<float> childrenDistance = new List<float>();
	
	public int targetIndex = -1;

	void OnDrawGizmos () 
	{
		Gizmos.DrawIcon (transform.position, "Audio.tif");
	}
	
	void Start () 
	{
	}
	
	/// <summary>
	/// Appends one distance per child; it does not clear earlier entries.
	/// </summary>
	public void Initialize()
	{
		foreach(DisplacementNode child in children)
		{
			childrenDistance.Add(Vector3.Distance(transform.position,child.transform.position));
		}
	}
	
	
	void Update () 
	{
	}
}
