/*
 * Keeps the object on the Ignore Raycast layer unless an AC inventory item is selected, switching
 * layers from AC inventory events that are subscribed only while the component is enabled.
 */
using UnityEngine;

public class HotspotClickableHandler : MonoBehaviour {

	private void Awake () 
	{
		MakeUnclickable(null);
	}

	private void OnEnable()
	{
		AC.EventManager.OnInventorySelect += MakeClickable;
		AC.EventManager.OnInventoryDeselect += MakeUnclickable;
		AC.EventManager.OnInventoryCombine += MakeUnclickable;
	}
	
	private void OnDisable()
	{
		AC.EventManager.OnInventorySelect -= MakeClickable;
		AC.EventManager.OnInventoryDeselect -= MakeUnclickable;
		AC.EventManager.OnInventoryCombine -= MakeUnclickable;
	}

	//makes this object clickable while an inventory item is selected
	void MakeClickable (AC.InvItem item)
	{
		if (gameObject != null)
		{
			gameObject.layer = LayerMask.NameToLayer("Default");
		}
	}
	
	//makes this object ignore raycasts
	void MakeUnclickable (AC.InvItem item)
	{
		if (gameObject != null)
		{
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
	}

	/// <summary>
	/// Two-item overload so the same name can handle the combine event, which passes both items.
	/// </summary>
	void MakeUnclickable (AC.InvItem item1, AC.InvItem item2)
	{
		if (gameObject != null)
		{
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		}
	}

	/// <summary>
	/// SetActive(false) runs OnDisable and SetActive(true) runs OnEnable, so the event handlers are
	/// removed and added again around the layer change.
	/// </summary>
	public void ForceIgnoreRaycast()
	{
		//deactivate object
		gameObject.SetActive(false);
		MakeUnclickable(null);
		//activate object again
		gameObject.SetActive(true);
	}
}
