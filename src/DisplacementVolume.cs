/*
 * Links its nodes to each other at Awake and, while something is inside its trigger, makes the
 * character's DisplacementNode a child of every node here and switches the A* component's path
 * search off; leaving reverses both.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisplacementVolume : MonoBehaviour 
{
    
	public CharacterController character;
	DisplacementNode dNode;
	public bool isSourceVolume;
	public DisplacementAStar aStar;
	
	public List<DisplacementNode> nodes = new List<DisplacementNode>();

	void Awake () 
	{
		Initialize();
	}

	void Start () 
	{
		dNode = character.GetComponentInChildren<DisplacementNode>();
	}
	
	public void Initialize ()
	{
		foreach(DisplacementNode node in nodes)
		{
			foreach(DisplacementNode node2 in nodes)
			{
				if(node!=node2){ node.children.Add(node2);  node.childrenDistance.Add(Vector3.Distance(node.transform.position,node2.transform.position));}
			}
		}
	}
	
	void OnTriggerEnter()
	{
		
		if(aStar){ aStar.findPath=false;}
		
		nodes.Add(dNode);
		dNode.children.Clear();
		dNode.childrenDistance.Clear();
		
		foreach(DisplacementNode node in nodes)
		{
			if(dNode!=node)
			{
				node.children.Add(dNode);
				// targetIndex remembers where the character node was appended, so OnTriggerExit
				// can drop its distance by that index.
				node.targetIndex = node.children.IndexOf(dNode);
				node.childrenDistance.Add(Vector3.Distance(dNode.transform.position,node.transform.position));
			}
		}
		
		if(isSourceVolume){aStar.reverb.panLevel = 0;}
		
	}
	
	void OnTriggerExit()
	{
		if(aStar){ aStar.findPath=true;}
		
		foreach(DisplacementNode node in nodes)
		{
			if(dNode!=node)
			{
				// The distance goes first, by index, then the child itself, keeping children and
				// childrenDistance aligned.
				node.childrenDistance.RemoveAt(node.targetIndex);
				node.children.Remove(dNode);
			}
		}
		
		if(isSourceVolume){aStar.reverb.panLevel = 1;}
		nodes.Remove(dNode);
	}


	void Update () {
	}
}
