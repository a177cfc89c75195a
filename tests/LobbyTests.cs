/*
 * Drives the `lobby` scene through Session commands and checks the GUI text and uLobby/uLink state
 * that results: lobby connect, login with a wrong and then a right password, failed connects, a
 * login timeout, and joining a listed game server. Each test opens its own Session, clicks, types
 * and waits, then asserts on what the GUI shows or what was printed.
 */
using System.Linq;
using Xunit;

namespace Tests
{
	public class LobbyTests
	{
		// The lobby's address is a setting the example points at 127.0.0.1.
		[Fact]
		public void ClientConnectsLogsInAndOutAndAWrongPasswordFails()
		{
			using (var s = new Session("lobby")) {
				Assert.Equal("127.0.0.1", GameLobby.LobbyClient.lobbyHost);
				s.Do("click Client");
				Assert.True(s.Shows("Client: Connected to Lobby!"));

				// The password field is clicked before typing so the text goes there; the account
				// field keeps its preset name and the password shows one asterisk per typed
				// character.
				s.Do("click PasswordField", "type wrong");
				Assert.True(s.Shows("TextField \"test12\""));
				Assert.True(s.Shows("PasswordField \"*****\""));
				// The short wait lets the lobby reply before the GUI is read; the Login button
				// coming back shows the form can be used again.
				s.Do("click Login", "wait 0.1");
				Assert.True(s.Shows("Client: Login failed: WrongPassword"));
				Assert.True(s.Shows("Button \"Login\""));

				// A second attempt in the same session succeeds, so a failed login leaves the
				// client connected and able to retry.
				s.Do("click PasswordField", "type t", "click Login", "wait 0.1");
				Assert.True(s.Shows("Client: Account logged in: test12 (id 1)"));
				s.Do("click Logout", "wait 0.1");
				Assert.True(s.Shows("Client: Account logged out: test12"));
				Assert.False(uLobby.AccountManager.isLoggedIn);
				Assert.True(s.Shows("Button \"Login\""));
			}
		}

		// A failed connect leaves nothing subscribed, so the next try reports once
		[Fact]
		public void EachFailedLobbyConnectIsReportedOnce()
		{
			using (var s = new Session("lobby")) {
				// Port 1 makes both connects fail; a handler left subscribed by the first try
				// would report twice on the retry, giving three failure lines instead of two.
				GameLobby.LobbyClient.lobbyPort = 1;
				s.Do("click Client", "wait 0.1", "click Client", "wait 0.1");
				Assert.Equal(2, s.Gui.Count(c => c.Contains("Client: Failed to connect to Lobby!")));
				Assert.True(s.Shows("Button \"Client\""));
			}
		}

		// No answer: the login times out after 20 s
		[Fact]
		public void UnansweredLoginTimesOutAfterTwentySeconds()
		{
			using (var s = new Session("lobby", "silent")) {
				// 19.8 s is just under the timeout and 0.4 s more passes it, so the failure must
				// land between 19.8 and 20.2 s.
				s.Do("click Client", "click Login", "wait 19.8");
				Assert.True(s.Shows("Logging in..."));
				Assert.False(s.Shows("Login failed"));
				s.Do("wait 0.4");
				Assert.True(s.Shows("Client: Login failed: LoginTimeout"));
				Assert.True(s.Shows("Button \"Login\""));
			}
		}

		[Fact]
		public void LoggedInJoinsAListedServerAndLosingTheLobbyClosesIt()
		{
			using (var s = new Session("lobby")) {
				s.Do("click Client", "click Login", "wait 0.1");
				Assert.True(s.Shows("Label \"127.0.0.1\""));
				Assert.True(s.Shows("Button \"Join\""));

				s.Do("click Join", "wait 0.2");
				Assert.True(s.Shows("GameClient: Connecting to: 127.0.0.1:7201"));
				Assert.Single(s.Printed("[GameServer 127.0.0.1:7201] test12 connected as player"));
				Assert.True(uLink.Network.isClient);
				Assert.True(s.Shows("Connected..."));

				// Cutting the lobby connection also ends the game client's connection.
				s.Do("drop lobby", "wait 0.1");
				Assert.True(s.Shows("Client: Disconnected!"));
				Assert.True(s.Shows("GameClient: Disconnected from game server"));
				Assert.False(uLink.Network.isClient);
				Assert.True(s.Shows("Button \"Client\""));
			}
		}

		// The 20 s login timer is not cancelled, so a reply must make it do nothing
		[Fact]
		public void LoginTimeoutDoesNothingOnceAReplyCame()
		{
			using (var s = new Session("lobby")) {
				// 20.5 s passes the timer after the reply arrived; staying logged in with no
				// LoginTimeout shows the late timer is ignored.
				s.Do("click Client", "click Login", "wait 20.5");
				Assert.False(s.Shows("LoginTimeout"));
				Assert.True(uLobby.AccountManager.isLoggedIn);
				Assert.True(s.Shows("Button \"Logout\""));
			}
		}
	}
}
