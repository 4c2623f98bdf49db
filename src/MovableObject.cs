/*
 * Moves this object a fixed step in one of four directions with iTween while moving the player the
 * same distance, opposite to it on x and alongside it on y. The arrows are hidden when a move
 * starts and shown again when this object's tween ends. EnableArrows sets the rigidbody mass to
 * 1000 after each move, and DisableArrows sets it to 1 at the start of the next.
 */
using UnityEngine;
using AC;

public class MovableObject : MonoBehaviour 
{
	private const float 			_OBJECT_MOVEMENT_DISTANCE = 5.0f;
	private const float 			_OBJECT_MOVEMENT_DURATION = 5.0f;

	public 	GameObject 				arrows;
	public 	GameObject 				leftArrow;
	public 	GameObject 				rightArrow;
	public 	GameObject				upArrow;
	public 	GameObject				downArrow;

	private GameObject 				_player;
	private NPC 					_marco;
	private Rigidbody2D 			_rigidbody;

	private void Awake () 
	{
		_rigidbody = GetComponent<Rigidbody2D>();
		_player = GameObject.FindWithTag("Player");
		// Assumes an object tagged Marco with an NPC component exists; otherwise Awake throws.
		_marco = GameObject.FindWithTag("Marco").GetComponent<NPC>();
	}

	public void ActivateArrows()
	{
		arrows.gameObject.SetActive(true);
	}
	
	public void DeactivateArrows()
	{
		arrows.gameObject.SetActive(false);
	}

	public void MoveLeft()
	{
		DisableArrows();
		// onComplete names EnableArrows, which iTween calls by message on this object after the
		// 5-second tween; the player's tween has no callback, so only this object's tween shows
		// the arrows again.
		iTween.MoveBy(gameObject, iTween.Hash("x", -_OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION  , "onComplete", "EnableArrows"));
		iTween.MoveBy(_player, iTween.Hash("x", _OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION));
	}

	public void MoveRight()
	{
		DisableArrows();
		iTween.MoveBy(gameObject, iTween.Hash("x", _OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION, "onComplete", "EnableArrows"));
		iTween.MoveBy(_player, iTween.Hash("x", -_OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION));
	}

	public void MoveUp()
	{
		DisableArrows();
		iTween.MoveBy(gameObject, iTween.Hash("y", _OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION, "onComplete", "EnableArrows"));
		// For vertical moves the player goes the same way as the object, so MoveUp shifts both by
		// +5 on y.
		iTween.MoveBy(_player, iTween.Hash("y", _OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION));
	}

	public void MoveDown()
	{
		DisableArrows();
		iTween.MoveBy(gameObject, iTween.Hash("y", -_OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION, "onComplete", "EnableArrows"));
		iTween.MoveBy(_player, iTween.Hash("y", -_OBJECT_MOVEMENT_DISTANCE, "time", _OBJECT_MOVEMENT_DURATION));	
	}

	private void DisableArrows()
	{
		_rigidbody.mass = 1.0f;

		leftArrow.SetActive(false);
		rightArrow.SetActive(false);
		upArrow.SetActive(false);
		downArrow.SetActive(false);
	}

	private void EnableArrows()
	{
		_rigidbody.mass = 1000.0f;

		leftArrow.SetActive(true);
		rightArrow.SetActive(true);
		upArrow.SetActive(true);
		downArrow.SetActive(true);
	}
}
