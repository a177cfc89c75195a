using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Routes sounds between rooms: holds the node graph and the room volumes, and answers which volume
/// a point is in, how blocked a straight line is, and the shortest node path between two nodes.
/// </summary>
public class TPPathManager : MonoBehaviour 
{
	
	public bool useDelay;
	public LayerMask ListenLayerBlock;
	public TPNode[] nodes;
	public TPVolume[] volumes;
	
	private static TPPathManager s_Instance = null;
	/// <summary>
	/// Looks the manager up in the scene the first time it is asked for and caches it; callers get
	/// null while no TPPathManager exists.
	/// </summary>
	public static TPPathManager instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(TPPathManager)) as TPPathManager;
				
				if (s_Instance == null)
				{
				}
			}
			
			return s_Instance;
		}
	}


	/// <summary>
	/// Returns 1 plus the occlusionValue of every collider on ListenLayerBlock between the two
	/// points, so an open line gives exactly 1 and one blocker of 0.5 gives 1.5.
	/// </summary>
	public float getOcclusionValue(Vector3 originPoint, Vector3 destinationPoint)
	{
		
		float occlusionValue = 1;
		Vector3 rayDirection = destinationPoint - originPoint;
			
		RaycastHit[] hits;
			// RaycastAll reports each collider once, in no set order, and the ray stops at the
			// destination, so blockers behind the far point do not count.
			hits = Physics.RaycastAll(originPoint,rayDirection,Vector3.Distance(originPoint,destinationPoint),ListenLayerBlock);
			foreach(RaycastHit hit in hits)
			{
				// Every collider on ListenLayerBlock must carry an OcclusionObject, or this
				// dereference throws.
				OcclusionObject occObj = hit.collider.transform.GetComponent(typeof(OcclusionObject)) as OcclusionObject;
				occlusionValue += occObj.occlusionValue;
			}
			
		return occlusionValue;
	}
	
    private string debugString;
	public CharacterController character;
	/// <summary>
	/// The node list is filled here, while the volumes get their links only after the delay in
	/// InitializeVolumesNodes, so paths asked for before then see nodes with no room links.
	/// </summary>
	void Start ()
	{
		character = FindObjectOfType(typeof(CharacterController)) as CharacterController;
		StartCoroutine(InitializeVolumesNodes());
		
		nodes = FindObjectsOfType(typeof(TPNode)) as TPNode[];
	}
	
	IEnumerator InitializeVolumesNodes()
	{
		// Waits 8 seconds, after TPVolume has turned its colliders into triggers at 5 seconds,
		// before each volume links its own nodes to one another.
		yield return new WaitForSeconds(8.0f);
		foreach(TPVolume vol in volumes)
		{
			vol.Initialize();
		}
	}
	
	/// <summary>
	/// Returns the first volume in array order whose box bounds contain the point, so overlapping
	/// volumes resolve to the earlier one; returns null when none does.
	/// </summary>
	public TPVolume getMyTPVolume(Vector3 point)
	{
		if(volumes.Length > 0)
		{
			foreach(TPVolume vol in volumes)
			{
				if(vol)
				{
					if(vol.GetComponent<BoxCollider>().bounds.Contains(point))
					{
						return vol;
					}
				}
			}
		}
	
		return null;
	}
	
	void Update ()
	{
	}
	
	/// <summary>
	/// A* from startNode to endNode over the weighted children links; returns the path from endNode
	/// back to startNode, so index 0 is endNode and the last entry is startNode.
	/// </summary>
	public Transform[] FindPath(TPNode startNode, TPNode endNode, bool shortest)
	{		
		//reset the start node
		startNode.G = 0;
		// Straight-line distance never exceeds the summed edge lengths, so this heuristic keeps
		// the search on the shortest path.
		startNode.H = EuclideanHeuristic(startNode,endNode);
		startNode.F = startNode.H;
		
		Hashtable ListNodes = new Hashtable();
		Hashtable ClosedNodes = new Hashtable();
		//put the start node in the ListNodes list
		ListNodes.Add("startNode", startNode);
		
		string lowestFname;
		int indexCounter = 0;
		int indexChildrenCounter = 0;
		while(true)
		{
			//return the node in the ListNodes with the lowest F value
			lowestFname = ReturnLowestF(ListNodes);
			
			//move that node from the ListNodes list to the ClosedNodes list
			SwitchList(lowestFname,ListNodes,ClosedNodes);
			
			TPNode currentNode = (TPNode)ClosedNodes[lowestFname];
			// The G, H and F scores live on the nodes themselves, so two searches must not run on
			// the same nodes at once.
			TPNode currentNodeComponent = currentNode.GetComponent<TPNode>();
			
			List<TPNode> adjacentNodes = new List<TPNode>();
			foreach (KeyValuePair<TPNode, float> item in currentNode.children)
			{
				adjacentNodes.Add(item.Key);
			}
			
			//If need add adjacent nodes cicle
			int adjacentIndex = 0;
			foreach(TPNode currentChildNode in adjacentNodes)
			{
				indexCounter+=1;
				if(currentChildNode!=null)
				{
					//if the current node is walkable
					if(currentChildNode.isWalkable)
					{
						//if the current node isn't in the closed nodes list 
						if(!ClosedNodes.ContainsValue(currentChildNode))
						{
							//add it to the list (aka add it to the list of (possible) next path nodes)
							//only if it isn't already in the ListNodes list
							if(!ListNodes.ContainsValue(currentChildNode))
							{
								// Keys only need to be unique; indexCounter grows on every child
								// visited, so no two open entries share a key.
								ListNodes.Add(indexCounter.ToString(),currentChildNode);
							//also calculate the cost to that node (using the next nodes G - like how far the node before it has traveled, and the thisNode.movementCost)
								currentChildNode.G = currentNodeComponent.G+currentNodeComponent.children[currentChildNode];
							//the cost from that node to the ending node
								currentChildNode.H = EuclideanHeuristic(currentChildNode,endNode);
							//add the total cost for going thru that node
								currentChildNode.F = currentChildNode.G + currentChildNode.H;
							//set the node to come from the lowest values currentNode
								currentChildNode.parent = currentNode.transform;
							}

							//if the current node IS in the ListNodes
							if(ListNodes.ContainsValue(currentChildNode))
							{
								//check if the G cost to the new node is less than the next nodes current G score
								//if it is then the new score needs to be calculated
								//the cost to get to the de closed node
								float G = currentNodeComponent.G + currentNodeComponent.children[currentChildNode];
								if(G < currentChildNode.G)
								{
							
									currentChildNode.parent = currentNode.transform;								
							
									currentChildNode.G = currentNodeComponent.G+currentNodeComponent.children[currentChildNode];
									currentChildNode.F = currentChildNode.G + currentChildNode.H;
								}
							}
						}
					}
				}
				adjacentIndex++;
				indexChildrenCounter++;
			}
			
			//if the ending node is in the ClosedNodes list, then the path is done
			//so break the while loop
			if(ClosedNodes.ContainsValue(endNode)){break;}
			
			//to break because there isn't any path
			if(ListNodes.Count==0){break;}
		}
		
		
		Hashtable pathList = new Hashtable();
		
		TPNode currentNodePath = endNode;
		int pathIndex = 0;
		while(true)
		{
			// The walk back stops at the first node with no parent, which is startNode, or endNode
			// itself when it was never reached.
			if(currentNodePath.parent==null){break;}
			pathList.Add(pathIndex,currentNodePath.GetComponent<Transform>());
			currentNodePath = currentNodePath.parent.GetComponent<TPNode>();
			
			pathIndex++;
		}
		
		//Array to return
		Transform[] arrayPathList = new Transform[pathList.Count+1];
		// Keys are the step numbers 0, 1, 2 and so on; the array is filled by key.
		for(int i = 0; i < pathList.Count; i++) arrayPathList[i] = (Transform)pathList[i];
		// startNode always goes last, so the array has at least one entry, and only that one when
		// endNode was not reached.
		arrayPathList[pathList.Count] = startNode.transform;
		//Cleaning
		foreach(DictionaryEntry node in ClosedNodes)
		{
			TPNode currentObjNode = (TPNode)ClosedNodes[node.Key];
			TPNode currentObjNodeComponent = currentObjNode.GetComponent<TPNode>();
			currentObjNodeComponent.parent = null;
		}
		
		foreach(DictionaryEntry node in ListNodes)
		{
			TPNode currentObjNode = (TPNode)ListNodes[node.Key];
			TPNode currentObjNodeComponent = currentObjNode.GetComponent<TPNode>();
			currentObjNodeComponent.parent = null;
		}
		
		
		//return the reversed paths list
		return arrayPathList;
	}
	
	
	/// <summary>
	/// Returns the key of the open node with the lowest F. If every F is at or above 10^100 it
	/// returns "ah", which is not a key, and SwitchList then fails.
	/// </summary>
	private string ReturnLowestF(Hashtable list)
	{
		float lowestF = Mathf.Pow(10,100);
		string lowestIndex = "ah";
		
		foreach(DictionaryEntry node in list)
		{			
			TPNode currentNode = (TPNode)list[node.Key];					
			float F = currentNode.F;
			// lowestF starts at 10^100 and only drops to a node's F, so it is 0 only after a node
			// with F 0 is picked; any later node with a lower F then still wins.
			if(lowestF == 0){lowestF = F;}
			if(F < lowestF && lowestF != 0)
			{
				lowestF = F;
				lowestIndex = (string)node.Key;
			}
		}
		
		return lowestIndex;
	}
	
	int swapListCount;
	private void SwitchList(string key, Hashtable listToRemoveFrom, Hashtable listToAddTo)
	{
		swapListCount++;
		listToAddTo.Add(key,listToRemoveFrom[key]);
		listToRemoveFrom.Remove(key);
	}
	
	
	//calculate the spatial distance
	private float EuclideanHeuristic(TPNode start, TPNode end)
	{
		return Vector3.Distance(start.transform.position,end.transform.position);
	}
	
	
	private TPNode tempNode;
	
	
}
