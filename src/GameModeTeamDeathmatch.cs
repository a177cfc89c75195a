/*
 * Extends the deathmatch round with two teams, each a ControllersSortedByKills in the teams array
 * indexed by a controller's TeamIndex, where -1 means no team. Team membership follows each
 * controller's ChangedTeam event, which is subscribed in PlayerInitialized and dropped when the
 * player leaves, while the base handlers still keep the overall ranking. State changes set
 * scoreboardText and, at round end, freeze both team totals into finalScores, which clients can
 * also receive by RPC. The GUI replaces the single list with per-team panels and a two-column
 * scoreboard, and OnGUI draws tinted markers over teammates while the round runs.
 */
using UnityEngine;
using System.Collections.Generic;
using uLink;
using NetworkPlayer = uLink.NetworkPlayer;
using RPC = UnityEngine.RPC;

public class GameModeTeamDeathmatch : GameModeDeathmatch {
  /// <summary>
  /// Tints for team 0 and team 1, used for panel backgrounds and for the markers over teammates.
  /// </summary>
  public Color teamColor0 = Color.red;
  public Color teamColor1 = Color.blue;

  /// <summary>
  /// Distance in world units from the camera within which teammates' names appear; icons show at
  /// any distance.
  /// </summary>
  public float playerNameShowDistance = 15f;
  /// <summary>
  /// Height added above a marine's position to place its marker.
  /// </summary>
  public float playerNameHoverFactor = 1.2f;
  public Texture2D playerIconOverHead;

  string scoreboardText;
  /// <summary>
  /// Team totals frozen at round end; the result scoreboard shows these rather than the live
  /// totals.
  /// </summary>
  int[] finalScores = new int[2];
  ControllersSortedByKills[] teams = new ControllersSortedByKills[] {
      new ControllersSortedByKills() { name = "Delta" },
      new ControllersSortedByKills() { name = "Gamma" },
  };

  protected override void HandlePlayerJoined(NetworkPlayer player, bool newPlayer) {
    base.HandlePlayerJoined(player, newPlayer);
  }

  // Event from GameMode -- already implemented in parent class.
  public override void PlayerInitialized(MarineController controller) {
    // AddPlayerToTeam is called only from this event, so a controller enters a team when it
    // reports a team change.
    controller.ChangedTeam += HandlePlayerChangedTeam;
  }

  void HandlePlayerChangedTeam(MarineController controller, int prevTeamIndex) {
    AddPlayerToTeam(controller, prevTeamIndex);
  }

  // Event from GameMode -- already implemented in parent class.
  protected override void HandlePlayerLeft(NetworkPlayer player) {
    base.HandlePlayerLeft(player);
    MarineController controller = player.GetMarineController();
    // Unsubscribing first means no later team event can put the departing controller back; it is
    // then removed from the team its current TeamIndex names.
    controller.ChangedTeam -= HandlePlayerChangedTeam;
    RemovePlayerFromTeam(controller, controller.TeamIndex);
  }

  void AddPlayerToTeam(MarineController controller, int prevTeamIndex) {
    // Moving from team 0 to 1 removes the controller from teams[0] and adds it to teams[1]; moving
    // to -1 only removes it.
    if (controller.TeamIndex != prevTeamIndex) {
      RemovePlayerFromTeam(controller, prevTeamIndex);
    }
    if (controller.TeamIndex != -1) {
      teams[controller.TeamIndex].Add(controller);
    }
  }

  void RemovePlayerFromTeam(MarineController controller, int teamIndex) {
    // -1 is the no-team index and has no slot in teams.
    if (teamIndex != -1) {
      teams[teamIndex].Remove(controller);
    }
  }

  protected override void OnStateChanged(State oldState, State newState) {
    // Base runs first, so on NotStarted both teams have already been reset by the overridden
    // Reset.
    base.OnStateChanged(oldState, newState);

    if (newState == State.Countdown) {
      scoreboardText = "Press [X] to switch team";
    }
    else if (newState == State.RoundEnded) {
      // Totals are read at the moment the round ends and kept even if the team lists change
      // afterwards.
      SetFinalScores(teams[0].TotalKills, teams[1].TotalKills);
    }
  }

  protected override void Reset() {
    base.Reset();

    // Must be reset before HandlePlayerJoined is called so that kills can be reset.
    teams[0].Reset();
    teams[1].Reset();

    finalScores[0] = 0;
    finalScores[1] = 0;
  }

