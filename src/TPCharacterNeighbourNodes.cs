using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Nodes near this character, one list for each character that needs them.
/// </summary>
public class TPCharacterNeighbourNodes : MonoBehaviour {
	public List<TPNode> neighbourNodes = new List<TPNode>();
	// neighbourNodes is the list which contains all nodes around the parent GameObject.
	
	// There should be as much TPCharacterNeighbourNodes as there are parent GameObjects which need to know their neighbour nodes, since the list is used for every typ of pathing.
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
