/*
 * Counts every object found by FindObjectsOfType by its runtime type name on each GUI pass, then
 * lists the types in a scrollable panel, largest count first, so steadily growing counts stand
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour {
	private Vector2 scrollPosition;
	private void OnGUI() {
		Object[] allObjects = FindObjectsOfType(typeof(Object));
		Dictionary<string,int> names = new Dictionary<string,int>();
		foreach (Object o in allObjects) {
			string oName = o.GetType().ToString();
			if (names.ContainsKey(oName)) {
				names[oName]++;
			} else {
				names[oName] = 1;
			}
		}
		List<KeyValuePair<string,int>> pairList = new List<KeyValuePair<string,int>>(names);
		pairList.Sort(delegate (KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair) {
			// Comparing the second pair to the first reverses the default order, giving a
			// descending sort by count.
			return nextPair.Value.CompareTo(firstPair.Value);
		});
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
		foreach (KeyValuePair<string,int> kvp in pairList) {
			GUILayout.Label(kvp.Key + ": " + kvp.Value);
		}
		GUILayout.EndScrollView();
	}
}
