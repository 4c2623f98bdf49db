using UnityEngine;

/// <summary>
/// Runs each list in turn after the player has stood idle for idleTime seconds with no other list
/// active.
/// </summary>
public class IdleActionLists : MonoBehaviour 
{
	public AC.ActionListAsset[]							actionLists;
	public float										idleTime;

	private int 										_currentIndex;
	private float 										_currentTime;

	private AC.Player									_player;

	private void Awake () 
	{
		_currentIndex = 0;
		_currentTime = Time.time;
		_player = AC.KickStarter.player;
	}

	private void Update () 
	{
		//if an action list is playing, don't move the index or restart the timer
		for (int i = 0; i < actionLists.Length; ++i)
		{
			// While one of these lists runs, the timer is left alone, so the next idle period is
			// counted from when the timer was last reset.
			if (AC.KickStarter.actionListAssetManager.IsListRunning(actionLists[i]))
			{
				return;
			}
		}

		//if no cutscene is playing and the player is idle, then increment the timer and potentially move 
		//to the next index
		if (!AC.KickStarter.actionListManager.IsActiveList && _player.charState == AC.CharState.Idle)
		{
			if (Time.time - _currentTime >= idleTime)
			{
				// Runs the current list, then wraps the index so the lists repeat in order.
				actionLists[_currentIndex++].RunFromIndex(0);
				if (_currentIndex >= actionLists.Length)
				{
					_currentIndex = 0;
				}
				_currentTime = Time.time;
			}
		}
		else //reset timer
		{
			_currentTime = Time.time;
		}
	}
}
