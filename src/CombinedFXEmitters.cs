using UnityEngine;

/// <summary>
/// A one-shot effect (muzzle flash, a lamp's state change) made of several particle systems:
/// Emit fires every one under this object once.
/// </summary>
public class CombinedFXEmitters : MonoBehaviour
{
	// Particles each system emits per Emit
	public int particlesPerEmit = 1;
	
	public void Emit()
	{
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
		{
			system.Emit(particlesPerEmit);
		}
	}
}
