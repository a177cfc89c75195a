// Stand-in for the uLink master server (in process, no sockets): holds the hosts registered with it and answers
// uLink.MasterServer's host list requests through uLink's in-process transport.
using System.Collections.Generic;
using uLink;

namespace StandIns
{
	public class MasterServerStandIn : StandIn, IMasterWire
	{
		class Host
		{
			public string gameType, gameName, level, ip;
			public int players, limit, port, ping;
		}

		readonly string ip;
		readonly int port;
		readonly List<Host> hosts = new List<Host>();

		MasterServerStandIn(string ip, int port)
		{
			this.ip = ip;
			this.port = port;
		}

		string Who
		{
			get { return "MasterServer " + ip + ":" + port; }
		}

		/// <summary>Starts a master server listening on ip:port (uLink.MasterServer.ipAddress / port).</summary>
		public static MasterServerStandIn Start(string ip, int port)
		{
			MasterServerStandIn server = new MasterServerStandIn(ip, port);
			Wire.Listen(ip, port, server);
			Register(server);
			Log(server.Who, "listening");
			return server;
		}

		/// <summary>Lists a host (a game server need not run there; joining it then fails).</summary>
		public MasterServerStandIn RegisterHost(string gameType, string gameName, string level, int players, int limit, string ip, int port, int ping)
		{
			hosts.Add(new Host { gameType = gameType, gameName = gameName, level = level, players = players, limit = limit, ip = ip, port = port, ping = ping });
			Log(Who, "registered host \"" + gameName + "\" (" + gameType + ", " + level + ") at " + ip + ":" + port);
			return this;
		}

		public override void Stop()
		{
			Wire.Unlisten(this);
			Unregister(this);
			Log(Who, "stopped");
		}

		byte[] IMasterWire.RequestHostList(string gameType)
		{
			List<Host> found = hosts.FindAll(h => h.gameType == gameType);
			BitStream s = new BitStream();
			s.Write<int>(found.Count);
			foreach (Host h in found)
				Wire.HostEntry(s, h.gameType, h.gameName, h.level, h.players, h.limit, h.ip, h.port, h.ping);
			Log(Who, "host list for " + gameType + ": " + found.Count + " host(s)");
			return s.GetDataByteArray();
		}
	}
}
