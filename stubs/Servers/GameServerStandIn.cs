// Stand-in for a uLink game server (in process, no sockets): accepts the client, network-instantiates its
// MarineController, reports players, relays chat, switches teams, runs the round clock and logs every other
// request without acting on it (it does not play the game). It reaches the game's code only through messages.
using System.Collections.Generic;
using uLink;
using UnityEngine;

namespace StandIns
{
	public class GameServerStandIn : StandIn, IGameWire
	{
		// The scene views with manual IDs (the network contract).
		const int GameModeView = 2, GameManagerView = 3;
		// GameModeDeathmatch.State values, sent as ints.
		const int Countdown = 1, Running = 2, RoundEnded = 3;

		class Player
		{
			public NetworkPlayer id;
			public string name;
			public bool bot;
			public int view;
			public int team = -1;
			public readonly Dictionary<string, int> unreliableCount = new Dictionary<string, int>();
			public readonly Dictionary<string, float> unreliableLogged = new Dictionary<string, float>();
		}

		public readonly string ip;
		public readonly int port;
		public readonly string level;
		public readonly bool teamMode;
		/// <summary>The name LAN discovery reports.</summary>
		public string gameName;
		public int playerLimit = 16;
		/// <summary>The round clock's durations, in seconds.</summary>
		public float countdownSeconds = 5f, roundSeconds = 60f, roundEndedSeconds = 10f;

		readonly List<Player> players = new List<Player>();
		readonly List<KeyValuePair<int, byte[]>> instantiations = new List<KeyValuePair<int, byte[]>>();
		Player client; // the connected client (uLink.Network); the others are bots
		int nextPlayer = 1;
		int nextView = 100;
		int round;
		float roundEnd;

		GameServerStandIn(string ip, int port, string level, bool teamMode)
		{
			this.ip = ip;
			this.port = port;
			this.level = level;
			this.teamMode = teamMode;
			gameName = level + " (LAN)";
		}

		string Who
		{
			get { return "GameServer " + ip + ":" + port; }
		}

		/// <summary>Starts a game server of that level on ip:port; its round clock starts with a countdown on the next frame.</summary>
		public static GameServerStandIn Start(string ip, int port, string level, bool teamMode)
		{
			GameServerStandIn server = new GameServerStandIn(ip, port, level, teamMode);
			Wire.Listen(ip, port, server);
			Register(server);
			Log(server.Who, "listening, level " + level + (teamMode ? ", team mode" : ""));
			return server;
		}

		/// <summary>Drops the connected client: it gets uLink_OnDisconnectedFromServer(LostConnection).</summary>
		public void DropClients()
		{
			if (client != null) {
				Log(Who, "dropping " + client.name);
				Network.Dropped(this, NetworkDisconnection.LostConnection);
				Forget(client);
			}
		}

		public override void Stop()
		{
			DropClients();
			Wire.Unlisten(this);
			Unregister(this);
			Log(Who, "stopped");
		}

		// ---- the stand-in's own, for hosts and tests ----

		/// <summary>A player with no connection, reported to the client like any other.</summary>
		public NetworkPlayer AddBot(string name)
		{
			Player bot = new Player { id = new NetworkPlayer(nextPlayer++), name = name, bot = true };
			players.Add(bot);
			Log(Who, "bot " + name + " joins as player " + bot.id);
			AddController(bot);
			Send(Wire.RpcMessage(GameManagerView, "RPC_ClientPlayerJoined", new object[] { bot.id, true }));
			return bot.id;
		}

		/// <summary>A network instantiation of a registered prefab (owned by owner), sent to the client now and to a later one.</summary>
		public NetworkViewID Instantiate(string prefab, NetworkPlayer owner, Vector3 position, Quaternion rotation, params object[] initialData)
		{
			int view = nextView++;
			byte[] message = Wire.InstantiateMessage(prefab, view, owner, position, rotation, initialData);
			instantiations.Add(new KeyValuePair<int, byte[]>(view, message));
			Send(message);
			return new NetworkViewID(view);
		}

		/// <summary>An RPC from the server to that view on the client.</summary>
		public void SendRPC(NetworkViewID view, string rpcName, params object[] args)
		{
			Send(Wire.RpcMessage(view.id, rpcName, args));
		}

		/// <summary>State synchronization of that view: the client's uLink_OnSerializeNetworkView reads these values.</summary>
		public void SendState(NetworkViewID view, params object[] values)
		{
			Send(Wire.StateMessage(view.id, values));
		}

		// ---- the wire ----

		void Send(byte[] message)
		{
			if (client != null)
				Network.FromServer(this, message);
		}

		void AddController(Player p)
		{
			p.view = Instantiate("MarineController", p.id, Vector3.zero, Quaternion.identity, p.name).id;
			if (teamMode) {
				int team0 = players.FindAll(x => x.team == 0).Count, team1 = players.FindAll(x => x.team == 1).Count;
				p.team = team1 < team0 ? 1 : 0;
				Send(Wire.RpcMessage(p.view, "RPC_ClientJoinTeam", new object[] { p.team }));
			}
		}

