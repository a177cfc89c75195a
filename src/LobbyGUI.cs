/*
 * Draws a lobby debug interface that changes with this peer's role. A lobby peer sees every
 * connected peer with its logged-in account name, and can select one to view its details or log it
 * out. A client gets connect, login and logout controls; once logged in, it also sees the
 * registered game servers and can join one through GameClient. The camera background colour shows
 * the role each frame, and the selection is cleared when the selected peer disconnects.
 */
using UnityEngine;
using uLobby;

public class LobbyGUI : MonoBehaviour
{
	LobbyPeer selectedPeer;
	
	string accountName = "test12";
	string accountPassword = "t";
	
	Vector2 scrollPosition;
	
	void Awake()
	{
		// Matched by the removals in OnDestroy, so a destroyed GUI gets no further lobby calls.
		uLobby.Lobby.AddListener(this);
		uLobby.Lobby.OnPeerDisconnected += HandleLobbyOnPeerDisconnected;
	}
	
	void OnDestroy()
	{
		uLobby.Lobby.RemoveListener(this);
		uLobby.Lobby.OnPeerDisconnected -= HandleLobbyOnPeerDisconnected;
	}
	
	void HandleLobbyOnPeerDisconnected(LobbyPeer peer)
	{
		SimpleConsole.AddMessage("LobbyGUI: Peer disconnected: "+peer.type+" "+peer.endpoint);
		// Keeps OnGUI from drawing details of a peer that is gone.
		if (selectedPeer == peer)
			selectedPeer = null;
	}
	
	void Update()
	{
		if (Camera.main)
		{
			// The first matching role sets the colour; if the peer is connected but matches no
			// role, the previous frame's colour stays.
			if (uLobby.Lobby.isLobby)
				Camera.main.backgroundColor = Color.red;
			else if (uLobby.Lobby.isServer)
				Camera.main.backgroundColor = Color.magenta;
			else if (uLobby.Lobby.isClient)
				Camera.main.backgroundColor = Color.blue;
			else if (!uLobby.Lobby.isConnected)
				Camera.main.backgroundColor = Color.gray;
		}
	}
	
	void OnGUI()
	{
		GUILayout.Label("Status: "+uLobby.Lobby.peerType);
		if (uLobby.Lobby.isConnected) {
			if (GUILayout.Button("Disconnect")) {
				uLobby.Lobby.Disconnect();
			}
		} else {
			// Because of the && order, the Client button is not drawn at all for a server peer.
			if (uLobby.Lobby.peerType != uLobby.LobbyPeerType.Server && GUILayout.Button("Client")) {
				GameLobby.LobbyClient.Connect();
			}
		}
		
		if (uLobby.Lobby.isLobby) {
			// Collect peers
			var peers = uLobby.Lobby.GetPeers();
			
			// Draw peer selection
			GUILayout.Label("Peers:");
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			foreach (var peer in peers) {
				string label = peer.type+" on "+peer.endpoint;
				// A null result means the peer has no logged-in account, so only the type and
				// endpoint are shown.
				uLobby.Account account = AccountManager.Master.GetLoggedInAccount(peer);
				if (account != null) {
					label += " ("+account.name+")";
				}
				if (GUILayout.Button(label)) {
					selectedPeer = peer;
				}
			}
			GUILayout.EndScrollView();
			
			// Draw info on selected peer
			if (selectedPeer != null) {
				GUILayout.BeginVertical(string.Empty, "box");
				
				uLobby.Account account = AccountManager.Master.GetLoggedInAccount(selectedPeer);
				if (account != null) {
					GUILayout.BeginHorizontal();
					GUILayout.Label(account.name);
					if (GUILayout.Button("Logout")) {
						AccountManager.Master.LogOut(selectedPeer);
					}
					GUILayout.EndHorizontal();
				}
				
				GUILayout.Label(selectedPeer.type.ToString());
				GUILayout.Label(selectedPeer.endpoint.ToString());
				
				GUILayout.EndVertical();
			}
		}
		else if (uLobby.Lobby.isClient) {
			if (!uLobby.AccountManager.isLoggedIn) {
				
				GUILayout.BeginHorizontal();
				GUILayout.Label("Name");
				accountName = GUILayout.TextField(accountName);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("Password");
				accountPassword = GUILayout.PasswordField(accountPassword, '*');
				GUILayout.EndHorizontal();
				
				// While a request is pending, the Login button is replaced by a label, so this GUI
				// starts at most one request at a time.
				if (GameLobby.LobbyClient.IsLoggingIn) {
					GUILayout.Label("Logging in...");
				} else if (GUILayout.Button("Login")) {
					GameLobby.LobbyClient.Login(accountName, accountPassword);
				}
				
			} else {
				GUILayout.BeginHorizontal();
				
				if (GUILayout.Button("Logout")) {
					GameLobby.LobbyClient.Logout();
				}
				
				// The server list is hidden once a game connection as client exists.
				if (!uLink.Network.isClient) {
					GUILayout.BeginVertical("box");
					
					// Draw the servers registry
					var servers = uLobby.ServerRegistry.GetServers();
					foreach (var si in servers) {
						GUILayout.BeginHorizontal();
						GUILayout.Label(si.host);
						if (GUILayout.Button("Join")) {
							GameClient.Connect(si);
						}
						GUILayout.EndHorizontal();
					}
					GUILayout.EndVertical();
				}
				else
					GUILayout.Label("Connected...");
				
				GUILayout.EndHorizontal();
			}
		}
	}
}
