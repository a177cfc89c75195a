/*
 * Runs a free-for-all round as a state machine (NotStarted, Countdown, Running, RoundEnded,
 * GameEnded). The current state and its end time drive both the match logic and the GUI. The state
 * field is assigned only in ChangeState. In this class ChangeState is reached when a loaded game
 * is left, and on clients through RPC_ClientChangeState; each real change then passes through the
 * virtual OnStateChanged. Joining and leaving players are added to and removed from csbk, whose
 * Controllers list the scoreboards read as controllerKills. OnGameUI picks the panel for the
 * current state and applies guiSkin around it.
 */
using UnityEngine;
using uLink;
using System.Collections;
using System.Collections.Generic;
using System;
using NetworkPlayer = uLink.NetworkPlayer;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using Network = uLink.Network;
using RPC = UnityEngine.RPC;

public class GameModeDeathmatch : GameMode {
  public enum State {
    NotStarted = 0,
    Countdown,
    Running,
    RoundEnded,
    GameEnded
  }

  public GUISkin guiSkin;
  public int countdownDurationInSeconds = 15;
  public int roundDurationInSeconds = 600;
  public int roundEndedDurationInSeconds = 20;

  State state;
  /// <summary>
  /// Absolute time on the Time.timeSinceLevelLoad clock when the current state's duration runs out;
  /// DrawTimer counts down to it.
  /// </summary>
  float endTime;

  ControllersSortedByKills csbk = new ControllersSortedByKills();
  /// <summary>
  /// Bound once in Awake to csbk.Controllers and read by both scoreboards.
  /// </summary>
  IList<MarineController> controllerKills; // Most kills are first.

  public override bool IsPlaying {
    get {
      return state == State.Running;
    }
  }

  protected State CurrentState {
    get {
      return state;
    }
  }

  protected float CurrentEndTime {
    get {
      return endTime;
    }
  }

  // ------------
  // MonoBehavior
  // ------------

  protected override void Awake() {
    base.Awake();
    controllerKills = csbk.Controllers;
  }

  // --------
  // GameMode
  // --------

  // Event from GameMode -- already implemented in parent class.
  protected override void HandleGameStateChanged(
      GameManager.GameState oldState, GameManager.GameState newState) {
    if (newState == GameManager.GameState.RunningGame) {
    }
  }

  // Event from GameMode -- already implemented in parent class.
  protected override void HandleBeforeGameStateChanged(
      GameManager.GameState oldState, GameManager.GameState newState) {
    // Leaving a running game for loading returns to NotStarted, which through OnStateChanged calls
    // Reset and empties the kill ranking before the next game.
    if (oldState == GameManager.GameState.RunningGame
        && newState == GameManager.GameState.LoadingGame) {
      ChangeState(State.NotStarted, 0f);
    }
  }

  // Event from GameMode -- already implemented in parent class.
  protected override void HandlePlayerJoined(NetworkPlayer player, bool newPlayer) {
    csbk.Add(player.GetMarineController());
  }

  // Event from GameMode -- already implemented in parent class.
  protected override void HandlePlayerLeft(NetworkPlayer player) {
    csbk.Remove(player.GetMarineController());
  }

  // Change state
  void ChangeState(State newState, float duration) {
    // Setting the current state again does nothing, so a repeated call or RPC neither restarts the
    // timer nor fires OnStateChanged a second time.
    if (newState != state) {
      State prevState = state;
      state = newState;
      endTime = Time.timeSinceLevelLoad + duration;
      OnStateChanged(prevState, state);
    }
  }

  [RPC]
  protected void RPC_ClientChangeState(State newState, float duration, NetworkMessageInfo info) {
    if (GameManager.IsClient) {
      // Shortens the duration by the message's travel time so the timer ends when the sender's
      // does; e.g. a duration of 15 sent 0.2 s ago gives endTime = now + 14.8.
      ChangeState(newState, duration - (float)(Network.time - info.timestamp));
    }
  }

  protected virtual void OnStateChanged(State oldState, State newState) {
    if (newState == State.NotStarted) {
      // Reset is virtual, so entering NotStarted also clears whatever a subclass keeps.
      Reset();
    }
  }

  protected virtual void Reset() {
    csbk.Clear();
  }

  // Event from Killer, called when the kiills of a controller has changed
  public override void KillsChanged(MarineController controller) {
    // Kill changes outside the Running state leave the ranking untouched.
    if (IsPlaying) {
      // Schedule for update
      csbk.dirty = true;
    }
  }

