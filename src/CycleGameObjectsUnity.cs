using UnityEngine;

/// <summary>
/// Shows one group of objects at a time and moves on to the next group that has objects each time E
/// is pressed.
/// </summary>
public class CycleGameObjectsUnity : MonoBehaviour
{	
	[System.Serializable]
	public class GameObjectGroup
	{
		public GameObject[] gameObjects;
	}
	
	public GameObjectGroup[] groups;
	
	int nextGroupIdx = 0;
	int curGroupIdx = -1;
	
	void Start()
	{
		ToggleNextGameObject();
	}
	
	void ToggleNextGameObject()
	{
		// make sure we always show one game object
		int showGo = -1; // index of the gameObject we should show
		
		if (groups.Length > 0)
		{
			int groupIdx = nextGroupIdx;
			// Visits each group once, starting at nextGroupIdx and wrapping around; the first
			// group with a live object is shown and all the others are hidden.
			for (int i = 0; i < groups.Length; ++i, ++groupIdx)
			{
				if (groupIdx >= groups.Length)
				{
					groupIdx = 0; // wrap around
				}
				
				GameObjectGroup group = groups[groupIdx];
				if (group == null) continue;
				
				// A group whose gameObjects array is null throws here.
				for (int objIdx = 0; objIdx < group.gameObjects.Length; ++objIdx)
				{
					GameObject go = group.gameObjects[objIdx];
					if (!go) continue;
                    
					// set the first game object we find to be 'active' and show it
					// other GameObjects are shown only if they are already active...
					if (showGo == -1)
					{
						showGo = groupIdx;
					}
					
					// if this is the active group, then only show it..
					if (showGo == groupIdx)
					{
						go.SetActive(true);
						go.BroadcastMessage("OnActivateGameObject", SendMessageOptions.DontRequireReceiver);
					}
					// ..otherwise hide it
					else
					{
						// if the object was shown and it is of the active group, and it has a deactivate method..
						if ((curGroupIdx != -1) && (groupIdx == curGroupIdx))
						{
							go.BroadcastMessage("OnDeactivateGameObject", SendMessageOptions.DontRequireReceiver);
						}
						
						go.SetActive(false);
					}
				}
			}
		}
		
		// if we didn't find any group.gameObjects, disable the script so it no longer calls the update..
		if (showGo == -1)
		{
            // With no live object in any group, the script turns itself off and E does nothing
            // from then on.
            enabled = false;
		}
		else
		{
			// curGroupIdx takes the shown group, so it gets OnDeactivateGameObject next time.
			curGroupIdx = showGo;
			nextGroupIdx = showGo + 1;
			if (nextGroupIdx >= groups.Length)
			{
				nextGroupIdx = 0; // wrap around
			}
		}
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.E))
		{
			ToggleNextGameObject();
		}
	}
}
