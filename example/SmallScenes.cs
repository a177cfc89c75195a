// Scenes `cycle` (CycleGameObjectsUnity), `watermark` (WatermarkTwoPaths) and `leaks` (DetectLeaks).
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Builders for three test scenes. Each public Build method hands its setup code to Load, so
	/// the scene objects are created inside the lambda rather than when Build is called.
	/// </summary>
	public static class SmallScenes
	{
		/// <summary>
		/// Each name is both the key given to Host.RegisterLevel and the level Unity is asked to
		/// load, so the two always match.
		/// </summary>
		public const string LevelCycle = "Cycle", LevelWatermark = "Watermark", LevelLeaks = "Leaks";

		/// <summary>
		/// Registers the builder before requesting the load, so the builder is already known under
		/// that name when the load is asked for.
		/// </summary>
		static void Load(string level, System.Action build)
		{
			Host.RegisterLevel(level, build);
			Application.LoadLevel(level);
		}

		// ---- cycle: three groups, the middle one empty; E shows the next group that has objects ----

		public static void BuildCycle()
		{
			Load(LevelCycle, () => {
				Scenes.MainCamera("SceneCamera", 0, 1, -10);
				CycleGameObjectsUnity cycler = Scenes.Obj("Cycler").AddComponent<CycleGameObjectsUnity>();
				// Group() with no arguments gets an empty array from params, not null, so the
				// middle entry is a group with zero objects.
				cycler.groups = new[] {
					Group(Shown("RedCube", -2), Shown("RedSphere", 2)),
					Group(),
					Group(Shown("BlueCube", 0)),
				};
			});
		}

		static CycleGameObjectsUnity.GameObjectGroup Group(params GameObject[] objects)
		{
			return new CycleGameObjectsUnity.GameObjectGroup { gameObjects = objects };
		}

		/// <summary>
		/// Each shown object gets a MeshRenderer and a CycleReceiver, so it has a renderer and the
		/// two messages it receives are logged with its name.
		/// </summary>
		static GameObject Shown(string name, float x)
		{
			GameObject go = Scenes.Obj(name, null, x, 0, 0);
			go.AddComponent<MeshRenderer>();
			go.AddComponent<CycleReceiver>();
			return go;
		}

		// ---- watermark ----

		public static void BuildWatermark()
		{
			Load(LevelWatermark, () => {
				Scenes.MainCamera("SceneCamera", 0, 1, -10);
				WatermarkTwoPaths watermark = Scenes.Obj("Watermark").AddComponent<WatermarkTwoPaths>();
				watermark.title = "Two Paths";
				watermark.skin = Placeholders.Skin("WatermarkSkin", "title");
				// Both placeholder textures have a 2:1 aspect: 256×128 on the left and 192×96 on
				// the right.
				watermark.watermarkLeft = Placeholders.Texture("WatermarkLeft", 256, 128);
				watermark.watermarkRight = Placeholders.Texture("WatermarkRight", 192, 96);
			});
		}

		// ---- leaks: a few objects of a few kinds to count ----

		public static void BuildLeaks()
		{
			Load(LevelLeaks, () => {
				Scenes.MainCamera("SceneCamera", 0, 1, -10);
				Scenes.Obj("DetectLeaks").AddComponent<DetectLeaks>();
				// This makes three crates, Crate1 to Crate3, at x = 0, 2 and 4, each with a 1×1×1
				// box and a MeshRenderer.
				for (int i = 0; i < 3; i++) {
					GameObject crate = Scenes.Obj("Crate" + (i + 1), null, i * 2, 0.5f, 0);
					Scenes.Box(crate, 1, 1, 1);
					crate.AddComponent<MeshRenderer>();
				}
				Scenes.Obj("Sun", null, 0, 10, 0).AddComponent<Light>().type = LightType.Directional;
				AudioSource music = Scenes.Obj("Music").AddComponent<AudioSource>();
				music.clip = Placeholders.Clip("music", 120);
			});
		}
	}

	/// <summary>Prints the messages CycleGameObjectsUnity broadcasts (the example's receiver).</summary>
	public class CycleReceiver : MonoBehaviour
	{
		void OnActivateGameObject()
		{
			Debug.Log(name + ": OnActivateGameObject");
		}

		void OnDeactivateGameObject()
		{
			Debug.Log(name + ": OnDeactivateGameObject");
		}
	}
}
