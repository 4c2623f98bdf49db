/*
 * Leaves fading footprint sprites and footstep sounds behind each listed character while it moves.
 * A fixed pool of sprite renderers, created in Awake, is reused as a ring: Update places the next
 * one at a character once that character's step delay has passed and no still-visible print lies
 * close by, then fades every print toward transparent. A timestamp array, indexed like characters,
 * spaces the steps, and the set-player event keeps the player's slot current.
 */
using UnityEngine;
using System.Collections.Generic;
using AC;

public enum E_FOOTSTEP_SOUND
{
	GROUND,
	SAND_WALK,
	METAL_STAIRS,
	SAND_RUN
}

public class FootstepsPool : MonoBehaviour
{
	/// <summary>
	/// Prints start at 35% black alpha and fade to fully transparent; the fade in Update divides by
	/// this start alpha.
	/// </summary>
	private readonly Color _INIT_FOOTSTEP_COLOR = new Color( 0f, 0f, 0f, 0.35f );
	private readonly Color _FINAL_FOOTSTEP_COLOR = new Color( 0f, 0f, 0f, 0f );
	/// <summary>
	/// Seconds between steps at walking pace; running halves the wait, so a two-legged runner steps
	/// every 0.25 s.
	/// </summary>
	private const float _TWO_LEGGED_FOOTSTEP_DELAY = 0.5f;
	private const float _FOUR_LEGGED_FOOTSTEP_DELAY = 0.25f;
	private const float _FOOTSTEP_FADE_SPEED = 0.125f;
	/// <summary>
	/// Radius, scaled by the size factor, within which a visible print blocks a new one.
	/// </summary>
	private const float _MIN_DISTANCE = 0.35f;
	private const float _MIN_ALPHA = 0.02f;
	private const int _ORDER_IN_LAYER = 1;

	/// <summary>
	/// Per-name scale for prints and for the blocking radius; names missing here use 1.
	/// </summary>
	private readonly Dictionary< string,float > _FOOTSTEP_SIZE_MULTIPLIER =
		new Dictionary< string,float >
	{
		{ "Disguise",	2f },
		{ "Lizard",		0.3f },
		{ "Sharkie",	4f },
		{ "Whale",		1.5f }
	};
	private readonly Dictionary< string,bool > _IS_CHAR_FOUR_LEGGED =
		new Dictionary< string,bool >
	{
		{ "Lana",		false },
		{ "Marco",		false },
		{ "Disguise",	false },
		{ "Whale",		false },
		{ "Lizard",		true },
		{ "Sharkie",	true }
	};
	/// <summary>
	/// Offset of the second print laid for a four-legged character, looked up by name for each
	/// character marked four-legged.
	/// </summary>
	private readonly Dictionary< string,Vector3 > _FOUR_LEGGED_SPACING =
		new Dictionary< string,Vector3 >
	{
		{ "Lizard",		new Vector3( 0.085f, 0.085f, 0f ) },
		{ "Sharkie",	new Vector3( 3f, 0.4f, 0f ) }
	};

	public Char[] characters;
	public GameObject footstepPrefab;
	public int numPooledFootsteps;

	private Char _playerChar;
	private float[] _footstepTimes;
	private SpriteRenderer[] _pooledFootsteps;
	/// <summary>
	/// Next pool slot to overwrite; it wraps to 0, so once the pool is full the oldest print is
	/// reused.
	/// </summary>
	private int _currentFootstep = 0;
	private Vector3 _defaultScale;

	public E_FOOTSTEP_SOUND footstepSound;
	public bool dontShowFootSteps = false;
	
	public AudioClip[] footstepGroundSound;
	public AudioClip[] footstepSandWalkSound;
	public AudioClip[] footstepSandRunSound;
	public AudioClip[] footstepStairsMetalSound;

	private static FootstepsPool _instance;
	public static FootstepsPool Instance
	{
		get
		{
			// Found once with a scene search and cached; a destroyed instance compares equal to
			// null in Unity and triggers a new search.
			_instance = _instance == null ? FindObjectOfType( typeof( FootstepsPool ) ) as FootstepsPool : _instance;
			return _instance;
		}
	}
	public bool IsActive{ get; private set; }

	void Awake()
	{
		IsActive = true;
		// Step timestamps share indices with characters and start at now, so no character steps in
		// the first frame.
		_footstepTimes = new float[ characters.Length ];
		_pooledFootsteps = new SpriteRenderer[ numPooledFootsteps ];
		_defaultScale = footstepPrefab.transform.localScale;

		for ( int i = 0; i < _footstepTimes.Length; i++ )
		{
			_footstepTimes[ i ] = Time.time;
		}

		for ( int i = 0; i < numPooledFootsteps; i++ )
		{
			GameObject footstep = Instantiate( footstepPrefab, transform );
			_pooledFootsteps[ i ] = footstep.GetComponent< SpriteRenderer >();
			_pooledFootsteps[ i ].sortingOrder = _ORDER_IN_LAYER;
			// A clear color keeps unused entries invisible, and with alpha 0 they are skipped by
			// the fade loop and the nearby test.
			_pooledFootsteps[ i ].color = Color.clear;
		}

		for ( int i = 0; i < characters.Length; i++ )
		{
			// Remembers which listed character is the current player so ReplacePlayerChar can find
			// its slot later.
			if ( characters[ i ] == KickStarter.player )
			{
				_playerChar = characters[ i ];
				break;
			}
		}
	}

	void OnEnable()
	{
		EventManager.OnSetPlayer += ReplacePlayerChar;
	}

	void OnDisable()
	{
		EventManager.OnSetPlayer -= ReplacePlayerChar;
	}

