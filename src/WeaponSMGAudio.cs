using UnityEngine;

/// <summary>
/// The SMG's sounds. WeaponSMG makes one from its prefab, hands itself over with SetWeapon and
/// sends the events below by name. Each clip is optional.
/// </summary>
public class WeaponSMGAudio : MonoBehaviour
{
	// Loops from the first shot of a burst until it ends
	public AudioClip fireLoopClip;
	// Each shot (at most once a frame)
	public AudioClip fireOneShotClip;
	// The tail after a burst
	public AudioClip endFireClip;
	public AudioClip reloadClip;
	
	AudioSource fireLoopSource;
	AudioSource fireOneShotSource;
	AudioSource endFireSource;
	AudioSource reloadSource;
	
	void Awake()
	{
		fireLoopSource = AddSource(fireLoopClip, true);
		fireOneShotSource = AddSource(fireOneShotClip, false);
		endFireSource = AddSource(endFireClip, false);
		reloadSource = AddSource(reloadClip, false);
	}
	
	AudioSource AddSource(AudioClip clip, bool loop)
	{
		if (clip == null)
		{
			return null;
		}
		
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = clip;
		source.loop = loop;
		return source;
	}
	
	// Follows the weapon: the sounds come from where it is
	public void SetWeapon(WeaponSMG weapon)
	{
		if (weapon != null)
		{
			transform.parent = weapon.transform;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}
	
	void EventBeginFire()
	{
		if (fireLoopSource != null)
		{
			fireLoopSource.Play();
		}
	}
	
	void EventFireOneShot()
	{
		if (fireOneShotSource != null)
		{
			fireOneShotSource.Play();
		}
	}
	
	void EventEndFire()
	{
		if (fireLoopSource != null)
		{
			fireLoopSource.Stop();
		}
		
		if (endFireSource != null)
		{
			endFireSource.Play();
		}
	}
	
	void EventStartReload()
	{
		if (reloadSource != null)
		{
			reloadSource.Play();
		}
	}
}
