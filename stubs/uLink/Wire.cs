// Replacement for the uLink networking library (uLink): the in-process transport (the stand-in's own, internal).
// Servers listen in a static registry by "ip:port"; every message is a byte[] made by BitStream.
using System.Collections.Generic;
using UnityEngine;

namespace uLink
{
	/// <summary>A game server on the wire (implemented by StandIns.GameServerStandIn).</summary>
	internal interface IGameWire
	{
		/// <summary>A client asks to join with its login data; NoError gives it its player.</summary>
		NetworkConnectionError Accept(string[] loginData, out NetworkPlayer player);
		/// <summary>The accepted client is connected: the server sends it what it needs.</summary>
		void Joined(NetworkPlayer player);
		void Receive(NetworkPlayer from, byte[] message);
		void Left(NetworkPlayer player);
		/// <summary>Once a frame, before the client reads its messages.</summary>
		void Step();
		/// <summary>LAN discovery: the host's entry (Wire.HostEntry) or null when not of that game type.</summary>
		byte[] Discover(string gameType);
	}

	/// <summary>A master server on the wire (implemented by StandIns.MasterServerStandIn).</summary>
	internal interface IMasterWire
	{
		/// <summary>The hosts of that game type: an int count, then the entries (Wire.HostEntry).</summary>
		byte[] RequestHostList(string gameType);
	}

	internal static class Wire
	{
		// Server-to-client message kinds (first byte).
		internal const byte Instantiate = 1, Rpc = 2, State = 3;

		static readonly Dictionary<string, object> listeners = new Dictionary<string, object>();

		internal static string Key(string ip, int port)
		{
			return (ip == "localhost" ? "127.0.0.1" : ip) + ":" + port;
		}

		internal static void Listen(string ip, int port, object server)
		{
			listeners[Key(ip, port)] = server;
			Network.EnsurePump();
		}

		internal static void Unlisten(object server)
		{
			foreach (var pair in new List<KeyValuePair<string, object>>(listeners))
				if (pair.Value == server)
					listeners.Remove(pair.Key);
		}

		internal static object Find(string ip, int port)
		{
			object server;
			listeners.TryGetValue(Key(ip, port), out server);
			return server;
		}

		internal static List<KeyValuePair<string, object>> All()
		{
			return new List<KeyValuePair<string, object>>(listeners);
		}

		internal static double Now
		{
			get { return Time.time; }
		}

		// ---- message builders, used by the server stand-ins ----

		internal static byte[] InstantiateMessage(string prefab, int viewID, NetworkPlayer owner, Vector3 position, Quaternion rotation, object[] initialData)
		{
			BitStream s = new BitStream();
			s.Write<byte>(Instantiate);
			s.Write<string>(prefab);
			s.Write<int>(viewID);
			s.Write<NetworkPlayer>(owner);
			s.Write<Vector3>(position);
			s.Write<Quaternion>(rotation);
			s.Write<double>(Now);
			s.Write<byte[]>(BitStream.Encode(initialData));
			return s.GetDataByteArray();
		}

		internal static byte[] RpcMessage(int viewID, string name, object[] args)
		{
			BitStream s = new BitStream();
			s.Write<byte>(Rpc);
			s.Write<int>(viewID);
			s.Write<string>(name);
			s.Write<NetworkPlayer>(NetworkPlayer.server);
			s.Write<double>(Now);
			s.Write<byte[]>(BitStream.Encode(args));
			return s.GetDataByteArray();
		}

		internal static byte[] StateMessage(int viewID, object[] values)
		{
			BitStream s = new BitStream();
			s.Write<byte>(State);
			s.Write<int>(viewID);
			s.Write<double>(Now);
			s.Write<byte[]>(BitStream.Encode(values));
			return s.GetDataByteArray();
		}

		/// <summary>
		/// A client's RPC: view, name, mode, target, reliable, then the arguments (byte[]).
		/// </summary>
		internal class ClientRpc
		{
			public int viewID;
			public string name;
			public RPCMode mode;
			public NetworkPlayer target;
			public bool reliable;
			public byte[] args;

			internal static byte[] Make(int viewID, string name, RPCMode mode, NetworkPlayer target, bool reliable, object[] args)
			{
				BitStream s = new BitStream();
				s.Write<int>(viewID);
				s.Write<string>(name);
				s.Write<RPCMode>(mode);
				s.Write<NetworkPlayer>(target);
				s.Write<bool>(reliable);
				s.Write<byte[]>(BitStream.Encode(args));
				return s.GetDataByteArray();
			}

			internal static ClientRpc Read(byte[] message)
			{
				BitStream s = new BitStream(message);
				return new ClientRpc {
					viewID = s.Read<int>(), name = s.Read<string>(), mode = s.Read<RPCMode>(),
					target = s.Read<NetworkPlayer>(), reliable = s.Read<bool>(), args = s.Read<byte[]>(),
				};
			}
		}

		/// <summary>One host of a host list.</summary>
		internal static void HostEntry(BitStream s, string gameType, string gameName, string level, int players, int limit, string ip, int port, int ping)
		{
			s.Write<string>(gameType);
			s.Write<string>(gameName);
			s.Write<string>(level);
			s.Write<int>(players);
			s.Write<int>(limit);
			s.Write<string>(ip);
			s.Write<int>(port);
			s.Write<int>(ping);
		}

		internal static LocalHostData ReadHostEntry(BitStream s)
		{
			LocalHostData host = new LocalHostData();
			host.gameType = s.Read<string>();
			host.gameName = s.Read<string>();
			host.gameLevel = s.Read<string>();
			host.connectedPlayers = s.Read<int>();
			host.playerLimit = s.Read<int>();
			host.ip = s.Read<string>();
			host.port = s.Read<int>();
			host.ping = s.Read<int>();
			return host;
		}
	}
}
