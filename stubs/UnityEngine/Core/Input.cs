// Stand-in for the Unity engine (UnityEngine): Input and KeyCode; the host presses, holds and releases keys
// and mouse buttons and sets the mouse axes (Host.PressKey, HoldKey, ReleaseKey, SetMouse).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static List<KeyCode> s_ReleaseNext = new List<KeyCode>();
		internal static List<KeyCode> s_PendingPress = new List<KeyCode>();
		internal static List<KeyCode> s_PendingHold = new List<KeyCode>();
		internal static List<KeyCode> s_PendingRelease = new List<KeyCode>();
		internal static Vector2 s_PendingMouse;
		static Vector2 s_Mouse;

		// Stand-in's own, for the GUI part: keys that went down / up this frame.
		internal static List<KeyCode> HostDownThisFrame = new List<KeyCode>();
		internal static List<KeyCode> HostUpThisFrame = new List<KeyCode>();

		internal static void HostReset()
		{
			s_Held.Clear(); s_ReleaseNext.Clear(); s_PendingPress.Clear(); s_PendingHold.Clear(); s_PendingRelease.Clear();
			HostDownThisFrame.Clear(); HostUpThisFrame.Clear();
			s_PendingMouse = Vector2.zero; s_Mouse = Vector2.zero;
		}

		internal static void HostBeginFrame()
		{
			HostDownThisFrame.Clear();
			HostUpThisFrame.Clear();
			foreach (KeyCode k in s_ReleaseNext)
				if (s_Held.Remove(k)) HostUpThisFrame.Add(k);
			s_ReleaseNext.Clear();
			foreach (KeyCode k in s_PendingRelease)
				if (s_Held.Remove(k)) HostUpThisFrame.Add(k);
			foreach (KeyCode k in s_PendingPress)
				if (s_Held.Add(k)) { HostDownThisFrame.Add(k); s_ReleaseNext.Add(k); }
			foreach (KeyCode k in s_PendingHold) {
				if (s_Held.Add(k)) HostDownThisFrame.Add(k);
				s_ReleaseNext.Remove(k);
			}
			s_PendingPress.Clear(); s_PendingHold.Clear(); s_PendingRelease.Clear();
			s_Mouse = s_PendingMouse;
			s_PendingMouse = Vector2.zero;
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return HostDownThisFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return HostUpThisFrame.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return HostDownThisFrame.Count > 0; } }

		/// <summary>
		/// This returns the raw value at once (the keyboard axes jump straight to -1, 0 or 1),
		/// unlike Unity, which smooths keyboard axes toward their target with the axis sensitivity
		/// and gravity settings.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		static float GetAxisRaw(string axisName)
		{
			switch (axisName) {
				case "Mouse X": return s_Mouse.x;
				case "Mouse Y": return s_Mouse.y;
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse ScrollWheel": return 0f;
			}
			throw new UnityException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Project Settings -> Input");
		}
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
