// Replacement for uLobby's server registry: the game servers registered with the lobby this client
// is connected to (StandIns.LobbyServerStandIn.RegisterServer).
using System.Collections.Generic;

namespace uLobby
{
	public class ServerInfo
	{
		public readonly string host;
		public readonly int port;

		internal ServerInfo(string host, int port)
		{
			this.host = host;
			this.port = port;
		}
	}

	public static class ServerRegistry
	{
		/// <summary>Empty while not connected to a lobby.</summary>
		public static IEnumerable<ServerInfo> GetServers()
		{
			return Lobby.Servers();
		}
	}
}
