/*
 * Drives the game's immediate-mode menus and in-game overlay from a single scene-wide instance.
 * Update handles Escape navigation, gameplay hotkeys and the fading intro prompt. OnGUI redraws
 * every frame and picks the login, missions, servers, settings or message-box panel by menuState.
 * GameManager events for game state, connecting, failed connections and disconnection move
 * menuState through ChangeMenuState or SetMessageBox. Message-box buttons run a stored callback to
 * continue the flow. Settings controls write straight through to UserManager, Screen and
 * QualitySettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using uLink;
using UnityEngine;
using Network = uLink.Network;
using NetworkConnectionError = uLink.NetworkConnectionError;
using NetworkDisconnection = uLink.NetworkDisconnection;
using HostData = uLink.HostData;
using MasterServer = uLink.MasterServer;
using MonoBehaviour = UnityEngine.MonoBehaviour;

public partial class GameUI : MonoBehaviour
{
	/// <summary>
	/// Set in Awake by the first instance, and kept by it; later duplicates remove themselves.
	/// </summary>
	public static GameUI Instance { get; private set; }

	public GUISkin watermarkSkin;
	public GUISkin guiSkin;
	public Texture2D guiLargeLogoTexture;
	public Texture2D guiMediumLogoTexture;
	public Texture2D guiSmallLogoTexture;
	public Color guiGlobalColor = Color.white;
	public Color guiGlobalBackgroundColor = Color.white;
	public Color guiGlobalContentColor = Color.white;
	public Color guiMenuBackgroundColor = Color.white;
	/// <summary>
	/// Screen-height thresholds in pixels that choose the menu logo size in OnGUI.
	/// </summary>
	public int guiLargeLogoScreenHeight = 960;
	public int guiSmallLogoScreenHeight = 480;

	public Texture2D guiMultiplayerTexture;
	public Texture2D guiPlaygroundTexture;
	public MissionInfo[] playgroundMissions;

	public SocialButton btnSubscribe;
	public SocialButton btnFacebook;
	public SocialButton btnTwitter;
	public SocialButton btnYouTube;
	public SocialButton btnSubmitFeedback;
	public SocialButton btnChangelog;

	/// <summary>
	/// Seconds for the intro prompt alpha to travel the full 0 to 1 range, in either direction.
	/// </summary>
	public float pressSpaceBarFadeDuration = 2.0f;
	public float pressSpaceBarTimeout = 5.0f;          //Seconds until the press space bar text fades due to inactivity
	public float pressSpaceBarShowTime = 10.0f;				//This many seconds after scene loads, show the Press[Space]

	/// <summary>
	/// Intro prompt opacity, clamped to 0..1. It is also a gate: space or click only leaves the
	/// intro while it is above zero.
	/// </summary>
	private float pressSpaceBarAlpha;
	private float showSpaceBarTime;							//When should we show the space bar, compared to timeSinceLevelLoad? Reset to zero when we receive input
	private float lastInputTime = -1.0f;					//Time since last non-mouse input, clicking space bar resets this (others can reset this value too)

	private string guiGameVersion;
	private string guiPlayerName;
	private Vector2 guiServersScrollPosition = Vector2.zero;
	private int guiSelectedGrid = 0;
	private Vector2 guiSettingsScrollPosition = Vector2.zero;
	/// <summary>
	/// Index into Screen.resolutions of the resolution shown in settings. It is clamped again each
	/// frame before use because the list can change.
	/// </summary>
	private int guiIdxScreenRes = -1;
	private bool guiLockMouseSensXY = true;
	/// <summary>
	/// Set when the user asked to disconnect and the disconnect was queued, so the following
	/// Disconnected event shows no error box.
	/// </summary>
	private bool userDisconnecting = false;

	/// <summary>
	/// Captured when loading starts, so the settings menu reopens once the level is running.
	/// </summary>
	private bool wasInSettingsBeforeLoad = false;

	private string guiMessageBoxText;
	private string guiMessageBoxButton;
	/// <summary>
	/// Run by the message box button; it is replaced together with the text, so it belongs to
	/// whichever box is showing.
	/// </summary>
	private System.Action messageBoxCallback;
	/// <summary>
	/// First click of Quit arms this and shows CONFIRM; clearing it on a second click quits. Every
	/// ChangeMenuState call disarms it.
	/// </summary>
	private bool btnQuitToggle = false;
	private string guiErrString = " ";
	private bool showHelp = true;

	private string playerName;
	/// <summary>
	/// Window size at startup; refresh rate stays zero. Exiting fullscreen restores this size.
	/// </summary>
	private Resolution startResolution;

	private bool showFps = false;
	private bool showNames = false;
	private int lastFrameCount = 0;
	private double lastFPSUpdateTime = 0.0;
	private int lastFPS = 0;
	/// <summary>
	/// Current panel; MessageBox replaces any other panel until a button callback or a game state
	/// change moves it on.
	/// </summary>
	private MenuState menuState;
	private enum MenuState
	{
		None,
		MessageBox,
		Intro,
		Login,
		Missions,
		Servers,
		Settings,
		InGame,
	};
	public bool editorPopulateServerList = false;			

	void Awake() 
	{
		// Destroy(this) removes only this component, not its GameObject, and return skips all
		// initialisation for the duplicate.
		if (Instance != null && Instance != this)
		{
			Destroy(this);
			return;
		}
		Instance = this;

		// Seeds the login text field with the stored name so it can be confirmed without retyping.
		guiPlayerName = UserManager.PlayerName;
		startResolution.width = Screen.width;
		startResolution.height = Screen.height;

		// Each button's tooltip text later appears in the footer through GUI.tooltip while it is
		// hovered.
		InitializeSocialButton(ref btnFacebook, new GUIContent (string.Empty, "Follow us on Facebook"));
		InitializeSocialButton(ref btnTwitter, new GUIContent (string.Empty, "Follow us on Twitter"));
		InitializeSocialButton(ref btnYouTube, new GUIContent (string.Empty, "Follow us on YouTube"));
		InitializeSocialButton(ref btnChangelog, new GUIContent (string.Empty, "View Changelog"));
		InitializeSocialButton(ref btnSubscribe, new GUIContent (string.Empty, "Subscribe to game updates"));
		InitializeSocialButton(ref btnSubmitFeedback, new GUIContent (string.Empty, "Submit your feedback"));

		guiGameVersion = "Steam Early Access\n";
		guiGameVersion += "Interstellar Marines ver. " + BuildInfo.Instance.PrettyVersion;
			
		// Picks the settings resolution index that matches the current screen before the settings
		// panel first opens.
		RefreshScreenResolution();
		RefreshShaderLOD();

		// Goes through ChangeMenuState so that the intro prompt timers are reset.
		ChangeMenuState (MenuState.Intro);
	}
	/// <summary>
	/// Copies the skin's SocialButton style, so giving this button its own textures leaves the
	/// shared style unchanged.
	/// </summary>
	void InitializeSocialButton (ref SocialButton btn, GUIContent guiContent)
	{
		GUIStyle socialButtonStyle = guiSkin.FindStyle ("SocialButton");
		btn.guiStyle = new GUIStyle (socialButtonStyle);
		btn.guiStyle.normal.background = btn.normal;
		btn.guiStyle.hover.background = btn.hover;
		btn.guiContent = guiContent;
	}
	void Start()
	{
		// From here on, GameManager events drive menuState: loading, exiting, connection progress
		// and errors all go through these handlers.
		GameManager.Instance.GameStateChanged += HandleGameManagerInstanceGameStateChanged;
		GameManager.Instance.Disconnected += HandleGameManagerInstanceDisconnected;
		GameManager.Instance.FailedToConnect += HandleGameManagerInstanceFailedToConnect;
		GameManager.Instance.Connecting += HandleGameManagerInstanceConnecting; 
	}

	/// <summary>
	/// Maps game states to panels: RunningGame opens InGame or Settings, LoadingGame and
	/// ExitingGame show a message box, and None returns to Missions after an exit or to Intro
	/// otherwise.
	/// </summary>
	private void HandleGameManagerInstanceGameStateChanged(GameManager.GameState oldState, GameManager.GameState newState)
	{
		if (newState == GameManager.GameState.RunningGame)
		{
			// Clearing the flag after use keeps a later load from reopening settings unless they
			// are open again when it starts.
			ChangeMenuState(wasInSettingsBeforeLoad ? MenuState.Settings : MenuState.InGame);
			wasInSettingsBeforeLoad = false;
		}
		else if (newState == GameManager.GameState.LoadingGame)
		{
			// Must be read before SetMessageBox below, which replaces menuState with MessageBox.
			wasInSettingsBeforeLoad = (menuState == MenuState.Settings);
			// Forced and without a button, so it replaces any open box and can't be dismissed;
			// only the next state change leaves it.
			SetMessageBox("Loading " + GameManager.GameLevel + "...", string.Empty, null, true);
		}
		else if (newState == GameManager.GameState.ExitingGame)
		{
			// Not forced, so a box already showing, such as a disconnect error, stays in place
			// during the exit.
			SetMessageBox("Loading Main Menu...", string.Empty, null, false);
		}
		else if (newState == GameManager.GameState.None)
		{
			if (oldState == GameManager.GameState.ExitingGame)
			{
				ChangeMenuState(MenuState.Missions);
			}
			else
			{
				ChangeMenuState(MenuState.Intro);
			}
		}
	}

	void Update()
	{
		UpdateFPS ();

		// Outside the intro, Escape steps back: before a game, Servers goes to Missions and
		// Missions or Settings go to Intro. Login and MessageBox ignore it. In a running game,
		// Escape toggles between InGame and Settings.
		if (menuState != MenuState.Intro)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (GameManager.IsPreGame)
				{
					if (menuState == MenuState.Servers)
					{
						ChangeMenuState(MenuState.Missions);
					}
					else if (menuState == MenuState.Missions || menuState == MenuState.Settings)
					{
						ChangeMenuState(MenuState.Intro);    
					}
				}
				else if (GameManager.IsRunningGame)
				{
					if (menuState == MenuState.InGame)
					{
						ChangeMenuState(MenuState.Settings);
					}
					else if (menuState == MenuState.Settings)
					{
						ChangeMenuState(MenuState.InGame);
					}
				} 

			}
		}
		else
		{
			// By operator precedence this reads as Escape, or (prompt visible and (space or left
			// click)), so Escape always skips the intro but space or click only work once the
			// prompt has begun to show.
			if(Input.GetKeyDown(KeyCode.Escape) || pressSpaceBarAlpha > .0f && (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)))
			{
				ChangeMenuState(MenuState.Login);
			}

			// Defaults to a fade-out step. With a duration of 2 s at 50 fps the step is 0.02 / 2 =
			// 0.01 per frame, so a full fade takes about 100 frames. The check below flips it to a
			// fade-in once the show time has passed, or while the last key press is within
			// pressSpaceBarTimeout. The value -1 means no input yet.
			float alpha = -(Time.deltaTime * (1.0f / pressSpaceBarFadeDuration));

			//Check whether to cancel out fade-out, so that the text fades back in
			if(Time.timeSinceLevelLoad >= showSpaceBarTime ||
				lastInputTime != -1.0f && Time.timeSinceLevelLoad - lastInputTime < pressSpaceBarTimeout)
			{
				alpha = -alpha;
			}

			pressSpaceBarAlpha = Mathf.Clamp01(pressSpaceBarAlpha + alpha);

			// Runs after the fade step, so a key pressed this frame only affects the fade from the
			// next frame.
			if(Input.anyKeyDown)
				lastInputTime = Time.timeSinceLevelLoad;
		}

		// Gameplay hotkeys are ignored while a menu or the chat is open, so typing in those
		// doesn't toggle overlays.
		if (!IsShowingGUI && GameManager.IsRunningGame)
		{
			if (Input.GetKeyDown(KeyCode.U))
			{
				showHelp = !showHelp;
			}
			if (GameManager.IsMultiplayer)
			{
				if (ChatGUI.Instance && Input.GetKeyDown(KeyCode.T))
				{
					ChatGUI.Instance.ShowGUI = true;
				}
				if (Input.GetKeyDown(KeyCode.Tab))
				{
					showNames = !showNames;
				}
			}
		}
	}

	public bool IsShowingMenu
	{
		get
		{
			// True for MessageBox, Login, Missions, Servers and Settings.
			return menuState != GameUI.MenuState.InGame && menuState != MenuState.Intro && menuState != GameUI.MenuState.None;
		}
	}

	public bool IsShowingGUI
	{
		get
		{
			// Chat counts as GUI, so gameplay hotkeys stay off while it is open even though no
			// menu is drawn.
			return IsShowingMenu || (ChatGUI.Instance && ChatGUI.Instance.ShowGUI);
		}
	}

	private bool IsShowingMessageBox
	{
		get
		{
			return menuState == GameUI.MenuState.MessageBox;
		}
	}

	void UpdateFPS() 
	{
		// Counts frames since the last sample once more than a second of network time has passed.
		// For example, 61 frames over 1.02 s reports 61, so the value is frames per interval, not
		// frames divided by time.
		if (Network.localTime - lastFPSUpdateTime > 1.0)
		{
			lastFPS = Time.frameCount - lastFrameCount;
			lastFrameCount = Time.frameCount;
			lastFPSUpdateTime = Network.localTime;
		}
	}

	void ChangeMenuState(MenuState newMenuState)
	{ 
		// Side effects run only on a real change. Settings hides the chat and resyncs the
		// resolution index, Servers clears the top bar selection, and Intro restarts the prompt
		// fade.
		if(newMenuState != menuState)
		{
			if (newMenuState == MenuState.Settings)
			{
				if(ChatGUI.Instance)
				{
					ChatGUI.Instance.ShowGUI = false;
				}
				RefreshScreenResolution();
			}
			else if (newMenuState == MenuState.Servers)
			{
				// With no tab selected, clicking either tab counts as a change in OnGUI and
				// switches the panel.
				selectedTopBarIndex = -1;
			}
			else if (newMenuState == MenuState.Intro)
			{
				pressSpaceBarAlpha = .0f;
				lastInputTime = -1.0f;
				// The prompt starts fading in pressSpaceBarShowTime seconds after entering the
				// intro, unless a key press brings it in sooner.
				showSpaceBarTime = Time.timeSinceLevelLoad + pressSpaceBarShowTime;
			}
			menuState = newMenuState;
		}
		// Outside the change check, so even re-selecting the current state disarms the Quit
		// confirmation.
		btnQuitToggle = false;
	}

	private void SetMessageBox(String message, String button = "", System.Action callback = null, bool force = false)
	{
		// An open box is only replaced when forced, so the first unforced message wins. A repeated
		// Connecting update while a box is showing is dropped.
		if (menuState != MenuState.MessageBox || force)
		{
			guiMessageBoxText = message;
			guiMessageBoxButton = button;
			messageBoxCallback = callback;
			// Sets the state directly, not through ChangeMenuState, so no side effects run and the
			// Quit toggle keeps its value.
			menuState = MenuState.MessageBox;
		}
	}

	void HandleGameManagerInstanceConnecting(string info)
	{
		// Cancel disconnects; the box is not forced, so it won't cover an error box that is
		// already showing.
		SetMessageBox(info, "Cancel", delegate {UserDisconnect();});
	}

	void HandleGameManagerInstanceFailedToConnect(NetworkConnectionError error)
	{
		ShowNetworkConnectionError(error);
	}

	void ShowNetworkConnectionError(NetworkConnectionError error)
		{
			string errorMessage = NetworkUtility.GetErrorString(error);
	
			// GameConnectionError values share the byte range of the uLink error code. Codes with
			// no case here keep the NetworkUtility text.
			switch ((GameConnectionError)(byte)error)
			{
			case GameConnectionError.PlayerNameInvalid:
				errorMessage = "Player name is invalid";
				break;
			case GameConnectionError.IncompatibleGameVersion:
				errorMessage = "Incompatible game version";
				break;
			case GameConnectionError.InvalidServerSignature:
				errorMessage = "Invalid server signature";
				break;
			case GameConnectionError.AlreadyConnected:
				errorMessage = "Already connected";
				break;
			case GameConnectionError.SteamUnavailable:
				errorMessage = "Steam is unavailable";
				break;
			}
	
			// Forced so the error replaces the Connecting box. OK returns to the server list.
			SetMessageBox("Error: " + errorMessage, "OK", delegate {ChangeMenuState(MenuState.Servers);}, true);
	}
	
	void UserDisconnect()
	{
		// Queued means the Disconnected event will follow later. OK means it is done now, so the
		// server list is shown right away. Any other result leaves the current panel as it is.
		GameManager.DisconnectResult result = GameManager.Instance.Disconnect(true);
		if (result == GameManager.DisconnectResult.Queued)
		{
			userDisconnecting = true;
		}
		else if (result == GameManager.DisconnectResult.OK)
		{
			ChangeMenuState(MenuState.Servers);
		}
	}

	void HandleGameManagerInstanceDisconnected(NetworkDisconnection mode)
	{
		// Only disconnects the user didn't request show a box. Its OK button leaves the game
		// through GameManager.ExitGame.
		if (!userDisconnecting)
		{
			string message = "You were disconnected from the server...";
			if (mode == NetworkDisconnection.LostConnection)
			{
				message = "Connection Lost!";
			}
			SetMessageBox(message, "OK", delegate {GameManager.ExitGame();}, true);
		}
		// Cleared on every disconnect, so one user request suppresses exactly one event.
		userDisconnecting = false;
	}
	
	private void SetResolution(Resolution resolution, bool fullscreen)
	{
		// A zero-sized resolution, such as a fullscreen resolution that was never stored, falls
		// back to the monitor's current resolution.
		if(resolution.width == 0 || resolution.height == 0)
			resolution = Screen.currentResolution;
		
		Screen.SetResolution(resolution.width, resolution.height, fullscreen);
		// The coroutine reads the screen again on a later frame, once the new mode has been
		// applied.
		StartCoroutine(WaitForScreenResolutionChange(resolution));
	}
	
	private IEnumerator WaitForScreenResolutionChange(Resolution requestedResolution)
	{
		// Waits one frame before reading Screen.fullScreen and currentResolution, so they show the
		// mode that was requested.
		yield return 0;
		
		// Only a mode that ends up fullscreen is stored as the preferred fullscreen resolution;
		// windowed changes are not saved.
		if(Screen.fullScreen)
		{
			UserManager.FullscreenResolution = Screen.currentResolution;
		}

		RefreshScreenResolution();
	}
	
	private void ExitFullscreenResolution()
	{
		// Restores the startup window size. Its refresh rate is zero, but only width and height
		// reach Screen.SetResolution.
		SetResolution(startResolution, false);
	}

	private void ToggleFullscreen()
	{
		if(Screen.fullScreen)
		{
			ExitFullscreenResolution();
		}
		else
		{
			SetResolution(UserManager.FullscreenResolution, true);
		}
	}
	
	
	private void RefreshScreenResolution()
	{
		// Starts at index 0 and uses it when no entry matches. Equals compares every field, so an
		// entry with a different refresh rate does not match.
		Resolution[] screenResolutions = Screen.resolutions;
		
		//Reinstantiate list of available resolutions, try to find current screen resolution
		guiIdxScreenRes = 0;
		for(int i = 0; i < screenResolutions.Length; ++i)
		{
			if(screenResolutions[i].Equals(Screen.currentResolution))
			{
				guiIdxScreenRes = i;
				break;
			}
		}
	}
	private void RefreshShaderLOD()
	{
	}

	private bool SubmitPlayerName()
	{
		// On success the name is stored and the flow moves on to Missions; on failure the error
		// label is set and the text field refocused.
		if (UserManager.IsValidPlayerName(guiPlayerName))
		{
			UserManager.PlayerName = guiPlayerName;
			ChangeMenuState(MenuState.Missions);
			return true;
		}
		else // Player name was invalid, show Error in Login GUI
		{
			guiErrString = "Invalid name, try again!";
			GUI.FocusControl("PlayerName");
		}
		return false;
	}
	
	void OnGUI()
	{
		// Debug builds only: shows which network emulation level is set.
		if(Debug.isDebugBuild)
		{
			GUILayout.BeginArea(new Rect(Screen.width * 0.5f, 20, 200, 800));
			{
				string networkEmulationStr;
				switch(networkEmulation)
				{
				default: //Off if networkEmulation is not in range
				case 0:
					networkEmulationStr = "Off";
					break;
				case 1:
					networkEmulationStr = "Broadband";
					break;
				case 2:
					networkEmulationStr = "DSL";
					break;
				case 3:
					networkEmulationStr = "Dialup";
					break;
				case 4:
					networkEmulationStr = "GPRS";
					break;
				}
				GUILayout.Label("Network Emulation: " + networkEmulationStr);
			}
			GUILayout.EndArea();
		}
		
		// The watermark skin styles the help and version labels; the main skin and global colours
		// are applied afterwards for everything else.
		GUI.skin = watermarkSkin;
		if(IsShowingMenu || GameManager.IsRunningGame)
		{
			if(GameManager.IsRunningGame && showHelp) 
			{
				// Watermark
				const float watermarkHeight = 75;
				// Labels are hidden only in standalone presentation mode.
				if (!GameManager.IsStandalone || (GameManager.IsStandalone && !GameManager.Instance.IsPresentationMode))
				{
					String s = "[U] UI\n[1-6] Image effects\n";
					if (GameManager.IsMultiplayer)
					{
						s += "[F] Flashlight\n[G] Laser\n[H] Helmet\n";
						if (GameManager.IsMultiplayer)
						{
							s += "[T] Chat\n[TAB] Names\n";
						}
					}
					if (GameManager.IsStandalone)
					{
						s += "[N] Next environment state";
					}
					GUI.Label(new Rect(0,0,300,watermarkHeight),s,"WatermarkUpperLeftLabel");

					GUI.Label(new Rect(0, Screen.height - watermarkHeight, 300, watermarkHeight),guiGameVersion,"WatermarkLowerLeftLabel");
					GUI.Label(new Rect(Screen.width - 300, Screen.height - watermarkHeight, 300, watermarkHeight),"www.studio.example\nCopyright 2013 Example Studio", "WatermarkLowerRightLabel");
				}
			
				
			}
		}
		
		GUI.skin = guiSkin;
		GUI.color = guiGlobalColor;
		GUI.backgroundColor = guiGlobalBackgroundColor;
		GUI.contentColor = guiGlobalContentColor;

		// Player, game mode and chat HUDs draw every frame under the main skin, before any menu,
		// so an open menu box is drawn over them.
		if(MarineController.LocalController)
		{
			MarineController.LocalController.OnGameUI(showHelp);
		}
		
		if(GameMode.ActiveGameMode)
		{
			GameMode.ActiveGameMode.OnGameUI(showNames);
		}
		
		if(ChatGUI.Instance)
		{
			ChatGUI.Instance.OnGameUI();
		}

		if (IsShowingMenu)
		{
			// Tints the full-screen backdrop by the menu colour, then resets the tint so the
			// panels use the global colour.
			GUI.backgroundColor = guiGlobalBackgroundColor * guiMenuBackgroundColor;
			GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "MenuBox");
			GUI.backgroundColor = guiGlobalBackgroundColor;
			
			if (IsShowingMessageBox)
			{
				GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
				OnGUIMessageBox();
				GUILayout.EndArea();
			}
			else
			{
				GUILayout.BeginArea(new Rect (0, 0, Screen.width, Screen.height - 100));
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
	
				GUILayout.BeginVertical();
	
				// Needs all three logos. For example, a 720 px tall screen is below 960 but at
				// least 480, so it gets the medium logo. Screens under 480 get the small one.
				if(guiLargeLogoTexture != null && guiMediumLogoTexture != null && guiSmallLogoTexture != null)
				{
					if(Screen.height >= guiLargeLogoScreenHeight)
					{
						GUILayout.Label(guiLargeLogoTexture, "Logo");
					}
					else if(Screen.height >= guiSmallLogoScreenHeight)
					{
						GUILayout.Label(guiMediumLogoTexture, "Logo");
					}
					else
					{
						GUILayout.Label(guiSmallLogoTexture, "Logo");
					}
				}
				else
				{
					GUILayout.Label("<Undefined Logos>", "Logo");
				}
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.BeginVertical("MenuContainer");
	
				GUILayout.BeginHorizontal("MenuTopBarContainer");
				if (GameManager.IsPreGame)
				{
					// The toolbar returns a new index only when a tab is clicked, so comparing
					// with the old value turns that click into a single state change.
					int oldTopBarIndex = selectedTopBarIndex;
					selectedTopBarIndex = GUILayout.Toolbar(selectedTopBarIndex, topBarNames, "MenuTopBarButton");
					if (selectedTopBarIndex != oldTopBarIndex)
					{
						if (selectedTopBarIndex == 0)
						{
							ChangeMenuState(MenuState.Missions);
						}
						else
						{
							ChangeMenuState(MenuState.Settings);
						}
					}
				}
				else
				{
					// In game, the top bar instead offers leaving, which takes the same path as
					// the Cancel button while connecting.
					if (GUILayout.Button("Exit to Main Menu", "MenuTopBarButton"))
					{
						UserDisconnect();
					}
				}

				// The old value is kept so that a change from armed to unarmed, meaning the
				// CONFIRM click, can be told apart.
				bool oldBtnQuit = btnQuitToggle;
				string quitStatus = "QUIT";
				if (btnQuitToggle) {
					quitStatus = "CONFIRM";
				}
				btnQuitToggle = GUILayout.Toggle (btnQuitToggle, quitStatus, "QuitButton");

				if (!btnQuitToggle && oldBtnQuit) {
					Application.Quit();
					// Sets the toggle back so the quit request isn't sent again on later frames
					// while the application closes.
					btnQuitToggle = true;
				}
				GUILayout.EndHorizontal();
				GUILayout.BeginVertical("MenuContentContainer");
	
				switch(menuState)
				{
				case MenuState.Login:
					OnGUILogin();
					break;
				case MenuState.Missions:
					OnGUIMissions();
					break;
				case MenuState.Servers:
					OnGUIServers();
					break;
				case MenuState.Settings:
					OnGUISettings();
					break;
				}
				GUILayout.EndVertical();
				GUILayout.EndVertical();
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
	
				GUILayout.FlexibleSpace();		
	
				GUILayout.EndHorizontal();
	
				GUILayout.EndArea();
				
				GUILayout.BeginArea(new Rect (0, Screen.height - 100, Screen.width, 100));
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();

				// Only one address is kept per frame; if more than one button reports a click, the
				// last one checked wins.
				string newUrl = string.Empty;
				if (GUILayout.Button(btnChangelog.guiContent, btnChangelog.guiStyle))
				{
					newUrl = "http://media.studio.example/media/changelog.html";
				}
				if (GUILayout.Button(btnSubscribe.guiContent, btnSubscribe.guiStyle))
				{
					newUrl = "http://news.studio.example/subscribe";
				}
				if (GUILayout.Button(btnSubmitFeedback.guiContent, btnSubmitFeedback.guiStyle))
				{
					newUrl = "https://feedback.studio.example/default.asp?pg=pgPublicEdit";
				}
				GUILayout.Space(20);
				if (GUILayout.Button(btnFacebook.guiContent, btnFacebook.guiStyle))
				{
					newUrl = "https://www.facebook.com/examplestudio";
				}
				if (GUILayout.Button(btnTwitter.guiContent, btnTwitter.guiStyle))
				{
					newUrl = "https://twitter.com/examplestudio";
				}
				if (GUILayout.Button(btnYouTube.guiContent, btnYouTube.guiStyle))
				{
					newUrl = "http://www.youtube.com/examplestudio";
				}
				GUILayout.FlexibleSpace();

				// Opens the page only when the Steam API is available; without it the click does
				// nothing.
				if (newUrl.Length > 0 && SteamManager.APIAvailable)
				{
					SteamManager.API.Friends.ActivateGameOverlayToWebPage(newUrl);
				}
				
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				// Shows the hovered social button's tooltip, set in Awake, below the row.
				GUILayout.Label(GUI.tooltip, "SocialToolTip");
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.FlexibleSpace();
				
				GUILayout.EndArea();
			}
		}
		else if (menuState == MenuState.Intro)
		{
			Color oldColor = GUI.color;
			// Multiplies only alpha, so the prompt fades with pressSpaceBarAlpha while keeping the
			// global tint; the old colour is put back afterwards.
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, pressSpaceBarAlpha);
			
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.BeginVertical();
			// Places the prompt two thirds of the way down the screen.
			GUILayout.Space(Screen.height / 1.5f);
			GUILayout.Label("Press [SPACE] to continue", "PressSpaceBarLabel");
			GUILayout.EndVertical();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			GUI.color = oldColor;
		}
		if (showFps) {
			GUI.Label(new Rect(Screen.width - 100, 0, 100, 100), lastFPS.ToString(), "FPSCounter");
		}
	}

	private void OnGUILogin()
	{
		GUILayout.FlexibleSpace();
		GUILayout.Label("Enter Name", "EnterNameHeadline");
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical();
		GUI.SetNextControlName("PlayerName");
		// Limited to 15 characters. The control name lets SubmitPlayerName and the code below
		// refocus it.
		guiPlayerName = GUILayout.TextField(guiPlayerName, 15, GUILayout.MinWidth(150));
		GUILayout.Label(guiErrString, "EnterNameError");
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(5.0f);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Enter on key-up submits too. A failed submit keeps focus in the field.
		if (GUILayout.Button("OK", "StandardButton")
			|| (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return))
		{
			if (!SubmitPlayerName())
			{
				GUI.FocusControl("PlayerName");
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
	}
	
	private Vector2 missionsScrollPos;
	private void OnGUIMissions()
	{
		missionsScrollPos = GUILayout.BeginScrollView(missionsScrollPos);
		GUILayout.BeginVertical();
		
		GUILayout.Label("MULTIPLAYER", "MissionsHeaderLabel");
		GUILayout.BeginVertical("MissionsContainer");
		GUILayout.Space(5.0f);
		// The multiplayer entry is greyed out without the Steam API; GUI.enabled is reset straight
		// after so the playground buttons stay active.
		GUI.enabled = SteamManager.APIAvailable;
		if (GUILayout.Button(guiMultiplayerTexture, "MissionInfoThumbButton"))
		{
			ChangeMenuState(MenuState.Servers);
		}
		GUI.enabled = true;
		GUILayout.Space(10.0f);
		GUILayout.EndVertical();
		
		if (playgroundMissions.Length > 0)
		{
			
			GUILayout.Label("PLAYGROUND", "MissionsHeaderLabel");
			// Missions are drawn two per row, with (Length + 1) / 2 rows. For example, 5 missions
			// give 3 rows and the last row holds only index 4; the idx check below stops the
			// second column there.
			GUILayout.BeginVertical("MissionsContainer");

			//Calculate how may rows are needed (two missions per row)
			int numRows = (playgroundMissions.Length + 1) / 2;

			if(numRows >= 1)
				GUILayout.Space(5f);
			
			for (int i = 0; i < numRows; ++i)
			{
				GUILayout.BeginHorizontal();
				
				for (int j = 0; j < 2; ++j)
				{
					int idx = i * 2 + j;
					if (idx >= playgroundMissions.Length)
					{
						break;
					}
					var info = playgroundMissions[idx];
					GUILayout.BeginVertical("MissionInfoContainer");
					GUILayout.Label(info.scene.ToUpper(), "MissionInfoNameLabel");
					if (GUILayout.Button(info.thumbnail, "MissionInfoThumbButton"))
					{
						// The scene name and presentation flag go straight to GameManager; the
						// menu then follows its game state events.
						GameManager.StartSingleplayerGame(info.scene, info.presentation);
					}
					GUILayout.Label(info.description, "MissionInfoDescLabel");
					GUILayout.EndVertical();
					
					// Spacing goes only after the first column. A lone mission in the last row
					// also gets this trailing space.
					if(j == 0) GUILayout.Space(5f); //Put some fixed space between the two horizontal missions
				}
				GUILayout.EndHorizontal();
				
				//Put some fixed space between the rows
				if(numRows >= 2 && i < numRows-1)
					GUILayout.Space(5f); //Don't put space after very last row!
			}
			GUILayout.EndVertical();
		}
		
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}
	
	private void OnGUIServers()
	{
		//Table headline
		GUILayout.BeginHorizontal("ServersHeadlineContainer");
		GUILayout.Label("Name", "ServersHeadline", GUILayout.Width(207));
		GUILayout.Label("Map", "ServersHeadline", GUILayout.Width(205));
		GUILayout.Label("Players", "ServersHeadline", GUILayout.Width(70));
		GUILayout.Label("Ping", "ServersHeadline", GUILayout.Width(35));
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal("ServersScrollViewContainer");
		guiServersScrollPosition = GUILayout.BeginScrollView(guiServersScrollPosition);
		HostData[] hostList = null;
		
		//Throttle the host list requests, don't want more than one request per refresh interval
		if(guiSelectedGrid == 0)
		{
			// Index 0 polls the master server and index 1 runs local discovery. Both take 5 as
			// their refresh interval, and each call returns the latest known list.
			hostList = MasterServer.PollAndRequestHostList("Deathmatch", 5f);
		}
		else if(guiSelectedGrid == 1)
		{
			hostList = MasterServer.PollAndDiscoverLocalHosts("Deathmatch", 7100, 5f);
		}
		
		// A null or empty result shows the refreshing text, so an empty server list looks the same
		// as one still loading.
		if(hostList != null && hostList.Length > 0)
		{
			// Sorts ascending by ping, so the nearest servers come first.
			Array.Sort(hostList, delegate(HostData lhs, HostData rhs) { return lhs.ping.CompareTo(rhs.ping); });

			foreach (HostData server in hostList)
			{
				GUILayout.BeginHorizontal("ServersInfoContainer");
				GUILayout.Label(((LocalHostData) server).gameName, "ServersInfoLabel", GUILayout.Width(200));
				GUILayout.Label(((LocalHostData) server).gameLevel, "ServersInfoLabel", GUILayout.Width(200));

				GUILayout.Label(((LocalHostData) server).connectedPlayers + "/" + ((LocalHostData) server).playerLimit, "ServersInfoLabel", GUILayout.Width(64));
				GUILayout.Label(server.ping.ToString(), "ServersInfoLabel", GUILayout.Width(47));
				GUILayout.FlexibleSpace();
				if(GUILayout.Button("Join", "ServersInfoJoinButton"))
				{ 
					// Only errors returned right away are shown here; later progress and failures
					// arrive through the Connecting and FailedToConnect events.
					NetworkConnectionError error = GameManager.Instance.Connect(server);
					if (error != NetworkConnectionError.NoError)
					{
						ShowNetworkConnectionError(error);
					}
				}

				GUILayout.EndHorizontal();
			}
		}
		else
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label("Refreshing servers...");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndScrollView();
		GUILayout.EndHorizontal();
	}

	private void OnGUISettings()
	{
		GUILayout.BeginVertical("SettingsScrollViewContainer");
		guiSettingsScrollPosition = GUILayout.BeginScrollView(guiSettingsScrollPosition);
		GUILayout.BeginVertical();
		
		GUILayout.Label("GRAPHICS", "SettingsHeaderLabel");

		GUILayout.BeginVertical("SettingsContainer");

		GUILayout.Label("Set Fullscreen Resolution:", "SettingsSubHeaderLabel");
		GUILayout.BeginHorizontal("SettingsSubContainer");
		//Reinstantiate list of available resolutions every time we re-enter the settings menu, we'll refresh again if we change screen res
		Resolution[] newScreenResolutions = Screen.resolutions;
		// Screen.resolutions is read every frame. An empty list hides the whole resolution row.
		if (newScreenResolutions.Length > 0)
		{
			if (GUILayout.Button("<", "SequenceButton"))
			{
				if(guiIdxScreenRes - 1 >= 0)
					guiIdxScreenRes--;
			}
			if (GUILayout.Button(">", "SequenceButton"))
			{
				if(guiIdxScreenRes + 1 < newScreenResolutions.Length)
					guiIdxScreenRes++;
			}
			
			// Clamping after the arrows keeps the index valid even when the list changed since it
			// was last set.
			guiIdxScreenRes = Mathf.Clamp(guiIdxScreenRes, 0, newScreenResolutions.Length - 1);
			Resolution resolution = newScreenResolutions[guiIdxScreenRes];
			
			String resString = resolution.width.ToString() + " x " + resolution.height.ToString();
			if(resolution.refreshRate != 0)
				resString += " @ " + resolution.refreshRate.ToString() + "hz";
			
			GUILayout.Label(resString);
			String buttonLabel = "Apply";
			// Apply is active unless the screen is already fullscreen at exactly this entry,
			// refresh rate included.
			if (!Screen.fullScreen || !resolution.Equals(Screen.currentResolution))
			{		
				if (GUILayout.Button(buttonLabel, "StandardButton"))
				{
					SetResolution(resolution, true);
				}
			}
			else
			{
				GUILayout.Label(buttonLabel, "StandardButtonInactive");
			}
			
			GUILayout.Space(10);
			
			buttonLabel = "Exit Fullscreen";
			if (Screen.fullScreen)
			{
				if (GUILayout.Button(buttonLabel, "StandardButton"))
				{
					ExitFullscreenResolution();
				}
			}
			else
			{
				GUILayout.Label(buttonLabel, "StandardButtonInactive");
			}
		}
		GUILayout.EndHorizontal();
		
		GUILayout.Label("Quality Settings:", "SettingsSubHeaderLabel");
		GUILayout.BeginHorizontal("SettingsSubContainer");
		if (QualitySettings.names.Length > 0)
		{
			// Arrows step the quality level by one within 0..names.Length-1. SetQualityLevel is
			// only called when the level actually changed.
			int oldQuality = QualitySettings.GetQualityLevel();
			int newQuality = oldQuality;
			if (GUILayout.Button("<", "SequenceButton"))
			{
				if(newQuality-1 >= 0)
					newQuality--;
			}
			if (GUILayout.Button(">", "SequenceButton"))
			{
				if(newQuality+1 < QualitySettings.names.Length)
					newQuality++;
			}
			if(oldQuality != newQuality)
			{
				QualitySettings.SetQualityLevel(newQuality);
				RefreshShaderLOD();
			}
			// Reads the level again, so the label shows the level that was just applied.
			GUILayout.Label(QualitySettings.names[QualitySettings.GetQualityLevel()]);
			showFps = GUILayout.Toggle(showFps, "Show FPS");
		}
		GUILayout.EndHorizontal();

		GUILayout.Label("Image Effects:", "SettingsSubHeaderLabel");
		GUILayout.BeginHorizontal("SettingsSubContainer");

		GUILayout.Label("Key \"1\": Screen Space Ambient Occlusion\nKey \"2\": Tonemapping\nKey \"3\": Bloom & Flares\nKey \"4\": Depth of Field\nKey \"5\": Vignetting\nKey \"6\": Antialiasing");

		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		GUILayout.Label("INPUT", "SettingsHeaderLabel");

		GUILayout.BeginVertical("SettingsContainer");
		GUILayout.Label("Mouse Sensitivity:", "SettingsSubHeaderLabel");
		GUILayout.BeginHorizontal("SettingsSubContainer");
		Vector2 guiMouseSensitivity = UserManager.MouseSensitivity;
		Vector2 oldGuiMouseSensitivity = guiMouseSensitivity;
		GUILayout.BeginVertical();
		guiMouseSensitivity.x = GUILayout.HorizontalSlider(guiMouseSensitivity.x, 1.0f, 10.0f); //Min and max values from the old input manager
		guiMouseSensitivity.y = GUILayout.HorizontalSlider(guiMouseSensitivity.y, 1.0f, 10.0f);
		GUILayout.EndVertical();
		GUILayout.Space(10);
		GUILayout.BeginVertical();
		guiLockMouseSensXY = GUILayout.Toggle(guiLockMouseSensXY, "Lock Axis");
		// With the axes locked, whichever slider moved this frame sets both values; X is checked
		// first.
		if(guiLockMouseSensXY)
		{
			if(guiMouseSensitivity.x != oldGuiMouseSensitivity.x)
				guiMouseSensitivity.y = guiMouseSensitivity.x;
			else if(guiMouseSensitivity.y != oldGuiMouseSensitivity.y)
				guiMouseSensitivity.x = guiMouseSensitivity.y;
		}
		// Written back every frame, changed or not.
		UserManager.MouseSensitivity = guiMouseSensitivity;
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();

		UserManager.InvertMouse = GUILayout.Toggle(UserManager.InvertMouse, "Invert Mouse (Y-axis)");

		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();

		GUILayout.Label("NETWORK", "SettingsHeaderLabel");
		
		GUILayout.BeginVertical("SettingsContainer");
		GUILayout.Label("Smoothing (increases visual lag):", "SettingsSubHeaderLabel");
		GUILayout.BeginHorizontal("SettingsSubContainer");
		GUILayout.Label(proxyInterpRatio.ToString("F2"), GUILayout.Width (50));
		// The field is static, so the value lasts for the rest of the session, across scene loads.
		proxyInterpRatio = GUILayout.HorizontalSlider(proxyInterpRatio, 0.0f, 20.0f);
		
		GUILayout.EndHorizontal();
		
		GUILayout.EndVertical();
		
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
	}

	private void OnGUIMessageBox()
	{
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.BeginVertical("MessageBoxContainer", GUILayout.Width(300));
		GUILayout.Label(guiMessageBoxText, "MessageBoxText");
		// Loading messages pass an empty button, so no button is drawn and the box can only be
		// left by a state change.
		if (guiMessageBoxButton != string.Empty)
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(guiMessageBoxButton, "StandardButton"))
			{
				// The box is not closed here; the callback has to move menuState on, or the box
				// stays open.
				if (messageBoxCallback != null)
					messageBoxCallback();
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
	}

	[System.Serializable]
	public class MissionInfo
	{
		/// <summary>
		/// Shown upper-cased as the mission title and passed as the scene to load.
		/// </summary>
		public String scene;
		public Texture2D thumbnail;
		public string description;
		public bool presentation;
	}

	[System.Serializable]
	public class SocialButton
	{
		/// <summary>
		/// Built in Awake from the skin's SocialButton style with the normal and hover textures as
		/// backgrounds; guiContent carries the tooltip.
		/// </summary>
		public GUIStyle guiStyle;
		public GUIContent guiContent;
		public Texture2D normal;
		public Texture2D hover;
	}
}
