using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NetworkConnectionError = uLink.NetworkConnectionError;
using NetworkDisconnection = uLink.NetworkDisconnection;
using NetworkPlayer = uLink.NetworkPlayer;
using HostData = uLink.HostData;
using LocalHostData = uLink.LocalHostData;
using RPC = UnityEngine.RPC;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the game's flow: single-player games, joining a server, loading levels and going back to
/// the main menu. GlobalManager instantiates its prefab once; it lives across level loads.
/// </summary>
[RequireComponent(typeof(uLink.NetworkView))]
public class GameManager : uLink.MonoBehaviour
{
	public enum GameState
	{
		None,
		LoadingGame,
		RunningGame,
		ExitingGame,
	}

	public enum DisconnectResult
	{
		OK,		// Done (or nothing to do).
		Queued,	// The disconnect message finishes it.
	}

	public static GameManager Instance { get; private set; }

	public event Action<GameState, GameState> BeforeGameStateChanged;
	public event Action<GameState, GameState> GameStateChanged;
	public event Action<string> Connecting;
	public event Action<NetworkConnectionError> FailedToConnect;
	public event Action<NetworkDisconnection> Disconnected;
	public event Action<NetworkPlayer, bool> PlayerJoined;
	public event Action<NetworkPlayer> PlayerLeft;

	public Marine marinePrefab;
	public MarineController controllerPrefab;
	public string mainMenuLevel = "MainMenu";

	GameState state = GameState.None;
	bool presentationMode;

	HostData host;					// The server being joined or played on; null without one.
	bool connected;					// uLink_OnConnectedToServer came for host.
	bool exitOnDisconnect;			// Disconnect(true) asked to leave once the disconnect is done.

	string levelToLoad;				// Loaded on the next frame, so the loading message shows first.
	bool loadingLevel;				// A load of ours is under way.

	// A server run headless (Unity's -batchmode) has no local player.
	static readonly bool batchMode = Array.IndexOf(Environment.GetCommandLineArgs(), "-batchmode") >= 0;

	// ----------
	// Mode flags
	// ----------

	public static bool IsStandalone
	{
		get { return uLink.Network.status == uLink.NetworkStatus.Disconnected; }
	}

	public static bool IsClient
	{
		get { return uLink.Network.isClient; }
	}

	public static bool IsListenServer
	{
		get { return uLink.Network.isServer && !batchMode; }
	}

	public static bool IsDedicatedServer
	{
		get { return uLink.Network.isServer && batchMode; }
	}

	public static bool IsAuthoritative
	{
		get { return IsStandalone || uLink.Network.isServer; }
	}

	public static bool IsMultiplayer
	{
		get { return !IsStandalone; }
	}

	public static bool IsPreGame
	{
		get { return CurrentState == GameState.None; }
	}

	public static bool IsRunningGame
	{
		get { return CurrentState == GameState.RunningGame; }
	}

	static GameState CurrentState
	{
		get { return Instance != null ? Instance.state : GameState.None; }
	}

	/// <summary>
	/// The level of the game being loaded or played.
	/// </summary>
	public static string GameLevel { get; private set; }

	public bool IsPresentationMode
	{
		get { return presentationMode; }
	}

	public bool IsInGame()
	{
		return state == GameState.RunningGame;
	}

	public bool IsPlaying()
	{
		return IsInGame() && (GameMode.ActiveGameMode == null || GameMode.ActiveGameMode.IsPlaying);
	}

	public bool IsPlayingInGame()
	{
		return IsPlaying() && (GameUI.Instance == null || !GameUI.Instance.IsShowingGUI);
	}

	// ------------
	// MonoBehavior
	// ------------

