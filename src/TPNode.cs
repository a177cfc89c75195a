using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	/// <summary>
	/// Navigation node whose children map each neighbour to its distance, so a distance cannot fall
	/// out of step with its node.
	/// </summary>
	public class TPNode : MonoBehaviour{

	// This value can be used to calculate different movement costs.
    // E.g. running -> costs more than walking.
    public float movementCost;

	// The distance from the starting node to this node (it will be used only by the pathfinding script)
	public float G;
	// The estimated distance from this node to the end node (also used only by the pathfinding script)
	public float H;
	// Incorporates G and H, used to determine the weight of this node (the script will expand the node that has the lowest F)
	public float F;

	/// True if the node can be used on the path, false otherwise
	public bool isWalkable = true;

	// The Node from wich this node was checked
    public Transform parent;
    
    // A list of all neighbour nodes
	public Dictionary<TPNode, float> children = new Dictionary<TPNode, float>();
    
     void OnDrawGizmos(){
	    Gizmos.DrawIcon(transform.position, "Audio.tif");
    }

	void Awake(){
	}

    // Use this for initialization
   void Start (){
   		//Destroy collider, we no longer require it
   		Destroy(GetComponent<BoxCollider>());

   		//Wait 5 seconds in case movement script wants to use it for velocity calculation
    	StartCoroutine(RemoveRigidBody());
   }
   
   /// <summary>
   /// The rigidbody is kept for five seconds for a movement script to read, then destroyed.
   /// </summary>
   IEnumerator RemoveRigidBody(){
   	yield return new WaitForSeconds(5);
   	Destroy(GetComponent<Rigidbody>());
   }
   
   /// <summary>	 
   /// Initializes all the values used in the pathfinding script
   /// </summary>
   public void Initialize(){
   }
   
   // Update is called once per frame
   void Update (){
   }
}
