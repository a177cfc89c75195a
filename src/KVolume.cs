/*
 * Groups nodes into trigger regions: Initialize links every pair of its nodes as neighbours, and
 * the character entering or leaving adds or removes those nodes on its neighbour list.
 */
using UnityEngine;
using System.Collections.Generic;

public class KVolume : MonoBehaviour {

	public KPathManager pathMaster;
	public KNode[] nodes;
	public CharacterController character;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
	}
	
	public void Initialize () {
    	foreach(KNode firstNode in nodes)
    	{
    		foreach(KNode secondNode in nodes)
    		{
    			// A node listed in several volumes gathers children from each of them, and the
    			// Contains check stops a shared pair from being added twice.
    			if(firstNode != secondNode && !firstNode.children.Contains(secondNode))
    			{
    				firstNode.children.Add(secondNode);
    			}
    		}
    	}
	}
    
    /// <summary>
    /// Only the character entering or leaving changes its neighbour nodes.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
    	if (other != character) return;
    	KCharacterNeighbourNodes ckn = character.GetComponent<KCharacterNeighbourNodes>();
    	foreach(KNode n in nodes)
    	{
    		ckn.neighbourNodes.Add(n);
    	}
    }
    
    void OnTriggerExit(Collider other)
    {
    	if (other != character) return;
    	KCharacterNeighbourNodes ckn = character.GetComponent<KCharacterNeighbourNodes>();
    	foreach(KNode n in nodes)
    	{
    		// List.Remove drops only one occurrence, so a node added by two overlapping volumes
    		// stays on the list until the character has left both.
    		ckn.neighbourNodes.Remove(n);
    	}
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
