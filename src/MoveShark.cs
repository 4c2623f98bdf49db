/*
 * Drives a swimming fin along the MoveLoop path: when the loop reverses it pauses movement, plays
 * a turn animation, then mirrors the sprite and resumes swimming. A splash sprite grows toward
 * mid-path, and Dive and Rise lerp the height down by diveY and back over one second.
 */
using UnityEngine;


public class MoveShark : MoveLoop
{
	public Transform splash;
	public float splashScaleSpeed = 4f;
	public float diveY;

	private bool _isTurning;
	private bool _isFacingRight;
	private Animation _animation;
	private SpriteRenderer _splashSpriteRenderer;
	private bool _isSplashScaling;
	private bool _isDiving;
	private bool _isRising;
	private float _diveInitTime;

	private string _FIN_TURN_ANIM = "Fin_Turn";
	private string _FIN_SWIM_ANIM = "Fin_Swim";
	private float _DIVE_TIME = 1f;


	void Start()
	{
		_isFacingRight = true;
		_animation = GetComponent< Animation >();
		_splashSpriteRenderer = splash.GetComponent< SpriteRenderer >();
	}

	void Update()
	{
		// Captured before base.Update overwrites _prevFactor, so the pair shows whether the factor
		// rose or fell this frame.
		float prevFactor = _prevFactor;

		// Skipping base.Update while turning freezes both position and the loop clock until the
		// animation ends.
		if ( !_isTurning )
		{
			base.Update();
			if ( ( _isFacingRight && prevFactor > _prevFactor ) ||
				 ( !_isFacingRight && prevFactor < _prevFactor ) )
			{
				_isFacingRight = !_isFacingRight;
				_isTurning = true;
				_animation.Play( _FIN_TURN_ANIM );
				_splashSpriteRenderer.enabled = false;
				_isSplashScaling = false;
			}
			// Splash scale is 0 at both ends of the path and 1 at factor 0.5.
			splash.transform.localScale = Vector3.one
				* Mathf.Abs( Mathf.Sin( _prevFactor * Mathf.PI ) );

		} else if ( _isTurning && !_animation.isPlaying )
		{
			_isTurning = false;
			_animation.Play( _FIN_SWIM_ANIM );
			// The x scale is mirrored only after the turn animation has finished.
			transform.localScale = new Vector3( transform.localScale.x * -1f,
				transform.localScale.y, transform.localScale.z );
			_splashSpriteRenderer.enabled = true;
		}

		if ( _isDiving )
		{
			// The height stays lowered after one second until Rise is called.
			float factor = Mathf.Min( 1f, ( Time.time - _diveInitTime ) / _DIVE_TIME );
			transform.position = new Vector3( transform.position.x, 
				Mathf.Lerp( _initPos.y, _initPos.y - diveY, factor ),
				transform.position.z );

		} else if ( _isRising )
		{
			float factor = ( Time.time - _diveInitTime ) / _DIVE_TIME;
			transform.position = new Vector3( transform.position.x, 
				Mathf.Lerp( _initPos.y - diveY, _initPos.y, factor ),
				transform.position.z );

			// Lerp clamps past 1, so the last frame lands exactly at the start height.
			if ( factor >= 1f )
			{
				_isRising = false;
			}
		}
	}

	void Dive()
	{
		_isDiving = true;
		_diveInitTime = Time.time;
	}

	void Rise()
	{
		_isRising = true;
		_isDiving = false;
		_diveInitTime = Time.time;
	}
}
