using UnityEngine;

/// <summary>
/// Marks a character model that has its MarineAudio under its root bone; MarineRendering adds it
/// to the model once the audio object is in place.
/// </summary>
public class MarineAudioEventBroadcast : MonoBehaviour
{
}
