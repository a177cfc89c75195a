// Stand-in servers (the stand-in's own): the registry of the in-process server stand-ins (master, game and
// lobby servers), so that a host or a test can stop every one of them at once.
using System.Collections.Generic;

namespace StandIns
{
	/// <summary>
	/// Base of every server stand-in. A server calls Register(this) when it starts and Unregister(this)
	/// when it stops; StopAll stops every registered one.
	/// </summary>
	public abstract class StandIn
	{
		static readonly List<StandIn> running = new List<StandIn>();

		/// <summary>Stops this server: it stops listening and drops its clients.</summary>
		public abstract void Stop();

		protected static void Register(StandIn server)
		{
			if (!running.Contains(server))
				running.Add(server);
		}

		protected static void Unregister(StandIn server)
		{
			running.Remove(server);
		}

		/// <summary>Prints one line through UnityEngine.Host.Output, prefixed "[who] ".</summary>
		protected static void Log(string who, string line)
		{
			UnityEngine.Host.Output("[" + who + "] " + line);
		}

		/// <summary>Stops every running server stand-in and resets the uLink and uLobby clients and the store (tests call it between cases).</summary>
		public static void StopAll()
		{
			foreach (StandIn server in running.ToArray())
				server.Stop();
			running.Clear();
			uLink.Network.HostReset();
			uLobby.Lobby.HostReset();
			GameDatabaseStandIn.Clear();
		}
	}
}