	void Update()
	{
		if ( !IsActive ) return;

		for ( int i = 0; i < characters.Length; i++ )
		{
			if ( characters[ i ] == null ) continue;

			string charName = characters[ i ].transform.name;

			// -> define character size to adapt footstep size
			float charSizeFactor = ( _FOOTSTEP_SIZE_MULTIPLIER.ContainsKey( charName )?
				_FOOTSTEP_SIZE_MULTIPLIER[ charName ] : 1f ) * characters[ i ].transform.localScale.x;

			if ( characters[ i ].IsMovingAlongPath() || characters[ i ].IsShowingFootsteps )
			{
				bool isFourLeggedChar = _IS_CHAR_FOUR_LEGGED.ContainsKey( charName )
					&& _IS_CHAR_FOUR_LEGGED[ charName ];
				float fourLeggedDelay = isFourLeggedChar ? _FOUR_LEGGED_FOOTSTEP_DELAY :
					_TWO_LEGGED_FOOTSTEP_DELAY;

				// Running doubles the elapsed time; for example a four-legged runner steps once
				// 0.125 s have passed.
				if ( ( Time.time - _footstepTimes[ i ] ) * ( characters[ i ].isRunning ? 2f : 1f )
					>= fourLeggedDelay )
				{
					// -> if one of the existing footprints is near the character, don't pool one
					bool isFootstepNearby = false;
					for ( int j = 0; j < _pooledFootsteps.Length; j++ )
					{
						float distance = Vector3.Distance( _pooledFootsteps[ j ].transform.position,
							characters[ i ].transform.position );
						if ( distance < ( _MIN_DISTANCE * charSizeFactor ) )
						{
							// Prints faded below this alpha no longer block, even when close.
							if ( _pooledFootsteps[ j ].color.a > _MIN_ALPHA )
							{
								isFootstepNearby = true;
								break;
							}
						}
					}

					if ( !isFootstepNearby )
					{
						_pooledFootsteps[ _currentFootstep ]
							.transform.position = characters[ i ].transform.position;

						// With prints hidden, the slot is still moved, scaled and plays its sound;
						// only its color is left as it was.
						if(!dontShowFootSteps){
							_pooledFootsteps[ _currentFootstep ].color = _INIT_FOOTSTEP_COLOR;
						}
						_pooledFootsteps[ _currentFootstep ].transform.localScale =
							_defaultScale * charSizeFactor;
						_pooledFootsteps[_currentFootstep].GetComponent<Footstep>().PlayFootstepSound();

						// Four-legged characters take two slots per step, the second offset by the
						// spacing, so one step advances the ring by two.
						if ( isFourLeggedChar )
						{
							if ( ++_currentFootstep >= numPooledFootsteps ) _currentFootstep = 0;
							_pooledFootsteps[ _currentFootstep ].transform.position =
								characters[ i ].transform.position + _FOUR_LEGGED_SPACING[ charName ];
							if(!dontShowFootSteps){
								_pooledFootsteps[ _currentFootstep ].color = _INIT_FOOTSTEP_COLOR;
							}
							_pooledFootsteps[ _currentFootstep ].transform.localScale =
								_defaultScale * charSizeFactor;
							_pooledFootsteps[_currentFootstep].GetComponent<Footstep>().PlayFootstepSound();
						}

						if ( ++_currentFootstep >= numPooledFootsteps ) _currentFootstep = 0;

						// The timestamp resets only when a print was laid; if one blocked, the
						// timer stays expired and the check repeats next frame.
						_footstepTimes[ i ] = Time.time;
					} else
					{
						// A print nearby skips only this character; later ones are still checked.
						continue;
					}
				}

			} else
			{
				// Idle characters keep their timer at now, so the first print after starting to
				// move waits a full delay.
				_footstepTimes[ i ] = Time.time;
			}
		}

		for ( int i = 0; i < _pooledFootsteps.Length; i++ )
		{
			if ( _pooledFootsteps[ i ].color.a > 0f )
			{
				// The lerp factor makes the new alpha equal the old alpha minus speed × deltaTime;
				// for example 0.35 at deltaTime 0.02 becomes 0.3475, so a full fade takes 2.8 s,
				// and since Lerp clamps, alpha stops at 0.
				_pooledFootsteps[ i ].color = Color.Lerp( _INIT_FOOTSTEP_COLOR, _FINAL_FOOTSTEP_COLOR,
					1f - ( _pooledFootsteps[ i ].color.a
						- _FOOTSTEP_FADE_SPEED * Time.deltaTime ) / _INIT_FOOTSTEP_COLOR.a );
			}
		}
	}

	/// <summary>
	/// Puts the new player into the slot that held the previous one; only the first match is
	/// replaced.
	/// </summary>
	private void ReplacePlayerChar( Char newPlayer )
	{
		for ( int i = 0; i < characters.Length; i++ )
		{
			if ( _playerChar == characters[ i ] )
			{
				_playerChar = newPlayer;
				characters[ i ] = newPlayer;
				return;
			}
		}
	}

	/// <summary>
	/// Update returns early while inactive, so prints neither appear nor fade.
	/// </summary>
	public void DisableFootsteps()
	{
		IsActive = false;
	}

	public void EnableFootsteps()
	{
		IsActive = true;
	}

	public void SetFootStepTypeGround(){
		footstepSound = E_FOOTSTEP_SOUND.GROUND;
	}

	public void SetFootStepTypeSand(){
		footstepSound = E_FOOTSTEP_SOUND.SAND_WALK;
	}

	public void SetFootStepTypeMetal(){
		footstepSound = E_FOOTSTEP_SOUND.METAL_STAIRS;
	}

}
