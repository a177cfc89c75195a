/*
 * Keeps one player's networked game state: name, team, kill count, the Marine it currently
 * possesses, and death and respawn timing, and draws the damage and death overlays for the local
 * player. Every instance is kept in a static list, and the first one marked as local becomes the
 * static LocalController. Auth* methods act only where GameManager is authoritative. RPC_Client*
 * handlers apply pushed state only on clients, and newly connected players get kills and team from
 * uLink_OnPlayerConnected. Possessing a Marine clears dead. MarineDied sets it and starts a
 * five-second DeathLoop that holds canSpawn false, and respawn needs both flags to allow it.
 */
using System.Collections.Generic;
using uLink;
using UnityEngine;
using System.Collections;
using System;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

[RequireComponent(typeof(uLink.NetworkView))]
public class MarineController : uLink.MonoBehaviour
{
    /// <summary>
    /// Set only by SetLocallyControlled, together with localController. Since localController is
    /// never reset to null here, at most one controller ever has this set.
    /// </summary>
    bool isLocallyControlled = false;

    /// <summary>
    /// Handlers receive the previous index, which is -1 when the controller had no team before.
    /// </summary>
    public delegate void ChangedTeamHandler(MarineController controller, int oldTeamIndex);
    public event ChangedTeamHandler ChangedTeam;

	static MarineController localController = null;
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy. AllControllers exposes it as a read-only view of
	/// this same list.
	/// </summary>
	static List<MarineController> allControllers = new List<MarineController>();

	string playerName = "Unnamed";
	public string PlayerName {
		get {
			return playerName;
		}
	}
	public bool IsLocallyControlled {
		get { return isLocallyControlled; }
	}
	public bool IsAlive {
		get { return marine != null && marine.IsAlive; }
	}
	public Marine Marine {
		get { return marine; }
	}
	public static MarineController LocalController {
		get { return localController; }
	}
	public static IList<MarineController> AllControllers {
		get { return allControllers.AsReadOnly(); }
	}

	Marine marine = null;

	/// <summary>
	/// Makes PlayerInitialized run once, whichever of uLink_OnNetworkInstantiate or Start reaches
	/// it first. It also stops SetLocallyControlled from taking effect afterwards.
	/// </summary>
	bool netInitialized = false;

