// Replacement for the uLink networking library (uLink): Network, the client side of the connection.
// Connect returns at once; the outcome, the messages the server sends and the disconnection arrive on later
// frames (UnityEngine.Host.BeforeFrame), sent to every behaviour as uLink's messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace uLink
{
	public static class Network
	{
		static NetworkStatus state = NetworkStatus.Disconnected;
		static NetworkPlayer me = NetworkPlayer.unassigned;
		static IGameWire server;
		static string target; // "ip:port" of the server being connected to
		static string targetIp;
		static int targetPort;
		static string[] login;
		static NetworkDisconnection? ending; // the disconnection to report on the next frame
		static int connectFrames; // frames until the outcome of Connect arrives (a round trip)
		static readonly Queue<byte[]> inbox = new Queue<byte[]>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>While false, the messages received are held, and delivered once it is true again.</summary>
		public static bool isMessageQueueRunning = true;

		public static float sendRate = 15f;

		public static NetworkStatus status { get { return state; } }

		/// <summary>True while connected to a server as a client (until the disconnection completes).</summary>
		public static bool isClient { get { return state == NetworkStatus.Connected || state == NetworkStatus.Disconnecting; } }

		/// <summary>This replacement only plays clients.</summary>
		public static bool isServer { get { return false; } }

		/// <summary>This peer's player once connected, else NetworkPlayer.unassigned.</summary>
		public static NetworkPlayer player { get { return me; } }

		public static double time { get { return Time.time; } }
		public static double localTime { get { return Time.time; } }

		/// <summary>
		/// Starts connecting to the server at host:port and returns at once; on a later frame every behaviour gets
		/// uLink_OnConnectedToServer() or uLink_OnFailedToConnect(NetworkConnectionError). The server reads
		/// loginData[0] as the player's name (a non-string travels as its "name" field or property, else its text).
		/// </summary>
		public static NetworkConnectionError Connect(string host, int remotePort, string password, params object[] loginData)
		{
			if (state == NetworkStatus.Connected || state == NetworkStatus.Disconnecting)
				return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			if (state == NetworkStatus.Connecting)
				return NetworkConnectionError.AlreadyConnectedToServer;
			if (string.IsNullOrEmpty(host))
				return NetworkConnectionError.EmptyConnectTarget;
			if (remotePort <= 0 || remotePort > 65535)
				return NetworkConnectionError.IncorrectParameters;
			targetIp = host;
			targetPort = remotePort;
			target = Wire.Key(host, remotePort);
			login = Array.ConvertAll(loginData ?? new object[0], LoginText);
			state = NetworkStatus.Connecting;
			connectFrames = 5;
			inbox.Clear();
			EnsurePump();
			return NetworkConnectionError.NoError;
		}

		static string LoginText(object value)
		{
			if (value == null || value is string)
				return (string)value;
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
			PropertyInfo property = value.GetType().GetProperty("name", flags);
			if (property != null)
				return Convert.ToString(property.GetValue(value, null));
			FieldInfo field = value.GetType().GetField("name", flags);
			return field != null ? Convert.ToString(field.GetValue(value)) : value.ToString();
		}

		/// <summary>
		/// Connected: leaves the server; uLink_OnDisconnectedFromServer(Disconnected) follows on the next frame.
		/// Connecting: cancels at once, with no message.
		/// </summary>
		public static void Disconnect(int timeout = 200)
		{
			if (state == NetworkStatus.Connecting) {
				state = NetworkStatus.Disconnected;
				target = null;
			} else if (state == NetworkStatus.Connected) {
				server.Left(me);
				state = NetworkStatus.Disconnecting;
				ending = NetworkDisconnection.Disconnected;
			}
		}

		/// <summary>(Stand-in's own) the prefab a server's network instantiation of that name makes.</summary>
		public static void RegisterPrefab(string name, GameObject prefab)
		{
			prefabs[name] = prefab;
		}

		// ---- the stand-in's plumbing ----

		internal static void HostReset()
		{
			ResetConnection();
			MasterServer.HostReset();
		}

		static void ResetConnection()
		{
			state = NetworkStatus.Disconnected;
			me = NetworkPlayer.unassigned;
			server = null;
			target = null;
			ending = null;
			inbox.Clear();
			isMessageQueueRunning = true;
		}

		internal static void EnsurePump()
		{
			Host.BeforeFrame -= Pump;
			Host.BeforeFrame += Pump;
		}

		internal static void Print(string line)
		{
			Host.Output("uLink: " + line);
		}

		/// <summary>A server sends a message to this client.</summary>
		internal static void FromServer(IGameWire from, byte[] message)
		{
			if (from == server && state == NetworkStatus.Connected)
				inbox.Enqueue(message);
		}

		/// <summary>A server drops this client (reported on the next frame).</summary>
		internal static void Dropped(IGameWire from, NetworkDisconnection mode)
		{
			if (from == server && state == NetworkStatus.Connected) {
				state = NetworkStatus.Disconnecting;
				ending = mode;
			}
		}

		/// <summary>This client sends an RPC to the server.</summary>
		internal static void ToServer(byte[] message, string what)
		{
			if (state == NetworkStatus.Connected)
				server.Receive(me, message);
			else
				Print("can't send " + what + ": not connected to a server");
		}

		static void Pump()
		{
			foreach (var pair in Wire.All()) {
				IGameWire game = pair.Value as IGameWire;
				if (game != null)
					game.Step();
			}
			MasterServer.Pump();

			if (state == NetworkStatus.Connecting && --connectFrames <= 0)
				FinishConnect();
			if (state == NetworkStatus.Disconnecting && ending.HasValue) {
				NetworkDisconnection mode = ending.Value;
				ResetConnection();
				Broadcast("uLink_OnDisconnectedFromServer", mode);
			}
			while (isMessageQueueRunning && state == NetworkStatus.Connected && inbox.Count > 0)
				Process(inbox.Dequeue());
		}

		static void FinishConnect()
		{
			IGameWire game = Wire.Find(targetIp, targetPort) as IGameWire;
			NetworkPlayer assigned = NetworkPlayer.unassigned;
			NetworkConnectionError error = game == null ? NetworkConnectionError.ConnectionFailed : game.Accept(login, out assigned);
			if (error != NetworkConnectionError.NoError) {
				state = NetworkStatus.Disconnected;
				Print("failed to connect to " + target + ": " + error);
				Broadcast("uLink_OnFailedToConnect", error);
				return;
			}
			server = game;
			me = assigned;
			state = NetworkStatus.Connected;
			game.Joined(me);
			Broadcast("uLink_OnConnectedToServer", null);
		}

		static void Broadcast(string message, object value)
		{
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(GameObject))) {
				GameObject go = o as GameObject;
				if (go == null)
					continue;
				if (value == null)
					go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
				else
					go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		static void Process(byte[] message)
		{
			BitStream s = new BitStream(message);
			byte kind = s.Read<byte>();
			if (kind == Wire.Instantiate) {
				string prefabName = s.Read<string>();
				int id = s.Read<int>();
				NetworkPlayer owner = s.Read<NetworkPlayer>();
				Vector3 position = s.Read<Vector3>();
				Quaternion rotation = s.Read<Quaternion>();
				double timestamp = s.Read<double>();
				byte[] data = s.Read<byte[]>();
				GameObject prefab;
				if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null) {
					Print("no prefab registered as \"" + prefabName + "\"; network instantiation of view " + id + " dropped");
					return;
				}
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
				NetworkView view = go.GetComponent<NetworkView>();
				if (view == null) {
					Print("prefab \"" + prefabName + "\" has no uLink.NetworkView");
					return;
				}
				view.SetInstantiated(id, owner, data);
				go.SendMessage("uLink_OnNetworkInstantiate", new NetworkMessageInfo(NetworkPlayer.server, timestamp, view), SendMessageOptions.DontRequireReceiver);
			} else if (kind == Wire.Rpc) {
				int id = s.Read<int>();
				string name = s.Read<string>();
				NetworkPlayer sender = s.Read<NetworkPlayer>();
				double timestamp = s.Read<double>();
				byte[] args = s.Read<byte[]>();
				NetworkView view = NetworkView.Find(new NetworkViewID(id));
				if (view == null)
					Print("RPC " + name + " for unknown view " + id + " dropped");
				else
					view.Invoke(name, args, new NetworkMessageInfo(sender, timestamp, view));
			} else if (kind == Wire.State) {
				int id = s.Read<int>();
				double timestamp = s.Read<double>();
				byte[] data = s.Read<byte[]>();
				NetworkView view = NetworkView.Find(new NetworkViewID(id));
				if (view != null)
					view.Deserialize(data, new NetworkMessageInfo(NetworkPlayer.server, timestamp, view));
			}
		}
	}
}
