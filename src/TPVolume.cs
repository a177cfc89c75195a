using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A room box: its nodes are linked all-to-all, and when the listener enters, its node is
/// attached to the nodes of this room.
/// </summary>
public class TPVolume : MonoBehaviour 
{
	
	public List<TPNode> nodes = new List<TPNode>();

	void Awake () 
	{
		
	}

	void Start () 
	{
		StartCoroutine(MakeTrigger());
		StartCoroutine(InitNodes());
	}
	
	/// <summary>
	/// ContainsKey keeps a second call from adding the same link twice.
	/// </summary>
	public void Initialize ()
	{
		foreach(TPNode node in nodes)
		{
			foreach(TPNode node2 in nodes)
			{
				if(node!=node2)
				{
					if(!node.children.ContainsKey(node2))
					{
						node.children.Add(node2,Vector3.Distance(node.transform.position,node2.transform.position));
					}
				}
			}
		}
	}
	
	IEnumerator MakeTrigger()
	{
		// The collider stays solid for 5 seconds so that node bodies landing on it are recorded by
		// OnCollisionEnter, and then it becomes a trigger.
		yield return new WaitForSeconds(5.0f);
		GetComponent<BoxCollider>().isTrigger = true;
	}
	
	IEnumerator InitNodes()
	{
		yield return new WaitForSeconds(9.0f);
		UpdateCharacterNeighbourNodes();
	}
	
	
	void OnTriggerEnter(Collider other)
	{
		if(other == TPPathManager.instance.character){ UpdateCharacterNeighbourNodes(); }
	}
	
	/// <summary>
	/// A node that hits this box during the first 5 seconds joins this room; its Rigidbody is
	/// removed so it stops moving. Other bodies are left alone.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		TPNode node = collision.gameObject.GetComponent<TPNode>();
		if(!node){return;}
		nodes.Add(node);
		Destroy(node.GetComponent<Rigidbody>());
	}
	
	/// <summary>
	/// The listener node is first removed from every node's links, then linked only to this room's
	/// nodes. Add throws if a node already links to it.
	/// </summary>
	private void UpdateCharacterNeighbourNodes()
	{
		TPNode characterNode = TPPathManager.instance.character.GetComponent<TPNode>();
		
		foreach(TPNode node in TPPathManager.instance.nodes)
		{
				node.children.Remove(characterNode);
		}
		
		foreach(TPNode node in nodes)
		{
			node.children.Add(characterNode,Vector3.Distance(node.transform.position,characterNode.transform.position));
		}
	}
	
	
	void OnTriggerExit()
	{
	}

	void Update () 
	{
	}
}
