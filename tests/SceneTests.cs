/*
 * Drives example scenes through Session, which builds a named scene, runs text commands such as
 * "wait", "move" and "key", and records every printed line. Each test opens its Session in a using
 * block, so the session is disposed even when an assertion throws. Most checks take a mark (the
 * count of Lines before a step) so that Printed compares only output from the later commands.
 * Count checks that spawned audio copies are destroyed, and the five-node graph built by Graph is
 * given to three path searches that must return the same route.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SceneTests
	{
		/// <summary>
		/// Only objects that carry an AudioSource are counted, matched on their exact name, which
		/// for instantiated copies ends in "(Clone)".
		/// </summary>
		static int Count(string name)
		{
			return Object.FindObjectsOfType(typeof(AudioSource)).Count(o => o.name == name);
		}

		// Each path is filled by key, index 0 the end node.
		[Fact]
		public void KSoundPlaysAtTheNodesNextToTheCharacterOrAtItself()
		{
			using (var s = new Session("sound-k")) {
				// The checks below use indexes 0 and 4, so the scene's manager must hold at least
				// five nodes.
				KNode[] nodes = GameObject.Find("PathManager").GetComponent<KPathManager>().nodes;
				foreach (KNode from in nodes)
					foreach (KNode to in nodes.Where(n => n != from)) {
						// Every ordered pair of distinct nodes is looked up, so a pair with no
						// stored path fails the test.
						Transform[] path = from.path[to].path;
						Assert.Same(to.transform, path[0]);
						Assert.Same(from.transform, path[path.Length - 1]);
					}
				// Reverse puts the stored end-first path in walking order from nodes[4] to
				// nodes[0], through both doors.
				Assert.Equal(new[] { "NodeC", "DoorBC", "DoorAB", "NodeA" },
					nodes[4].path[nodes[0]].path.Reverse().Select(t => t.name));

				int mark = s.Lines.Count;
				// The two waits bracket the first beep between 4.9 and 5.2 seconds, and nothing is
				// printed before it.
				s.Do("wait 4.9");
				Assert.Empty(s.Printed("[Audio]", mark));
				s.Do("wait 0.3");
				Assert.Equal(new[] {
					"[Audio] play k_beep at (-2.0, 1.0, 2.0) volume 0.55 pan 1.00 lowpass 3282 highpass 165",
					"[Audio] play k_beep at (5.0, 1.0, 0.0) volume 0.64 pan 1.00 lowpass 4054 highpass 130",
					"[Audio] play k_beep at (-2.0, 1.0, 2.0) volume 0.49 pan 1.00 lowpass 2877 highpass 199",
					"[Audio] play k_beep at (5.0, 1.0, 0.0) volume 0.58 pan 1.00 lowpass 3453 highpass 155",
				}, s.Printed("[Audio]", mark));
				// After one more second every KSoundSource copy must be gone.
				s.Do("wait 1");
				Assert.Equal(0, Count("KSoundSource(Clone)"));

				mark = s.Lines.Count;
				// Do runs its commands in order, so the five-second wait starts after the move.
				s.Do("move Character 21 1 0", "wait 5");
				Assert.Equal(new[] { "[Audio] play k_beep at (21.0, 1.0, 3.0) volume 1.00 pan 1.00 lowpass 5000 highpass 5000" },
					s.Printed("[Audio]", mark));
			}
		}

		[Fact]
		public void TPSoundPlaysOccludedHereThenCopiesAtTheDoorEachDestroyedWhenItsClipEnds()
		{
			using (var s = new Session("sound-tp")) {
				// The crate stands at (-3, 1, 3) before the first knock, which the test name calls
				// occluded.
				GameObject crate = new GameObject("Crate");
				crate.AddComponent<BoxCollider>();
				crate.AddComponent<Rigidbody>();
				crate.transform.position = new Vector3(-3, 1, 3);
				// Printed with no mark searches the whole session, so no knock may be printed
				// before 9.9 seconds.
				s.Do("wait 9.9");
				Assert.Empty(s.Printed("[Audio]"));
				s.Do("wait 0.2");
				Assert.Equal(new[] {
					"[Audio] play tp_knock at (3.0, 1.0, 0.0) volume 0.72 pan 1.00 lowpass 7333 highpass 63",
					"[Audio] play tp_knock_reverb at (3.0, 1.0, 0.0) volume 0.72 pan 0.00 lowpass 7333 highpass 63",
				}, s.Printed("[Audio]"));

				int mark = s.Lines.Count;
				// After the move, two knock pairs play at the door position (5, 1, 0), with volume
				// falling from 0.88 to 0.35.
				s.Do("move Character 10 1 0", "wait 2.5");
				Assert.Equal(new[] {
					"[Audio] play tp_knock at (5.0, 1.0, 0.0) volume 0.88 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock_reverb at (5.0, 1.0, 0.0) volume 0.88 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock at (5.0, 1.0, 0.0) volume 0.35 pan 1.00 lowpass 12571 highpass 66",
					"[Audio] play tp_knock_reverb at (5.0, 1.0, 0.0) volume 0.35 pan 1.00 lowpass 12571 highpass 66",
				}, s.Printed("[Audio]", mark));
				Assert.Equal(2, Count("TPSoundSource(Clone)"));
				Assert.Equal(2, Count("TPReverbSource(Clone)"));
				// At this point the plain copies are gone and the reverb copies remain, so the
				// reverb copies outlast them by up to half a second.
				s.Do("wait 1.5");
				Assert.Equal(0, Count("TPSoundSource(Clone)"));
				Assert.Equal(2, Count("TPReverbSource(Clone)"));
				s.Do("wait 0.5");
				Assert.Equal(0, Count("TPReverbSource(Clone)"));
				// No exception may be printed at any point in the session.
				Assert.Empty(s.Printed("[Exception]"));
			}
		}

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
				// Far from the source at x 40, the hum is heard at (0, 1, 2) at a third of full
				// volume.
				s.Do("move Character 40 1 0", "wait 3");
				Assert.Contains("[Audio] play displacement_hum at (0.0, 1.0, 2.0) volume 0.33 pan 1.00 lowpass 2197 highpass 341",
					s.Printed("[Audio]", mark));

				mark = s.Lines.Count;
				s.Do("move Character 10 1 0", "wait 3");
				Assert.Contains("[Audio] play displacement_hum at (5.0, 1.0, 0.0) volume 0.83 pan 1.00 lowpass 8474 highpass 77",
					s.Printed("[Audio]", mark));

				mark = s.Lines.Count;
				s.Do("move Character 1 1 0", "wait 3");
				Assert.Equal(new[] {
					"[Audio] play displacement_hum_reverb at (0.0, 1.0, 2.0) volume 1.00 pan 0.00 lowpass 39355 highpass 52",
					"[Audio] play displacement_hum at (0.0, 1.0, 2.0) volume 0.96 pan 1.00 lowpass 39355 highpass 52",
				}, s.Printed("[Audio]", mark));
				// Once the listener stands in the source room, the search flag is cleared.
				Assert.False(GameObject.Find("AStar").GetComponent<DisplacementAStar>().findPath);
			}
		}

		// A graph S-P, S-Q, P-X, Q-X, X-E: P looks best first and queues X, but X is nearer through Q.
		static readonly string[] Names = { "S", "P", "Q", "X", "E" };
		/// <summary>
		/// S-P is 8.25 and S-Q is 10, but P-X is 10 and Q-X is 6, so X costs 18.25 through P and 16
		/// through Q, and X-E adds 8.49.
		/// </summary>
		static readonly Vector3[] Places = { new Vector3(0, 0, 0), new Vector3(8, 0, 2), new Vector3(8, 0, -6), new Vector3(14, 0, -6), new Vector3(20, 0, 0) };
		/// <summary>
		/// Each edge is listed from both ends, so link runs once per direction, ten times in all.
		/// </summary>
		static readonly int[][] Links = { new[] { 1, 2 }, new[] { 0, 3 }, new[] { 0, 3 }, new[] { 1, 2, 4 }, new[] { 3 } };

		/// <summary>
		/// One GameObject is created per name at its place, with a T component, and the nodes are
		/// returned in Names order, so index 0 is S and index 4 is E.
		/// </summary>
		static T[] Graph<T>(System.Action<T, T> link) where T : Component
		{
			T[] nodes = Names.Select((name, i) => {
				GameObject go = new GameObject(name);
				go.transform.position = Places[i];
				return go.AddComponent<T>();
			}).ToArray();
			for (int i = 0; i < nodes.Length; i++)
				foreach (int j in Links[i])
					link(nodes[i], nodes[j]);
			return nodes;
		}

		// Each path search moves a queued node to a cheaper route found later
		[Fact]
		public void PathSearchesTakeTheCheaperRouteToAQueuedNode()
		{
			using (new Session("sound-k")) {
				string[] route = { "E", "X", "Q", "S" };
				// Initialize runs on each node only after every link has been added.
				KNode[] k = Graph<KNode>((a, b) => a.children.Add(b));
				foreach (KNode n in k)
					n.Initialize();
				// The route is read from E back to S, and only the names are compared.
				Assert.Equal(route, new GameObject().AddComponent<KPathManager>().FindPath(k[0], k[4]).Select(t => t.name));

				// TPNode links take an explicit cost, the straight-line distance, for example 6
				// for Q-X.
				TPNode[] tp = Graph<TPNode>((a, b) => a.children.Add(b, Vector3.Distance(a.transform.position, b.transform.position)));
				Assert.Equal(route, new GameObject().AddComponent<TPPathManager>().FindPath(tp[0], tp[4], true).Select(t => t.name));

				DisplacementNode[] d = Graph<DisplacementNode>((a, b) => a.children.Add(b));
				foreach (DisplacementNode n in d)
					n.Initialize();
				DisplacementAStar aStar = new GameObject().AddComponent<DisplacementAStar>();
				aStar.startingNode = d[0];
				aStar.destinationNode = d[4];
				Assert.Equal(route, aStar.FindPath().Select(t => t.name));
			}
		}

		// The group shown after skipping the empty one is deactivated next time.
		[Fact]
		public void CycleShowsTheNextGroupWithObjectsAndTurnsOffWithNone()
		{
			using (var s = new Session("cycle")) {
				CycleGameObjectsUnity cycler = GameObject.Find("Cycler").GetComponent<CycleGameObjectsUnity>();
				// Group 1 is never read, while group 0 holds two objects and group 2 holds one.
				GameObject red = cycler.groups[0].gameObjects[0], sphere = cycler.groups[0].gameObjects[1], blue = cycler.groups[2].gameObjects[0];
				Assert.Equal(new[] { "[Log] RedCube: OnActivateGameObject", "[Log] RedSphere: OnActivateGameObject" }, s.Printed("GameObject"));
				Assert.True(red.activeSelf && sphere.activeSelf);
				Assert.False(blue.activeSelf);

				int mark = s.Lines.Count;
				// The new group's activation is logged before the old group's deactivation.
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
				// Destroy takes effect at the end of a frame, so the short wait lets all three
				// objects go before E is pressed.
				s.Do("wait 0.02", "key E");
				Assert.False(cycler.enabled);
			}
		}

		[Fact]
		public void WatermarkShowsTitleHintsAndLogosAndQQuitsThroughThePage()
		{
			using (var s = new Session("watermark")) {
				// The wait lets a frame draw, so that Gui holds this frame's controls.
				s.Do("wait 0.02");
				Assert.Equal(new[] {
					"Label \"Two Paths\" style title",
					"Label \"'TAB' or 'P' to toggle settings menu\" style label",
					"Label \"'Q' to Quit\" style label",
					"Texture \"WatermarkLeft\" 128x64",
					"Texture \"WatermarkRight\" 96x48",
				}, s.Gui.Select(c => c.Trim()));
				// At 1920x1080 each logo is drawn at twice the size checked above.
				Screen.SetResolution(1920, 1080, true);
				s.Do("wait 0.02");
				Assert.True(s.Shows("Texture \"WatermarkLeft\" 256x128") && s.Shows("Texture \"WatermarkRight\" 192x96"));

				s.Do("key Q");
				// Exactly one quit call is printed.
				Assert.Single(s.Printed("ExternalCall: QuitUnityPlayer()"));
			}
		}

		[Fact]
		public void LeaksCountsObjectsByTypeMostNumerousFirst()
		{
			using (var s = new Session("leaks")) {
				for (int i = 0; i < 5; i++)
					new GameObject("Leak" + i).AddComponent<Light>();
				s.Do("wait 0.02");
				// The count text is taken from between the first pair of quotes in each label.
				var counts = s.Gui.Where(c => c.StartsWith("Label")).Select(c => c.Split('"')[1]).ToList();
				Assert.Equal("UnityEngine.GameObject: 12", counts[0]);
				Assert.Contains("UnityEngine.Light: 6", counts);
				Assert.Contains("UnityEngine.BoxCollider: 3", counts);
				Assert.Contains("DetectLeaks: 1", counts);
				var numbers = counts.Select(c => int.Parse(c.Substring(c.LastIndexOf(' ') + 1))).ToList();
				// The parsed counts must be in non-increasing order, with the largest first.
				Assert.Equal(numbers.OrderByDescending(n => n), numbers);
			}
		}
	}
}
