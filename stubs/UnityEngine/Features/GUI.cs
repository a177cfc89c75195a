// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (GUI, GUILayout, GUILayoutOption).
// Nothing is drawn: each pass records the controls in order, and the host's click, typing and
// slider settings (HostGui.cs) reach the controls of the next recording pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public class GUI
	{
		static GUISkin defaultSkin;
		static GUISkin currentSkin;

		public static GUISkin skin
		{
			get
			{
				if (currentSkin != null)
					return currentSkin;
				return defaultSkin ?? (defaultSkin = new GUISkin { name = "GameSkin" });
			}
			set { currentSkin = value; }
		}

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		/// <summary>
		/// Nothing here reads it: behaviours run in list order whatever their depth, while Unity
		/// orders the OnGUI of different scripts by it.
		/// </summary>
		public static int depth;
		/// <summary>
		/// Nothing in this stub sets it beyond resetting it to empty; in Unity it holds the tooltip
		/// of the control under the mouse.
		/// </summary>
		public static string tooltip = "";

		// ---- pass state (the stand-in's own) ----
		static bool recording;
		static List<string> passControls = new List<string>();
		internal static List<string> lastControls = new List<string>();
		static List<string> lastFieldNames = new List<string>();
		static List<string> passFieldNames = new List<string>();
		static List<string> groups = new List<string>();
		static int fieldIndex, sliderIndex, typeTarget, focusedField = -1;
		static string nextControlName, focusedControl;
		internal static string pendingClick, pendingType;
		internal static int pendingClickSkip;
		internal static Dictionary<int, float> pendingSliders = new Dictionary<int, float>();

		// One frame of OnGUI: a KeyDown pass for each key pressed this frame, a KeyUp pass for each
		// released, then the pass that records the controls and takes the host's clicks and typing.
		internal static void HostRunPasses(List<MonoBehaviour> behaviours)
		{
			foreach (KeyCode k in Input.HostDownThisFrame)
				if (!IsMouseButton(k))
					RunPass(behaviours, new Event { type = EventType.KeyDown, keyCode = k }, false);
			foreach (KeyCode k in Input.HostUpThisFrame)
				if (!IsMouseButton(k))
					RunPass(behaviours, new Event { type = EventType.KeyUp, keyCode = k }, false);

			typeTarget = focusedField >= 0 ? focusedField : focusedControl != null ? Math.Max(0, lastFieldNames.IndexOf(focusedControl)) : 0;
			// Only key events and one Repaint pass reach OnGUI in this stub; Unity also sends
			// Layout events and mouse events.
			RunPass(behaviours, new Event { type = EventType.Repaint }, true);
			lastControls = passControls;
			lastFieldNames = passFieldNames;
			if (focusedField >= passFieldNames.Count)
				focusedField = -1;
			if (pendingClick != null)
				Host.Output("[GUI] click: no enabled control \"" + pendingClick + "\"");
			if (pendingType != null)
				Host.Output("[GUI] type: no enabled text field");
			foreach (int n in pendingSliders.Keys)
				Host.Output("[GUI] slider: no enabled slider #" + n);
			pendingClick = null;
			pendingType = null;
			pendingSliders.Clear();
		}

		internal static void HostReset()
		{
			lastControls = new List<string>();
			lastFieldNames = new List<string>();
			pendingClick = pendingType = focusedControl = nextControlName = null;
			focusedField = -1;
			pendingSliders.Clear();
			currentSkin = null;
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			depth = 0;
			tooltip = "";
			Event.current = new Event { type = EventType.Repaint };
		}

		static bool IsMouseButton(KeyCode k)
		{
			return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6;
		}

		static void RunPass(List<MonoBehaviour> behaviours, Event e, bool record)
		{
			recording = record;
			passControls = new List<string>();
			passFieldNames = new List<string>();
			fieldIndex = 0;
			sliderIndex = 0;
			Event.current = e;
			foreach (MonoBehaviour b in behaviours) {
				if (b == null || !b.enabled || !b.gameObject.activeInHierarchy)
					continue;
				MethodInfo m = Engine.Method0(b.GetType(), "OnGUI");
				if (m == null)
					continue;
				currentSkin = null;
				color = backgroundColor = contentColor = Color.white;
				enabled = true;
				tooltip = "";
				nextControlName = null;
				groups.Clear();
				try {
					m.Invoke(b, null);
				} catch (TargetInvocationException ex) {
					Exception inner = ex.InnerException ?? ex;
					Debug.LogError(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
					groups.Clear();
				}
				if (groups.Count > 0) {
					Debug.LogError("GUI Error: Begin" + groups[groups.Count - 1] + " without End" + groups[groups.Count - 1] + " in " + b.GetType().Name + ".OnGUI");
					groups.Clear();
				}
			}
			recording = false;
		}

		internal static void BeginGroup(string kind)
		{
			groups.Add(kind);
		}

		internal static void EndGroup(string kind)
		{
			if (groups.Count == 0 || groups[groups.Count - 1] != kind) {
				Debug.LogError("GUI Error: End" + kind + " without a matching Begin" + kind);
				return;
			}
			groups.RemoveAt(groups.Count - 1);
		}

		static void Record(string kind, string text, GUIStyle style, string extra)
		{
			if (!recording)
				return;
			string line = kind + " \"" + text + "\"";
			if (style != null && !string.IsNullOrEmpty(style.name))
				line += " style " + style.name;
			line += extra;
			if (!enabled)
				line += " disabled";
			passControls.Add(line);
		}

		static bool TakeClick(string text)
		{
			if (!recording || !enabled || pendingClick == null || pendingClick != text || pendingClickSkip-- > 0)
				return false;
			pendingClick = null;
			return true;
		}

		internal static void DoLabel(string kind, GUIContent content, GUIStyle style)
		{
			Record(kind, content.HostLabel, style, "");
		}

		internal static bool DoButton(GUIContent content, GUIStyle style)
		{
			Record("Button", content.HostLabel, style, "");
			// A host click makes the button return true during the Repaint pass; in Unity a button
			// returns true only while handling the mouse-up event.
			return TakeClick(content.HostLabel);
		}

		internal static bool DoToggle(bool value, GUIContent content, GUIStyle style)
		{
			string text = content.HostLabel;
			Record("Toggle", text, style, value ? " on" : " off");
			return TakeClick(text) ? !value : value;
		}

		internal static int DoToolbar(int selected, string[] texts, GUIStyle style)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++) {
				Record("Toolbar", texts[i], style, i == selected ? " selected" : "");
				if (TakeClick(texts[i]))
					result = i;
			}
			return result;
		}

		internal static string DoTextField(string text, int maxLength, char mask, GUIStyle style)
		{
			int index = fieldIndex++;
			if (recording)
				passFieldNames.Add(nextControlName);
			nextControlName = null;
			if (recording && enabled && pendingType != null && index == typeTarget) {
				text = pendingType;
				pendingType = null;
			}
			if (text == null)
				text = "";
			if (maxLength >= 0 && text.Length > maxLength)
				text = text.Substring(0, maxLength);
			string shown = mask == '\0' ? text : new string(mask, text.Length);
			string kind = mask == '\0' ? "TextField" : "PasswordField";
			Record(kind, shown, style, "");
			if (TakeClick(shown) || TakeClick(kind)) {
				// A click on a field (by its shown text or its kind) gives it the keyboard focus.
				focusedField = index;
				focusedControl = null;
			}
			return text;
		}

		internal static float DoSlider(float value, float left, float right, GUIStyle style)
		{
			int index = sliderIndex++;
			float v;
			if (recording && enabled && pendingSliders.TryGetValue(index, out v)) {
				pendingSliders.Remove(index);
				value = Mathf.Clamp(v, Mathf.Min(left, right), Mathf.Max(left, right));
			}
			Record("HorizontalSlider", value.ToString("0.00", CultureInfo.InvariantCulture), style, " #" + index);
			return value;
		}

		// ---- Unity's GUI ----
		public static void Label(Rect position, string text, GUIStyle style) { DoLabel("Label", new GUIContent(text), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { DoLabel("Label", content, style); }
		public static void Box(Rect position, string text, GUIStyle style) { DoLabel("Box", new GUIContent(text), style); }

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
		}

		/// <summary>
		/// The scale mode, alpha blending and aspect are ignored here; Unity uses them to fit and
		/// blend the image in the rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			// The drawn size shows, as the image is drawn at the size the caller asks.
			Record("Texture", new GUIContent(image).HostLabel, null, " " + position.width + "x" + position.height);
		}

		public static void SetNextControlName(string name)
		{
			// Only the next text field takes the name here, and other controls leave it set; Unity
			// gives the name to whatever control comes next.
			nextControlName = name;
		}

		public static void FocusControl(string name)
		{
			focusedControl = name;
			focusedField = -1;
		}
	}

	// Sizes are not laid out in the stand-in: an option only stands for what it asks.
	public sealed class GUILayoutOption
	{
	}

	public class GUILayout
	{
		/// <summary>
		/// The width is dropped in this stub, unlike Unity, whose option carries it to the layout.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel("Label", new GUIContent(text), GUI.skin.label); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", new GUIContent(text), style); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel("Label", new GUIContent(image), style); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(text), GUI.skin.button); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(text), style); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(image), style); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(content, style); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, new GUIContent(text), GUI.skin.toggle); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToggle(value, new GUIContent(text), style); }

		public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoToolbar(selected, texts, style); }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.DoTextField(text, -1, '\0', GUI.skin.textField); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.DoTextField(text, maxLength, '\0', GUI.skin.textField); }
		public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return GUI.DoTextField(password, -1, maskChar, GUI.skin.textField); }

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUI.DoSlider(value, leftValue, rightValue, GUI.skin.horizontalSlider);
		}

		/// <summary>
		/// Both leave no gap here; Unity adds fixed or flexible space to the layout.
		/// </summary>
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static void BeginHorizontal(params GUILayoutOption[] options) { GUI.BeginGroup("Horizontal"); }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { GUI.BeginGroup("Horizontal"); }
		public static void EndHorizontal() { GUI.EndGroup("Horizontal"); }
		public static void BeginVertical(params GUILayoutOption[] options) { GUI.BeginGroup("Vertical"); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { GUI.BeginGroup("Vertical"); }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.BeginGroup("Vertical"); }
		public static void EndVertical() { GUI.EndGroup("Vertical"); }
		public static void BeginArea(Rect screenRect) { GUI.BeginGroup("Area"); }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { GUI.BeginGroup("Area"); }
		public static void EndArea() { GUI.EndGroup("Area"); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			// Returns the position unchanged in this stub; Unity returns it as moved by the user's
			// scrolling.
			GUI.BeginGroup("ScrollView");
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style)
		{
			GUI.BeginGroup("ScrollView");
			return scrollPosition;
		}

		public static void EndScrollView() { GUI.EndGroup("ScrollView"); }
	}
}
