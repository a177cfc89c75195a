using UnityEngine;

/// <summary>
/// The helmet on the first-person camera. MarineRendering hands it the marine; toggling the
/// helmet plays the visor's open or close animation.
/// </summary>
public class Helmet : MonoBehaviour
{
	public string openAnimation = "open";
	public string closeAnimation = "close";
	
	Marine marine = null;
	
	public void EventMarineInitialized(Marine newMarine)
	{
		if (marine != null)
		{
			marine.eventHelmetToggle -= OnHelmetToggle;
		}
		
		marine = newMarine;
		
		if (marine != null)
		{
			marine.eventHelmetToggle += OnHelmetToggle;
		}
	}
	
	void OnDestroy()
	{
		if (marine != null)
		{
			marine.eventHelmetToggle -= OnHelmetToggle;
		}
	}
	
	void OnHelmetToggle(bool isOpen)
	{
		// The visor's animation is on this object or a child; without one nothing shows
		Animation visor = GetComponentInChildren<Animation>();
		if (visor != null)
		{
			visor.Play(isOpen ? openAnimation : closeAnimation);
		}
	}
}
