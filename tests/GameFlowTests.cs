/*
 * Plays the example's menus and games end to end through a Session's text commands (click, key,
 * type, wait, hold, drop), then checks the GUI controls it reports, the printed log and the
 * managers' state. Flow holds the command sequences the tests share, ToMissions first, and helpers
 * that find a control's position in the GUI list or the game server object that was started on a
 * port. Each test opens its own Session on a scene and works inside that using block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIns;
using UnityEngine;
using Xunit;
using GameState = GameManager.GameState;

namespace Tests
{
	/// <summary>The example's command sequences the tests share.</summary>
	static class Flow
	{
		/// <summary>Intro, Enter Name with the name the field holds, the missions.</summary>
		public static void ToMissions(Session s)
		{
			s.Do("key Escape", "click OK");
		}

		public static void Playground(Session s)
		{
			ToMissions(s);
			// The wait lets the Playground level load.
			s.Do("click Playground", "wait 0.1");
		}

		/// <summary>Joins the n-th listed host; returns the player's name.</summary>
		public static string Join(Session s, int n = 1)
		{
			ToMissions(s);
			// "Join #n" clicks the n-th Join button; the second wait lets the connection complete.
			s.Do("click Multiplayer", "wait 0.1", "click Join #" + n, "wait 1");
			return UserManager.PlayerName;
		}

		/// <summary>The position of the first GUI control holding the text, -1 without one.</summary>
		public static int Index(Session s, string text)
		{
			// Positions follow the order of the GUI list, so comparing two indexes tells which
			// control came first.
			return s.Gui.ToList().FindIndex(c => c.Contains(text));
		}

		/// <summary>The game server stand-in the menu scene started on that port.</summary>
		public static GameServerStandIn Server(int port)
		{
			FieldInfo field = typeof(Example.Scenes).GetField("gameServers", BindingFlags.NonPublic | BindingFlags.Static);
			// Single throws unless exactly one server uses that port.
			return ((List<GameServerStandIn>)field.GetValue(null)).Single(server => server.port == port);
		}
	}

	public class GameFlowTests
	{
		[Fact]
		public void ServerBrowserJoinsTheNearestHostAsAClient()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				s.Do("click Multiplayer", "wait 0.1");
				// The three hosts must be found and listed in order of rising ping, 20 then 60
				// then 90.
				int[] rows = { Flow.Index(s, "\"Example Deathmatch\""), Flow.Index(s, "\"Example Team Deathmatch\""), Flow.Index(s, "\"Offline Server\"") };
				int[] pings = { Flow.Index(s, "\"20\" style ServersInfoLabel"), Flow.Index(s, "\"60\" style"), Flow.Index(s, "\"90\" style") };
				Assert.True(rows[0] >= 0 && rows[0] < rows[1] && rows[1] < rows[2] && rows[0] < pings[0] && pings[0] < pings[1] && pings[1] < pings[2]);
				// The plain "Join" is the first listed host, the one with the lowest ping.
				s.Do("click Join");
				// The connecting dialog shows at once, before any wait.
				Assert.True(s.Shows("Label \"Connecting to Example Deathmatch...\"") && s.Shows("Button \"Cancel\""));
				s.Do("click Cancel", "wait 0.5");
				Assert.True(s.Shows("\"Offline Server\" style ServersInfoLabel"));
				// Cancelling leaves the game standalone, as before the join.
				Assert.True(GameManager.IsStandalone);
				s.Do("click Join", "wait 1");
				Assert.Equal("Deathmatch", Application.loadedLevelName);
				Assert.True(GameManager.IsClient && GameManager.Instance.IsInGame());
				Assert.True(s.Shows("[T] Chat") && s.Shows("style TimeLabel"));
				Assert.False(s.Shows("MenuBox"));
			}
			// Harmless mistake: the listed host whose server is not running.
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				// The short wait is enough for the failure to show.
				s.Do("click Multiplayer", "wait 0.1", "click Join #3", "wait 0.2");
				Assert.True(s.Shows("Label \"Error: Connection failed\""));
				s.Do("click OK");
				Assert.True(s.Shows("\"Offline Server\" style ServersInfoLabel"));
			}
		}

		[Fact]
		public void DeathmatchChatNamesRoundAndConnectionLost()
		{
			using (var s = new Session("menu")) {
				string me = Flow.Join(s);
				// Right after joining, the round's countdown shows 00:04.
				Assert.True(s.Shows("\"00:04\" style TimeLabel"));
				s.Do("key T", "type hello all", "key Return");
				// The chat line is printed once only.
				Assert.Single(s.Printed("chat from " + me + ": hello all"));
				Assert.True(s.Shows("] " + me + ": hello all\" style ChatEntryNormalLabel"));
				s.Do("key Escape");
				Assert.False(s.Shows("ChatEntryNormalLabel"));
				Assert.True(s.Shows("\"" + me + ": hello all\" style ChatEventNormalLabel"));
				// GameUI reads the same Escape before ChatGUI, so it opens the settings too.
				if (s.Shows("Exit to Main Menu"))
					s.Do("key Escape");
				// After five seconds the chat events have gone and the round time reads 00:5x.
				s.Do("wait 5", "key Tab");
				Assert.False(s.Shows("ChatEventNormalLabel"));
				Assert.True(s.Shows("\"00:5") && s.Shows("\"" + me + "\" style ScoreboardTopNameLabel"));
				// A minute later the round has ended and the results show.
				s.Do("wait 60");
				Assert.True(s.Shows("\"Kills\" style ResultsHeaderLabel") && s.Shows("\"" + me + "\" style ResultsTopPlayerLabel"));
				// Dropping the connection brings up Connection Lost.
				s.Do("drop");
				Assert.True(s.Shows("Label \"Connection Lost!\""));
				s.Do("click OK", "wait 0.5");
				Assert.True(s.Shows("Button \"Multiplayer\"") && GameManager.IsPreGame);
			}
		}

		[Fact]
		public void TeamModeSwitchTeamFinalScoresAndExitWithoutABox()
		{
			using (var s = new Session("menu")) {
				string me = "\"" + Flow.Join(s, 2) + "\"";
				Assert.True(s.Shows("Press [X] to switch team"));
				// The player starts between Delta and Gamma in the GUI order, so in Delta's list;
				// after X the player is listed after Gamma.
				Assert.True(Flow.Index(s, "\"Delta\"") < Flow.Index(s, me) && Flow.Index(s, me) < Flow.Index(s, "\"Gamma\""));
				s.Do("key X");
				Assert.True(Flow.Index(s, "\"Gamma\"") < Flow.Index(s, me));
				s.Do("wait 5", "key Tab");
				Assert.True(Flow.Index(s, "\"Gamma\" style ScoreboardTeamNameLabel") < Flow.Index(s, me + " style ScoreboardNameLabel"));
				s.Do("wait 60");
				// A round with no kills has no winner and a score of 0.
				Assert.True(s.Shows("\"No winner found!\" style ResultsLabel") && s.Shows("\"0\" style ResultsHeaderScoreLabel"));
				s.Do("key Escape", "click Exit to Main Menu");
				// For 20 frames after leaving, no disconnect message may appear.
				for (int frame = 0; frame < 20; frame++) {
					s.Do("wait 0.02");
					Assert.False(s.Shows("You were disconnected") || s.Shows("Connection Lost!"));
				}
				Assert.True(s.Shows("Button \"Multiplayer\"") && GameManager.IsStandalone);
			}
		}

		// Chat after Exit to Main Menu and a second game.
		[Fact]
		public void ChatWorksInASecondMultiplayerGame()
		{
			using (var s = new Session("menu")) {
				string me = Flow.Join(s);
				s.Do("key Escape", "click Exit to Main Menu", "wait 0.5");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				// The bool conversion of a Unity object is true only while the object exists and
				// is not destroyed.
				Assert.True(ChatGUI.Instance);
				s.Do("click Multiplayer", "wait 0.1", "click Join", "wait 1", "key T", "type once more", "key Return");
				Assert.True(s.Shows("] " + me + ": once more\" style ChatEntryNormalLabel"));
			}
		}

		[Fact]
		public void WithoutSteamMultiplayerIsDisabled()
		{
			using (new Session("menu")) {
				// UserManager reads Steam once a process: not in this test.
			}
			// The flag is saved and put back in the finally block, so later tests keep the value
			// they had.
			bool running = ManagedSteam.Steam.ClientRunning;
			ManagedSteam.Steam.ClientRunning = false;
			try {
				using (var s = new Session("menu")) {
					Flow.ToMissions(s);
					Assert.Contains("Button \"Multiplayer\" style MissionInfoThumbButton disabled", s.Gui);
					// The click on the disabled button does nothing; the second click is still
					// taken.
					s.Do("click Multiplayer", "click Follow us on Facebook");
					Assert.True(s.Shows("Label \"MULTIPLAYER\""));
					// The click on the disabled button is logged as having no enabled control.
					Assert.Single(s.Printed("[GUI] click: no enabled control \"Multiplayer\""));
					Assert.Empty(s.Printed("[Steam]"));
				}
			}
			finally {
				ManagedSteam.Steam.ClientRunning = running;
			}
		}

		[Fact]
		public void OneManagerOfEachAcrossLevelsAndTheCursorLocksInGame()
		{
			using (var s = new Session("menu")) {
				GameManager game = GameManager.Instance;
				ImpactEffectManager impacts = ImpactEffectManager.Instance;
				Flow.ToMissions(s);
				// The cursor is free in the menus, locked in the game and freed again while the
				// in-game menu is open.
				Assert.False(Screen.lockCursor);
				s.Do("click Playground", "wait 0.1");
				Assert.True(Screen.lockCursor);
				s.Do("key Escape");
				Assert.False(Screen.lockCursor);
				s.Do("key Escape");
				Assert.True(Screen.lockCursor);
				// Entering a level keeps the existing managers, one of each.
				Assert.Same(game, Assert.Single(Object.FindObjectsOfType(typeof(GameManager))));
				Assert.Same(impacts, Assert.Single(Object.FindObjectsOfType(typeof(ImpactEffectManager))));
				s.Do("key Escape", "click Exit to Main Menu", "wait 0.1");
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.False(Screen.lockCursor);
				Assert.Same(game, Assert.Single(Object.FindObjectsOfType(typeof(GameManager))));
				Assert.Same(impacts, Assert.Single(Object.FindObjectsOfType(typeof(ImpactEffectManager))));
			}
		}

		// ---- the rules these flows rest on ----

		// GameManager.Disconnect's results.
		[Fact]
		public void DisconnectResults()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				s.Do("click Multiplayer", "wait 0.1", "click Join");
				// Connecting: cancelled, OK (GameUI goes back to the list).
				Assert.Equal(GameManager.DisconnectResult.OK, GameManager.Instance.Disconnect(true));
				s.Do("wait 0.5");
				Assert.True(GameManager.IsStandalone && GameManager.IsPreGame);
				// The cancelled attempt never reported a connected player.
				Assert.Empty(s.Printed("connected as player"));
				// Connected: Queued, the disconnect message finishes it and exits.
				s.Do("click Cancel", "click Join", "wait 1");
				Assert.True(GameManager.IsClient && GameManager.Instance.IsInGame());
				// A live connection returns Queued and stays in the game until the disconnect
				// message arrives within the 0.5 s wait.
				Assert.Equal(GameManager.DisconnectResult.Queued, GameManager.Instance.Disconnect(true));
				Assert.True(GameManager.Instance.IsInGame());
				s.Do("wait 0.5");
				Assert.True(GameManager.IsStandalone && GameManager.IsPreGame);
				Assert.Equal("MainMenu", Application.loadedLevelName);
				// Single player: exits at once, OK.
				s.Do("click Playground", "wait 0.1");
				// Single player has no connection to close, so it returns OK.
				Assert.Equal(GameManager.DisconnectResult.OK, GameManager.Instance.Disconnect(true));
				s.Do("wait 0.1");
				Assert.True(GameManager.IsPreGame && s.Shows("Button \"Playground\""));
			}
		}

		// Spawn refusal.
		[Fact]
		public void SpawnIsRefusedWhileAliveWhileNotPlayingAndWithoutAMatchingPoint()
		{
			using (var s = new Session("menu")) {
				Flow.Playground(s);
				GameManager game = GameManager.Instance;
				MarineController me = MarineController.LocalController;
				// A controller with no live marine may spawn; Space spawns one, after which it may
				// not.
				Assert.True(game.CanSpawnMarineForController(me));
				s.Do("key Space");
				Assert.True(me.IsAlive);
				Assert.False(game.CanSpawnMarineForController(me));

				var points = (RespawnPoint[])Object.FindObjectsOfType(typeof(RespawnPoint));
				foreach (RespawnPoint point in points)
					point.teamIndex = 0; // a team-only point; the controller has no team (-1)
				// With every point set to team 0, no point fits the controller, so no marine
				// spawns.
				Assert.Null(game.AuthSpawnMarine(me));
				// Assumes at least two respawn points; setting points[1] to -1 makes it the only
				// one that fits, so the marine appears there.
				points[1].teamIndex = -1;
				Assert.Equal(points[1].transform.position, game.AuthSpawnMarine(me).transform.position);
			}
			// Not playing: a deathmatch round's countdown.
			using (var s = new Session("menu")) {
				Flow.Join(s);
				MarineController me = MarineController.LocalController;
				// No spawning during the round's countdown; five seconds later it is allowed.
				Assert.False(GameManager.Instance.CanSpawnMarineForController(me));
				s.Do("wait 5");
				Assert.True(GameManager.Instance.CanSpawnMarineForController(me));
			}
		}

		// Kill crediting.
		[Fact]
		public void KillsAreCreditedToTheKillerButNotForASelfKill()
		{
			using (var s = new Session("menu")) {
				Flow.Playground(s);
				s.Do("key Space");
				MarineController me = MarineController.LocalController;
				var other = (MarineController)Object.Instantiate(GameManager.Instance.controllerPrefab);
				// The killer gets one kill.
				GameManager.Instance.AuthMarineKilled(me.Marine, other);
				Assert.Equal(1, other.Kills);
				// K kills the player's own marine: the self-kill credits nobody, so both counts
				// stay as they were.
				s.Do("key K");
				Assert.False(me.IsAlive);
				Assert.Equal(0, me.Kills);
				Assert.Equal(1, other.Kills);
			}
		}

		// ControllersSortedByKills through the table GameModeDeathmatch keeps.
		[Fact]
		public void ScoreboardListsMostKillsFirstAfterKillsChange()
		{
			using (var s = new Session("menu")) {
				string me = Flow.Join(s);
				GameServerStandIn server = Flow.Server(Example.MenuScene.DeathmatchPort);
				// The bot joins the same server, so the scoreboard lists it beside the player.
				uLink.NetworkPlayer botPlayer = server.AddBot("Bot");
				s.Do("wait 5", "key Tab");
				MarineController bot = botPlayer.GetMarineController();
				Assert.True(s.Shows("\"" + me + "\" style ScoreboardTopNameLabel") && s.Shows("\"Bot\" style ScoreboardNameLabel"));
				// Two kills put the bot at the top; three kills for the player put the player back
				// above it.
				server.SendRPC(bot.networkView.viewID, "RPC_ClientSetKills", 2);
				s.Do("wait 0.1");
				Assert.True(s.Shows("\"Bot\" style ScoreboardTopNameLabel") && s.Shows("\"2\" style ScoreboardTopScoreLabel"));
				server.SendRPC(MarineController.LocalController.networkView.viewID, "RPC_ClientSetKills", 3);
				s.Do("wait 0.1");
				Assert.True(s.Shows("\"" + me + "\" style ScoreboardTopNameLabel") && s.Shows("\"3\" style ScoreboardTopScoreLabel"));
			}
		}

		// The game state's flow and its events.
		[Fact]
		public void StateChangesRaiseBeforeThenChangedThroughAGame()
		{
			using (var s = new Session("menu")) {
				var seen = new List<string>();
				// Adds "(already changed)" when IsPreGame or IsRunningGame already reflect the new
				// state, so the expected list proves that the before event fires while the old
				// state still holds.
				GameManager.Instance.BeforeGameStateChanged += (from, to) => seen.Add("before " + from + ">" + to
					+ (GameManager.IsPreGame == (from == GameState.None) && GameManager.IsRunningGame == (from == GameState.RunningGame) ? "" : " (already changed)"));
				GameManager.Instance.GameStateChanged += (from, to) => seen.Add("changed " + from + ">" + to);
				Flow.Playground(s);
				s.Do("key Escape", "click Exit to Main Menu", "wait 0.1");
				Assert.Equal(new[] {
					"before None>LoadingGame", "changed None>LoadingGame",
					"before LoadingGame>RunningGame", "changed LoadingGame>RunningGame",
					"before RunningGame>ExitingGame", "changed RunningGame>ExitingGame",
					"before ExitingGame>None", "changed ExitingGame>None",
				}, seen);
			}
		}
	}
}