		void Forget(Player p)
		{
			players.Remove(p);
			instantiations.RemoveAll(x => x.Key == p.view);
			if (p == client)
				client = null;
		}

		NetworkConnectionError IGameWire.Accept(string[] loginData, out NetworkPlayer id)
		{
			id = NetworkPlayer.unassigned;
			if (client != null)
				return NetworkConnectionError.AlreadyConnectedToServer;
			if (players.Count >= playerLimit) {
				Log(Who, "refused a client: server full");
				return NetworkConnectionError.TooManyConnectedPlayers;
			}
			id = new NetworkPlayer(nextPlayer++);
			string name = loginData.Length > 0 && !string.IsNullOrEmpty(loginData[0]) ? loginData[0] : "Player" + id;
			players.Add(new Player { id = id, name = name });
			Log(Who, name + " connected as player " + id);
			return NetworkConnectionError.NoError;
		}

		void IGameWire.Joined(NetworkPlayer id)
		{
			client = players.Find(x => x.id == id);
			foreach (var instantiation in instantiations)
				Send(instantiation.Value);
			AddController(client);
			foreach (Player p in players) {
				if (p != client && p.team != -1)
					Send(Wire.RpcMessage(p.view, "RPC_ClientJoinTeam", new object[] { p.team }));
			}
			foreach (Player p in players) {
				if (p != client)
					Send(Wire.RpcMessage(GameManagerView, "RPC_ClientPlayerJoined", new object[] { p.id, false }));
			}
			Send(Wire.RpcMessage(GameManagerView, "RPC_ClientPlayerJoined", new object[] { client.id, true }));
			Send(Wire.RpcMessage(GameModeView, "RPC_ClientChangeState", new object[] { round, Mathf.Max(0f, roundEnd - Time.time) }));
		}

		void IGameWire.Left(NetworkPlayer id)
		{
			if (client != null && client.id == id) {
				Log(Who, client.name + " disconnected");
				Forget(client);
			}
		}

		void IGameWire.Receive(NetworkPlayer from, byte[] message)
		{
			Player p = players.Find(x => x.id == from);
			if (p == null)
				return;
			Wire.ClientRpc rpc = Wire.ClientRpc.Read(message);
			if (rpc.name == "RPC_ServerNormalMessage") {
				string text = new BitStream(rpc.args).Read<string>();
				Log(Who, "chat from " + p.name + ": " + text);
				// ChatGUI's MessageType.Normal = 0
				Send(Wire.RpcMessage(rpc.viewID, "RPC_ClientMessage", new object[] { p.name + ": " + text, 0 }));
			} else if (rpc.name == "RPC_ServerSwitchTeam" && teamMode) {
				p.team = p.team == 0 ? 1 : 0;
				Log(Who, p.name + " switches to team " + p.team);
				Send(Wire.RpcMessage(p.view, "RPC_ClientJoinTeam", new object[] { p.team }));
			} else if (rpc.reliable) {
				Log(Who, p.name + " requests " + rpc.name + " on view " + rpc.viewID + " (" + rpc.args.Length + " bytes of arguments), not acted on");
			} else {
				// Unreliable streams (moves) are logged at most once a second, with how many came.
				int count;
				p.unreliableCount.TryGetValue(rpc.name, out count);
				p.unreliableCount[rpc.name] = ++count;
				float last;
				if (!p.unreliableLogged.TryGetValue(rpc.name, out last) || Time.time - last >= 1f) {
					p.unreliableLogged[rpc.name] = Time.time;
					p.unreliableCount[rpc.name] = 0;
					Log(Who, p.name + " sends " + rpc.name + " on view " + rpc.viewID + " (" + rpc.args.Length + " bytes), " + count + " since the last line, not acted on");
				}
			}
		}

		void IGameWire.Step()
		{
			if (round != 0 && Time.time < roundEnd)
				return;
			if (round == Countdown) {
				ChangeRound(Running, roundSeconds);
			} else if (round == Running) {
				ChangeRound(RoundEnded, roundEndedSeconds);
				if (teamMode)
					Send(Wire.RpcMessage(GameModeView, "RPC_ClientSetFinalScores", new object[] { 0, 0 }));
			} else {
				ChangeRound(Countdown, countdownSeconds);
			}
		}

		void ChangeRound(int state, float duration)
		{
			round = state;
			roundEnd = Time.time + duration;
			Log(Who, "round " + (state == Countdown ? "Countdown" : state == Running ? "Running" : "RoundEnded") + " for " + duration + " s");
			Send(Wire.RpcMessage(GameModeView, "RPC_ClientChangeState", new object[] { state, duration }));
		}

		byte[] IGameWire.Discover(string gameType)
		{
			if (gameType != "Deathmatch")
				return null;
			BitStream s = new BitStream();
			Wire.HostEntry(s, gameType, gameName, level, players.Count, playerLimit, ip, port, NetworkPlayer.server.averagePing);
			return s.GetDataByteArray();
		}
	}
}
