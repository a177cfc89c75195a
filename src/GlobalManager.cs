/*
 * Makes sure a GameManager and an ImpactEffectManager exist when a scene starts, instantiating
 * their prefabs if none is present. Each frame it keeps the mouse cursor locked unless game UI is
 * showing.
 */
using UnityEngine;

public class GlobalManager : MonoBehaviour {
  public GameManager gameManagerPrefab;
  public ImpactEffectManager impactEffectManagerPrefab;
  static GameManager instantiatedGameManager = null;

  // ---------
  // MonoBehavior
  // ---------
  void Awake() {
    if (GameManager.Instance == null) {
      if (gameManagerPrefab != null) {
        Object.Instantiate(gameManagerPrefab);
        // Kept in a static field so the instance created here is remembered across later
        // GlobalManager objects.
        instantiatedGameManager = GameManager.Instance;
      }
    } else {
      GameManager[] foundGameManagers = Object.FindObjectsOfType(typeof(GameManager)) as GameManager[];
      if (foundGameManagers != null && foundGameManagers.Length > 0) {
        for (int idxManager = 0; idxManager < foundGameManagers.Length; ++idxManager) {
          if (foundGameManagers[idxManager] != instantiatedGameManager) {
            break;
          }
        }
      }
    }

    if (ImpactEffectManager.Instance == null && impactEffectManagerPrefab != null) {
      Object.Instantiate(impactEffectManagerPrefab.gameObject);
    }
  }

  void Update() {
    if (GameUI.Instance != null) {
      // With no GameUI, the cursor is locked only once a local marine exists; otherwise it is left
      // as it is.
      Screen.lockCursor = !GameUI.Instance.IsShowingGUI;
    } else if (Marine.LocalMarine != null) {
      Screen.lockCursor = true;
    }
  }
}
