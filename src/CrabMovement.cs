/*
 * Moves this object along a chain of offsets from its starting position, in step with a four-state
 * animator cycle. Update counts each change of animator state to know which of the four clips is
 * playing. During clip 0 it walks forward offset by offset, during clip 2 it walks back, and clips
 * 1 and 3 leave it where it is. Each leg lasts that clip's time divided by the number of offsets.
 * The count assumes the animator visits its states in order and starts on the first one.
 */
using UnityEngine;

public class CrabMovement : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Clip lengths in seconds, indexed by _currentClip; the times for clips 0 and 2 are split
    /// equally among the offset legs.
    /// </summary>
    private readonly float[] _ANIMATION_TIMES = { 3.5f, 0.772776f, 3.5f, 0.7538294f };
    #endregion

    #region Public Variables
    public Vector3[] offsets;
    #endregion

    #region Private Variables
    private Animator _animator                 = null;
    private int _STATE_COUNT                   = 4;
    private int _currentClip                   = 0;
    private Vector3 _originalPos               = Vector3.zero;
    private float _currentAnimTime             = 0f;
    private AnimatorStateInfo _currentState    = default(AnimatorStateInfo);
    private int _currentOffsetIndex            = 0;
    #endregion

	void Awake()
    {
        _animator             = GetComponentInChildren<Animator>();
        _currentClip          = 0;
        _originalPos          = transform.position;
        _currentAnimTime      = 0f;
        _currentState         = _animator.GetCurrentAnimatorStateInfo(0);
        _currentOffsetIndex   = 0;
	}

    void Update()
    {
        // Any change of state hash advances the clip counter, wrapping from 3 back to 0, and
        // restarts the timer so the new clip begins at the start of a leg.
        if (_animator.GetCurrentAnimatorStateInfo(0).shortNameHash != _currentState.shortNameHash)
        {
            if (++_currentClip >= _STATE_COUNT)
            {
                _currentClip = 0;
            }

            _currentAnimTime  = 0f;
            _currentState     = _animator.GetCurrentAnimatorStateInfo(0);
        }

        switch (_currentClip)
        {
            case 0:
                // Example: with two offsets and a 3.5 s clip, each leg takes 1.75 s; leg 0 goes
                // from the original position to offsets[0], and leg 1 goes from offsets[0] to
                // offsets[1].
                transform.position = Vector3.Lerp(_currentOffsetIndex == 0 ? 
                                                  _originalPos : 
                                                  _originalPos + offsets[_currentOffsetIndex - 1],
                                                  _originalPos + offsets[_currentOffsetIndex], 
                                                  _currentAnimTime / (_ANIMATION_TIMES[_currentClip] / offsets.Length));
                break;
            case 2:
                // Mirrors case 0: it moves from the current offset back toward the previous
                // offset, or toward the original position at index 0.
                transform.position = Vector3.Lerp(_originalPos + offsets[_currentOffsetIndex], 
                                                  _currentOffsetIndex == 0 ? 
                                                  _originalPos : 
                                                  _originalPos + offsets[_currentOffsetIndex - 1],
                                                  _currentAnimTime / (_ANIMATION_TIMES[_currentClip] / offsets.Length));
                break;
            default:
                break;
        }

        _currentAnimTime += Time.deltaTime;

        // A leg ends when the elapsed time reaches its share of the clip. The index stops at the
        // last offset going forward and at 0 going back.
        if (_currentAnimTime / (_ANIMATION_TIMES[_currentClip] / offsets.Length) >= 1f)
        {
            _currentAnimTime = 0f;

            if (_currentClip == 0 && _currentOffsetIndex < offsets.Length - 1)
            {
                _currentOffsetIndex++;
            }
            else if (_currentClip == 2 && _currentOffsetIndex > 0)
            {
                _currentOffsetIndex--;
            }
        }
    }
}
