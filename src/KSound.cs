/*
 * Plays a sound every five seconds, either as one copy at its own position or as copies spread
 * through the node graph toward the character. KPathManager.Start must already have run, since the
 * routed case reads the paths that it stores on each node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KSound : MonoBehaviour {
	
public AudioSource audioSourcePrefab;
private KNode[] neighbourNodes;
private List<AudioSource> audioGhosts = new List<AudioSource>();
private List<KNode> characterNodes = new List<KNode>();
	// Use this for initialization
	void Start () {
		StartCoroutine(PlayAudio());
	}
	
	/// <summary>
	/// The first play waits five seconds, and after that the loop repeats every five seconds.
	/// </summary>
	IEnumerator PlayAudio()
	{
		yield return new WaitForSeconds(5);
		while(true){
			Play();
			yield return new WaitForSeconds(5);
		}
	}
	
	public void Play()
	{
		// Copies destroyed when their clip ended leave the list.
		audioGhosts.RemoveAll(ghost => !ghost);
		// getMyKVolume gives null for a point outside every volume, so a character and a source
		// that are both outside all volumes also take this branch.
		if (KPathManager.instance.getMyKVolume(KPathManager.instance.character.transform.position) == KPathManager.instance.getMyKVolume(transform.position))
		{
			AudioSource instance = (AudioSource)(Instantiate(audioSourcePrefab));
			instance.transform.position = transform.position;
			audioGhosts.Add(instance);
			instance.Play();
			Destroy(instance.gameObject, instance.clip.length);
		} 
		else 
		{
			neighbourNodes = KPathManager.instance.getMyKVolume(transform.position).nodes;
			characterNodes = KPathManager.instance.character.GetComponent<KCharacterNeighbourNodes>().neighbourNodes;
			foreach(KNode neigh in neighbourNodes)
			{
				foreach(KNode charNode in characterNodes)
				{
					if(neigh.path.ContainsKey(charNode))
					{
						KPathDistanceEntry kpde = neigh.path[charNode];
						
						AudioSource instance = (AudioSource)(Instantiate(audioSourcePrefab));
						// FindPath fills the path from its end node backward, so when a route was
						// found, path[0] is the node on the character's side.
						instance.transform.position = kpde.path[0].position;
						float overallDistance = Vector3.Distance(transform.position, neigh.transform.position ) 
												+ kpde.distance 
												+ Vector3.Distance(instance.transform.position, KPathManager.instance.character.transform.position );
						// For example, maxDistance 500 and overallDistance 100 give volume 0.8, a
						// low-pass cutoff of 22000/25 = 880 and a high-pass cutoff of 22000/120 -
						// 100, about 83.
						instance.volume = (instance.maxDistance - overallDistance) / instance.maxDistance;
						instance.GetComponent<AudioLowPassFilter>().cutoffFrequency = 22000/(overallDistance*0.25f);
						instance.GetComponent<AudioHighPassFilter>().cutoffFrequency = 22000/(instance.volume*150)-100;
						audioGhosts.Add(instance);
						instance.Play();
						Destroy(instance.gameObject, instance.clip.length);
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
