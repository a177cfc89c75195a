using UnityEngine;

/// <summary>
/// A sound with variations: Play picks one of the clips at random and plays it from a new
/// AudioSource at this object's place, removed when the clip ends.
/// </summary>
public class AudioEvent : MonoBehaviour
{
	public AudioClip[] clips = new AudioClip[0];
	public float volume = 1.0f;
	
	// Returns the playing source (the caller may move it), or null without clips
	public AudioSource Play()
	{
		if (clips == null || clips.Length == 0)
		{
			return null;
		}
		
		AudioClip clip = clips[Random.Range(0, clips.Length)];
		if (clip == null)
		{
			return null;
		}
		
		GameObject go = new GameObject(name + " " + clip.name);
		go.transform.position = transform.position;
		
		AudioSource source = go.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;
		source.volume = volume;
		source.Play();
		
		Destroy(go, clip.length);
		return source;
	}
}
