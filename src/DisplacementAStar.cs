using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A single-source sound that is moved every 3 seconds to the first step of the path toward
/// destinationNode, or kept at startingNode when findPath is off.
/// </summary>
public class DisplacementAStar : MonoBehaviour 
{

	public DisplacementNode startingNode;
	public DisplacementNode destinationNode;
	
	public GameObject audioGhost;
	AudioSource audioGhostSource;
	public AudioSource reverb;
	AudioLowPassFilter audioLowPass;
	AudioHighPassFilter audioHighPass;
	public float audioSourceDistance;
	
	public bool findPath;
	public CharacterController character;
	
	void Start () {
		startingNode.Initialize();
		audioGhost.transform.position = startingNode.transform.position;
		audioGhostSource = audioGhost.GetComponent<AudioSource>();
		audioLowPass = audioGhost.GetComponent<AudioLowPassFilter>();
		audioHighPass = audioGhost.GetComponent<AudioHighPassFilter>();
		StartCoroutine(PlayAudio());
		
		// Keeps the reverb source at the origin of its parent.
		reverb.transform.localPosition = Vector3.zero;
		
	}
	
	IEnumerator PlayAudio()
	{
		yield return new WaitForSeconds(3.0f);
		while(true)
		{
			if(findPath)
			{
				Transform[] path = FindPath();
				for (int i = 0; i < path.Length; i++) 
				{
					if(i>0)
					{
					Debug.DrawLine(path[i].position,path[i-1].position,Color.green);
					}	
				}
				// The path runs from the destination back to the start, so path[1] is the node
				// next to the destination. A path of the start alone (the destination not reached)
				// keeps the ghost there with the straight-line distance, as when findPath is off.
				audioGhost.transform.position = path[Mathf.Min(1, path.Length - 1)].transform.position;
				if(path.Length == 1){ audioSourceDistance = Vector3.Distance(audioGhost.transform.position,character.transform.position); }
			}
			else
			{
				audioGhost.transform.position = startingNode.transform.position;
				// When findPath is off, this straight-line distance replaces the path length from
				// the last search.
				audioSourceDistance = Vector3.Distance(audioGhost.transform.position,character.transform.position);
			}
			// Example with maxDistance 40 and distance 10: volume 0.75, low-pass 22000/2.5 = 8800
			// Hz, high-pass 22000/112.5 - 100, about 96 Hz.
			audioGhostSource.volume = (audioGhostSource.maxDistance - audioSourceDistance)/audioGhostSource.maxDistance;
			audioLowPass.cutoffFrequency = 22000/(audioSourceDistance*0.25f);
			audioHighPass.cutoffFrequency = (22000/(audioGhostSource.volume*150))-100;
			reverb.GetComponent<AudioLowPassFilter>().cutoffFrequency = audioLowPass.cutoffFrequency;
			reverb.GetComponent<AudioHighPassFilter>().cutoffFrequency = audioHighPass.cutoffFrequency;
			reverb.Play();
			audioGhostSource.Play();
			yield return new WaitForSeconds(3.0f);
		}
	}
	
	
	void Update () {
	
	}
	
	
	
	
	/// <summary>
	/// Same search as TPPathManager.FindPath over the children and childrenDistance lists. It also
	/// sets audioSourceDistance to the summed path length.
	/// </summary>
	public Transform[] FindPath()
	{		
		DisplacementNode startNode = startingNode.GetComponent<DisplacementNode>();
		DisplacementNode endNode = destinationNode.GetComponent<DisplacementNode>();
		//reset the start node
		startNode.G = 0;
		startNode.H = EuclideanHeuristic(startNode,endNode);
		startNode.F = startNode.H;
		
		Hashtable ListNodes = new Hashtable();
		Hashtable ClosedNodes = new Hashtable();
		//put the start node in the ListNodes list
		ListNodes.Add("startNode",startingNode);
		
		string lowestFname;
		int indexCounter = 0;
		while(true)
		{
			//return the node in the ListNodes with the lowest F value
			lowestFname = ReturnLowestF(ListNodes);
			
			//move that node from the ListNodes list to the ClosedNodes list
			SwitchList(lowestFname,ListNodes,ClosedNodes);
			
			DisplacementNode currentNode = (DisplacementNode)ClosedNodes[lowestFname];
			DisplacementNode currentNodeComponent = currentNode.GetComponent<DisplacementNode>();
			List<DisplacementNode> adjacentNodes = currentNodeComponent.children;

			//If need add adjacent nodes cicle
			int adjacentIndex = 0;
			foreach(DisplacementNode currentChildNode in adjacentNodes)
			{
				indexCounter+=1;
				if(currentChildNode!=null)
				{
					DisplacementNode currentChildNodeComponent = currentChildNode.GetComponent<DisplacementNode>();
						//if the current node isn't in the closed nodes list 
						if(!ClosedNodes.ContainsValue(currentChildNode))
						{
							//add it to the list (aka add it to the list of (possible) next path nodes)
							//only if it isn't already in the ListNodes list
							if(!ListNodes.ContainsValue(currentChildNode))
							{
								ListNodes.Add(indexCounter.ToString(),currentChildNode);
							//also calculate the cost to that node (using the next nodes G - like how far the node before it has traveled, and the thisNode.movementCost)
								currentChildNodeComponent.G = currentNodeComponent.G+currentNodeComponent.childrenDistance[adjacentIndex];
							//the cost from that node to the ending node
								currentChildNodeComponent.H = EuclideanHeuristic(currentChildNode,destinationNode);
							//add the total cost for going thru that node
								currentChildNodeComponent.F = currentChildNodeComponent.G + currentChildNodeComponent.H;
							//set the node to come from the lowest values currentNode
								currentChildNodeComponent.parent = currentNode.transform;
							}

							//if the current node IS in the ListNodes
							if(ListNodes.ContainsValue(currentChildNode))
							{
								//check if the G cost to the new node is less than the next nodes current G score
								//if it is then the new score needs to be calculated
								//the cost to get to the de closed node
								float G = currentNodeComponent.G + currentNodeComponent.childrenDistance[adjacentIndex];
								if(G < currentChildNodeComponent.G)
								{
							
									currentChildNodeComponent.parent = currentNode.transform;
							
									currentChildNodeComponent.G = currentNodeComponent.G+currentNodeComponent.childrenDistance[adjacentIndex];
									currentChildNodeComponent.F = currentChildNodeComponent.G + currentChildNodeComponent.H;
								}
							}
						}
					
				}
				adjacentIndex++;
			}
			
			//if the ending node is in the ClosedNodes list, then the path is done
			//so break the while loop
			if(ClosedNodes.ContainsValue(destinationNode)){break;}
			
			//to break because there isn't any path
			if(ListNodes.Count==0){break;}
		}
		
		
		Hashtable pathList = new Hashtable();
		
		DisplacementNode currentNodePath = endNode;
		int pathIndex = 0;
		while(true)
		{
			if(currentNodePath.parent==null){break;}
			pathList.Add(pathIndex,currentNodePath.GetComponent<Transform>());
			currentNodePath = currentNodePath.parent.GetComponent<DisplacementNode>();
			
			pathIndex++;
		}
		
		//Array to return
		Transform[] arrayPathList = new Transform[pathList.Count+1];
		for(int i = 0; i < pathList.Count; i++) arrayPathList[i] = (Transform)pathList[i];
		arrayPathList[pathList.Count] = startNode.transform;
		
		audioSourceDistance = 0;
		for(int i = 0; i < arrayPathList.Length; i++)
		{
			if(i>0)
			{
				audioSourceDistance+=Vector3.Distance(arrayPathList[i].position,arrayPathList[i-1].position);
			}
		}
		
		
		//Cleaning
		foreach(DictionaryEntry node in ClosedNodes)
		{
			DisplacementNode currentObjNode = (DisplacementNode)ClosedNodes[node.Key];
			DisplacementNode currentObjNodeComponent = currentObjNode.GetComponent<DisplacementNode>();
			currentObjNodeComponent.parent = null;
		}
		
		foreach(DictionaryEntry node in ListNodes)
		{
			DisplacementNode currentObjNode = (DisplacementNode)ListNodes[node.Key];
			DisplacementNode currentObjNodeComponent = currentObjNode.GetComponent<DisplacementNode>();
			currentObjNodeComponent.parent = null;
		}
		
		
		//return the reversed paths list
		return arrayPathList;
	}
	
	
	private string ReturnLowestF(Hashtable list)
	{
		float lowestF = Mathf.Pow(10,100);
		string lowestIndex = "ah";
		
		foreach(DictionaryEntry node in list)
		{			
			DisplacementNode currentNode = (DisplacementNode)list[node.Key];		
			float F = currentNode.GetComponent<DisplacementNode>().F;
			if(lowestF == 0){lowestF = F;}
			if(F < lowestF && lowestF != 0)
			{
				lowestF = F;
				lowestIndex = (string)node.Key;
			}
		}
		
		return lowestIndex;
	}
	
	private void SwitchList(string key, Hashtable listToRemoveFrom, Hashtable listToAddTo)
	{
		listToAddTo.Add(key,listToRemoveFrom[key]);
		listToRemoveFrom.Remove(key);
	}
	
	
	//calculate the spatial distance
	private float EuclideanHeuristic(DisplacementNode start, DisplacementNode end)
	{
		return Vector3.Distance(start.transform.position,end.transform.position);
	}
	
	
	
	
	
	
	
}
