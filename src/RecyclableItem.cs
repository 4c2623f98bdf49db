/*
 * Tags the child Hotspot with the RecyclableItem tag and reports pickups to a Recycler held in a
 * static field shared by all instances, which PickedUpItem looks up again if it is still null.
 */
using UnityEngine;
using UnityEngine.UI;
using AC;

public class RecyclableItem : MonoBehaviour 
{
	public const string 					_RECYCLABLE_ITEM_TAG = "RecyclableItem";

	private static Recycler					_recycler;

	public EITEM_RECYCLE_TYPE				recycleType;
	private Hotspot 						_containerHotSpot;
	public SpriteRenderer					itemSpriteRenderer;
	public string 							itemName;

	private void Awake () 
	{
		_containerHotSpot = GetComponentInChildren<Hotspot>();
		if (_containerHotSpot != null)
		{
			_containerHotSpot.gameObject.tag = _RECYCLABLE_ITEM_TAG;
		}

		if (_recycler == null)
		{
			_recycler = FindObjectOfType<Recycler>();
		}
	}

	public void PickedUpItem()
	{
		if (_recycler == null)
		{
			_recycler = FindObjectOfType<Recycler>();
		}
		_recycler.PlayerPickedUpItem(this);
	}
}