    public Texture2D guiDeathOverlay;
    /// <summary>
    /// Written by DeathLoop and read by OnGameUI when it draws the death overlay.
    /// </summary>
    float guiAlpha = 0.0f;
    /// <summary>
    /// Maps death progress from 0 to 1 onto overlay alpha; the default is a straight ramp from 0 to
    /// 1.
    /// </summary>
    public AnimationCurve guiDeathFadeOut = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));

    public Texture2D guiTookDamageOverlay;
    public float tookDamageOverlayDuration = 0.3f;
    public Color tookDamageOverlayColor = new Color(1.0f, 0.0f, 0.0f, 0.25f);
    /// <summary>
    /// -1 means no damage to show; RoundEnded resets it to -1.
    /// </summary>
    float lastTookDamageTime = -1.0f;

	void Awake()
	{
		DontDestroyOnLoad(this);
		allControllers.Add(this);
		GameManager.Instance.GameStateChanged += HandleGameManagerInstanceGameStateChanged;
	}

	void OnDestroy()
	{
		allControllers.Remove(this);
		if (GameManager.Instance) {
			GameManager.Instance.GameStateChanged -= HandleGameManagerInstanceGameStateChanged;
		}
	}

	void uLink_OnNetworkInstantiate(uLink.NetworkMessageInfo info)
	{
		// Take the name from the initialData if available
		string p_name;
		// If initialData carries no string, the name stays "Unnamed".
		if (networkView.initialData.TryRead<string>(out p_name)) {
			playerName = p_name;
		}

		// This must come before PlayerInitialized, because SetLocallyControlled refuses once
		// netInitialized is true. Keeping this order means the game mode already sees the
		// controller as local.
		if (networkView.isMine && localController == null) {
			// Mark this controller as the locally controlled one if this view is local/mine
			SetLocallyControlled();
		}

		PlayerInitialized();
	}

	public void LocalInitController(string name)
	{
		if (GameManager.IsStandalone) {
			playerName = name;
			SetLocallyControlled();
		}
	}

	void SetLocallyControlled()
	{
		if (!netInitialized && localController == null) {
			isLocallyControlled = true;
			localController = this;
		}
	}

	void PlayerInitialized()
	{
		if (!netInitialized) {
			netInitialized = true;
			if (GameMode.ActiveGameMode)
				GameMode.ActiveGameMode.PlayerInitialized(this);
		}
	}

	/// <summary>
	/// Covers controllers that were not network-instantiated; if uLink_OnNetworkInstantiate already
	/// ran, this does nothing.
	/// </summary>
	void Start()
	{
		if (!netInitialized) {
			PlayerInitialized();
		}
	}

	void uLink_OnPlayerConnected(uLink.NetworkPlayer player)
	{
		// Brings a newly connected player up to date with this controller's kills and, if it has
		// one, its team. A team index of -1 is not sent.
		networkView.RPC("RPC_ClientSetKills", player, kills);

		if (teamIndex != -1) {
			networkView.RPC("RPC_ClientJoinTeam", player, teamIndex);
		}
	}

	public void AuthPossessMarine(Marine newMarine)
	{
		// The marine itself must agree through AuthCanBePossessed before possession goes ahead.
		if (GameManager.IsAuthoritative && newMarine != null && newMarine.AuthCanBePossessed(this)) {
			PossessMarine(newMarine);
		}
	}

	[RPC]
	void RPC_ClientPossessMarine(uLink.NetworkViewID viewID)
	{
		if (GameManager.IsClient) {
			// The client-side mirror of possession; a view ID that resolves to no marine is
			// ignored.
			Marine m = Marine.GetMarineFromViewID(viewID);
			if (m == null) {
                return;
			}

			PossessMarine(m);
		}
	}

	void PossessMarine(Marine newMarine)
	{
		if (newMarine != null) {
            marine = newMarine;
            marine.Possess(this);
            // Clearing dead here is what stops CanRespawnMarine from allowing a second spawn while
            // a marine is held.
            dead = false;
		}
	}

	public void UnPossessed(Marine theMarine)
	{
		// Only the marine currently held can clear the possession, so a late call for an older
		// marine leaves a newer one in place.
		if (marine != null && marine == theMarine) {
			marine = null;
			dead = true;
		}
	}

    int teamIndex = -1;
    public int TeamIndex {
        get { return teamIndex; }
    }

    void JoinTeam(int idxTeam)
    {
        // ChangedTeam fires even when the new index equals the old one.
        int oldTeamIndex = teamIndex;
        teamIndex = idxTeam;
        if (ChangedTeam != null) {
            ChangedTeam(this, oldTeamIndex);
        }
    }

    [RPC]
    void RPC_ClientJoinTeam(int teamIndex)
    {
        if (GameManager.IsClient) {
            JoinTeam(teamIndex);
        }
    }


    int kills = 0;
    public int Kills {
        get { return kills; }
    }



	[RPC]
	void RPC_ClientSetKills(int newKills)
	{
		if (GameManager.IsClient) {
			SetKills(newKills);
		}
	}

	void SetKills(int newKills)
	{
		int oldKills = kills;
		// Negative values clamp to 0, so SetKills(-3) stores 0. The game mode is told only on a
		// real change, so AuthGameEnded with 0 kills notifies nobody.
		kills = Mathf.Max(newKills, 0);
		if (GameMode.ActiveGameMode && oldKills != kills) {
			GameMode.ActiveGameMode.KillsChanged(this);
		}
	}

	/// <summary>
	/// dead starts true so a fresh controller can spawn at once; canSpawn is false only while
	/// DeathLoop runs.
	/// </summary>
	bool dead = true;
	bool canSpawn = true;

	// Death

	public void MarineDied(Marine m)
	{
		if (m != marine) {
			return;
		}
		dead = true;

		// The timer runs only where it matters: on the authority, which gates respawns, and on the
		// local player, which shows the overlay. It is started by name so
		// StopCoroutine("DeathLoop") can cancel it.
		if (GameManager.IsAuthoritative || IsLocallyControlled) {
			StartCoroutine("DeathLoop", 5.0f);
		}
	}

	IEnumerator DeathLoop(float time)
    {
		canSpawn = false;
        float endTime = Time.timeSinceLevelLoad + time;
        float startTime = Time.timeSinceLevelLoad;
        while (Time.timeSinceLevelLoad < endTime) {
            // With time 5, 2.5 s after death the curve is read at 0.5, which gives alpha 0.5 on
            // the default curve.
            guiAlpha = Mathf.Clamp01(guiDeathFadeOut.Evaluate((Time.timeSinceLevelLoad - startTime) / time));
            yield return 0;
        }
        guiAlpha = 0.0f;
		canSpawn = true;
    }

	void StopDeathLoop()
	{
		StopCoroutine("DeathLoop");
		canSpawn = true;
	}

    // Taking damage

    public void OwnerTookDamage()
    {
        if (IsLocallyControlled) {
            lastTookDamageTime = Time.timeSinceLevelLoad;
        }
    }

    // Spawn

	void AuthRespawnMarine()
	{
		// Three gates must pass: authority, dead with canSpawn set, and the GameManager's
		// per-controller check.
		if (GameManager.IsAuthoritative && CanRespawnMarine() && GameManager.Instance.CanSpawnMarineForController(this)) {
			Marine newMarine = GameManager.Instance.AuthSpawnMarine(this);
			if (newMarine != null) {
				AuthPossessMarine(newMarine);
			}
		}
	}

	void RespawnMarine()
	{
		// In standalone play the spawn happens here; otherwise the request goes to the server
		// through RPC_ServerRespawnMarine.
		if (CanRespawnMarine()) {
			if (GameManager.IsStandalone) {
				AuthRespawnMarine();
			}
			else {
				networkView.RPC("RPC_ServerRespawnMarine", uLink.RPCMode.Server);
			}
		}
	}

	bool CanRespawnMarine()
	{
		return dead && canSpawn;
	}

	// Round / Game events

	void HandleGameManagerInstanceGameStateChanged(GameManager.GameState oldState, GameManager.GameState newState)
	{
	}

	/// <summary>
	/// The authority ends the round directly, while the owning client runs the same steps through
	/// RPC_OwnerRoundEnded.
	/// </summary>
	public void AuthRoundEnded()
	{
		if (GameManager.IsAuthoritative) {
			RoundEnded();
		}
	}

	[RPC]
	void RPC_OwnerRoundEnded()
	{
		if (GameManager.IsClient && networkView.isMine) {
			RoundEnded();
		}
	}

	void RoundEnded()
	{
		// Cancelling the death timer lets the player spawn straight away in the next round.
		StopDeathLoop();

        if (IsLocallyControlled) {
            lastTookDamageTime = -1.0f;
        }
	}

	public void AuthGameEnded()
	{
		if (GameManager.IsAuthoritative) {
			SetKills(0);
		}
	}

	public void AuthAddKill()
	{
		if (GameManager.IsAuthoritative) {
			SetKills(kills + 1);
		}
	}

	// Updates and GUI

	void Update() 
	{


		if (isLocallyControlled) {
			// Space or left click asks for a respawn; X asks the server to switch teams.
			if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)) {
				if (GameManager.Instance.IsPlayingInGame() && CanRespawnMarine()) {
					RespawnMarine();
				}
			}

            if (GameManager.Instance.IsInGame()
                && Input.GetKeyDown(KeyCode.X)) {
                networkView.RPC("RPC_ServerSwitchTeam", uLink.RPCMode.Server);
            }
		}
	}

    public void OnGameUI(bool showHelp)
    {
        if (IsLocallyControlled) {

            // Alpha fades linearly from the configured value to 0 over the duration. With 0.25
            // over 0.3 s, 0.15 s after a hit it is 0.125.
            if (lastTookDamageTime != -1.0f && Time.timeSinceLevelLoad - lastTookDamageTime < tookDamageOverlayDuration) {
                Color oldColor = GUI.color;
                Color overlayColor = tookDamageOverlayColor;
                overlayColor.a = Mathf.Lerp(tookDamageOverlayColor.a, 0.0f, (Time.timeSinceLevelLoad - lastTookDamageTime) / tookDamageOverlayDuration);
                GUI.color = overlayColor;

                GUIStyle guiStyle = new GUIStyle();
                guiStyle.normal.background = guiTookDamageOverlay;
                GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, guiStyle);

                // GUI.color is restored so later GUI drawing is not tinted.
                GUI.color = oldColor;
            }

            if (GameManager.Instance.IsPlaying() && dead) {
                // Can spawn
                if (CanRespawnMarine()) {
                    // The spawn prompt is hidden while GameUI is showing its own GUI.
                    if (!GameUI.Instance.IsShowingGUI) {
                        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
                        GUILayout.BeginHorizontal();
                        GUILayout.FlexibleSpace();
                        GUILayout.BeginVertical();

                        // Pushes the label down by two thirds of the screen height, for example
                        // 720 pixels on a 1080-pixel screen.
                        GUILayout.Space(Screen.height / 1.5f);
                        GUILayout.Label("Press [SPACE] to spawn", "PressSpaceBarLabel");

                        GUILayout.EndVertical();
                        GUILayout.FlexibleSpace();
                        GUILayout.EndHorizontal();
                        GUILayout.EndArea();
                    }
                }
                // Still desaturating / Waiting for respawn timer
                else {
                    Color oldColor = GUI.color;
                    GUI.color = new Color(1, 1, 1, guiAlpha);

                    GUIStyle guiStyle = new GUIStyle();
                    guiStyle.normal.background = guiDeathOverlay;
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, guiStyle);

                    GUI.color = oldColor;
                }
            }
        }
    }
}
