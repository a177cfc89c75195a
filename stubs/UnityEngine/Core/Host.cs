// Stand-in for the Unity engine (UnityEngine): the stand-in's own host hooks (core part) that drive the frame loop,
// levels, prefabs and input in place of the Unity player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		public static float FixedStep = 0.02f;
		public static event Action BeforeFrame;
		public static Action<string> Output = Console.WriteLine;

		internal static bool InStep;
		static bool s_Quit;
		static List<KeyValuePair<string, Action>> s_Levels = new List<KeyValuePair<string, Action>>();
		static int s_PendingLevel = -1;

		public static bool QuitRequested { get { return s_Quit; } }
		internal static void RequestQuit() { s_Quit = true; }

		public static void Step()
		{
			InStep = true;
			try {
				Time.s_FrameCount++;
				Time.s_DeltaTime = FixedStep;
				Time.s_Time += FixedStep;
				Input.HostBeginFrame();
				if (BeforeFrame != null) BeforeFrame();

				foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_On && !mb.m_Started) {
						mb.m_Started = true;
						Engine.Call(mb, "Start");
					}
				foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_On && mb.m_Started) Engine.Call(mb, "Update");
				Engine.RunCoroutines();
				Engine.RunInvokes();
				foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
					if (!mb.m_Destroyed && mb.m_On && mb.m_Started) Engine.Call(mb, "LateUpdate");

				Physics.HostStep();
				List<MonoBehaviour> gui = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in Engine.Behaviours)
					if (!mb.m_Destroyed && mb.m_On && mb.m_Started && Engine.Declares(mb, "OnGUI")) gui.Add(mb);
				GUI.HostRunPasses(gui);
				AudioSource.HostMix();

				Engine.RunDestroys();
			} finally {
				InStep = false;
			}
			if (s_PendingLevel >= 0) {
				int level = s_PendingLevel;
				s_PendingLevel = -1;
				LoadLevelNow(level);
			}
		}

		public static void Wait(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / FixedStep - 1e-4));
			for (int i = 0; i < n; i++) Step();
		}

		public static void RegisterLevel(string name, Action build)
		{
			s_Levels.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static GameObject MakePrefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void Reset()
		{
			Engine.Reset();
			s_Levels.Clear();
			s_PendingLevel = -1;
			s_Quit = false;
			InStep = false;
			Time.HostReset();
			Input.HostReset();
			Random.HostReset();
			Application.s_LoadedLevelName = "";
			Physics.HostReset();
			ResetFeatures();
		}

		// The features part (HostGui.cs) may implement this to clear its own state on Reset.
		static partial void ResetFeatures();

		public static void PressKey(KeyCode k) { Input.s_PendingPress.Add(k); }
		public static void HoldKey(KeyCode k) { Input.s_PendingHold.Add(k); }
		public static void ReleaseKey(KeyCode k) { Input.s_PendingRelease.Add(k); }
		public static void SetMouse(float dx, float dy) { Input.s_PendingMouse = new Vector2(dx, dy); }

		internal static int LevelIndex(string name)
		{
			return s_Levels.FindIndex(l => l.Key == name);
		}

		internal static void LoadLevel(int index)
		{
			if (index < 0 || index >= s_Levels.Count) {
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (InStep) s_PendingLevel = index;
			else LoadLevelNow(index);
		}

		// Destroys the scene except what DontDestroyOnLoad kept, builds the level (Awake deferred until the builder
		// returns), then sends OnLevelWasLoaded(index).
		static void LoadLevelNow(int index)
		{
			foreach (GameObject go in Engine.Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_PrefabRoot && !go.m_DontDestroyOnLoad)
					Engine.DestroyNow(go);
			Application.s_LoadedLevelName = s_Levels[index].Key;
			Time.s_LevelLoadTime = Time.s_Time;
			Engine.Building++;
			try {
				s_Levels[index].Value();
			} catch (Exception e) {
				Debug.LogException(e);
			} finally {
				Engine.Building--;
			}
			if (Engine.Building == 0) Engine.FlushDeferred();
			foreach (MonoBehaviour mb in Engine.Behaviours.ToArray())
				if (!mb.m_Destroyed && !mb.m_GameObject.IsPrefab && mb.m_GameObject.activeInHierarchy) {
					System.Reflection.MethodInfo m = null;
					foreach (System.Reflection.MethodInfo x in Engine.Methods(mb.GetType(), "OnLevelWasLoaded"))
						if (x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(int)) m = x;
					if (m != null) Engine.Invoke(mb, m, new object[] { index });
				}
		}
	}
}