  // --------
  // GUI
  // --------

  public override void OnGameUI(bool showNames) {
    // The name list is drawn before guiSkin is applied, so its styles come from whatever skin is
    // current at that point.
    if (state == State.Running && showNames) {
      OnGameUI_ShowNames();
    }

    GUISkin prevSkin = GUI.skin;
    GUI.skin = guiSkin;

    switch (state) {
    case State.Countdown:
      OnGameUI_Countdown();
      break;

    case State.Running:
      OnGameUI_Running();
      break;

    case State.RoundEnded:
      OnGameUI_RoundEnded();
      break;
    }

    // Restoring the previous skin keeps guiSkin from leaking into other GUI code.
    GUI.skin = prevSkin;
  }

  protected virtual void OnGameUI_ShowNames() {
    GUILayout.BeginArea(new Rect(Screen.width - 200f, 0f, 200f, 200f), string.Empty, "ScoreboardBox");

    // False until the first drawn row, and that row gets the "Top" styles.
    bool topRowDrawn = false;
    for (int i = 0; i < controllerKills.Count; ++i) {
      MarineController controller = controllerKills[i];

      // Missing or destroyed controllers are skipped, so they neither draw a row nor take the top
      // styles.
      if (!controller)
        continue;

      GUILayout.BeginHorizontal();
      string nameLabelStyle = "ScoreboardNameLabel";
      string scoreLabelStyle = "ScoreboardScoreLabel";
      if (!topRowDrawn) {
        nameLabelStyle = "ScoreboardTopNameLabel";
        scoreLabelStyle = "ScoreboardTopScoreLabel";
        topRowDrawn = true;
      }
      GUILayout.Label(controller.PlayerName, nameLabelStyle, GUILayout.Width(140));
      GUILayout.Label(controller.Kills.ToString(), scoreLabelStyle);
      GUILayout.EndHorizontal();
    }

    GUILayout.EndArea();
  }

  // OnGUI
  protected virtual void OnGameUI_Countdown() {
    DrawTimer();
  }

  protected void DrawTimer() {
    GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 100f, 0f, 200f, 50f));
    TimeSpan remainingTime =
        TimeSpan.FromSeconds(Mathf.Ceil(Mathf.Max(0f, endTime - Time.timeSinceLevelLoad)));
    string timeText = string.Empty;
    // The hours field appears only from one hour on; 3725 s reads 01:02:05.
    if (remainingTime.Hours > 0) {
      timeText = string.Format("{0:D2}:{1:D2}:{2:D2}",
                               remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
    }
    else {
      timeText = string.Format("{0:D2}:{1:D2}",
                               remainingTime.Minutes, remainingTime.Seconds);
    }
    GUILayout.Label(timeText, "TimeLabel");
    GUILayout.EndArea();
  }

  // OnGUI
  protected virtual void OnGameUI_Running() {
    DrawTimer();
  }

  protected virtual void OnGameUI_RoundEnded() {
    GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "box");
    GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 150f,
                                 Screen.height * 0.5f - 200f,
                                 300f,
                                 400f));

    GUILayout.BeginVertical();

    GUILayout.FlexibleSpace();

    GUILayout.BeginVertical("ResultsBox");

    GUILayout.BeginHorizontal("ResultsHeaderContainer");
    GUILayout.Label("Name", "ResultsHeaderLabel");
    GUILayout.Label("Kills", "ResultsHeaderLabel", GUILayout.Width(50f));
    GUILayout.EndHorizontal();

    // Always eight rows so the box keeps its height; row 0 uses the top style even when empty,
    // rows past the player count hold a blank label, and a destroyed controller leaves its row
    // empty.
    for (int i = 0; i < 8; ++i) {
      GUILayout.BeginHorizontal("ResultsPlayerContainer");
      string nameStyle = "ResultsPlayerLabel";
      if (i == 0) {
        nameStyle = "ResultsTopPlayerLabel";
      }
      if (i < controllerKills.Count) {
        MarineController controller = controllerKills[i];
        if (controller) {
          GUILayout.Label(controller.PlayerName, nameStyle);
          GUILayout.Label(controller.Kills.ToString(), nameStyle, GUILayout.Width(40));
        }
      }
      else {
        GUILayout.Label(" ", nameStyle);
      }

      GUILayout.EndHorizontal();
    }

    GUILayout.EndVertical();

    GUILayout.FlexibleSpace();

    GUILayout.EndVertical();

    GUILayout.EndArea();
    GUILayout.EndArea();
  }
}
