/*
 * Exercises the game's own code paths (player accounts stored in the game database, BitStream
 * codecs for Marine's nested types, owner-move replay and proxy smoothing, log formatting, user
 * settings) inside a scripted Session, so each test drives commands through s.Do and then reads
 * the game's state back. Private fields and nested types are reached by reflection through the
 * Get, Set, Write and Read helpers, because the tests only know those types at runtime.
 * AccountReader is the asynchronous half of the account tests: it is created after a lobby login
 * and reads the account once the frames advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using StandIns;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Reads a player account back in a coroutine, as the game would.</summary>
	public class AccountReader : MonoBehaviour
	{
		/// <summary>
		/// Set by LoggedInReader before Start runs; the request is keyed by this account.
		/// </summary>
		public uLobby.IAccount account;
		public PlayerAccount result;
		/// <summary>
		/// Holds whatever GetValue threw, so a failed read is checked by the test instead of ending
		/// the coroutine.
		/// </summary>
		public Exception error;

		/// <summary>
		/// Runs as a coroutine: yielding the request suspends it until the read completes, so
		/// result or error is only set after later frames.
		/// </summary>
		IEnumerator Start()
		{
			uGameDB.GetRequest request = PlayerAccount.GetPlayerAccount(account);
			yield return request;
			try { result = request.GetValue<PlayerAccount>(); } catch (Exception e) { error = e; }
		}
	}

	public class CallTests
	{
		/// <summary>
		/// Public and non-public, instance and static, so the helpers can reach private fields and
		/// nested types of game classes.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }
		static void Set(object o, string field, object value) { o.GetType().GetField(field, Any).SetValue(o, value); }

		static object Write(uLink.BitStream s, Type t, object v)
		{
			// The value's type is only known at runtime, so the generic Write is closed over t by
			// reflection; the empty array fills the method's second parameter.
			return typeof(uLink.BitStream).GetMethod("Write").MakeGenericMethod(t).Invoke(s, new[] { v, new object[0] });
		}

		static object Read(uLink.BitStream s, Type t)
		{
			// Same as Write: the generic Read is closed over t, and the single empty array fills
			// its only parameter.
			return typeof(uLink.BitStream).GetMethod("Read").MakeGenericMethod(t).Invoke(s, new object[] { new object[0] });
		}

		static AccountReader LoggedInReader(Session s)
		{
			// The wait lets the lobby's login reply arrive on a later frame; loggedInAccount is
			// null until then.
			s.Do("click Client", "click Login", "wait 0.1");
			AccountReader reader = new GameObject("Reader").AddComponent<AccountReader>();
			reader.account = uLobby.AccountManager.loggedInAccount;
			return reader;
		}

		[Fact]
		public void PlayerAccountCommitsItsRankAndReadsItBack()
		{
			using (var s = new Session("lobby")) {
				AccountReader reader = LoggedInReader(s);
				new PlayerAccount(reader.account, 7).Commit();
				// The commit is checked straight away in the database under the logged-in
				// account's key, before the reader's coroutine has a chance to finish.
				Assert.Equal("{\"rank\":7}", GameDatabaseStandIn.Read("player-account", "1"));
				// Gives the reader's request frames to complete, so result and error are set by
				// now.
				s.Do("wait 0.1");
				Assert.Null(reader.error);
				Assert.Equal(7, reader.result.Rank);
			}
		}

		[Fact]
		public void PlayerAndMarineMovesRoundTripThroughTheBitStream()
		{
			using (var s = new Session("leaks")) {
				new GameObject("Marine").AddComponent<Marine>(); // registers the marine's codecs
				Type inputType = typeof(Marine).GetNestedType("PlayerInput", Any), stateType = typeof(Marine).GetNestedType("State", Any),
					moveType = typeof(Marine).GetNestedType("Move", Any);
				object input = Activator.CreateInstance(inputType);
				Set(input, "forward", true);
				Set(input, "right", true);
				object state = Activator.CreateInstance(stateType);
				Set(state, "position", new Vector3(1.5f, -2, 3.25f));
				Set(state, "velocity", new Vector3(0, -9.5f, 4));
				Set(state, "yaw", 271.5f);
				Set(state, "pitch", -0.25f);
				// Arguments are tick 42, 0.05, then the input and state built above.
				object move = Activator.CreateInstance(moveType, 42, 0.05f, input, state);

				var stream = new uLink.BitStream();
				// A Player and a Move go into one stream back to back, so each codec must read
				// exactly the bytes it wrote.
				Write(stream, typeof(Player), new Player("Annie"));
				Write(stream, moveType, move);
				var back = new uLink.BitStream(stream.GetDataByteArray());
				Assert.Equal("Annie", ((Player)Read(back, typeof(Player))).name);
				object moved = Read(back, moveType);
				// Zero bytes left proves both reads consumed the whole stream, with no bytes
				// missing or left over.
				Assert.Equal(0, back.bytesRemaining);

				Assert.Equal(42, Get(moved, "tick"));
				object inputBack = Get(moved, "input"), stateBack = Get(moved, "state");
				// Only forward and right were set, so backward and left must come back false.
				Assert.Equal(new object[] { true, false, false, true },
					new[] { "forward", "backward", "left", "right" }.Select(f => Get(inputBack, f)));
				Assert.Equal(new Vector3(1.5f, -2, 3.25f), Get(stateBack, "position"));
				Assert.Equal(new Vector3(0, -9.5f, 4), Get(stateBack, "velocity"));
				Assert.Equal(271.5f, Get(stateBack, "yaw"));
				Assert.Equal(-0.25f, Get(stateBack, "pitch"));
			}
		}

		[Fact]
		public void MarineReplaysServerCorrectionsAndSmoothsProxies()
		{
			using (var s = new Session("menu")) {
				// The long wait gives the join time to finish before the server's side is played
				// by hand.
				s.Do("key Escape", "click OK", "click Multiplayer", "wait 0.5", "click Join", "wait 5.5");
				// The server's side, played here: spawn the client's marine and possess it.
				var server = ((List<GameServerStandIn>)typeof(Example.Scenes).GetField("gameServers", Any).GetValue(null))
					.First(g => g.port == Example.MenuScene.DeathmatchPort);
				uLink.Network.RegisterPrefab("Marine", GameManager.Instance.marinePrefab.gameObject);
				// The local player's own controller is the one whose network view is mine.
				MarineController controller = UnityEngine.Object.FindObjectsOfType(typeof(MarineController)).Cast<MarineController>().First(c => c.networkView.isMine);
				uLink.NetworkViewID view = server.Instantiate("Marine", uLink.Network.player, new Vector3(0, 1, 0), Quaternion.identity);
				s.Do("wait 0.1");
				server.SendRPC(controller.networkView.viewID, "RPC_ClientPossessMarine", view);
				s.Do("wait 0.1", "hold W", "wait 0.3", "release W", "wait 0.5");
				Marine marine = Marine.LocalMarine;
				Assert.NotNull(marine);
				Vector3 walked = marine.transform.position;
				// Spawned at z 0, so walking forward for 0.3 s must carry the marine past z 1.
				Assert.True(walked.z > 1);
				// The owner's moves must have been sent on the marine's view.
				Assert.NotEmpty(s.Printed("SteamUser sends MOV on view " + view.id));

				// ADJ: an early move was off by 2 in x; the later moves replay from there.
				var moves = (IList)Get(marine, "ownerMoves");
				// Moves that are still kept are in the list; index 5 is an early one, so later
				// moves exist to replay.
				object early = moves[5], earlyState = Get(early, "state");
				server.SendRPC(view, "ADJ", (int)Get(early, "tick"), (Vector3)Get(earlyState, "position") + new Vector3(2, 0, 0),
					(Vector3)Get(earlyState, "velocity"));
				s.Do("wait 0.1");
				// Replaying the same inputs from a state shifted 2 in x moves the end point by
				// exactly 2 in x and leaves z as it was, to 3 decimals.
				Assert.Equal(walked.x + 2, marine.transform.position.x, 3);
				Assert.Equal(walked.z, marine.transform.position.z, 3);

				// ACK: acknowledged moves are dropped, and a correction of an acknowledged tick is ignored.
				int acked = (int)Get(moves[moves.Count - 1], "tick");
				server.SendRPC(view, "ACK", acked);
				s.Do("wait 0.02");
				// Passes on an empty list as well; any move left must be newer than the
				// acknowledged tick.
				Assert.All(moves.Cast<object>(), m => Assert.True((int)Get(m, "tick") > acked));
				server.SendRPC(view, "ADJ", acked, new Vector3(0, 1, -5), Vector3.zero);
				s.Do("wait 0.1");
				// The correction at the acknowledged tick would have pulled x back, so x still
				// being walked.x + 2 shows it was ignored.
				Assert.Equal(walked.x + 2, marine.transform.position.x, 3);

				// Proxies: another player's marine, hidden until its states come.
				uLink.NetworkViewID proxyView = server.Instantiate("Marine", server.AddBot("Bot"), Vector3.zero, Quaternion.identity);
				s.Do("wait 0.02");
				Marine proxy = Marine.AllMarines.First(m => m.networkView.isProxy);
				Assert.Equal(new Vector3(10000, 10000, 10000), proxy.transform.position);
				// Ticks are 0.05 s long, so this is the current tick.
				int tick = (int)(Time.time / 0.05f);
				var xs = new List<float>();
				// The key picks the proxy smoothing mode. Eight states follow, two ticks apart,
				// each at x = tick * 0.1, so x grows 0.2 per 0.1 s, matching the 2 m/s velocity
				// sent. Five 0.02 s frames are sampled after each state, and the x of the last
				// state is returned.
				Func<string, float> stream = key => {
					s.Do("key " + key);
					xs.Clear();
					for (int k = 0; k < 8; k++) {
						tick += 2; // a state every 0.1 s, moving 2 m/s along x
						server.SendState(proxyView, tick, new Vector3(tick * 0.1f, 1, 5), new Vector3(2, 0, 0), 90f, 0f);
						for (int f = 0; f < 5; f++) {
							s.Do("wait 0.02");
							xs.Add(proxy.transform.position.x);
						}
					}
					return tick * 0.1f;
				};
				// Off: at the newest state, at once.
				float newest = stream("F7");
				Assert.Equal(newest, proxy.transform.position.x, 4);
				Assert.Equal(new Vector3(newest, 1, 5), proxy.transform.position);
				// Standard: interpolated between states, moving every frame, behind the newest.
				newest = stream("F8");
				// Interpolation lags the newest state, by 0.1 to 0.6 m here.
				Assert.InRange(newest - proxy.transform.position.x, 0.1f, 0.6f);
				// Every one of the 40 samples must be larger than the one before, so the proxy
				// moves on each frame.
				Assert.True(xs.Zip(xs.Skip(1), (a, b) => b > a).All(x => x));
				// EPIC: projected on from the newest state by its velocity, ahead of it between states.
				newest = stream("F9");
				// Projection by the velocity runs ahead of the newest state, by 0.05 to 0.4 m
				// here.
				Assert.InRange(proxy.transform.position.x - newest, 0.05f, 0.4f);
			}
		}

		[Fact]
		public void UtilsLogsCarryTheTimeStamp()
		{
			using (var s = new Session("leaks")) {
				// After one second the time stamp is non-zero.
				s.Do("wait 1");
				Utils.Log("one");
				Utils.LogWarning("two");
				Utils.LogError("three");
				Utils.LogServer("four");
				float t = Time.timeSinceLevelLoad;
				// The four calls above are the last four lines written.
				var lines = s.Lines.Skip(s.Lines.Count - 4).ToList();
				string[] kinds = { "[Log] ", "[Warning] ", "[Error] ", "[Log] SERVER " }, texts = { "one", "two", "three", "four" };
				for (int i = 0; i < 4; i++) {
					// Each line is its kind prefix, a date and time, then "(t: " and the seconds
					// padded to ten characters with four decimals (for example "    1.0200"), then
					// the text.
					Match m = Regex.Match(lines[i], "^" + Regex.Escape(kinds[i]) + @"(.+) \(t: ( *\d+\.\d{4})\): " + texts[i] + "$");
					Assert.True(m.Success, lines[i]);
					Assert.True(DateTime.TryParse(m.Groups[1].Value, out _), lines[i]);
					Assert.Equal(10, m.Groups[2].Value.Length);
					// The printed seconds match timeSinceLevelLoad to three decimals.
					Assert.Equal(t, float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), 3);
				}
			}
		}

		[Fact]
		public void UserManagerSavesSettingsAndClampsAndMutesAudio()
		{
			using (var s = new Session("leaks")) {
				try {
					UserManager.MouseSensitivity = new Vector2(3.5f, 4);
					UserManager.InvertMouse = true;
					Assert.Equal(3.5f, PlayerPrefs.GetFloat("MouseSensitivityX"));
					Assert.Equal(4f, PlayerPrefs.GetFloat("MouseSensitivityY"));
					Assert.Equal(1, PlayerPrefs.GetInt("MouseInvert"));

					// The volume is clamped to 0..1: 1.7 reads back as 1, and -2 is stored as 0.
					UserManager.AudioVolume = 1.7f;
					Assert.Equal(1f, UserManager.AudioVolume);
					Assert.Equal(1f, AudioListener.volume);
					UserManager.AudioVolume = -2f;
					Assert.Equal(0f, PlayerPrefs.GetFloat("AudioVolume"));
					UserManager.AudioVolume = 0.6f;

					// Muting sets the listener to 0 and keeps the chosen volume; a volume set
					// while muted is stored but not heard, and unmuting brings back 0.4.
					UserManager.ToggleAudio();
					Assert.True(UserManager.AudioMuted);
					Assert.Equal(1, PlayerPrefs.GetInt("AudioMuted"));
					Assert.Equal(0f, AudioListener.volume);
					UserManager.AudioVolume = 0.4f;
					Assert.Equal(0f, AudioListener.volume);
					UserManager.ToggleAudio();
					Assert.Equal(0.4f, AudioListener.volume);
					Assert.Equal(0.4f, PlayerPrefs.GetFloat("AudioVolume"));
					// The settings must reach the prefs file, not only memory.
					Assert.Contains("AudioVolume", System.IO.File.ReadAllText(s.PrefsFile));
				} finally {
					// Puts these settings back to the values above even when an assertion fails.
					UserManager.MouseSensitivity = new Vector2(2, 2);
					UserManager.InvertMouse = false;
					UserManager.AudioMuted = false;
					UserManager.AudioVolume = 1f;
				}
			}
		}

		/// <summary>A record of another shape, stored where a player account is expected.</summary>
		class OtherRecord { }

		// Rules: Jboy fails on a property of another name; BitStream's TryRead at the end of the
		// data fails and leaves the stream where it was (MarineController's initial data)
		[Fact]
		public void ReadingAnotherShapeFailsAndTryReadAtTheEndLeavesTheStream()
		{
			using (var s = new Session("lobby")) {
				AccountReader reader = LoggedInReader(s);
				// The codec writes {"level":3}, a record with no rank property.
				Jboy.Json.AddCodec<OtherRecord>(r => new OtherRecord(), (w, o) => {
					w.WriteObjectStart(); w.WritePropertyName("level"); w.WriteNumber(3); w.WriteObjectEnd();
				});
				PlayerAccount.RegisterCodecs();
				// Overwrites the logged-in account's record under the same key, in the other
				// shape.
				new uGameDB.Bucket("player-account").Set("1", new OtherRecord(), uGameDB.Encoding.Json);
				s.Do("wait 0.1");
				Assert.Null(reader.result);
				Assert.IsType<System.Text.Json.JsonException>(reader.error);

				var stream = new uLink.BitStream();
				stream.Write(new Player("Bo"));
				var back = new uLink.BitStream(stream.GetDataByteArray());
				Player p;
				Assert.True(back.TryRead(out p));
				Assert.Equal("Bo", p.name);
				// At the end of the data TryRead returns false and sets p to null.
				Assert.False(back.TryRead(out p));
				Assert.Null(p);
				// The first five bytes are too few for a whole Player.
				var cut = new uLink.BitStream(stream.GetDataByteArray().Take(5).ToArray());
				Assert.False(cut.TryRead(out p));
				// The failed read leaves all five bytes unread, so the stream did not move.
				Assert.Equal(5, cut.bytesRemaining);
			}
		}
	}
}
