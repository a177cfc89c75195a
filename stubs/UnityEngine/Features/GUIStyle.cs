// Stand-in for the Unity engine (UnityEngine): IMGUI styles, skins, contents and events
// (GUIStyle, GUIStyleState, GUISkin, GUIContent, Event, EventType, ScaleMode).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { background = other.normal.background };
			hover = new GUIStyleState { background = other.hover.background };
		}

		// Unity looks a style named by a string up in the current skin.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		// The stand-in sizes text as 7 pixels a character and 20 a line, an image by its own size.
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null && content.text != null ? content.text : "";
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			float w = longest * 7f, h = lines.Length * 20f;
			if (content != null && content.image != null) {
				w += content.image.width;
				h = Math.Max(h, content.image.height);
			}
			return new Vector2(w, h);
		}

		public override string ToString()
		{
			return name;
		}
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle horizontalSlider = new GUIStyle { name = "horizontalslider" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUISkin()
		{
			name = "GUISkin";
		}

		// Built-in and custom styles by name, ignoring case as Unity does; null when unknown.
		public GUIStyle FindStyle(string styleName)
		{
			if (styleName == null)
				return null;
			foreach (GUIStyle s in new[] { box, label, textField, button, toggle, horizontalSlider })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
					return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
						return s;
			return null;
		}

		// As FindStyle, but an unknown name logs an error and gives a blank style.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null)
				return s;
			Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "' " + Event.current.type);
			return new GUIStyle { name = "none" };
		}
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";

		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }

		// What the host sees of it: the text, else the image's name, else the tooltip.
		internal string HostLabel
		{
			get
			{
				if (!string.IsNullOrEmpty(text))
					return text;
				if (image != null)
					return image.name;
				return tooltip ?? "";
			}
		}
	}

	public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12 }

	public sealed class Event
	{
		public EventType type;
		public KeyCode keyCode;

		static Event currentEvent = new Event { type = EventType.Repaint };
		public static Event current { get { return currentEvent; } internal set { currentEvent = value; } }

		public void Use()
		{
			type = EventType.Used;
		}
	}

	public enum ScaleMode { StretchToFill = 0, ScaleToFit = 2 }
}
