/*
 * Keeps an on-screen log of timestamped messages for the rest of the program. AddMessage finds or
 * creates the single component and appends to its list. The list holds at most 1000 entries,
 * dropping the oldest when full. OnGUI draws the messages newest first in a box on the right third
 * of the screen, and F12 toggles the box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleConsole : MonoBehaviour
{
	private static SimpleConsole instance = null;
	
	List<string> messages = new List<string>(1000);
	Vector2 messagesScrollPosition;
	
	bool visible = true;
	
	public static SimpleConsole Instance
	{
		get
		{
			if (SimpleConsole.instance == null)
			{
				SimpleConsole.instance = UnityEngine.Object.FindObjectOfType(typeof(SimpleConsole)) as SimpleConsole;
				if (!SimpleConsole.instance)
				{
					var go = new GameObject("SimpleConsole");
					SimpleConsole.instance = go.AddComponent<SimpleConsole>();
				}
			}
			return SimpleConsole.instance;
		}
	}
	
	public static void AddMessage(string msg)
	{
		if (Instance)
		{
			Instance.InternalAddMessage(msg);
		}
	}
	
	void InternalAddMessage(string msg)
	{
		// Time.time gives the seconds since startup as the prefix.
		messages.Add(Time.time+": "+msg);
		// When a 1001st entry is added, index 0, the oldest, is removed, keeping the count at
		// 1000.
		if (messages.Count > 1000)
		{
			messages.RemoveAt(0);
		}
	}
	
	void OnGUI()
	{
		if (visible)
		{
			// On a screen 1200 pixels wide, the box starts at x=800 and is 400 wide.
			GUILayout.BeginArea(new Rect(Screen.width-Screen.width/3, 0, Screen.width/3, Screen.height), string.Empty, "box");
			GUILayout.Label("Messages:");
			messagesScrollPosition = GUILayout.BeginScrollView(messagesScrollPosition);
			// Runs backwards so the newest message is drawn at the top.
			for (int i=messages.Count-1; i>=0; --i)
			{
				GUILayout.Label(messages[i]);
			}
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
	}
	
	void Update()
	{
		// F12
		if (Input.GetKeyDown(KeyCode.F12)) {
			visible = !visible;
		}
	}
}