	void Awake()
	{
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this);
	}

	void OnLevelWasLoaded(int level)
	{
		// Only our own load counts, and only the last one asked for.
		if (!loadingLevel || levelToLoad != null) {
			return;
		}
		loadingLevel = false;

		if (state == GameState.LoadingGame) {
			if (IsStandalone) {
				// The local player's controller, as the server would make it in a network game; one
				// kept from a game before goes on.
				bool newPlayer = MarineController.LocalController == null;
				if (newPlayer && controllerPrefab != null) {
					MarineController controller = Object.Instantiate(controllerPrefab) as MarineController;
					controller.LocalInitController(UserManager.PlayerName);
				}
				if (PlayerJoined != null) {
					PlayerJoined(uLink.Network.player, newPlayer);
				}
			}
			else {
				// Messages held during the load (the controllers, the players) come in now.
				uLink.Network.isMessageQueueRunning = true;
			}
			ChangeState(GameState.RunningGame);
		}
		else if (state == GameState.ExitingGame) {
			ChangeState(GameState.None);
		}
	}

	// -----
	// State
	// -----

	void ChangeState(GameState newState)
	{
		if (newState == state) {
			return;
		}
		GameState oldState = state;
		if (BeforeGameStateChanged != null) {
			BeforeGameStateChanged(oldState, newState);
		}
		state = newState;
		if (GameStateChanged != null) {
			GameStateChanged(oldState, newState);
		}
	}

	void LoadLevel(string level)
	{
		levelToLoad = level;
		StartCoroutine(LoadLevelNextFrame());
	}

	IEnumerator LoadLevelNextFrame()
	{
		yield return null;
		if (levelToLoad != null) {
			string level = levelToLoad;
			levelToLoad = null;
			loadingLevel = true;
			Application.LoadLevel(level);
		}
	}

	void LoadGame(string level)
	{
		GameLevel = level;
		ChangeState(GameState.LoadingGame);
		LoadLevel(level);
	}

	public static void StartSingleplayerGame(string scene, bool presentation)
	{
		if (Instance != null && IsStandalone) {
			Instance.presentationMode = presentation;
			Instance.LoadGame(scene);
		}
	}

	public static void ExitGame()
	{
		if (Instance != null && (Instance.state == GameState.LoadingGame || Instance.state == GameState.RunningGame)) {
			Instance.StartCoroutine(Instance.ExitToMainMenu());
		}
	}

	IEnumerator ExitToMainMenu()
	{
		// A frame later, so the menu the caller turns to gives way to the loading message.
		yield return null;
		if (state != GameState.LoadingGame && state != GameState.RunningGame) {
			yield break;
		}
		ChangeState(GameState.ExitingGame);
		presentationMode = false;
		// The controllers outlive level loads; the game they belong to ends here.
		foreach (MarineController controller in new List<MarineController>(MarineController.AllControllers)) {
			Destroy(controller.gameObject);
		}
		LoadLevel(mainMenuLevel);
	}

	// -------
	// Network
	// -------

	public NetworkConnectionError Connect(HostData hostData)
	{
		NetworkConnectionError error = uLink.Network.Connect(hostData.ip, hostData.port, string.Empty, UserManager.PlayerName);
		if (error == NetworkConnectionError.NoError) {
			host = hostData;
			connected = false;
			exitOnDisconnect = false;
			LocalHostData localHost = hostData as LocalHostData;
			string hostName = localHost != null ? localHost.gameName : hostData.ip + ":" + hostData.port;
			if (Connecting != null) {
				Connecting("Connecting to " + hostName + "...");
			}
		}
		return error;
	}

	public DisconnectResult Disconnect(bool exitGame)
	{
		if (host != null && !connected) {
			// Still connecting: cancel, and ignore what uLink says about it later.
			host = null;
			uLink.Network.Disconnect();
			return DisconnectResult.OK;
		}
		if (connected) {
			exitOnDisconnect = exitGame;
			uLink.Network.Disconnect();
			return DisconnectResult.Queued;
		}
		if (exitGame) {
			ExitGame();
		}
		return DisconnectResult.OK;
	}

	static string HostLevel(HostData hostData)
	{
		LocalHostData localHost = hostData as LocalHostData;
		return localHost != null ? localHost.gameLevel : string.Empty;
	}

	void uLink_OnConnectedToServer()
	{
		// A connection someone else made (or one cancelled meanwhile) is not ours to load.
		if (host == null || connected) {
			return;
		}
		connected = true;
		presentationMode = false;
		// Hold the server's messages until the level is there to receive them.
		uLink.Network.isMessageQueueRunning = false;
		LoadGame(HostLevel(host));
	}

	void uLink_OnFailedToConnect(NetworkConnectionError error)
	{
		if (host == null || connected) {
			return;
		}
		host = null;
		if (FailedToConnect != null) {
			FailedToConnect(error);
		}
	}

	void uLink_OnDisconnectedFromServer(NetworkDisconnection mode)
	{
		if (!connected) {
			return;
		}
		connected = false;
		host = null;
		uLink.Network.isMessageQueueRunning = true;
		if (Disconnected != null) {
			Disconnected(mode);
		}
		// Asked for by the player: back to the menu now. A drop waits for GameUI's message box.
		if (exitOnDisconnect) {
			exitOnDisconnect = false;
			ExitGame();
		}
	}

	[RPC]
	void RPC_ClientPlayerJoined(NetworkPlayer player, bool newPlayer)
	{
		if (IsClient && PlayerJoined != null) {
			PlayerJoined(player, newPlayer);
		}
	}

	[RPC]
	void RPC_ClientPlayerLeft(NetworkPlayer player)
	{
		if (IsClient && PlayerLeft != null) {
			PlayerLeft(player);
		}
	}

	// -----
	// Spawn
	// -----

	public bool CanSpawnMarineForController(MarineController controller)
	{
		return IsPlaying() && !controller.IsAlive;
	}

	/// <summary>
	/// A marine at a random respawn point of the controller's team (or of none); null without one.
	/// The caller possesses it.
	/// </summary>
	public Marine AuthSpawnMarine(MarineController controller)
	{
		if (!IsAuthoritative || marinePrefab == null) {
			return null;
		}
		List<RespawnPoint> points = new List<RespawnPoint>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Respawn")) {
			RespawnPoint point = go.GetComponent<RespawnPoint>();
			if (point != null && (point.teamIndex == controller.TeamIndex || point.teamIndex == -1)) {
				points.Add(point);
			}
		}
		if (points.Count == 0) {
			return null;
		}
		Transform spawn = points[Random.Range(0, points.Count)].transform;
		return Object.Instantiate(marinePrefab, spawn.position, spawn.rotation) as Marine;
	}

	/// <summary>
	/// The killer gets one kill, unless the marine was its own.
	/// </summary>
	public void AuthMarineKilled(Marine marine, MarineController killedBy)
	{
		if (IsAuthoritative && killedBy != null && marine.Controller != killedBy) {
			killedBy.AuthAddKill();
		}
	}
}
