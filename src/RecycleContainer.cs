/*
 * Forwards recycling of its configured type to the scene's Recycler, passing the hole's world
 * position, and runs a set action list for the wrong-container dialog.
 */
using UnityEngine;
using AC;

public class RecycleContainer : MonoBehaviour 
{
	private const string 					_RECYCLER_TAG = "Recycler";

	public EITEM_RECYCLE_TYPE				recycleType;
	public Transform						containerHole;
	public ActionList 						wrongContainerActionList;

	private Recycler 						_recycler;

	private void Awake()
	{
		_recycler = FindObjectOfType<Recycler>();
	}

	public void RecycleItem()
	{
		_recycler.RecycleItem(recycleType, containerHole.position);
	}

	public void WrongContainerDialog()
	{
		wrongContainerActionList.RunFromIndex(0);
	}
}
