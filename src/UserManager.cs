/*
 * Holds the player's name and the input, audio and fullscreen settings in static fields. It loads
 * them from PlayerPrefs on first use, and each property setter writes its change back at once. The
 * audio setters also apply the result to AudioListener.volume, with muting taking priority over
 * volume.
 */
using UnityEngine;

public static class UserManager {
  static string playerName;
  static bool mouseInvert;
  static Vector2 mouseSensitivity;
  static bool audioMuted;
  static float audioVolume;
  static Resolution fullscreenResolution;

  // --------
  // Creator
  // --------

  static UserManager() {
    // Starting empty means the PlayerPrefs lookup below runs whenever the API supplied no persona
    // name.
    playerName = string.Empty;
    audioVolume = 1f;

    if (SteamManager.APIAvailable) {
      PlayerName = SteamManager.API.Friends.GetPersonaName();
    }

    // retrieve player name
    string alternativeName = "Guest" + Random.Range(1, 100);
    if (PlayerName.Length == 0) {
      PlayerName = PlayerPrefs.GetString("PlayerName", alternativeName);
    }
    // A name from either source outside 3 to 15 characters, such as a 20-character persona name,
    // is replaced by the guest name.
    if (!IsValidPlayerName(PlayerName)) {
      PlayerName = alternativeName;
    }

    // retrieve player options
    InvertMouse = PlayerPrefs.GetInt("MouseInvert", 0) != 0 ? true : false;
    MouseSensitivity = new Vector2(
        PlayerPrefs.GetFloat("MouseSensitivityX", 2f),
        PlayerPrefs.GetFloat("MouseSensitivityY", 2f));
    AudioMuted = PlayerPrefs.GetInt("AudioMuted", 0) != 0 ? true : false;
    AudioVolume = PlayerPrefs.GetFloat("AudioVolume", 1f);
    // Set on the field rather than the property, so nothing is saved here; the defaults are the
    // current screen size.
    fullscreenResolution.width = PlayerPrefs.GetInt("FullscreenResolutionWidth", Screen.width);
    fullscreenResolution.height = PlayerPrefs.GetInt("FullscreenResolutionHeight", Screen.height);
  }

  // -----------
  // Properties
  // -----------

  public static string PlayerName {
    set {
      PlayerPrefs.SetString("PlayerName", value);
      playerName = value;
    }
    get {
      return playerName;
    }
  }

  public static Vector2 MouseSensitivity {
    set {
      PlayerPrefs.SetFloat("MouseSensitivityX", value.x);
      PlayerPrefs.SetFloat("MouseSensitivityY", value.y);

      mouseSensitivity = value;
    }
    get {
      return mouseSensitivity;
    }
  }

  public static bool InvertMouse {
    set {
      PlayerPrefs.SetInt("MouseInvert", value ? 1 : 0);
      mouseInvert = value;
    }
    get {
      return mouseInvert;
    }
  }

  public static Resolution FullscreenResolution {
    set {
      PlayerPrefs.SetInt("FullscreenResolutionWidth", value.width);
      PlayerPrefs.SetInt("FullscreenResolutionHeight", value.height);
      fullscreenResolution = value;
    }
    get {
      return fullscreenResolution;
    }
  }

  public static bool AudioMuted {
    set {
      PlayerPrefs.SetInt("AudioMuted", value ? 1 : 0);
      // Unmuting restores the stored volume rather than full volume.
      AudioListener.volume = value ? 0 : audioVolume;
      audioMuted = value;
    }
    get {
      return audioMuted;
    }
  }

  public static float AudioVolume {
    set {
      // Out-of-range input is clamped before saving; e.g. 1.5 becomes 1 and -0.2 becomes 0.
      value = Mathf.Clamp(value, 0, 1);
      PlayerPrefs.SetFloat("AudioVolume", value);
      audioVolume = value;
      if (!audioMuted) {
        AudioListener.volume = audioVolume;
      }
    }
    get {
      return audioVolume;
    }
  }

  // -----
  // Methods
  // -----

  public static bool IsValidPlayerName(string name) {
    int length = name.Length;
    return length >= 3 && length <= 15;
  }

  public static void ToggleAudio() {
    AudioMuted = !AudioMuted;
  }

  public static void MuteAudio() {
    // Changes only the listener volume and leaves the saved mute flag and volume as they were.
    AudioListener.volume = 0f;
  }

  public static void UnmuteAudio() {
    // Returns to the saved setting and stays silent if the player has muted audio.
    AudioListener.volume = audioMuted ? 0f : audioVolume;
  }
}
