using UnityEngine;

/// <summary>
/// The impact particles and sound for each physic material a shot can hit. Kept across level
/// loads; GlobalManager makes it once from its prefab.
/// </summary>
public class ImpactEffectManager : MonoBehaviour
{
	[System.Serializable]
	public class ImpactEffect
	{
		public PhysicMaterial material;
		public CombinedParticleEmitters particleEmitterPrefab;
		public AudioEvent audioEventPrefab;
	}
	
	// Used for materials not in the table and for colliders without one
	public ImpactEffect defaultEffect = new ImpactEffect();
	public ImpactEffect[] effects = new ImpactEffect[0];
	
	static ImpactEffectManager instance = null;
	
	// Scene copies of the prefabs, by table index; the last one is the default's
	CombinedParticleEmitters[] emitters;
	AudioEvent[] audioEvents;
	
	public static ImpactEffectManager Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
		
		// One copy of each prefab, under this object, moved to each impact
		int count = effects != null ? effects.Length : 0;
		emitters = new CombinedParticleEmitters[count + 1];
		audioEvents = new AudioEvent[count + 1];
		
		for (int i = 0; i <= count; i++)
		{
			ImpactEffect effect = i < count ? effects[i] : defaultEffect;
			if (effect != null)
			{
				emitters[i] = Spawn(effect.particleEmitterPrefab);
				audioEvents[i] = Spawn(effect.audioEventPrefab);
			}
		}
	}
	
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
	T Spawn<T>(T prefab) where T : Component
	{
		if (prefab == null)
		{
			return null;
		}
		
		T copy = Instantiate(prefab) as T;
		copy.transform.parent = transform;
		return copy;
	}
	
	int IndexOf(PhysicMaterial material)
	{
		if (material != null && effects != null)
		{
			for (int i = 0; i < effects.Length; i++)
			{
				if (effects[i] != null && effects[i].material == material)
				{
					return i;
				}
			}
		}
		
		return emitters.Length - 1;
	}
	
	public CombinedParticleEmitters GetParticleEmitter(PhysicMaterial material)
	{
		return emitters[IndexOf(material)];
	}
	
	public AudioEvent GetAudioEvent(PhysicMaterial material)
	{
		return audioEvents[IndexOf(material)];
	}
}
