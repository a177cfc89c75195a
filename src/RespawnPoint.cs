/*
 * Tags the object as a respawn point and marks it in the editor with an icon for team 0, team 1,
 * or no team (any other index).
 */
using UnityEngine;

public class RespawnPoint : MonoBehaviour {
  public int teamIndex = -1;

  void Awake() {
    tag = "Respawn";
  }

  void OnDrawGizmos() {
    if (teamIndex == 0) {
      Gizmos.DrawIcon(transform.position, "RespawnPointTeam0.psd");
    }
    else if (teamIndex == 1) {
      Gizmos.DrawIcon(transform.position, "RespawnPointTeam1.psd");
    }
    else {
      Gizmos.DrawIcon(transform.position, "RespawnPoint.psd");
    }
  }

  void OnDrawGizmosSelected() {
    Gizmos.DrawWireCube(transform.position, Vector3.one * 0.7f);
  }
}
