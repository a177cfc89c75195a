// Stand-in for the uLobby lobby server: in process, listening at (ip, port) in a static registry
// (no sockets). It keeps the accounts it was given and the game servers registered with it, accepts
// uLobby clients, answers RPCLobby_MasterLogin (logs the client in, or calls the client's
// RPCLobby_ClientLoginFailed(LoginError)) and RPCLobby_MasterLogout, and logs every request through
// UnityEngine.Host.Output as "[LobbyServer] ...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using uLobby;

namespace StandIns
{
	public class LobbyServerStandIn : StandIn
	{
		static readonly Dictionary<string, LobbyServerStandIn> listening = new Dictionary<string, LobbyServerStandIn>();

		internal readonly IPEndPoint endpoint;
		readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly List<ServerInfo> servers = new List<ServerInfo>();
		// The connected clients, each with its logged-in account or null.
		readonly Dictionary<LobbyPeer, Account> clients = new Dictionary<LobbyPeer, Account>();
		/// <summary>
		/// Client endpoints are made up: loopback addresses with ports counted up from 50000, where
		/// a real lobby would see each client's own address and port.
		/// </summary>
		int nextClientPort = 50000;

		/// <summary>Stand-in's own: false makes the lobby leave login requests unanswered (the
		/// client's login then times out).</summary>
		public bool AnswersLogins = true;

		LobbyServerStandIn(IPEndPoint endpoint)
		{
			this.endpoint = endpoint;
		}

		public static LobbyServerStandIn Start(string ip, int port)
		{
			var endpoint = new IPEndPoint(IPAddress.Parse(ip), port);
			if (listening.ContainsKey(endpoint.ToString()))
				throw new InvalidOperationException("[LobbyServer] " + endpoint + " is already in use");
			var server = new LobbyServerStandIn(endpoint);
			listening[endpoint.ToString()] = server;
			Register(server);
			server.Log("Listening on " + endpoint);
			return server;
		}

		public void AddAccount(string name, string password)
		{
			passwords[name] = password;
			accounts[name] = new Account(new AccountID((accounts.Count + 1).ToString()), name);
			Log("Account added: " + name);
		}

		public void RegisterServer(string host, int port)
		{
			servers.Add(new ServerInfo(host, port));
			Log("Game server registered: " + host + ":" + port);
		}

		/// <summary>Closes every client's connection.</summary>
		public void DropClients()
		{
			foreach (var client in clients.Keys.ToArray()) {
				clients.Remove(client);
				Log("Dropped client " + client.endpoint);
				Lobby.Dropped(client);
			}
		}

		public override void Stop()
		{
			LobbyServerStandIn current;
			if (!listening.TryGetValue(endpoint.ToString(), out current) || current != this)
				return;
			DropClients();
			listening.Remove(endpoint.ToString());
			Unregister(this);
			Log("Stopped");
		}

		internal static LobbyServerStandIn Find(string host, int port)
		{
			IPAddress address;
			// Only "localhost" and literal IP addresses find a server here; any other host name
			// gives null, where a real connection would resolve the name through DNS.
			if (host == "localhost")
				address = IPAddress.Loopback;
			else if (!IPAddress.TryParse(host, out address))
				return null;
			LobbyServerStandIn server;
			return listening.TryGetValue(new IPEndPoint(address, port).ToString(), out server) ? server : null;
		}

		/// <summary>A client connects: its peer as the lobby sees it.</summary>
		internal LobbyPeer Accept()
		{
			var client = new LobbyPeer(LobbyPeerType.Client, new IPEndPoint(IPAddress.Loopback, nextClientPort++), this);
			clients[client] = null;
			Log("Client connected from " + client.endpoint);
			return client;
		}

		internal void ClientLeft(LobbyPeer client)
		{
			if (clients.Remove(client))
				Log("Client disconnected: " + client.endpoint);
		}

		internal IEnumerable<ServerInfo> Servers()
		{
			return servers.ToArray();
		}

		internal Account AccountOf(LobbyPeer client)
		{
			Account account;
			return clients.TryGetValue(client, out account) ? account : null;
		}

		/// <summary>A client's RPC to the lobby.</summary>
		internal void Receive(LobbyPeer client, string name, object[] args)
		{
			if (!clients.ContainsKey(client))
				return;
			if (name == "RPCLobby_MasterLogin" && args.Length == 2 && args[0] is string && args[1] is string)
				Login(client, (string)args[0], (string)args[1]);
			else if (name == "RPCLobby_MasterLogout" && args.Length == 0)
				LogOut(client);
			else
				Log("Unhandled RPC " + name + "(" + string.Join(", ", args) + ") from " + client.endpoint);
		}

		void Login(LobbyPeer client, string name, string password)
		{
			if (!AnswersLogins) {
				Log("Login request for " + name + " from " + client.endpoint + " left unanswered");
				return;
			}
			Account account;
			LoginError error;
			string expected;
			if (!accounts.TryGetValue(name, out account))
				error = LoginError.AccountNotFound;
			else if (!passwords.TryGetValue(name, out expected) || expected != password)
				error = LoginError.WrongPassword;
			else if (clients[client] != null || clients.ContainsValue(account))
				error = LoginError.AlreadyLoggedIn;
			else {
				clients[client] = account;
				Log("Account " + name + " (id " + account.id + ") logged in from " + client.endpoint);
				Lobby.FromLobby(client, () => AccountManager.HostLoggedIn(account));
				return;
			}
			Log("Login of " + name + " from " + client.endpoint + " failed: " + error);
			Lobby.FromLobby(client, () => Lobby.InvokeListeners("RPCLobby_ClientLoginFailed", new object[] { error }));
		}

		internal void LogOut(LobbyPeer client)
		{
			Account account;
			if (!clients.TryGetValue(client, out account) || account == null)
				return;
			clients[client] = null;
			Log("Account " + account.name + " logged out from " + client.endpoint);
			Lobby.FromLobby(client, AccountManager.HostLoggedOut);
		}

		void Log(string line)
		{
			Log("LobbyServer", line);
		}
	}
}