  void SetFinalScores(int score0, int score1) {
    finalScores[0] = score0;
    finalScores[1] = score1;
    if (score0 != score1) {
      // The higher total wins: 12 against 9 gives "Delta won!"; equal totals, including 0 to 0,
      // give the no-winner text.
      scoreboardText = (score0 > score1 ? teams[0].name : teams[1].name) + " won!";
    }
    else {
      scoreboardText = "No winner found!";
    }
  }

  [RPC]
  void RPC_ClientSetFinalScores(int score0, int score1) {
    if (GameManager.IsClient) {
      SetFinalScores(score0, score1);
    }
  }

  // Event from Killer, called when the kiills of a controller has changed
  public override void KillsChanged(MarineController controller) {
    base.KillsChanged(controller);

    // Schedule both teams for update
    if (IsPlaying) {
      // Both teams are flagged, whichever team the controller is on.
      teams[0].dirty = true;
      teams[1].dirty = true;
    }
  }

  // ------
  // GUI
  // ------

  protected override void OnGameUI_ShowNames() {
    GUILayout.BeginArea(new Rect(Screen.width - 200f, 0f, 200f, 200f), string.Empty, "ScoreboardBox");

    for (int i = 0; i < teams.Length; ++i) {
      Color oldColor = GUI.backgroundColor;
      // Each team's header and player list are tinted with its colour, and the previous background
      // colour is restored after the list.
      GUI.backgroundColor = i == 0 ? teamColor0 : teamColor1;

      GUILayout.BeginHorizontal("ScoreboardTeamBox");
      GUILayout.Label(teams[i].name, "ScoreboardTeamNameLabel");
      GUILayout.Label(teams[i].TotalKills.ToString(), "ScoreboardTeamScoreLabel");
      GUILayout.EndHorizontal();

      GUILayout.BeginVertical("ScoreboardPlayerBox");
      foreach (var controller in teams[i].Controllers) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(controller.PlayerName, "ScoreboardNameLabel", GUILayout.Width(140));
        GUILayout.Label(controller.Kills.ToString(), "ScoreboardScoreLabel");
        GUILayout.EndHorizontal();
      }
      GUI.backgroundColor = oldColor;
      GUILayout.EndVertical();
    }
    GUILayout.EndArea();
  }

  protected override void OnGameUI_Countdown() {
    base.OnGameUI_Countdown();
    // During countdown the timer stays visible above a scoreboard that hides every score, showing
    // only who is on which team.
    DrawScoreboard(false);
  }

  protected override void OnGameUI_RoundEnded() {
    // At round end the scoreboard takes the place of the timer and shows finalScores and each
    // player's kills.
    DrawScoreboard(true);
  }

  void DrawScoreboard(bool drawScores) {
    GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "box");
    GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 200f,
                                 Screen.height * 0.5f - 200f,
                                 400f,
                                 400f));

    GUILayout.BeginVertical();
    GUILayout.FlexibleSpace();

    // Shows the switch-team prompt during countdown and the winner text after the round.
    GUILayout.Label(scoreboardText, "ResultsLabel");
    GUILayout.BeginVertical("ResultsBox");

    GUILayout.BeginHorizontal();
    Scoreboard_DrawTeam(0, 200f, drawScores);
    Scoreboard_DrawTeam(1, 200f, drawScores);
    GUILayout.EndHorizontal();

    GUILayout.EndVertical();

    GUILayout.FlexibleSpace();
    GUILayout.EndVertical();

    GUILayout.EndArea();
    GUILayout.EndArea();
  }

  void Scoreboard_DrawTeam(int idxTeam, float columnWidth, bool drawScore) {
    ControllersSortedByKills team = teams[idxTeam];
    Color oldColor = GUI.backgroundColor;
    GUI.backgroundColor = idxTeam == 0 ? teamColor0 : teamColor1;
    GUILayout.BeginVertical(GUILayout.Width(columnWidth));
    GUILayout.BeginHorizontal("ResultsHeaderContainer");
    GUILayout.Label(team.name, "ResultsHeaderTeamLabel");
    string scoreText = " ";
    if (drawScore) {
      scoreText = finalScores[idxTeam].ToString();
    }
    GUILayout.Label(scoreText, "ResultsHeaderScoreLabel", GUILayout.Width(70f));
    GUILayout.EndHorizontal();

    GUILayout.BeginVertical("ResultsPlayerBox");
    // Four fixed rows per team keep both columns the same height; only the first four players of a
    // team are listed.
    for (int i = 0; i < 4; ++i) {
      GUILayout.BeginHorizontal("ResultsPlayerContainer");
      string nameStyle = "ResultsPlayerLabel";
      if (i < team.Controllers.Count) {
        MarineController controller = team.Controllers[i];
        if (controller) {
          GUILayout.Label(controller.PlayerName, nameStyle);
          string scoreString = " ";
          // Kills stay hidden until scores are drawn, and the blank label keeps the row layout the
          // same.
          if (drawScore) {
            scoreString = controller.Kills.ToString();
          }
          GUILayout.Label(scoreString, "ResultsPlayerScoreLabel");
        }
      }
      else {
        GUILayout.Label(" ", nameStyle);
      }
      GUILayout.EndHorizontal();
    }
    GUILayout.EndVertical();
    GUILayout.EndVertical();
    GUI.backgroundColor = oldColor;
  }

  // OnGUI
  void OnGUI() {
    // Runs separately from OnGameUI and only while the round is running and a local player exists;
    // GUI.depth 10 sets where these markers layer against other OnGUI drawing.
    if (CurrentState == State.Running && MarineController.LocalController != null) {
      GUI.skin = guiSkin;
      GUI.depth = 10;

      foreach (var controller in MarineController.AllControllers) {
        // Markers are drawn only for other members of the local player's team who have a spawned
        // marine.
        if (MarineController.LocalController != controller
             && MarineController.LocalController.TeamIndex == controller.TeamIndex && controller.Marine != null) {

          Vector3 playerPos = Camera.main.WorldToScreenPoint(
                              controller.Marine.transform.position + Vector3.up * playerNameHoverFactor);

          // A positive z means the point is in front of the camera; points behind it would be
          // mirrored onto the screen.
          if (playerPos.z > 0f) {
            string styleName = "TeamPlayerNameLabel";
            GUIStyle style = GUI.skin.GetStyle(styleName);

            if (style != null) {
              Color oldColor = GUI.color;
              Color oldBackgroundColor = GUI.backgroundColor;
              Color oldContentColor = GUI.contentColor;

              Color color = controller.TeamIndex == 0 ? teamColor0 : teamColor1;
              Color shadowColor = new Color(0f, 0f, 0f, 0.5f);

              GUI.color = shadowColor;
              // GUI y runs downward while screen y runs upward, hence Screen.height - y. The
              // shadow copy is drawn 1 pixel right and down in half-transparent black, then the
              // tinted icon, whose bottom edge sits at the raised head point.
              GUI.DrawTexture(new Rect(playerPos.x - playerIconOverHead.width * 0.5f + 1f,
                                       Screen.height - playerPos.y - playerIconOverHead.height + 1f,
                                       playerIconOverHead.width, playerIconOverHead.height),
                              playerIconOverHead);

              GUI.color = color;
              GUI.DrawTexture(new Rect(playerPos.x - playerIconOverHead.width * 0.5f,
                                       Screen.height - playerPos.y - playerIconOverHead.height,
                                       playerIconOverHead.width, playerIconOverHead.height),
                              playerIconOverHead);

              // z from WorldToScreenPoint is the distance in world units from the camera, which is
              // why it can be compared with playerNameShowDistance.
              if (playerPos.z <= playerNameShowDistance) { // show only close by names
                GUIContent content = new GUIContent(controller.PlayerName);
                Vector2 contentSize = style.CalcSize(content);

                GUI.color = shadowColor;
                // The name sits directly above the icon, centred on the head point, with the same
                // 1-pixel shadow.
                GUI.Label(new Rect(playerPos.x - contentSize.x * 0.5f + 1f,
                                   Screen.height - playerPos.y - contentSize.y - playerIconOverHead.height + 1f,
                                   contentSize.x, contentSize.y), content, styleName);

                GUI.color = color;
                GUI.Label(new Rect(playerPos.x - contentSize.x * 0.5f,
                                   Screen.height - playerPos.y - contentSize.y - playerIconOverHead.height,
                                   contentSize.x, contentSize.y), content, styleName);
              }

              // All three GUI colours are restored so later OnGUI code is not tinted.
              GUI.color = oldColor;
              GUI.backgroundColor = oldBackgroundColor;
              GUI.contentColor = oldContentColor;
            }
          }
        }
      }
    }
  }
}
