/*
 * Drives the `menu` scene through Session commands and checks the intro, name entry, the missions
 * screen and top bar, settings, quit confirmation, the social buttons and a round trip into the
 * Playground mission. Most tests run in-process and read the GUI or printed lines;
 * EnterNameAfterARestart instead starts the example program as separate processes through
 * RunExample, sharing one prefs file so that a name saved by one run is read by the next. Tests
 * that change player or GUI settings save them first and restore them in finally blocks, because
 * those settings outlive a Session.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		[Fact]
		public void IntroShowsPressSpaceThenEscapeLeadsToEnterName()
		{
			using (var s = new Session("menu")) {
				s.Do("wait 1");
				Assert.True(s.Shows("Press [SPACE] to continue"));
				s.Do("key Escape");
				Assert.True(s.Shows("Enter Name"));
			}
		}

		[Fact]
		public void SpaceLeadsOnOnlyOnceThePromptFadesIn()
		{
			using (var s = new Session("menu")) {
				// Space pressed at once is ignored; only after 10.5 s, once the prompt is up, does
				// Space move on.
				s.Do("key Space");
				Assert.False(s.Shows("Enter Name"));
				s.Do("wait 10.5", "key Space");
				Assert.True(s.Shows("Enter Name"));
			}
		}

		[Fact]
		public void EnterNameRefusesShortNamesAndSavesAValidOne()
		{
			// The current name is restored in finally so the name saved here does not carry over
			// into other tests.
			string before = UserManager.PlayerName;
			try {
				using (var s = new Session("menu")) {
					s.Do("key Escape");
					Assert.True(s.Shows("TextField \"" + before + "\""));
					// The two short entries are refused and the menu stays hidden; the longer
					// name, submitted with Return, is taken and written to the prefs file.
					s.Do("type A", "click OK");
					Assert.True(s.Shows("Invalid name, try again!"));
					s.Do("type Al", "click OK");
					Assert.True(s.Shows("Invalid name, try again!"));
					Assert.False(s.Shows("MULTIPLAYER"));
					s.Do("type Annie", "key Return");
					Assert.True(s.Shows("MULTIPLAYER"));
					Assert.Equal("Annie", UserManager.PlayerName);
					Assert.Contains("Annie", File.ReadAllText(s.PrefsFile));
				}
			}
			finally {
				UserManager.PlayerName = before;
			}
		}

		// The field holds the Steam persona, else the saved name (kept after a restart), else GuestNN.
		[Fact]
		public void EnterNameAfterARestart()
		{
			// A unique temporary prefs file shared by all three runs and deleted in finally.
			string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			try {
				// First run: no saved name and Steam off give a Guest name with digits; the second
				// run reads the saved name back; the third, with Steam on, shows the persona
				// instead.
				string first = RunExample(prefs, false, "key Escape", "gui", "type Annie", "click OK", "gui");
				Assert.Matches("TextField \"Guest\\d+\"", first);
				Assert.Contains("MissionsHeaderLabel", first);
				Assert.Contains("TextField \"Annie\"", RunExample(prefs, false, "key Escape", "gui"));
				Assert.Contains("TextField \"Marine7\"", RunExample(prefs, true, "key Escape", "gui"));
			}
			finally {
				File.Delete(prefs);
			}
		}

		static string RunExample(string prefs, bool steam, params string[] commands)
		{
			// Runs the example's own assembly under dotnet with the `menu` argument, its input and
			// output redirected.
			var info = new ProcessStartInfo("dotnet", "\"" + typeof(Example.Program).Assembly.Location + "\" menu") {
				RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			};
			info.Environment["UNITY_PLAYERPREFS"] = prefs;
			info.Environment["STEAM_RUNNING"] = steam ? "1" : "0";
			info.Environment["STEAM_PERSONA"] = "Marine7";
			using (Process p = Process.Start(info)) {
				// Commands go one per line followed by quit, and input is closed before reading;
				// each gui command prints the GUI into the returned output, and the process must
				// exit within 60 s.
				p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
				p.StandardInput.Close();
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(60000));
				return output;
			}
		}

		[Fact]
		public void MissionsAndTopBarWithEscapeBackALevel()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				Assert.True(s.Shows("Label \"MULTIPLAYER\""));
				Assert.Contains("Button \"Multiplayer\" style MissionInfoThumbButton", s.Gui);
				Assert.True(s.Shows("Button \"Playground\"") && s.Shows("Button \"PlaygroundPresentation\""));
				s.Do("click Multiplayer");
				Assert.True(s.Shows("\"Ping\" style ServersHeadline"));
				// Escape goes back one level: from the server list to the missions, and later from
				// the missions to the intro, where the top bar is gone.
				s.Do("key Escape");
				Assert.True(s.Shows("Label \"MULTIPLAYER\""));
				s.Do("click SETTINGS");
				Assert.True(s.Shows("Label \"GRAPHICS\""));
				s.Do("click MISSIONS");
				Assert.True(s.Shows("Label \"PLAYGROUND\""));
				s.Do("key Escape");
				Assert.True(s.Shows("Press [SPACE] to continue"));
				Assert.False(s.Shows("MenuTopBarButton"));
			}
		}

		[Fact]
		public void SettingsResolutionFpsMouseAndSmoothing()
		{
			Vector2 sensitivity = UserManager.MouseSensitivity;
			bool invert = UserManager.InvertMouse;
			Resolution fullscreen = UserManager.FullscreenResolution;
			float smoothing = GameUI.proxyInterpRatio;
			try {
				using (var s = new Session("menu")) {
					Flow.ToMissions(s);
					s.Do("click SETTINGS");
					// The window's desktop mode is the list's last entry: > stays there.
					Assert.True(s.Shows("\"1920 x 1080 @ 60hz\""));
					s.Do("click >");
					Assert.True(s.Shows("\"1920 x 1080 @ 60hz\""));
					// From the last entry, five steps down reach 800 x 600; three steps up then
					// select the mode that Apply turns into a 1600-wide fullscreen.
					s.Do("click <", "click <", "click <", "click <", "click <");
					Assert.True(s.Shows("\"800 x 600 @ 60hz\""));
					s.Do("click >", "click >", "click >", "click Apply");
					Assert.True(Screen.fullScreen);
					Assert.Equal(1600, UserManager.FullscreenResolution.width);
					Assert.True(s.Shows("Label \"Apply\" style StandardButtonInactive"));
					s.Do("click Exit Fullscreen");
					Assert.False(Screen.fullScreen);
					Assert.Equal(1280, Screen.width);

					// The suffix picks the < with index 2 among several on the page; this one
					// steps the quality level down to Simple.
					s.Do("click < #2");
					Assert.Equal("Simple", QualitySettings.names[QualitySettings.GetQualityLevel()]);
					Assert.True(s.Shows("Label \"Simple\""));

					Assert.False(s.Shows("FPSCounter"));
					s.Do("click Show FPS");
					Assert.True(s.Shows("style FPSCounter"));

					// The axes start locked, so one slider sets both to 5; unlocking lets the
					// second slider alone move Y to 3, giving a sensitivity of (5, 3).
					s.Do("slider 0 5");
					Assert.True(s.Shows("\"5.00\" style horizontalslider #0") && s.Shows("\"5.00\" style horizontalslider #1"));
					s.Do("click Lock Axis", "slider 1 3", "click Invert Mouse (Y-axis)", "slider 2 10");
					Assert.Equal(new Vector2(5, 3), UserManager.MouseSensitivity);
					Assert.True(UserManager.InvertMouse);
					Assert.True(s.Shows("Label \"10.00\""));
					Assert.Equal(3f, PlayerPrefs.GetFloat("MouseSensitivityY"));
					Assert.Equal(1, PlayerPrefs.GetInt("MouseInvert"));

					// Kept: leaving and coming back shows the same settings.
					s.Do("key Escape", "key Escape", "click OK", "click MISSIONS", "click SETTINGS");
					// No exception may have been printed during the whole session.
					Assert.True(s.Shows("\"5.00\" style horizontalslider #0") && s.Shows("\"3.00\" style horizontalslider #1"));
					Assert.True(s.Shows("Toggle \"Invert Mouse (Y-axis)\" style toggle on"));
					Assert.Empty(s.Printed("[Exception]"));
				}
			}
			finally {
				// Restores every setting this test changes, even when an assertion failed.
				UserManager.MouseSensitivity = sensitivity;
				UserManager.InvertMouse = invert;
				UserManager.FullscreenResolution = fullscreen;
				GameUI.proxyInterpRatio = smoothing;
			}
		}

		[Fact]
		public void QuitThenConfirmQuits()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				// QUIT only arms a CONFIRM toggle; quitting is requested only after CONFIRM is
				// clicked.
				s.Do("click QUIT");
				Assert.False(Host.QuitRequested);
				Assert.True(s.Shows("Toggle \"CONFIRM\" style QuitButton on"));
				s.Do("click CONFIRM");
				Assert.True(Host.QuitRequested);
			}
		}

		[Fact]
		public void SocialButtonsOpenTheirPageInTheSteamOverlay()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				s.Do("click Follow us on Facebook", "click View Changelog");
				// Each button opens its page in the Steam overlay, checked in click order.
				Assert.Equal(new[] {
					"[Steam] Overlay opens web page: https://www.facebook.com/examplestudio",
					"[Steam] Overlay opens web page: http://media.studio.example/media/changelog.html",
				}, s.Printed("[Steam]"));
			}
		}

		[Fact]
		public void PlaygroundMissionInGameAndBackToTheMissions()
		{
			using (var s = new Session("menu")) {
				Flow.ToMissions(s);
				s.Do("click Playground");
				// The loading message shows at once; the short wait lets the level load so the
				// help text and version watermark appear.
				Assert.True(s.Shows("Label \"Loading Playground...\" style MessageBoxText"));
				s.Do("wait 0.1");
				Assert.True(s.Shows("[N] Next environment state") && s.Shows(" ver. " + BuildInfo.Instance.PrettyVersion));
				Assert.False(s.Shows("MenuBox"));
				// U hides the watermarks and a second U shows them again.
				s.Do("key U");
				Assert.False(s.Shows("WatermarkUpperLeftLabel") || s.Shows("WatermarkLowerLeftLabel"));
				// Escape opens the in-game menu, which also holds the graphics settings; a second
				// Escape closes it.
				s.Do("key U", "key Escape");
				Assert.True(s.Shows("WatermarkUpperLeftLabel") && s.Shows("Button \"Exit to Main Menu\""));
				Assert.True(s.Shows("Label \"GRAPHICS\""));
				s.Do("key Escape");
				Assert.False(s.Shows("Exit to Main Menu"));
				s.Do("key Escape", "click Exit to Main Menu");
				Assert.True(s.Shows("Label \"Loading Main Menu...\""));
				s.Do("wait 0.1");
				Assert.True(s.Shows("Button \"Playground\"") && s.Shows("Toolbar \"MISSIONS\""));
				Assert.Equal("MainMenu", Application.loadedLevelName);

				// The presentation mission: no help text.
				s.Do("click PlaygroundPresentation", "wait 0.1");
				Assert.Equal("Playground", Application.loadedLevelName);
				Assert.False(s.Shows("WatermarkUpperLeftLabel"));
			}
		}
	}
}
