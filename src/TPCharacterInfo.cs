using UnityEngine;

/// <summary>
/// Records the TPVolume this character is currently in.
/// </summary>
public class TPCharacterInfo : MonoBehaviour {
	public TPVolume currentVolume;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
