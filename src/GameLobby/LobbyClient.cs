/*
 * Manages this client's connection and login to the lobby. Connect finds or creates the single
 * component, subscribes it to lobby and account events, and starts the connection. Every failure
 * path and the disconnect handler unsubscribe again, so the next Connect starts clean. Login sends
 * the credentials to the lobby as an RPC and sets a static flag. That flag is cleared by the
 * account handlers, the disconnect handler, a failure RPC from the lobby, or a 20-second timer; a
 * failure or a timeout also raises OnLoginFailed.
 */
using System;
using uLobby;
using UnityEngine;
using Jboy;
using uGameDB;


namespace GameLobby
{
	public class LobbyClient : MonoBehaviour
	{
		public delegate void OnLoginFailedHandler();
		/// <summary>
		/// Raised by HandleLoginFailed, both for a failure reported by the lobby and for a timeout.
		/// </summary>
		public static event OnLoginFailedHandler OnLoginFailed;
		
		/// <summary>
		/// True from a sent login request until one of the handlers clears it; being static, it can
		/// be read through IsLoggingIn without the instance.
		/// </summary>
		static bool isLoggingIn = false;
		
		/// <summary>
		/// The lobby's address, set by the scene.
		/// </summary>
		public static string lobbyHost = "192.168.135.168";
		public static int lobbyPort = 23000;

		private static LobbyClient instance = null;
		public static LobbyClient Instance 
		{
			get {
				if (LobbyClient.instance == null) {
					LobbyClient.instance = UnityEngine.Object.FindObjectOfType(typeof(LobbyClient)) as LobbyClient;
					if (!LobbyClient.instance) {
						var go = new GameObject("LobbyClient");
						LobbyClient.instance = go.AddComponent<LobbyClient>();
					} 
				}
				return LobbyClient.instance;
			}
		}
		
		public static bool IsLoggingIn
		{
			get {
				return isLoggingIn;
			}
		}
		
		public static bool Connect()
		{
			return Instance.InternalConnect();
		}

		public static bool Login(string username, string password)
		{
			// This checks the field, not Instance, so an instance must already exist, normally
			// made by Connect. It also needs a lobby connection as client, no logged-in account
			// and no pending request; otherwise nothing is sent and false is returned.
			if (instance && uLobby.Lobby.isClient && !uLobby.AccountManager.isLoggedIn && !isLoggingIn)
			{
				isLoggingIn = true;
				
				SimpleConsole.AddMessage("Client: Sending login request...");
				uLobby.Lobby.RPC("RPCLobby_MasterLogin", uLobby.Lobby.lobby, username, password);
				// A timer left from an earlier request is cancelled first. A reply does not cancel
				// the timer: LoginTimeout checks IsLoggingIn, so it does nothing once a reply has
				// cleared the flag.
				instance.CancelInvoke("LoginTimeout");
				instance.Invoke("LoginTimeout", 20);
				
				return true;
			}
			return false;
		}

		public static void Logout()
		{
			if (instance && uLobby.Lobby.isClient && uLobby.AccountManager.isLoggedIn)
			{
				// Log out from master without having created a master account locally,
				// just send the logout request.
				uLobby.Lobby.RPC("RPCLobby_MasterLogout", uLobby.Lobby.lobby);
			}
		}
		
		bool InternalConnect()
		{
			// Handlers are added only while not connected, so calling Connect again while
			// connected does not subscribe them twice; a server peer never connects as client.
			if (!uLobby.Lobby.isConnected && uLobby.Lobby.peerType != uLobby.LobbyPeerType.Server) {
					uLobby.Lobby.AddListener(this);
					uLobby.Lobby.OnDisconnected += HandleLobbyOnDisconnected;
					uLobby.Lobby.OnFailedToConnect += HandleLobbyOnFailedToConnect;
					uLobby.Lobby.OnConnected += HandleLobbyOnConnected;
					uLobby.AccountManager.OnAccountLoggedIn += HandleAccountManagerOnAccountLoggedIn;
					uLobby.AccountManager.OnAccountLoggedOut += HandleAccountManagerOnAccountLoggedOut;
					// Connect to the lobby at its set address, using default Lobby Secret Key
					var error = uLobby.Lobby.ConnectAsClient(lobbyHost, lobbyPort);
					if (error == uLobby.LobbyConnectionError.NoError) {
							return true;
					} else {
							SimpleConsole.AddMessage("Client: Connect failed with error: "+error);
							// Undoes the subscriptions above, so a later Connect can add them
							// again without doubling them.
							UnsubscribeEvents();
					}
			}
			return false;
		}
		
		void UnsubscribeEvents()
		{
			uLobby.Lobby.RemoveListener(this);
			uLobby.Lobby.OnDisconnected -= HandleLobbyOnDisconnected;
			uLobby.Lobby.OnFailedToConnect -= HandleLobbyOnFailedToConnect;
			uLobby.Lobby.OnConnected -= HandleLobbyOnConnected;
			uLobby.AccountManager.OnAccountLoggedIn -= HandleAccountManagerOnAccountLoggedIn;
			uLobby.AccountManager.OnAccountLoggedOut -= HandleAccountManagerOnAccountLoggedOut;
		}
		
		void HandleLobbyOnConnected()
		{
			SimpleConsole.AddMessage("Client: Connected to Lobby!");
		}
		
		void HandleLobbyOnFailedToConnect(LobbyConnectionError error)
		{
			SimpleConsole.AddMessage("Client: Failed to connect to Lobby!");
			UnsubscribeEvents();
		}
		
		void HandleLobbyOnDisconnected()
		{
			SimpleConsole.AddMessage("Client: Disconnected!");
			UnsubscribeEvents();
			// A pending login cannot complete once the lobby is lost, so the flag is cleared here
			// as well.
			isLoggingIn = false;
		}
		
		void HandleAccountManagerOnAccountLoggedIn(uLobby.Account account)
		{
			SimpleConsole.AddMessage("Client: Account logged in: "+account.name+" (id "+account.id+")");
			isLoggingIn = false;
		}
		
		void HandleAccountManagerOnAccountLoggedOut(uLobby.Account account)
		{
			SimpleConsole.AddMessage("Client: Account logged out: "+account);
			isLoggingIn = false;
		}
		
		[UnityEngine.RPC]
		void RPCLobby_ClientLoginFailed(LoginError error)
		{
			// Ignored unless this peer is a lobby client.
			if (uLobby.Lobby.isClient)
				HandleLoginFailed(error);
		}
		
		void HandleLoginFailed(LoginError error)
		{
			SimpleConsole.AddMessage("Client: Login failed: "+error);
			if (OnLoginFailed != null)
				OnLoginFailed();
			isLoggingIn = false;
		}
		
		void LoginTimeout()
		{
			// Reports a failure only if no reply has cleared the flag within the 20 seconds set by
			// Login.
			if (IsLoggingIn)
				HandleLoginFailed(LoginError.LoginTimeout);
		}
	}
}
