/*
 * Swings the object between its start and start plus moveBy along a sine, on its own clock that
 * subclasses can pause.
 */
using UnityEngine;


public class MoveLoop : MonoBehaviour
{
	public float speed;
	public Vector3 moveBy;

	protected Vector3 _initPos;
	protected float _selfTime;
	protected float _prevFactor;

	
	void Awake()
	{
		_initPos = transform.position;
		_prevFactor = ( Mathf.Sin( Time.time * speed ) + 1f ) / 2f;
		_selfTime = Time.time;
	}
	
	protected void Update()
	{
		float factor = ( Mathf.Sin( _selfTime * speed ) + 1f ) / 2f;
		transform.position = _initPos + factor * moveBy;

		// Kept so subclasses can compare factors and tell direction.
		_prevFactor = factor;
		_selfTime += Time.deltaTime;
	}
}
