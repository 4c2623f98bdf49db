/*
 * Gives a Char a set of named actions, each mapped to a CharacterAnimator custom clip. The left or
 * right version of each clip follows the sign of the sprite's x scale. Item actions load a prefab
 * from Resources by index and parent it to holdObject. While an item is held, Update destroys it
 * and clears the custom flag when its timer runs out or, for loops, when neither direction of the
 * tracked clip is still playing.
 */
using UnityEngine;
using AC;

public class ForceAnimation : MonoBehaviour 
{
    /// <summary>
    /// Indexed by the itemIndex argument of the item actions; 0 loads "Tire" and 6 loads "Fruit2",
    /// and any other index outside 0..6 except -1 throws.
    /// </summary>
    public readonly static string[] _ITEM_PREFABS_RESOURCES = { "Tire", "Fruit", "MutatedCrab", "Shell", "Boot", "SodaCan", "Fruit2"};

    public string startAnimName;
    public bool skipStart;
    public Transform holdObject;
    public float startDelay;

    /// <summary>
    /// The itemIndex passed to the last PlayThrow or PlayCrouch call, or -1 when that call had no
    /// item.
    /// </summary>
    public int LastItemIndex { get; private set; }

    CharacterAnimator _anim;
    Char _char;
    Animation _animation;

    GameObject _instantiatedObject;
    /// <summary>
    /// The held item is dropped once Time.time minus this start time reaches _targetAnimTime; loops
    /// set the target to infinity.
    /// </summary>
    float _currentAnimTime;
    float _targetAnimTime;
    /// <summary>
    /// When true, the held item is also dropped as soon as neither _animNameL nor _animNameR is
    /// playing.
    /// </summary>
    bool _usingAnimLoop;
    string _animNameR;
    string _animNameL;

    void Awake()
    {
        _char = GetComponent<Char>();
        // The as cast gives null if the engine is not a CharacterAnimator.
        _anim = _char.GetAnimEngine() as CharacterAnimator;
        _animation = _char.GetComponentInChildren<Animation>();
    }

    void Start()
    {
        // startAnimName is played startDelay seconds after Start unless skipStart is set.
        if (skipStart == false)
        {
            Invoke("StartAnimPlay", startDelay);
        }
    }

    void Update()
    {
        if (_instantiatedObject != null)
        {
            // For example, with a 2 s "Hold R" clip, an item from PlayUse is destroyed about 2 s
            // later; a loop instead waits until the hold clip stops.
            if (Time.time - _currentAnimTime >= _targetAnimTime || (_usingAnimLoop == true && _animation.IsPlaying(_animNameL) == false && _animation.IsPlaying(_animNameR) == false))
            {
                Destroy(_instantiatedObject);
                _animNameR = _animNameL = string.Empty;
                _usingAnimLoop = false;
                // Only the custom flag is cleared here; no idle clip is started.
                StopCustom();
            }
        }
    }

    void StartAnimPlay()
    {
        _anim.PlayCustom(startAnimName);
    }

