using UnityEngine;

/// <summary>
/// The marine's own sound object, made by MarineRendering from its prefab and placed at the
/// character's root bone; it is told which marine it belongs to.
/// </summary>
public class MarineAudio : MonoBehaviour
{
	[System.NonSerialized]
	public Marine marine;
}
