/*
 * Keeps one chat log component alive across scene loads and enables it only once connected or in
 * multiplayer. Messages come from local game calls or a client-only RPC. They go into a list
 * capped at maxEntries, and the newest entry is remembered along with its network time. OnGameUI
 * reads keys to close the panel or send typed text to the server, then draws one of two views: the
 * full scrolling log with an input field, or only the newest message for five seconds while in
 * game.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[RequireComponent(typeof(uLinkNetworkView))]
public class ChatGUI : uLink.MonoBehaviour
{
	private enum MessageType
	{
		Normal = 0,
		System = 1,
		Game = 2,
	}

	private class MessageEntry
	{
		public MessageType type;
		public string message;
		public DateTime datetime;
	}

	private const int MaxCharacters = 70;

	public static ChatGUI Instance {get; private set;}

	public bool ShowGUI {
		get {
			return showGUI;
		}
		set {
			showGUI = value;
		}
	}
	
	public GUISkin skin;
	public int maxEntries = 50;

	private string inputField = string.Empty;
	private bool showGUI;

	private List<MessageEntry> messageEntries = new List<MessageEntry>();
	private MessageEntry latestEntry;
	private double latestEntryTime;
	private Vector2 scrollPosition;
	
	private void Awake()
	{
		// A second instance destroys its own GameObject and leaves Instance as it is.
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this);
	}

	private void Start()
	{
		// Stays disabled until a connection callback enables it; in multiplayer that path runs at
		// once.
		this.enabled = false;
		if (GameManager.IsMultiplayer) {
			uLink_OnConnectedToServer();
		}
	}

	private void uLink_OnServerInitialized()
	{
		uLink_OnConnectedToServer();
	}

	private void uLink_OnConnectedToServer()
	{
		if (!this.enabled) {
			this.enabled = true;
		}
	}

    private void uLink_OnDisconnectedFromServer()
    {
		this.enabled = false;
	}

	public void LocalGameMessage(string message)
	{
		AddMessageEntry(message, MessageType.Game);
	}

	[RPC]
	private void RPC_ClientMessage(string message, MessageType messageType)
	{
		if (GameManager.IsClient) {
			AddMessageEntry(message, messageType);
		}
	}

	private void AddMessageEntry(string message, MessageType messageType)
	{
		// Drops the oldest entry when the list is full. With 50 entries, adding a 51st removes the
		// first, so the count stays at 50.
		if (messageEntries.Count == maxEntries) {
			messageEntries.RemoveAt(0);
		}
		MessageEntry entry = new MessageEntry();
		entry.message = message;
		entry.datetime = System.DateTime.Now;
		entry.type = messageType;
		messageEntries.Add(entry);
		latestEntry = entry;
		// Network local time is stored so that OnGameUI can show this entry as a banner for 5
		// seconds.
		latestEntryTime = uLink.Network.localTime;
		// Pins the scroll view to its end on the next draw.
		scrollPosition.y = float.MaxValue;
	}
	
	public void OnGameUI()
	{
		if (showGUI) {
			if (Event.current.type == EventType.KeyDown) {
				// Escape, or Enter with an empty field, closes the panel; Enter with text falls
				// through to the send branch.
				if (Event.current.keyCode == KeyCode.Escape || ((Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) && inputField.Length == 0)) {
					showGUI = false;
				} else if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) {
					// Consumes the key event so no other GUI code handles this Enter.
					Event.current.Use();
					if (inputField.Length > 0) {
						// Cuts the text to 70 characters before the server RPC, even though the
						// TextField caps it too.
						inputField = inputField.Substring(0, Mathf.Min(inputField.Length, MaxCharacters));
						networkView.RPC("RPC_ServerNormalMessage", uLink.RPCMode.Server, inputField);
						inputField = string.Empty;
					}
				}
			}
		}
		
		GUI.skin = skin;
		GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 310, 40, 620, Screen.height - 80));
		
		if (showGUI) {
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, "Box");
			foreach (MessageEntry entry in messageEntries) {
				GUILayout.BeginHorizontal();
				string guiStyle = "ChatEntryNormalLabel";
				if (entry.type == MessageType.System) {
					guiStyle = "ChatEntrySystemLabel";
				} else if (entry.type == MessageType.Game) {
					guiStyle = "ChatEntryGameLabel";
				}
				GUILayout.Label("[" + entry.datetime.ToShortTimeString() + "] " + entry.message, guiStyle);
				GUILayout.EndHorizontal();
			}
			GUILayout.EndScrollView();
			// Naming the field lets FocusControl keep keyboard focus on it on every frame the
			// panel is open.
			GUI.SetNextControlName("ChatInputField");
			inputField = GUILayout.TextField(inputField, MaxCharacters);
			GUI.FocusControl("ChatInputField");
		} else if (GameManager.Instance.IsInGame() && latestEntry != null && uLink.Network.localTime < latestEntryTime + 5) {
			string guiStyle = "ChatEventNormalLabel";
			if (latestEntry.type == MessageType.System) {
				guiStyle = "ChatEventSystemLabel";
			} else if (latestEntry.type == MessageType.Game) {
				guiStyle = "ChatEventGameLabel";
			}
			GUILayout.Label(latestEntry.message, guiStyle);
		}
		
		GUILayout.EndArea();
	}
	
}
