/*
 * After a 10-second wait and then every 2.5 seconds, works out how this source should sound at the
 * listener and spawns short-lived audio and reverb copies from prefabs. In the same TPVolume one
 * ghost plays at the source; otherwise TPPathManager finds a node path and ghosts sit on it. Play
 * computes settings into fields that the PlayGhost methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TPSound : MonoBehaviour 
{
	
	
	public AudioSource audioSourcePrefab;
	public AudioSource reverbSourcePrefab;
	/// <summary>
	/// Every spawned copy is listed here until DestroyAudioSource removes it after its clip length.
	/// </summary>
	List<AudioSource> audioGhosts = new List<AudioSource>();
	
	/// <summary>
	/// Settings for the first ghost, written by Play and read by PlayGhost1 when it runs, which can
	/// be later through Invoke since Invoke passes no arguments.
	/// </summary>
	Vector3 audioGhostPosition1;
	float audioGhostDistance1;
	float audioGhostVolume1;
	float audioGhostLowPassFrequency1;
	float audioGhostHighPassFrequency1;

	Vector3 audioGhostPosition2;
	float audioGhostDistance2;
	float audioGhostVolume2;
	float audioGhostLowPassFrequency2;
	float audioGhostHighPassFrequency2;	
	/// <summary>
	/// Pan level for the first ghost's reverb: Play sets 0 on the same-volume branch and 1 on the
	/// path branch.
	/// </summary>
	float reverbPanLevel1 = 1;
	
	private void PlayGhost1()
	{
		AudioSource audioGhostSource1 = (AudioSource)Instantiate(audioSourcePrefab);
		audioGhosts.Add(audioGhostSource1);
		audioGhostSource1.transform.position=audioGhostPosition1;
		audioGhostSource1.volume=audioGhostVolume1;
		audioGhostSource1.GetComponent<AudioLowPassFilter>().cutoffFrequency=audioGhostLowPassFrequency1;
		audioGhostSource1.GetComponent<AudioHighPassFilter>().cutoffFrequency=audioGhostHighPassFrequency1;
			
		AudioSource reverbSource1 = (AudioSource)Instantiate(reverbSourcePrefab);
		audioGhosts.Add(reverbSource1);
		reverbSource1.transform.position = audioGhostSource1.transform.position;
		reverbSource1.volume = audioGhostSource1.volume;
		
		// The reverb copy takes the ghost's position, volume and both cutoffs, so both sound from
		// one place with the same filtering.
		reverbSource1.GetComponent<AudioLowPassFilter>().cutoffFrequency = audioGhostSource1.GetComponent<AudioLowPassFilter>().cutoffFrequency;
		
		reverbSource1.GetComponent<AudioHighPassFilter>().cutoffFrequency = audioGhostSource1.GetComponent<AudioHighPassFilter>().cutoffFrequency;
		
		audioGhostSource1.Play();
		reverbSource1.panLevel = reverbPanLevel1;
		reverbSource1.Play();
		
		StartCoroutine(DestroyAudioSource(audioGhostSource1.clip.length,audioGhostSource1));
		StartCoroutine(DestroyAudioSource(reverbSource1.clip.length,reverbSource1));
	}
	
	
	private void PlayGhost2()
	{
		AudioSource audioGhostSource2 = (AudioSource)Instantiate(audioSourcePrefab);
		audioGhosts.Add(audioGhostSource2);
		audioGhostSource2.transform.position=audioGhostPosition2;
		audioGhostSource2.volume=audioGhostVolume2;
		audioGhostSource2.GetComponent<AudioLowPassFilter>().cutoffFrequency=audioGhostLowPassFrequency2;
		audioGhostSource2.GetComponent<AudioHighPassFilter>().cutoffFrequency=audioGhostHighPassFrequency2;
			
		AudioSource reverbSource = (AudioSource)Instantiate(reverbSourcePrefab);
		audioGhosts.Add(reverbSource);
		reverbSource.transform.position = audioGhostSource2.transform.position;
		reverbSource.volume = audioGhostSource2.volume;
		
		reverbSource.GetComponent<AudioLowPassFilter>().cutoffFrequency = audioGhostSource2.GetComponent<AudioLowPassFilter>().cutoffFrequency;
		
		reverbSource.GetComponent<AudioHighPassFilter>().cutoffFrequency = audioGhostSource2.GetComponent<AudioHighPassFilter>().cutoffFrequency;
		
		audioGhostSource2.Play();
		// Unlike PlayGhost1, this reverb keeps the pan level set on the prefab.
		reverbSource.Play();
		
		StartCoroutine(DestroyAudioSource(audioGhostSource2.clip.length,audioGhostSource2));
		StartCoroutine(DestroyAudioSource(reverbSource.clip.length,reverbSource));
	}
	
	void Start ()
	{
		StartCoroutine(PlayAudio());
	}
	
	
	IEnumerator PlayAudio()
	{
		yield return new WaitForSeconds(10.0f);
		while (true)
		{
			Play();
			yield return new WaitForSeconds(2.5f);
		}
	}
	
	public void Play()
	{
		// Both lying outside every volume, where getMyTPVolume returns null for each, also counts
		// as equal and selects the direct branch.
		if(TPPathManager.instance.getMyTPVolume(TPPathManager.instance.character.transform.position)==TPPathManager.instance.getMyTPVolume(transform.position))
		{
			audioGhostPosition1 = transform.position;
		
			float occlusionValue;
			float perVolumeVolume;
			
			// Occlusion is cast from one unit above the centre of the character's collider bounds.
			Vector3 head = TPPathManager.instance.character.collider.bounds.center + Vector3.up;
		
			occlusionValue = TPPathManager.instance.getOcclusionValue(head,audioGhostPosition1);
			audioGhostDistance1 = Vector3.Distance(transform.position,TPPathManager.instance.character.transform.position);
			// Volume falls linearly with distance: with maxDistance 50 and distance 10 this is (50
			// - 10) / 50 = 0.8.
			perVolumeVolume = (audioSourcePrefab.maxDistance - audioGhostDistance1)/audioSourcePrefab.maxDistance;
			
			// getOcclusionValue starts at 1, so any hits raising it above 1 are treated alike: the
			// divisor becomes 2 and the volume drops by a fifth, 0.8 becoming 0.64.
			if(occlusionValue > 1)
			{
				occlusionValue = 2;
				audioGhostVolume1 = perVolumeVolume*0.8f;
			}
			else
			{
				audioGhostVolume1 = perVolumeVolume;
			}
			
			// For distance 10 and volume 0.8: low pass 22000 / 2.5 = 8800, halved to 4400 when
			// occlusion is clamped to 2; high pass 22000 / 120 - 100 ≈ 83.3, using the volume
			// before the occlusion cut.
			audioGhostLowPassFrequency1 = 22000/(audioGhostDistance1*0.25f)/occlusionValue;
			audioGhostHighPassFrequency1 = (22000/(perVolumeVolume*150))-100;
		
			reverbPanLevel1 = 0;
			PlayGhost1();
		}
		else
		{
			// This node's children are rebuilt from the nodes of its own volume, so the search
			// starts from links matching where the source stands now.
			GetComponent<TPNode>().children.Clear();
			foreach(TPNode node in TPPathManager.instance.getMyTPVolume(transform.position).nodes)
			{
				GetComponent<TPNode>().children.Add(node,Vector3.Distance(transform.position,node.transform.position));
			}
			// The returned path runs from the listener's node back to this source, so path[1] is
			// the node next to the listener and path[Length - 2] the first node out from the
			// source.
			Transform[] path = TPPathManager.instance.FindPath(GetComponent<TPNode>(),TPPathManager.instance.character.GetComponent<TPNode>(),true);
	
			for (int i = 0; i < path.Length; i++)
			{
				if(i>0){
					Debug.DrawLine(path[i].position,path[i-1].position,Color.green);
				}
			}
			
			audioGhostDistance1 = 0;
			for (int i = 0; i < path.Length; i++)
			{
				if(i>0){
					audioGhostDistance1 += Vector3.Distance(path[i].position,path[i-1].position);
				}
			}
			
			audioGhostPosition1 = path[1].transform.position;
			float occlusion1 = TPPathManager.instance.getOcclusionValue(transform.position,path[path.Length-2].transform.position);

			
		
			float perVolumeVolume1 = (audioSourcePrefab.maxDistance - audioGhostDistance1)/audioSourcePrefab.maxDistance;
			
			if(occlusion1 > 1)
			{
				occlusion1 = 2;
				audioGhostVolume1 = perVolumeVolume1*0.8f;
			}
			else
			{
				audioGhostVolume1 = perVolumeVolume1;
			}
			
			audioGhostLowPassFrequency1 = 22000/(audioGhostDistance1*0.25f)/occlusion1;
			
			audioGhostHighPassFrequency1 = (22000/(perVolumeVolume1*150))-100;
	
			
			reverbPanLevel1 = 1;
			if(TPPathManager.instance.useDelay)
			{
				// Playback is delayed in proportion to path length; a 68.6-unit path waits 68.6 /
				// 343 = 0.2 seconds.
				Invoke("PlayGhost1",audioGhostDistance1/343.0f);
			}else
			{
				PlayGhost1();
			}
			
			Transform[] path2 = TPPathManager.instance.FindPath(GetComponent<TPNode>(),TPPathManager.instance.character.GetComponent<TPNode>(),false);

			for (int i = 0; i < path2.Length; i++)
			{
				if(i>0){
					Debug.DrawLine(path2[i].position,path2[i-1].position,Color.blue);
				}
			}

			audioGhostDistance2 = 0;
			for (int i = 0; i < path2.Length; i++)
			{
				if(i>0){
					audioGhostDistance2 += Vector3.Distance(path2[i].position,path2[i-1].position);
				}
			}
			
			audioGhostPosition2 = path2[1].transform.position;
			float occlusion2 = TPPathManager.instance.getOcclusionValue(transform.position,path2[path2.Length-2].transform.position);
		
			float perVolumeVolume2 = (audioSourcePrefab.maxDistance - audioGhostDistance2)/audioSourcePrefab.maxDistance;
			
			if(occlusion2 > 1)
			{
				occlusion2 = 2;
				// The second ghost gets 0.4 of the first's loudness rule: volume 0.5 gives 0.2, or
				// 0.16 when occluded.
				audioGhostVolume2 = perVolumeVolume2*0.8f*0.4f;
			}
			else
			{
				audioGhostVolume2 = perVolumeVolume2*0.4f;
			}
			
			audioGhostLowPassFrequency2 = 22000/(audioGhostDistance2*0.25f)/occlusion2;
			
			audioGhostHighPassFrequency2 = (22000/(perVolumeVolume2*150))-100;
	
			if(TPPathManager.instance.useDelay)
			{
				Invoke("PlayGhost2",audioGhostDistance2/343.0f);
			}else
			{
				PlayGhost2();
			}
			
		}
	}
	
	
	
	
	
	/// <summary>
	/// After waitTime seconds, drops the copy from audioGhosts and destroys its GameObject.
	/// </summary>
	IEnumerator DestroyAudioSource(float waitTime, AudioSource a)
	{
		yield return new WaitForSeconds(waitTime);
		audioGhosts.Remove(a);
		Destroy(a.gameObject);
	}
	
	
	void Update () 
	{
	}
}
