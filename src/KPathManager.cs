	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	
	/// <summary>
	/// Computes a path between every ordered pair of nodes at Start and stores it on the first node
	/// of the pair.
	/// </summary>
	public class KPathManager : MonoBehaviour{
	
		// Add all KNodes to this array, so that the PathManager will know which ones it should use.
		public KNode[] nodes;
		public KVolume[] volumes;
		private string debugString;
		public CharacterController character;
		
		private static KPathManager s_Instance = null;
		
		public static KPathManager instance {
			get {
				if (s_Instance == null) {
			    	s_Instance = FindObjectOfType(typeof(KPathManager)) as KPathManager;
			    }
			    
				return s_Instance;
			}
		}
		
	    // Use this for initialization
	    void Start (){
	    	
	    	// Volumes must run first because they fill node children, which node.Initialize then
	    	// measures.
	    	foreach(KVolume volume in volumes){
	    		volume.Initialize();
	    	}
	
	    	foreach (KNode node in nodes)
	    	{
	    		node.Initialize();
	    	}	
	
	    	// Go through the pathpoints structure and calculate the 
	    	// shortest paths between all pairs of points.
	    	foreach (KNode n1 in nodes)
	    	{
	    		foreach (KNode n2 in nodes)
	    		{
	    			if(n1 != n2)
	    			{
	    				KPathDistanceEntry kpde = new KPathDistanceEntry();
		    			kpde.path = FindPath(n1, n2);
		    			kpde.InitializeDistance();
		    			n1.path.Add(n2, kpde);
						debugString = string.Empty;
						for(int i = 0; i < kpde.path.Length; i++)
						{
							debugString = debugString + kpde.path[i].name + " -> ";
						}
						debugString = debugString + "Dist.: " + kpde.distance;
		    		}
		    		
	    		}
	    	}
	    	character = FindObjectOfType(typeof(CharacterController)) as CharacterController;
	    }
	    
	    public KVolume getMyKVolume(Vector3 point)
	    {
	    	// Returns the first volume whose box contains the point, or null; each volume needs a
	    	// BoxCollider.
	    	if(volumes.Length > 0)
	    	{
	    	foreach(KVolume v in volumes)
	    	{
	    		if(v)
	    		{
	    		if (v.GetComponent<BoxCollider>().bounds.Contains(point)) {
	    			return v;
	    		}
	    		}
	    	}
	    	}
	    	return null;
	    }
	    
	    // Update is called once per frame
	    void Update (){
	    	
	    }
	    
	    
	    //      This method returns a vector3 array of points, which 
	  	//		make up the shortest path between the given start and 
	  	//		end points.
	 	public Transform[] FindPath(KNode startNode, KNode endNode)
		{
			// Heuristic A* search that reuses fields stored on the nodes themselves, so two
			// searches must never run at the same time.
			startNode.G = 0;
			startNode.H = EuclideanHeuristic(startNode, endNode);
			startNode.F = startNode.H;

			// The coming and checked hashtables are basically lists, which contain all values added to them,
			// keyed by a counter which systematically changes, so that keys stay unique.
			Hashtable coming = new Hashtable ();		// This table stores the nodes, that are next on being checked.
			Hashtable checkedNodes = new Hashtable ();	// This table stores the nodes, that have been already checked.
			coming.Add("startNode", startNode);		// At the beginning only the start node is in the list of nodes that will be checked.
			
			// counterSelf only gives unique table keys; "startNode" cannot clash with the numeric
			// strings.
			int counterSelf = 0;

			string key;
			while(true){
				key = ReturnLowestF (coming);
				
				SwitchList (key, coming, checkedNodes);
				
				KNode castedValue = (KNode)checkedNodes[key];
				KNode currentnode = castedValue.GetComponent<KNode>();
				List<KNode> childList = currentnode.children;
				int count = 0;
				
				foreach (KNode child in childList)
				{
					counterSelf++;
					if (child != null)
					{
						KNode cNode = child.GetComponent<KNode>();

						// Here we check if the node is not in the list of nodes that has been checked or will be checked.
						// If it's not we calculate the distance values and set it to the one that has been checked.
						if(!checkedNodes.ContainsValue(child)){
							if(!coming.ContainsValue(child)){
								// We can use the 'counter' variable as a key, as it is just a number and unique.
								// ToString() is used, because the key needs it to be a String.
								coming.Add(counterSelf.ToString(), child);
							
								// count indexes childrenDistance in step with childList.
								float G = currentnode.G + currentnode.childrenDistance[count];
								cNode.G = G;
							
								float H = EuclideanHeuristic(child, endNode);
								cNode.H = H;
							
								cNode.F = cNode.G + cNode.H;
								
								cNode.parent = castedValue.transform;
							}
						
						
							// Here we check if the node is already in the list. If it is, it calculates the new way to get there and 
							// if the movement costs are smaller, then the child nodes get the new parent and some values are recalculated.
							if(coming.ContainsValue(child))
							{
								float newG = currentnode.G + currentnode.childrenDistance[count];
								if(newG < cNode.G)
								{
									// if the movement-costs, which result from the normal path are higher,
									// than the new and cheaper path, the value will be changed.
									cNode.parent = castedValue.transform;

									float G = currentnode.G + currentnode.childrenDistance[count];
									cNode.G = G;
									cNode.F = cNode.G + cNode.H;
								}
							}
						}
				}
				count++;
			}
			// When the endNode has been checked, the loop ends, since the path has been found
			if(checkedNodes.ContainsValue(endNode)){
				break;	
			}

			// When the coming list is empty, the endNode can't be checked,
			// since no other nodes are accessible, so it stops the loop.
			if(coming.Count == 0){
				break;
			}
		}
			// Here the array with the path is initialized, it is the shortest way from the startNode to the endNode.
			Hashtable pathList = new Hashtable();
			KNode walker = endNode;
			
			// Here the array with the path is created. It starts with the end node and goes through all the nodes rerefencing
			// their parents to the very beginning
			int counter = 0;
			// Walks back along the parent links from the end, stopping at the start, whose parent
			// is null.
			while(true){
				if (walker.parent == null)
				{
					break;
				}
				pathList.Add(counter, walker.GetComponent<Transform>());
								
				walker = walker.parent.GetComponent<KNode>();
				counter++;
			}
			
			// The array contains all path nodes plus the start and the end
			Transform[] path = new Transform[pathList.Count + 1];
			for (int i = 0; i < pathList.Count; i++) path[i] = (Transform)pathList[i];
			path[pathList.Count] = startNode.GetComponent<Transform>();
			
			// The parents of all checked nodes is reset, since we don't need it anymore.
			foreach(DictionaryEntry de in checkedNodes)
			{
				KNode castedValue = (KNode)checkedNodes[de.Key];
				KNode currentnode = castedValue.GetComponent<KNode>();
				currentnode.parent = null;
				
			}
			
			// And also the ones which were coming.
			foreach(DictionaryEntry de in coming)
			{
				KNode castedValue = (KNode)coming[de.Key];
				KNode currentnode = castedValue.GetComponent<KNode>();
				currentnode.parent = null;
				
			}
			
			return path;
		}		
		
		/// <summary>	 
		/// Returns the key to the node with the lowest F value in the list
		/// </summary>
		/// <param name="list">	 
		/// The list of nodes which should be checked.
		/// </param>
		private string ReturnLowestF(Hashtable list){
			// 10^100 overflows float to infinity, so the first finite F wins.
			float F = Mathf.Pow (10, 100);
			// If the list is empty or every F is infinite, this placeholder is returned and
			// SwitchList then fails to find the key.
			string key = "ah";
			
			foreach(DictionaryEntry entry in list)
			{
				KNode castedValue = (KNode)list[entry.Key];
				float value = castedValue.GetComponent<KNode>().F;
				
				if(F == 0)
				{
					F = value;
				}
				
				if(value < F && F != 0)
				{
					F = value;
					// Here is the key saved
					key = (string)entry.Key;
				}
			}

			return key;
		}
		
		/// <summary>	 
		/// Adds the the key and the value from the first list to the second list and then removes the both from the first list.
		/// </summary>
		/// <param name="key">	 
		/// The key of the list entry which should be copied and removed from the first list.
		/// </param>
		/// <param name="listToRemoveFrom">
		/// The first list, which values are taken.
		/// </param>
		/// <param name="listToAddTo">	 
		/// The second list, where the values are to be copied to
		/// </param>
		private void SwitchList(string key, Hashtable listToRemoveFrom, Hashtable listToAddTo){
			// Hashtable.Add throws if the key is already in the target table.
			listToAddTo.Add (key, listToRemoveFrom[key]);
			listToRemoveFrom.Remove(key);
		}
		
		/// <summary>	 
		/// Returns the distance between two nodes
		/// </summary>
		/// <param name="start">	 
		/// Starting node.
		/// </param>
		/// <param name="end">	 
		/// Ending node.
		/// </param>
		private float EuclideanHeuristic (KNode start, KNode end){
			return Vector3.Distance (start.transform.position, end.transform.position);
		}
	}
