/*
 * Runs a hyena's idle and eating cycle, its attack on the player and its random howls. While not
 * attacking, a hungry hyena alternates between waiting 2–6 seconds and eating for 5–10 seconds,
 * playing the matching Animator state. When the player enters its 2D trigger, Attack runs one of
 * two ActionLists chosen by a global variable. It then plays the surprise animation on the
 * player's ForceAnimation, growls for 2.75 seconds and returns to idle. _isAttacking pauses the
 * eating cycle and blocks a second attack until Attack finishes.
 */
using System.Collections;
using UnityEngine;
using AC;

public class Hyena : MonoBehaviour
{
    private const string _GROWL_STATE = "Hyena_Growl";
    private const string _IDLE_STATE = "Hyena_Idle";
    private const string _EAT_STATE = "Hyena_Eat";
    private const float _BLACK_SCREEN_DELAY_TIME = 1.75f;
    private const float _BACK_TO_IDLE_DELAY_TIME = 1f;

    private const float _MIN_EAT_INTERVAL = 2f;
    private const float _MAX_EAT_INTERVAL = 6f;

    private const float _MIN_EAT_DURATION = 5f;
    private const float _MAX_EAT_DURATION = 10f;

    public float howlingSoundMultiplier = 1f;

    private Animator _animator;

    public ActionList attackActionList;
    public ActionList whalehallerAttackActionList;
    public ForceAnimation lanaForceAnimation;
    public ForceAnimation marcoForceAnimation;

    public bool IsHungry;
    public bool isBoss;

    public AudioClip[] howlingSounds;
    public AudioClip[] laughingSounds;

    private float _nextEatTime;
    private float _eatingTimeLeft;
    private bool _isEating;
    private bool _isAttacking;
    private GameObject _player;

    private AudioSource _audioSource;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();

        // Only hungry hyenas get a first eating countdown; for the others Update never reads it.
        if (IsHungry)
            _nextEatTime = Random.Range(_MIN_EAT_INTERVAL, _MAX_EAT_INTERVAL);
    }

    private void Start()
    {
        _isAttacking = false;

        HyenaSoundsRandomLoop();
    }

    private void Update()
    {
        if (_isAttacking)
        {
            return;
        }

        if (IsHungry)
        {
            if (_isEating)
            {
                _eatingTimeLeft -= Time.deltaTime;
                // Both countdowns use Time.deltaTime, so they scale with Time.timeScale.
                if (_eatingTimeLeft < 0)
                {
                    _isEating = false;
                    _nextEatTime = Random.Range(_MIN_EAT_INTERVAL, _MAX_EAT_INTERVAL);
                    _animator.Play(_IDLE_STATE);
                }
            }
            else
            {
                _nextEatTime -= Time.deltaTime;
                if (_nextEatTime < 0)
                {
                    _isEating = true;
                    _eatingTimeLeft = Random.Range(_MIN_EAT_DURATION, _MAX_EAT_DURATION);
                    _animator.Play(_EAT_STATE);
                }
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // A running attack is not started again.
        if (other.gameObject.tag == "Player" && !_isAttacking)
        {
            // The player object is taken as the parent of the tagged collider, and its
            // ForceAnimation replaces any lanaForceAnimation set in the Inspector.
            _player = other.gameObject.transform.parent.gameObject;
            lanaForceAnimation = other.gameObject.transform.parent.GetComponent<ForceAnimation>();

            StartCoroutine(Attack());
        }
    }

    private IEnumerator Attack()
    {
        _isAttacking = true;

        if (isBoss)
        {
            // A boss turns to face the player: its parent is flipped when a negative x scale has
            // the player on the right, or when a positive x scale has the player on the left.
            bool isPlayerOnLeft = _player.transform.position.x < transform.parent.transform.position.x;
            if ((transform.parent.transform.localScale.x < 0 && !isPlayerOnLeft) ||
                (transform.parent.transform.localScale.x > 0 && isPlayerOnLeft))
            {
                transform.parent.transform.localScale = new Vector3(-transform.parent.transform.localScale.x,
                    transform.parent.transform.localScale.y, transform.parent.transform.localScale.z);
            }
        }

        // The whalehaller attack list runs when global variable 12 equals 1, and the normal list
        // runs otherwise.
        if (KickStarter.runtimeVariables.globalVars[12].val == 1)
        {
            whalehallerAttackActionList.RunFromIndex(0);
        }
        else
        {
            attackActionList.RunFromIndex(0);
        }

        if (lanaForceAnimation != null)
            lanaForceAnimation.PlaySurprise();
        if (marcoForceAnimation != null)
            marcoForceAnimation.PlaySurprise();

        _animator.Play(_GROWL_STATE);

        // 1.75 + 1 gives 2.75 seconds of growl before the hyena goes back to idle.
        yield return new WaitForSeconds(_BLACK_SCREEN_DELAY_TIME + _BACK_TO_IDLE_DELAY_TIME);

        if (isBoss)
        {
            // After an attack a boss is always left with a non-positive x scale, whichever way it
            // faced during the attack.
            if (transform.parent.transform.localScale.x > 0)
            {
                transform.parent.transform.localScale = new Vector3(-transform.parent.transform.localScale.x,
                    transform.parent.transform.localScale.y, transform.parent.transform.localScale.z);
            }
        }
        _animator.Play(_IDLE_STATE);
        _isAttacking = false;
        // Eating is cut off, and a hungry hyena starts a fresh 2–6 second wait.
        _isEating = false;

        if (IsHungry)
        {
            _nextEatTime = Random.Range(_MIN_EAT_INTERVAL, _MAX_EAT_INTERVAL);
        }
    }

    private void HyenaSoundsRandomLoop()
    {
        // Example: with a multiplier of 1, the next howl comes 5 to 15 seconds later, since a
        // value from 0 to 10 is scaled and then 5 is added.
        Invoke("PlaySoundHowl", Random.Range(0, _MAX_EAT_DURATION) * howlingSoundMultiplier + 5f);
    }

    public void PlaySoundHowl()
    {
        // Returning here skips the call to HyenaSoundsRandomLoop, so no further howl is scheduled.
        if (!_audioSource)
        {
            return;
        }
        if (howlingSounds.Length==0) {
            return;
        }
        _audioSource.clip = howlingSounds[Random.Range(0, howlingSounds.Length)];
        if (_audioSource.clip != null)
        {
            _audioSource.Play();
        }

        // Each howl schedules the next one, which keeps the loop running.
        HyenaSoundsRandomLoop();
    }

    /// <summary>
    /// Plays one random laugh; unlike a howl, it does not schedule another.
    /// </summary>
    public void PlaySoundLaugh()
    {
        if (!_audioSource)
        {
            return;
        }
        if (laughingSounds.Length==0) {
            return;
        }
        _audioSource.clip = laughingSounds[Random.Range(0, laughingSounds.Length)];
        if (_audioSource.clip != null)
        {
            _audioSource.Play();
        }
    }
}
