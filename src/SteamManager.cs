/*
 * Keeps one Steam API handle for the whole game. The Instance getter finds or creates the manager,
 * Awake initialises the native API and keeps the object across scene loads, Update pumps the API
 * every frame, and cleanup runs on destroy or quit. When initialisation fails with one of the
 * caught errors, the handle stays null, so API returns null and APIAvailable reports false.
 */
using UnityEngine;
using ManagedSteam;
using ManagedSteam.Exceptions;

public class SteamManager : MonoBehaviour {
  static SteamManager instance = null;

  Steam steam;

  // --------
  // Singleton
  // --------

  static SteamManager Instance {
    get {
      if (instance == null) {
        instance = FindObjectOfType(typeof(SteamManager)) as SteamManager;
        if (instance == null) {
          GameObject instanceGO = new GameObject("SteamManager");
          instance = instanceGO.AddComponent<SteamManager>();
        }
      }

      return instance;
    }
  }

  public static Steam API {
    get {
      return Instance.steam;
    }
  }

  public static bool APIAvailable {
    get {
      return API != null && API.IsAvailable;
    }
  }

  void Awake() {
    // Any other manager destroys itself, so only the instance that Instance found or created owns
    // the handle.
    if (Instance != this) {
      Destroy(gameObject);
      return;
    }

    bool exceptionThrown = false;
    string exceptionMsg = string.Empty;
    try {
      steam = Steam.Initialize();
    } catch (AlreadyLoadedException) {
      exceptionMsg = "The native dll is already loaded, this should not happen if ReleaseManagedResources is used and Steam.Initialize() is only called once.";
      exceptionThrown = true;
    } catch (SteamInitializeFailedException) {
      exceptionMsg = "Could not initialize the native Steamworks API. This is usually caused by a missing steam_appid.txt file or if the Steam client is not running.";
      exceptionThrown = true;
    } catch (SteamInterfaceInitializeFailedException) {
      exceptionMsg = "Could not initialize the wanted versions of the Steamworks API. Make sure that you have the correct Steamworks SDK version. See the documentation for more info.";
      exceptionThrown = true;
    } catch (System.DllNotFoundException) {
      exceptionMsg = "Could not load a dll file. Make sure that the steam_api.dll/libsteam_api.dylib file is placed at the correct location. See the documentation for more info.";
      exceptionThrown = true;
    }

    // Only a working handle keeps the object across scene loads and subscribes to the exception
    // event.
    if (exceptionThrown) {
      steam = null;
    } else {
      DontDestroyOnLoad(this);

      steam.ExceptionThrown += ExceptionThrown;
    }
  }

  void ExceptionThrown(System.Exception e) {
  }

  void Update() {
    if (steam != null) {
      steam.Update();
    }
  }

  void OnDestroy() {
    if (Instance == this) {
      instance = null;
      Cleanup();
    }
  }

  void OnApplicationQuit() {
    Cleanup();
  }

  void Cleanup() {
    if (steam != null && steam.IsAvailable) {
      // In the editor only managed resources are released; the AlreadyLoadedException message
      // above ties this to initialising again while the native library stays loaded.
      if (Application.isEditor) {
        steam.ReleaseManagedResources();
      } else {
        steam.Shutdown();
      }
    }
  }
}
