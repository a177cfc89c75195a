/*
 * Connects this client to a game server through uLink once a lobby account is logged in, and drops
 * that game connection when the lobby connection ends. The single component is found in the scene
 * or created on first access, and Connect goes through it. Awake subscribes to the lobby's
 * disconnect event, which is what triggers the game disconnect.
 */
using System;
using uLink;
using uLobby;
using Jboy;

public class GameClient : uLink.MonoBehaviour
{
	private static GameClient instance = null;
	
	public static GameClient Instance
	{
		get
		{
			if (GameClient.instance == null)
			{
				// A component already in the scene is reused; a new GameObject is made only when
				// none exists.
				GameClient.instance = UnityEngine.Object.FindObjectOfType(typeof(GameClient)) as GameClient;
				if (!GameClient.instance)
				{
					var go = new UnityEngine.GameObject("GameClient");
					GameClient.instance = go.AddComponent<GameClient>();
				}
			}
			return GameClient.instance;
		}
	}
	
	public static bool Connect(ServerInfo si)
	{
		return Instance.InternalConnect(si);
	}
	
	void Awake()
	{
		uLobby.Lobby.AddListener(this);
		uLobby.Lobby.OnDisconnected += HandleLobbyOnDisconnected;
	}
	
	bool InternalConnect(ServerInfo si)
	{
		// Connecting is refused while a game connection exists or is in progress, or when no lobby
		// account is logged in; both cases return false and log nothing.
		if (uLink.Network.status == uLink.NetworkStatus.Disconnected && uLobby.AccountManager.isLoggedIn)
		{
			// The logged-in lobby account is passed as the connection's login data, with an empty
			// password.
			var error = uLink.Network.Connect(si.host, si.port, string.Empty, uLobby.AccountManager.loggedInAccount);
			if (error == uLink.NetworkConnectionError.NoError)
			{
				SimpleConsole.AddMessage("GameClient: Connecting to: "+si.host+":"+si.port);
				return true;
			}
			else
			{
				SimpleConsole.AddMessage("GameClient: Couldn't connect to server: "+error);
			}
		}
		return false;
	}
	
	void HandleLobbyOnDisconnected()
	{
		// Only a game connection made as client is closed.
		if (uLink.Network.isClient)
		{
			uLink.Network.Disconnect();
		}
	}
	
	// Game Network Connection events from uLink are caught here.
	void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection mode)
	{
		SimpleConsole.AddMessage("GameClient: Disconnected from game server: "+mode);
	}
}
