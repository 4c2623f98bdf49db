/*
 * A manta waits until the player comes within 8 units, then flies up and to the left while its
 * shadow moves down. It destroys itself once it is 50 units above its starting height. When the
 * parent MantaManager has DoMantasFlyTogether set, the first manta to take off also asks the
 * manager to launch the rest. AreMantasFlying stops later mantas from asking again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AC;

public class Manta : MonoBehaviour
{
    private const string _IDLE_TO_FLY_STATE = "Manta_Idle2Fly";
    private const float _IDLE_TO_FLY_ANIMATION_DURATION = 0.08f;
    private const float _FLY_SPEED = 0.1f;
    private const float _PLAYER_DETECTION_DISTANCE = 8f;
    private const float _MAX_Y_HEIGHT = 50f;

    public Transform shadow;

    public bool IsFlying { get; private set; }

    private Transform _cachedTransform;
    private Animator _animator;
    private Player _player;
    private float _originalHeight;
    private MantaManager _manager;

    private void Awake()
    {
        _cachedTransform = transform;
        _animator = GetComponent<Animator>();
        _originalHeight = _cachedTransform.position.y;
        // The manta must be a direct child of an object that holds a MantaManager.
        _manager = transform.parent.GetComponent<MantaManager>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (IsFlying)
        {
            // Movement is per frame, not per second: at 60 frames per second the manta rises 6
            // units a second, so the 50-unit limit takes about 8 seconds.
            _cachedTransform.position += new Vector3(-1, 1, 0) * _FLY_SPEED;
            shadow.position += new Vector3(0, -0.5f, 0) * _FLY_SPEED;

            if (_cachedTransform.transform.position.y > _originalHeight + _MAX_Y_HEIGHT)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (_player == null)
            {
                // The Player is looked up once and then cached.
                _player = FindObjectOfType<Player>();
            }
            if (Mathf.Abs(Vector2.Distance(_cachedTransform.position, _player.transform.position)) < _PLAYER_DETECTION_DISTANCE)
            {
                // Once the manager reports that mantas are flying, a grouped manta no longer takes
                // off on its own and waits for the manager to launch it.
                if (!_manager.DoMantasFlyTogether || (_manager.DoMantasFlyTogether && !_manager.AreMantasFlying))
                {
                    Fly();
                    if (_manager.DoMantasFlyTogether)
                    {
                        _manager.Fly(this);
                    }
                }
            }
        }
    }

    public void Fly()
    {
        // Repeated calls are ignored, so the manager calling Fly on a manta that is already
        // airborne has no effect.
        if (IsFlying)
        {
            return;
        }
        IsFlying = true;
        StartCoroutine(FlyCoroutine());
    }

    private IEnumerator FlyCoroutine()
    {
        if (IsFlying)
        {
            yield return null;
        }

        // Fly sets IsFlying before starting this coroutine, so the animation starts one frame
        // later.
        _animator.Play(_IDLE_TO_FLY_STATE);
        yield return new WaitForSeconds(_IDLE_TO_FLY_ANIMATION_DURATION);
    }
}
