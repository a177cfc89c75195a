using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the registered watch vars, one line each with its name and current value.
/// </summary>
public class DebugConsole : MonoBehaviour
{
	private static DebugConsole instance = null;
	
	// By the name given when registering; a second registration under a name replaces the first
	SortedDictionary<string, WatchVar> watchVars = new SortedDictionary<string, WatchVar>();
	
	public static DebugConsole Instance
	{
		get
		{
			if (DebugConsole.instance == null)
			{
				DebugConsole.instance = UnityEngine.Object.FindObjectOfType(typeof(DebugConsole)) as DebugConsole;
				if (!DebugConsole.instance)
				{
					var go = new GameObject("DebugConsole");
					DebugConsole.instance = go.AddComponent<DebugConsole>();
				}
			}
			return DebugConsole.instance;
		}
	}
	
	public static void RegisterWatchVar(string name, WatchVar var)
	{
		if (Instance)
		{
			Instance.watchVars[name] = var;
		}
	}
	
	void OnGUI()
	{
		if (watchVars.Count > 0)
		{
			// The left third of the screen, below the top bar
			GUILayout.BeginArea(new Rect(0, 40, Screen.width/3, Screen.height - 40));
			foreach (KeyValuePair<string, WatchVar> pair in watchVars)
			{
				GUILayout.Label(pair.Key + ": " + pair.Value.GetValue());
			}
			GUILayout.EndArea();
		}
	}
}
