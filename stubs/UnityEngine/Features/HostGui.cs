// Stand-in for the Unity engine (UnityEngine): the host's hand on the GUI, the stand-in's own
// (what a player's mouse and keyboard do to the IMGUI controls in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Host
	{
		// The next recording pass returns true for the n-th (from 1) enabled button, toggle (flips) or
		// toolbar entry (selects) with that text (else image name, else tooltip); a text or password
		// field clicked by its shown text (a password field shows its mask) or by its kind
		// ("TextField", "PasswordField") takes the keyboard focus.
		public static void Click(string text, int n = 1)
		{
			GUI.pendingClick = text;
			GUI.pendingClickSkip = n - 1;
		}

		// The next recording pass's focused text or password field (clicked, or GUI.FocusControl),
		// else its first, returns this text (cut to the field's maximum length).
		public static void Type(string text)
		{
			GUI.pendingType = text ?? "";
		}

		// The next recording pass's n-th horizontal slider (from 0, in drawing order) returns this value.
		public static void SetSlider(int n, float value)
		{
			GUI.pendingSliders[n] = value;
		}

		// Host.Reset (Core/Host.cs) clears the GUI and the display settings too.
		static partial void ResetFeatures()
		{
			GUI.HostReset();
			Screen.HostReset();
			QualitySettings.HostReset();
			AudioListener.volume = 1f;
			AudioSource.played.Clear();
		}

		// The controls of the last recording pass, one line each: kind, "text", style, state, "disabled".
		public static IList<string> GuiControls
		{
			get { return GUI.lastControls.AsReadOnly(); }
		}
	}
}
