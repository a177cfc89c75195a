// Stand-in for the Unity engine (UnityEngine): Time, Application, Debug and Resources.
using System;
using System.Text;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static int s_FrameCount;
		internal static double s_Time;
		internal static float s_DeltaTime;
		internal static double s_LevelLoadTime;

		internal static void HostReset() { s_FrameCount = 0; s_Time = 0; s_DeltaTime = 0f; s_LevelLoadTime = 0; }

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
		public static int frameCount { get { return s_FrameCount; } }
	}

	public sealed class Application
	{
		internal static string s_LoadedLevelName = "";

		/// <summary>
		/// Fixed to false here, unlike Unity, which gives true while running in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		public static void LoadLevel(string name)
		{
			int index = Host.LevelIndex(name);
			if (index < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else Host.LoadLevel(index);
		}

		public static void Quit() { Host.RequestQuit(); }

		// The page's side of a web player call: printed.
		public static void ExternalCall(string functionName, params object[] args)
		{
			StringBuilder sb = new StringBuilder("ExternalCall: ").Append(functionName).Append('(');
			for (int i = 0; i < args.Length; i++) sb.Append(i > 0 ? ", " : "").Append(args[i]);
			Host.Output(sb.Append(')').ToString());
		}
	}

	public sealed class Debug
	{
		/// <summary>
		/// Fixed to true here; Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Host.Output("[Log] " + Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Output("[Warning] " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Host.Output("[Error] " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Host.Output("[Exception] " + exception); }

		/// <summary>
		/// Draws nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public sealed class Resources
	{
		// Editor-only in Unity 4: a built player gets null.
		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }
	}
}
