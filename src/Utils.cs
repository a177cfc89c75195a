/*
 * Static logging helpers that prefix each message with the wall-clock time and the seconds since
 * the level loaded, then pass it to Unity's Debug log, warning or error calls. The Conditional
 * attributes make the compiler drop calls to every helper except the LogServer pair unless
 * UNITY_EDITOR or DEBUG is defined where the call is compiled.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Utils {
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void Log(object message) {
		// The format {0,10:f4} right-aligns the time in 10 characters with four decimals, so 3.5
		// becomes "    3.5000".
		Debug.Log(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message);
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void Log(object message, Object context) {
		Debug.Log(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message, context);
	}
	
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message) {
		Debug.LogWarning(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message);
	}
	
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void LogWarning(object message, Object context) {
		Debug.LogWarning(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message, context);
	}
	
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void LogError(object message) {
		Debug.LogError(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message);
	}
	
	[Conditional("UNITY_EDITOR")]
	[Conditional("DEBUG")]
	public static void LogError(object message, Object context) {
		Debug.LogError(System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message, context);
	}
	
	public static void LogServer(object message) {
		Debug.Log("SERVER " + System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message);
	}
	
	public static void LogServer(object message, Object context) {
		Debug.Log("SERVER " + System.DateTime.Now.ToString() + " (t: " + string.Format("{0,10:f4}", Time.timeSinceLevelLoad) + "): " + message, context);
	}
	
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition) {
		if (!condition) {
			throw new System.Exception();
		}
	}
}
