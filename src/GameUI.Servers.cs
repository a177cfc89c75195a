/*
 * Shared menu state: the debug network-emulation level and the pre-game top bar tabs.
 */
using UnityEngine;

public partial class GameUI
{
	private static int networkEmulation;

	private int selectedTopBarIndex = 0;
	private string[] topBarNames = new string[2] {"MISSIONS", "SETTINGS"};
}
