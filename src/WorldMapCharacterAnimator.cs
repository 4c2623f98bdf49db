/*
 * Switches a character's legacy Animation between idle and run clips by checking each frame
 * whether its position changed. Clip names are the GameObject's name plus a suffix, e.g.
 * "Lana_Idle R" for an object named Lana.
 */
using UnityEngine;

/// <summary>
/// Very naive character animation management
/// </summary>
public class WorldMapCharacterAnimator : MonoBehaviour 
{
    private const string _IDLE_ANIM = "_Idle R";
    private const string _RUN_ANIM = "_Run R";

    Animation _animation;
    private string _charName;
    private bool _isRunning;
    private Vector3 _lastPos;

	// Use this for initialization
	void Awake () 
    {
        _animation = GetComponentInChildren<Animation>();
        _charName = gameObject.name;
	    _lastPos = transform.position;

        _animation.Play(_charName + _IDLE_ANIM);
	}

    void Update()
    {
        // Play is called only when the state flips, not every frame.
        if (!_isRunning && _lastPos != transform.position)
        {
            _isRunning = true;
            _animation.Play(_charName + _RUN_ANIM);
        }
        else if (_isRunning && _lastPos == transform.position)
        {
            _isRunning = false;
            _animation.Play(_charName + _IDLE_ANIM);
        }

        _lastPos = transform.position;
    }
}
