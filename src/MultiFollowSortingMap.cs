using Anima2D;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using AC;

[RequireComponent(typeof(FollowSortingMap))]
public class MultiFollowSortingMap : MonoBehaviour 
{
	public SpriteMeshInstance[]				sprites;
	public SortingGroup 					sortGroup;

	private int[] 							_originalSortingOrders;
	private FollowSortingMap 				_followSortingMap;
	/// <summary>
	/// Starts at -999 so it only stands for an order that was never read.
	/// </summary>
	private int								_lastSortingOrder = -999;

	private void Awake () 
	{
		//if user didn't add any sprites, get them all
		if (sprites.Length == 0)
		{
			// Empty array means every SpriteMeshInstance on this object and all its descendants,
			// collected depth first.
			sprites = GetAllSprites(transform).ToArray();
		}

		// Indexes match sprites; null entries keep a 0 here and are skipped in SetOrder.
		_originalSortingOrders = new int[sprites.Length];

		//get all sprites and store the original sorting orders
		for (int i = 0; i < sprites.Length; ++i)
		{
			if (sprites[i] == null)
			{
				continue;
			}
			_originalSortingOrders[i] = sprites[i].sortingOrder;
		}

		_followSortingMap = GetComponent<FollowSortingMap>();
	}

	private void Start()
	{
		//there is a chance that the sorting map's update will be called after ours, meaning we may be missing our sorting order
		try
		{
			// An order that does not parse yet throws FormatException, so the map is updated and
			// read again; a second failed parse leaves the order at 0.
			_lastSortingOrder = int.Parse(_followSortingMap.GetOrder());
		}
		catch (FormatException)
		{
			_followSortingMap.UpdateSortingMap();
			int.TryParse(_followSortingMap.GetOrder(), out _lastSortingOrder);
		}

		SetOrder(_lastSortingOrder);
	}

	private void Update()
	{
		//get string order
		int tempOrder = 0;
		// Only reapplies when the parsed order changes; strings that fail to parse leave the
		// current order.
		if (int.TryParse(_followSortingMap.GetOrder(), out tempOrder) && _lastSortingOrder != tempOrder)
		{
			SetOrder(tempOrder);
		}
	}

	//sets the order of all sprites to the original order plus the new order
	private void SetOrder(int order)
	{
		for (int i = 0; i < sprites.Length; ++i)
		{
			if (sprites[i] == null)
			{
				continue;
			}
			// Keeps each sprite's own offset: a sprite originally at 3 with map order 20 becomes
			// 23.
			sprites[i].sortingOrder = _originalSortingOrders[i] + order;
		}

		if (sortGroup != null)
		{
			sortGroup.sortingOrder = order;
		}

		//update last order
		_lastSortingOrder = order;
	}

	//returns the list of all sprites being used by a given game object
	private List<SpriteMeshInstance> GetAllSprites(Transform currentTransform)
	{
		List<SpriteMeshInstance> sprites = new List<SpriteMeshInstance>();

		//add the object's sprite to the list
		SpriteMeshInstance parentSprite = currentTransform.GetComponent<SpriteMeshInstance>();
		if (parentSprite != null)
		{
			sprites.Add(parentSprite);
		}
		
		//early exit; no children to get sprites from
		if (currentTransform.childCount == 0)
		{
			return sprites;
		}
		
		//get sprites from children
		for (int i = 0; i < currentTransform.childCount; ++i)
		{
			sprites.AddRange(GetAllSprites(currentTransform.GetChild(i)));
		}
		
		return sprites;
	}
}
