// Scene `lobby`: LobbyGUI and SimpleConsole, with the lobby server stand-in (account "test12", password "t")
// and a game server registered with it.
using UnityEngine;

namespace Example
{
	public static class LobbyScene
	{
		public const string Level = "Lobby";
		public const int LobbyPort = 23000, GameServerPort = 7201;

		/// <summary>Builds the scene and loads its level; silent: the lobby server leaves logins unanswered
		/// (so that LobbyClient's 20 s login timeout shows).</summary>
		public static void Build(bool silent = false)
		{
			StandIns.LobbyServerStandIn lobby = Scenes.StartLobbyServer(LobbyPort);
			lobby.AddAccount("test12", "t");
			lobby.AnswersLogins = !silent;
			Scenes.StartGameServer(GameServerPort, MenuScene.Deathmatch, false);
			lobby.RegisterServer(Scenes.LocalHost, GameServerPort);
			GameLobby.LobbyClient.lobbyHost = Scenes.LocalHost;
			GameLobby.LobbyClient.lobbyPort = LobbyPort;
			Host.RegisterLevel(Level, BuildLevel);
			Application.LoadLevel(Level);
		}

		static void BuildLevel()
		{
			Scenes.MainCamera("LobbyCamera", 0, 1, -10);
			Scenes.Obj("LobbyGUI").AddComponent<LobbyGUI>();
			Scenes.Obj("SimpleConsole").AddComponent<SimpleConsole>();
		}
	}
}
