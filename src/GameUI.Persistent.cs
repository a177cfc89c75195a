/*
 * Static network smoothing ratio that the settings slider edits from 0 to 20.
 */
using UnityEngine;

public partial class GameUI
{
	public static float proxyInterpRatio = 2.0f;
}
