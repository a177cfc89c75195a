using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Nodes near this character, filled and emptied by KVolume triggers as it moves.
/// </summary>
public class KCharacterNeighbourNodes : MonoBehaviour {
	public List<KNode> neighbourNodes = new List<KNode>();
	// neighbourNodes is the list which contains all nodes around the parent GameObject.
	
	// There should be as much KCharacterNeighbourNodes as there are parent GameObjects which need to know their neighbour nodes, since the list is used for every typ of pathing.
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