    void PlayWalk()
    {
        // A negative x scale means the sprite is mirrored, so the left clip is forced; Mathf.Sign
        // returns 1 for zero, so a zero scale counts as facing right.
        _anim.PlayCustom("Walk", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayVictory()
    {
        _anim.PlayVictory();
    }

    void PlayFish()
    {
        _anim.PlayCustom("Fish", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayFishThrow()
    {
        _anim.PlayCustom("Fish_Throw", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayFishPull()
    {
        // Passing true for returnToIdle makes the clip fall back to idle after its length;
        // PlaySurpriseLoop passes false for the same clip.
        _anim.PlayCustom("Fish_Pull", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    public void PlaySurprise()
    {
        _anim.PlayCustom("Surprise", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    public void PlaySurpriseLoop()
    {
        _anim.PlayCustom("Surprise", Mathf.Sign(_char.spriteChild.localScale.x) == -1, false);
    }

    void PlayUse(int itemIndex = -1)
    {
        GameObject instantiatedObject = null;

        // With the default -1 or no holdObject, nothing is spawned and the timer fields keep their
        // earlier values.
        if (itemIndex != -1 && holdObject != null)
        {
            instantiatedObject = Instantiate(Resources.Load(_ITEM_PREFABS_RESOURCES [itemIndex])) as GameObject;
            instantiatedObject.transform.parent = holdObject;
            instantiatedObject.transform.localPosition = Vector3.zero;
            instantiatedObject.transform.localRotation = Quaternion.identity;

            _currentAnimTime = Time.time;
            // The timer uses the length of the right-facing clip even when the left clip plays.
            _targetAnimTime = _animation [_char.name + "_Hold R"].length;
            _usingAnimLoop = false;
        }

        // The new hold replaces any earlier held item.
        if (_instantiatedObject != null)
        {
            Destroy(_instantiatedObject);
        }

        // A null here means nothing is held, so Update stops checking the timer.
        _instantiatedObject = instantiatedObject;
        _anim.PlayCustom("Hold", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayUseLoop(int itemIndex = -1)
    {
        GameObject instantiatedObject = null;

        if (itemIndex != -1 && holdObject != null)
        {
            instantiatedObject = Instantiate(Resources.Load(_ITEM_PREFABS_RESOURCES [itemIndex])) as GameObject;
            instantiatedObject.transform.parent = holdObject;
            instantiatedObject.transform.localPosition = Vector3.zero;
            instantiatedObject.transform.localRotation = Quaternion.identity;

            _currentAnimTime = Time.time;
            // An infinite target leaves only the clip-stopped test to end the hold.
            _targetAnimTime = float.PositiveInfinity;
        }

        if (_instantiatedObject != null)
        {
            Destroy(_instantiatedObject);
        }

        _instantiatedObject = instantiatedObject;
        // The loop fields are set even when no item is spawned, but Update only checks them while
        // an item is held.
        _usingAnimLoop = true;
        _animNameR = _char.name + "_Hold R";
        _animNameL = _char.name + "_Hold L";
        _anim.PlayCustom("Hold", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayThrow(int itemIndex = -1)
    {
        GameObject instantiatedObject = null;

        if (itemIndex != -1 && holdObject != null)
        {
            instantiatedObject = Instantiate(Resources.Load(_ITEM_PREFABS_RESOURCES [itemIndex])) as GameObject;
            instantiatedObject.transform.parent = holdObject;
            instantiatedObject.transform.localPosition = Vector3.zero;

            _currentAnimTime = Time.time;
            _targetAnimTime = _animation [_char.name + "_Throw R"].length;
            _usingAnimLoop = false;
        }

        // Unlike PlayUse, the earlier item is removed through DestroyInstantiatedObject, which
        // also clears the custom flag and starts idle before the throw clip is requested.
        DestroyInstantiatedObject();
        _instantiatedObject = instantiatedObject;
        LastItemIndex = itemIndex;
        _anim.PlayCustom("Throw", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayCrouch(int itemIndex = -1)
    {
        GameObject instantiatedObject = null;

        if (itemIndex != -1 && holdObject != null)
        {
            instantiatedObject = Instantiate(Resources.Load(_ITEM_PREFABS_RESOURCES [itemIndex])) as GameObject;
            instantiatedObject.transform.parent = holdObject;
            instantiatedObject.transform.localPosition = Vector3.zero;

            _currentAnimTime = Time.time;
            _targetAnimTime = _animation [_char.name + "_Crouch R"].length;
            _usingAnimLoop = false;
        }

        DestroyInstantiatedObject();
        _instantiatedObject = instantiatedObject;
        LastItemIndex = itemIndex;
        _anim.PlayCustom("Crouch", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayJump()
    {
        _anim.PlayCustom("Jump", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    public void PlaySurpriseJump()
    {
        _anim.PlayCustom("SurpriseJump", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayBump()
    {
        _anim.PlayCustom("Bump", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayWheel()
    {
        _anim.PlayCustom("Wheel", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayStaff()
    {
        _anim.PlayCustom("Staff", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayThrown()
    {
        _anim.PlayCustom("Thrown", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayEat()
    {
        _anim.PlayCustom("Eat", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    /// <summary>
    /// Ladder and stairs loops set the loop fields but spawn nothing, so Update ends them only if
    /// an item is already held.
    /// </summary>
    void PlayLadder_Up()
    {
        _currentAnimTime = Time.time;
        _targetAnimTime = float.PositiveInfinity;
        _usingAnimLoop = true;
        _animNameR = _char.name + "_Ladder_Up R";
        _animNameL = _char.name + "_Ladder_Up L";
        _anim.PlayCustom("Ladder_Up", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayLadder_Down()
    {
        _currentAnimTime = Time.time;
        _targetAnimTime = float.PositiveInfinity;
        _usingAnimLoop = true;
        _animNameR = _char.name + "_Ladder_Down R";
        _animNameL = _char.name + "_Ladder_Down L";
        _anim.PlayCustom("Ladder_Down", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayStairs_Up()
    {
        _currentAnimTime = Time.time;
        _targetAnimTime = float.PositiveInfinity;
        _usingAnimLoop = true;
        _animNameR = _char.name + "_Stairs_Up R";
        _animNameL = _char.name + "_Stairs_Up L";
        _anim.PlayCustom("Stairs_Up", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayStairs_Down()
    {
        _currentAnimTime = Time.time;
        _targetAnimTime = float.PositiveInfinity;
        _usingAnimLoop = true;
        _animNameR = _char.name + "_Stairs_Down R";
        _animNameL = _char.name + "_Stairs_Down L";
        _anim.PlayCustom("Stairs_Down", Mathf.Sign(_char.spriteChild.localScale.x) == -1);
    }

    void PlayGrowl()
    {
        _anim.PlayCustom("Growl", Mathf.Sign(_char.spriteChild.localScale.x) == -1, true);
    }

    void PlayThirsty()
    {
        _anim.PlayCustom("Thirsty", Mathf.Sign(_char.spriteChild.localScale.x) == -1, false);
    }

    /// <summary>
    /// Returns the destroyed item's world position, or Vector3.zero when nothing is held, after
    /// clearing the custom flag and starting idle.
    /// </summary>
    public Vector3 DestroyInstantiatedObject()
    {
        if (_instantiatedObject != null)
        {
            Vector3 objPos = _instantiatedObject.transform.position;
            Destroy(_instantiatedObject);
            _anim.StopCustom();
            _anim.PlayIdle();
            return objPos;
        }

        return Vector3.zero;
    }

    public bool IsHoldingObject()
    {
        return (_instantiatedObject != null);
    }

    /// <summary>
    /// Clears only the custom flag; the current clip keeps playing.
    /// </summary>
    public void StopCustom()
    {
        _anim.StopCustom();
    }

    public void PlayIdle()
    {
        _anim.PlayIdle();
    }
}
