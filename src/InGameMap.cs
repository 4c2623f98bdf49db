/*
 * Marks the highest unlocked level complete when it is the current one.
 */
using UnityEngine;

public class InGameMap : MonoBehaviour 
{
	void SetCompleted()
	{
		if (WorldMapManager.CurrentLevel == WorldMapManager.MaxLevel && !WorldMapManager.MaxLevelComplete)
			WorldMapManager.MaxLevelComplete = true;
	}
}
