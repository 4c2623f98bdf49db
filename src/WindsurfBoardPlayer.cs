/*
 * Moves the player's board across a dune. It waits until DropDune starts sliding. While sliding it
 * moves along _movingDirection at _SPEED each frame, steered by clicks on the "Dune NavMesh"
 * collider and turned up or down when it crosses fixed sloped lines. Stop switches to STOPING,
 * where the board glides right while its speed falls to zero over about one second. An object
 * named "Dune NavMesh" with a PolygonCollider2D must exist when Awake runs.
 */
using Anima2D;
using UnityEngine;

public class WindsurfBoardPlayer : MonoBehaviour
{
    #region States
    private enum EBOARD_STATE
    {
        WAITING,
        SLIDING,
        STOPING
    }

    private enum ESLIDE_DIRECTION
    {
        UP,
        DOWN
    }
    #endregion

    #region Constants
    private const string _SLIDE_STATE = "Board_Slide";
    private const string _STOP_STATE = "Board_Stop";
    private const float _SPEED = 12f;
    private const float _UP_DUNE_SPEED_AMOUNT = 0.85f;
    private const float _DUNE_DECLIVE = -0.262f;
    #endregion

    #region Inspector Variables
    public GameObject finSplash;
    public GameObject characters;
    #endregion

    #region Private Variables
    // Cache
    private Transform _cachedTransform;
    private Vector3 _mousePosition;
    private Vector3 _movingDirection;
    // Private Variables
    private Animator _animator;
    private readonly Vector3 _DUNE_PLAYER_SCALE = new Vector3(1f, 1f, 1f);
    private EBOARD_STATE _currentState;
    private float _stopFactor;
    private ESLIDE_DIRECTION _slideDirection;
    private PolygonCollider2D _navMeshCollider;
    #endregion

    private void Awake()
    {
        _cachedTransform = transform;
        _animator       = GetComponentInChildren<Animator>();
        _currentState   = EBOARD_STATE.WAITING;

        _navMeshCollider = GameObject.Find("Dune NavMesh").GetComponent<PolygonCollider2D>();
    }

    private void Start()
    {
        finSplash.SetActive(false);
        _movingDirection = new Vector3(1.2f, -0.4f, 0f);
        _slideDirection = ESLIDE_DIRECTION.DOWN;
    }

    private void Update()
    {
        switch (_currentState)
        {
            case EBOARD_STATE.SLIDING:
                if (Input.GetMouseButtonDown(0))
                {
                    _mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    Ray ray                = Camera.main.ScreenPointToRay(Input.mousePosition);

                    RaycastHit2D hitInfo   = Physics2D.Raycast(ray.origin, ray.direction);

                    // Only clicks whose ray first hits the dune collider and lands to the right of
                    // the board steer it; clicks behind the board are ignored.
                    if (hitInfo.collider == _navMeshCollider)
                    {
                        if (_mousePosition.x > _cachedTransform.position.x)
                        {
                            // Slope from the board to the click. Example: with the board at (0,0),
                            // a click at (10,-1) gives -0.1, above -0.262, so the board heads
                            // level (UP); a click at (10,-5) gives -0.5, so it heads DOWN.
                            var localDeclive = (_mousePosition.y - _cachedTransform.position.y) / (_mousePosition.x - _cachedTransform.position.x);

                            if (localDeclive > _DUNE_DECLIVE)
                            {
                                _slideDirection  = ESLIDE_DIRECTION.UP;
                                _movingDirection = new Vector3(1.2f, 0f, 0f);
                            }
                            else
                            {
                                _slideDirection  = ESLIDE_DIRECTION.DOWN;
                                _movingDirection = new Vector3(1.2f, -0.6f, 0f);
                            }
                        }
                    }
                }

                // Each frame this tests the next step along a fixed probe vector, not along the
                // current direction, and flips the direction when the probe crosses its boundary
                // line.
                switch (_slideDirection)
                {
                    case ESLIDE_DIRECTION.UP:
                        var upPos       = _cachedTransform.position + new Vector3(1.2f, 0f, 0f) * _SPEED * Time.deltaTime;
                        // Example: at upPos.x 10 the limit is -2.62 - 32.722 - 1 = -36.342; above
                        // that line the board turns down at slope -0.45.
                        var limit       = (-0.262 * upPos.x) - 32.722 - 1d;

                        if (upPos.y > limit)
                        {
                            _movingDirection = new Vector3(1.2f, -0.45f, 0f);
                            _slideDirection  = ESLIDE_DIRECTION.DOWN;
                        }
                        break;

                    case ESLIDE_DIRECTION.DOWN:
                        var downPos   = _cachedTransform.position + new Vector3(1.2f, -0.6f, 0f) * _SPEED * Time.deltaTime;
                        // Example: at downPos.x 10 the limit is -2.66 + 12.51 - 60 = -50.15; below
                        // that line the board turns up at slope -0.15.
                        var downLimit = (-0.266 * downPos.x) - (-12.51) - 60d;

                        if (downPos.y < downLimit)
                        {
                            _movingDirection = new Vector3( 1.2f, -0.15f, 0f );
                            _slideDirection  = ESLIDE_DIRECTION.UP;
                        }
                        break;
                }
                _cachedTransform.position += _movingDirection * _SPEED * Time.deltaTime;
                break;

            case EBOARD_STATE.STOPING:
                // _stopFactor starts at 1 from DropDune and falls by deltaTime, so the glide lasts
                // about one second; at zero the board stays put.
                _stopFactor -= Time.deltaTime;

                if (_stopFactor < 0f)
                {
                    _stopFactor = 0f;
                    return;
                }

                _cachedTransform.position += new Vector3(1.2f, 0f, 0f) * _SPEED * _stopFactor * Time.deltaTime;
                break;
        }
    }

    public void DropDune()
    {
        // Sliding always begins downhill, _stopFactor is preset for a later Stop, and footsteps
        // are turned off for the ride.
        _currentState = EBOARD_STATE.SLIDING;
        finSplash.SetActive(true);
        _slideDirection = ESLIDE_DIRECTION.DOWN;
        _animator.Play(_SLIDE_STATE);
        _stopFactor   = 1f;

        FootstepsPool.Instance.DisableFootsteps();
    }

    public void Stop()
    {
        _currentState = EBOARD_STATE.STOPING;
        _animator.Play(_STOP_STATE);

        finSplash.gameObject.SetActive(false);
    }

    public void ResetScale()
    {
        // Puts the scale back to (1,1,1).
        transform.localScale = _DUNE_PLAYER_SCALE;
    }
}
