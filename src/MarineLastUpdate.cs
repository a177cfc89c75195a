/*
 * Calls Marine.LastUpdate from LateUpdate while the sibling Marine is enabled.
 */
using UnityEngine;

public class MarineLastUpdate : MonoBehaviour 
{
	Marine marine;

	void Awake()
	{
		marine = GetComponent<Marine>();
		if (marine == null) {
			Destroy(this);
			return;
		}
	}

	void LateUpdate()
	{
		if(marine.enabled)
			marine.LastUpdate();
	}
}
