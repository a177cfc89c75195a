// Replacement for the uLink networking library (uLink): MasterServer (host lists from the master server at
// ipAddress:port, and LAN discovery of the game servers on a port), HostData and LocalHostData.
using System.Collections.Generic;
using UnityEngine;

namespace uLink
{
	public class HostData
	{
		public string gameType;
		public string ip;
		public int port;
		public int ping;
	}

	public class LocalHostData : HostData
	{
		public string gameName;
		public string gameLevel;
		public int connectedPlayers;
		public int playerLimit;
	}

	public static class MasterServer
	{
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;

		class Poll
		{
			public string gameType;
			public int port; // LAN discovery: the game servers' port
			public float lastRequest = float.NegativeInfinity;
			public bool pending;
			public HostData[] hosts = new HostData[0];
		}

		static Poll master = new Poll();
		static Poll local = new Poll();

		/// <summary>
		/// The last host list the master server sent for that game type (empty until its first answer); asks it
		/// again when requestInterval seconds have passed since the last request. The answer comes on the next frame.
		/// </summary>
		public static HostData[] PollAndRequestHostList(string gameType, float requestInterval)
		{
			return Request(master, gameType, 0, requestInterval);
		}

		/// <summary>
		/// As PollAndRequestHostList, from the game servers listening on remotePort (the LAN). Its entries are
		/// LocalHostData, in an array of HostData (as the caller sorts it as such, which .NET refuses on an array of
		/// a derived type).
		/// </summary>
		public static HostData[] PollAndDiscoverLocalHosts(string gameType, int remotePort, float discoverInterval)
		{
			return Request(local, gameType, remotePort, discoverInterval);
		}

		static HostData[] Request(Poll poll, string type, int remotePort, float interval)
		{
			if (poll.gameType != type || poll.port != remotePort) {
				poll.gameType = type;
				poll.port = remotePort;
				poll.hosts = new HostData[0];
				poll.lastRequest = float.NegativeInfinity;
			}
			if (!poll.pending && Time.time - poll.lastRequest >= interval) {
				poll.pending = true;
				poll.lastRequest = Time.time;
				Network.EnsurePump();
			}
			return poll.hosts;
		}

		internal static void HostReset()
		{
			master = new Poll();
			local = new Poll();
		}

		internal static void Pump()
		{
			if (master.pending) {
				master.pending = false;
				IMasterWire wire = Wire.Find(ipAddress, port) as IMasterWire;
				if (wire == null)
					Network.Print("master server " + Wire.Key(ipAddress, port) + " unreachable");
				else
					master.hosts = ReadList(new BitStream(wire.RequestHostList(master.gameType)));
			}
			if (local.pending) {
				local.pending = false;
				List<HostData> found = new List<HostData>();
				foreach (var pair in Wire.All()) {
					IGameWire game = pair.Value as IGameWire;
					byte[] entry = game != null && pair.Key.EndsWith(":" + local.port) ? game.Discover(local.gameType) : null;
					if (entry != null)
						found.Add(Wire.ReadHostEntry(new BitStream(entry)));
				}
				local.hosts = found.ToArray();
			}
		}

		static HostData[] ReadList(BitStream s)
		{
			HostData[] hosts = new HostData[s.Read<int>()];
			for (int i = 0; i < hosts.Length; i++)
				hosts[i] = Wire.ReadHostEntry(s);
			return hosts;
		}
	}
}
