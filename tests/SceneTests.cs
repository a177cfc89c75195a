using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SceneTests
	{
		static int Count(string name)
		{
			return Object.FindObjectsOfType(typeof(AudioSource)).Count(o => o.name == name);
		}

		// Job 24 (mend 3: each path by key, index 0 the end node)
		[Fact]
		public void KSoundPlaysAtTheNodesNextToTheCharacterOrAtItself()
		{
			using (var s = new Session("sound-k")) {
				KNode[] nodes = GameObject.Find("PathManager").GetComponent<KPathManager>().nodes;
				foreach (KNode from in nodes)
					foreach (KNode to in nodes.Where(n => n != from)) {
						Transform[] path = from.path[to].path;
						Assert.Same(to.transform, path[0]);
						Assert.Same(from.transform, path[path.Length - 1]);
					}
				Assert.Equal(new[] { "NodeC", "DoorBC", "DoorAB", "NodeA" },
					nodes[4].path[nodes[0]].path.Reverse().Select(t => t.name));

				int mark = s.Lines.Count;
				s.Do("wait 4.9");
				Assert.Empty(s.Printed("[Audio]", mark));
				s.Do("wait 0.3");
				Assert.Equal(new[] {
					"[Audio] play k_beep at (-2.0, 1.0, 2.0) volume 0.55 pan 1.00 lowpass 3282 highpass 165",
					"[Audio] play k_beep at (5.0, 1.0, 0.0) volume 0.64 pan 1.00 lowpass 4054 highpass 130",
					"[Audio] play k_beep at (-2.0, 1.0, 2.0) volume 0.49 pan 1.00 lowpass 2877 highpass 199",
					"[Audio] play k_beep at (5.0, 1.0, 0.0) volume 0.58 pan 1.00 lowpass 3453 highpass 155",
				}, s.Printed("[Audio]", mark));

				mark = s.Lines.Count;
				s.Do("move Character 21 1 0", "wait 5");
				Assert.Equal(new[] { "[Audio] play k_beep at (21.0, 1.0, 3.0) volume 1.00 pan 1.00 lowpass 5000 highpass 5000" },
					s.Printed("[Audio]", mark));
			}
		}

		// Job 25
		[Fact]
		public void TPSoundPlaysOccludedHereThenCopiesAtTheDoorEachDestroyedWhenItsClipEnds()
		{
			using (var s = new Session("sound-tp")) {
				s.Do("wait 9.9");
				Assert.Empty(s.Printed("[Audio]"));
				s.Do("wait 0.2");
				Assert.Equal(new[] {
					"[Audio] play tp_knock at (3.0, 1.0, 0.0) volume 0.72 pan 1.00 lowpass 7333 highpass 63",
					"[Audio] play tp_knock_reverb at (3.0, 1.0, 0.0) volume 0.72 pan 0.00 lowpass 7333 highpass 63",
				}, s.Printed("[Audio]"));

				int mark = s.Lines.Count;
				s.Do("move Character 10 1 0", "wait 2.5");
				Assert.Equal(new[] {
					"[Audio] play tp_knock at (5.0, 1.0, 0.0) volume 0.88 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock_reverb at (5.0, 1.0, 0.0) volume 0.88 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock at (5.0, 1.0, 0.0) volume 0.35 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock_reverb at (5.0, 1.0, 0.0) volume 0.35 pan 1.00 lowpass 12571 highpass 66",
				}, s.Printed("[Audio]", mark));
				Assert.Equal(2, Count("TPSoundSource(Clone)"));
				Assert.Equal(2, Count("TPReverbSource(Clone)"));
				s.Do("wait 1.5");
				Assert.Equal(0, Count("TPSoundSource(Clone)"));
				Assert.Equal(2, Count("TPReverbSource(Clone)"));
				s.Do("wait 0.5");
				Assert.Equal(0, Count("TPReverbSource(Clone)"));
			}
		}

		// Job 26
		[Fact]
		public void DisplacementGhostMovesNextToTheListenerAndStopsInTheSourceRoom()
		{
			using (var s = new Session("sound-displacement")) {
				s.Do("wait 3.1");
				Assert.Equal(new[] {
					"[Audio] play displacement_hum_reverb at (15.0, 1.0, 0.0) volume 1.00 pan 1.00 lowpass 4317 highpass 122",
					"[Audio] play displacement_hum at (15.0, 1.0, 0.0) volume 0.66 pan 1.00 lowpass 4317 highpass 122",
				}, s.Printed("[Audio]"));

				int mark = s.Lines.Count;
				s.Do("move Character 10 1 0", "wait 3");
				Assert.Contains("[Audio] play displacement_hum at (5.0, 1.0, 0.0) volume 0.83 pan 1.00 lowpass 8474 highpass 77",
					s.Printed("[Audio]", mark));

				mark = s.Lines.Count;
				s.Do("move Character 1 1 0", "wait 3");
				Assert.Equal(new[] {
					"[Audio] play displacement_hum_reverb at (0.0, 1.0, 2.0) volume 1.00 pan 0.00 lowpass 39355 highpass 52",
					"[Audio] play displacement_hum at (0.0, 1.0, 2.0) volume 0.96 pan 1.00 lowpass 39355 highpass 52",
				}, s.Printed("[Audio]", mark));
				Assert.False(GameObject.Find("AStar").GetComponent<DisplacementAStar>().findPath);
			}
		}

		// Job 27 (mend 7: the group shown after skipping the empty one is deactivated next time)
		[Fact]
		public void CycleShowsTheNextGroupWithObjectsAndTurnsOffWithNone()
		{
			using (var s = new Session("cycle")) {
				CycleGameObjectsUnity cycler = GameObject.Find("Cycler").GetComponent<CycleGameObjectsUnity>();
				GameObject red = cycler.groups[0].gameObjects[0], sphere = cycler.groups[0].gameObjects[1], blue = cycler.groups[2].gameObjects[0];
				Assert.Equal(new[] { "[Log] RedCube: OnActivateGameObject", "[Log] RedSphere: OnActivateGameObject" }, s.Printed("GameObject"));
				Assert.True(red.activeSelf && sphere.activeSelf);
				Assert.False(blue.activeSelf);

				int mark = s.Lines.Count;
				s.Do("key E");
				Assert.Equal(new[] {
					"[Log] BlueCube: OnActivateGameObject", "[Log] RedCube: OnDeactivateGameObject", "[Log] RedSphere: OnDeactivateGameObject",
				}, s.Printed("GameObject", mark));
				Assert.True(blue.activeSelf);
				Assert.False(red.activeSelf || sphere.activeSelf);

				mark = s.Lines.Count;
				s.Do("key E");
				Assert.Equal(new[] {
					"[Log] RedCube: OnActivateGameObject", "[Log] RedSphere: OnActivateGameObject", "[Log] BlueCube: OnDeactivateGameObject",
				}, s.Printed("GameObject", mark));
				Assert.False(blue.activeSelf);

				Object.Destroy(red);
				Object.Destroy(sphere);
				Object.Destroy(blue);
				s.Do("wait 0.02", "key E");
				Assert.False(cycler.enabled);
			}
		}

		// Job 28
		[Fact]
		public void WatermarkShowsTitleHintsAndLogosAndQQuitsThroughThePage()
		{
			using (var s = new Session("watermark")) {
				s.Do("wait 0.02");
				Assert.Equal(new[] {
					"Label \"Two Paths\" style title",
					"Label \"'TAB' or 'P' to toggle settings menu\" style label",
					"Label \"'Q' to Quit\" style label",
					"Texture \"WatermarkLeft\" 128x64",
					"Texture \"WatermarkRight\" 96x48",
				}, s.Gui.Select(c => c.Trim()));
				Screen.SetResolution(1920, 1080, true);
				s.Do("wait 0.02");
				Assert.True(s.Shows("Texture \"WatermarkLeft\" 256x128") && s.Shows("Texture \"WatermarkRight\" 192x96"));

				s.Do("key Q");
				Assert.Single(s.Printed("ExternalCall: QuitUnityPlayer()"));
			}
		}

		// Job 29
		[Fact]
		public void LeaksCountsObjectsByTypeMostNumerousFirst()
		{
			using (var s = new Session("leaks")) {
				for (int i = 0; i < 5; i++)
					new GameObject("Leak" + i).AddComponent<Light>();
				s.Do("wait 0.02");
				var counts = s.Gui.Where(c => c.StartsWith("Label")).Select(c => c.Split('"')[1]).ToList();
				Assert.Equal("UnityEngine.GameObject: 12", counts[0]);
				Assert.Contains("UnityEngine.Light: 6", counts);
				Assert.Contains("UnityEngine.BoxCollider: 3", counts);
				Assert.Contains("DetectLeaks: 1", counts);
				var numbers = counts.Select(c => int.Parse(c.Substring(c.LastIndexOf(' ') + 1))).ToList();
				Assert.Equal(numbers.OrderByDescending(n => n), numbers);
			}
		}
	}
}
