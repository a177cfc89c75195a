using UnityEngine;

/// <summary>
/// An impact effect made of several particle systems: Emit fires every one under this object
/// once, where the effect was placed.
/// </summary>
public class CombinedParticleEmitters : MonoBehaviour
{
	// Particles each system emits per Emit
	public int particlesPerEmit = 10;
	
	public void Emit()
	{
		foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
		{
			system.Emit(particlesPerEmit);
		}
	}
}
