/*
 * Finds the MarineController whose network view the given player owns, or null.
 */
using UnityEngine;
using uLink;

public static class NetworkPlayerExtension
{
	public static MarineController GetMarineController(this uLink.NetworkPlayer player)
	{
		foreach (MarineController mc in MarineController.AllControllers) {
			if ((mc.networkView != null) && (mc.networkView.owner == player)) {
				return mc;
			}
		}
		return null;
	}
}
