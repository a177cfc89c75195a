    using UnityEngine;
    using System.Collections.Generic;
    
    /// <summary>
    /// Graph node used for both pathfinding and carrying sound; G, H, F and parent are scratch
    /// values overwritten by every search.
    /// </summary>
    public class KNode : MonoBehaviour{
    	// This value can be used to calculate different movement costs.
    	// E.g. running -> costs more than walking. 
    	public float movementCost;

		// The distance from the starting node to this node (it will be used only by the pathfinding script)
		public float G;
		// The estimated distance from this node to the end node (also used only by the pathfinding script)
		public float H;
		// Incorporates G and H, used to determine the weight of this node (the script will expand the node that has the lowest F)
		public float F;
		
		// The pathMaster is the PathManager, whitch handles all the nodes.
		public KPathManager pathMaster;
				
		/// True if the node can be used on the path, false otherwise
		public bool isWalkable = true;

        // The way, which should be taken to the next neighbour node on the shortest path to any other node. the key is the KNode at the end of the path.
        public Dictionary<KNode, KPathDistanceEntry> path = new Dictionary<KNode, KPathDistanceEntry>();

        // The Node from wich this node was checked
        public Transform parent;

        // A list of all neighbour nodes
        public List<KNode> children = new List<KNode>();
        // A list of all distances to these neighbour nodes, with the same index
        public List<float> childrenDistance = new List<float>();
        
        
        void OnDrawGizmos(){
    	    Gizmos.DrawIcon(transform.position, "Audio.tif");
        }
        // Use this for initialization
       void Start (){
       }
       
       /// <summary>	 
       /// Initializes all the values used in the pathfinding script
       /// </summary>
       public void Initialize(){
       		// childrenDistance must line up index for index with children, so children must not
       		// change after Initialize; calling it twice appends duplicates.
       		foreach(KNode child in children){
       			childrenDistance.Add(Vector3.Distance(transform.position, child.transform.position));
       		}
       }
       
       // Update is called once per frame
       void Update (){
       }
    }
