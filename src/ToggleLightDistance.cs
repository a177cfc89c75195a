using UnityEngine;

/// <summary>
/// A light that only shines while the main camera is within distance of it, at its intensity
/// scaled by the LightHandler above it. Disabled (the lamp is off), the light is off.
/// </summary>
[RequireComponent(typeof(Light))]
public class ToggleLightDistance : MonoBehaviour
{
	public float distance = 20.0f;
	public float intensity = 1.0f;
	
	// Set by LightHandler as its state animates
	[System.NonSerialized]
	public float lightHandlerIntensity = 1.0f;
	
	Light distanceLight;
	
	void Awake()
	{
		distanceLight = GetComponent<Light>();
	}
	
	// After LightHandler's Update, so this light ends the frame as the distance says
	void LateUpdate()
	{
		if (distanceLight == null)
		{
			return;
		}
		
		Camera cam = Camera.main;
		bool near = cam != null && (cam.transform.position - transform.position).sqrMagnitude <= distance * distance;
		
		distanceLight.enabled = near;
		distanceLight.intensity = intensity * lightHandlerIntensity;
	}
	
	void OnDisable()
	{
		if (distanceLight != null)
		{
			distanceLight.enabled = false;
		}
	}
}
