/*
 * Drives a clickable world-map level icon. Awake picks its sprite and cost label from the static
 * WorldMapManager progress, hovering pulses its scale, and a click checks water and unlock order
 * before spending water, raising MaxLevel and animating. iTween then calls ScaleOpened or
 * ChangeLevel by name on this object when the 3-second-delayed scale tween ends, so those methods
 * must keep their names.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Part of the world map
/// </summary>
public class MapIcon : MonoBehaviour 
{
    public const float SCALE_ANIM_TIME = 0.5f;
	public const float _ANIMATE_COST_TIME = 2.0f;
    private const float _PULSATING_SPEED = 4.0f;
    private const float _ICON_SCALING_VALUE = 0.15f;

    public int level;
    public EMAPICON_TYPE iconType;

    public GameObject nonOpenedContainer;
    public string levelName;
    public bool isFirstSubArea;

    public Sprite unknownSprite;
    public SpriteRenderer placeSprite;
    public Text costText;
    public Vector3 levelMapPosition;

    WorldMapManager _wmManager;
    
    // Animation
    bool _isAnimating;
    /// <summary>
    /// Set by a click that starts a transition; later clicks then return early.
    /// </summary>
    bool _wasClicked;
    float _stopTime;
    float _currentTime;

    float _initScale;
    SpriteRenderer _selfPlaceSprite;

	bool _animateCostDown;
	float _animateCostTime;

	Canvas _costCanvas;

	// Use this for initialization
	void Awake () 
    {
        _wmManager = FindObjectOfType<WorldMapManager>();
        // Only the x scale is stored, so the icon is treated as uniformly scaled.
        _initScale = transform.localScale.x;
	
        if (iconType == EMAPICON_TYPE.OPENED && !isFirstSubArea)
            _wmManager.GetLevelArea(levelName);

		_selfPlaceSprite = GetComponent<SpriteRenderer>();
        _wasClicked = false;

        if (_selfPlaceSprite && unknownSprite && iconType == EMAPICON_TYPE.OPENED)
        {
			// An unreached level, or the top level before it is completed, shows the unknown
			// sprite; e.g. with MaxLevel 3, levels 4 and up always do, and level 3 does until
			// MaxLevelComplete is set.
			if ((!isFirstSubArea && level > WorldMapManager.MaxLevel) ||
                (!isFirstSubArea && level == WorldMapManager.MaxLevel && !WorldMapManager.MaxLevelComplete))
                _selfPlaceSprite.sprite = unknownSprite;
		}

		if (costText != null)
		{
			_costCanvas = costText.transform.parent.GetComponent<Canvas>();

			costText.text = _wmManager.GetLevelCost(levelName).ToString();
			// The cost label is visible only for levels above MaxLevel, the ones still to buy.
			_costCanvas.enabled = (WorldMapManager.MaxLevel < level);
		}
	}

    void OnMouseEnter()
    {
        _isAnimating = true;
        _currentTime = Time.time;
    }

    void OnMouseExit()
    {
        _isAnimating = false;
        _stopTime = Time.time;
    }

    void OnMouseDown()
	{
        // Avoid multiple clicks
        if (_wasClicked)
            return;

        if (level > WorldMapManager.MaxLevel)
        {
			// Rejects a locked level when water is short, when it is more than one past a
			// completed MaxLevel, or whenever MaxLevel is not complete.
			if (WaterManager.CollectedWater < _wmManager.GetLevelCost(levelName) || 
			    (level > WorldMapManager.MaxLevel + 1 && WorldMapManager.MaxLevelComplete) ||
				(level > WorldMapManager.MaxLevel && !WorldMapManager.MaxLevelComplete))
            {
				Debug.LogWarning("Not enough water to go there / You need to pass other levels first.");
				_wmManager.ShowLowWaterWarning();

				return ;
            }
        }

		// If you're going for the new level, and the water is OK!!
		if (WorldMapManager.MaxLevel + 1 == level && WaterManager.CollectedWater >= _wmManager.GetLevelCost(levelName))
		{
			// Buying the next level: with MaxLevel 2 completed and level 3 clicked with enough
			// water, its cost is consumed, 3 becomes MaxLevel marked incomplete, and the cost
			// countdown starts.
			WaterManager.Instance.ConsumeWater(_wmManager.GetLevelCost(levelName));

			WorldMapManager.MaxLevel++;
			WorldMapManager.MaxLevelComplete = false;

			_animateCostDown = true;
			_animateCostTime = Time.time;
		}
        
        WorldMapManager.CurrentLevel = level;

		switch (iconType)
        {
            case EMAPICON_TYPE.NOT_OPENED:
                _wasClicked = true;
                iTween.ScaleTo(gameObject, iTween.Hash(
                                         "scale",       Vector3.zero, 
                                         "delay",       3.0f,
                                         "time",        SCALE_ANIM_TIME,
                                         "easetype",    iTween.EaseType.easeInBack,
                                         "oncomplete",  "ScaleOpened", 
                                         "oncompletetarget", gameObject));
        		_wmManager.AnimatePlayersArea();
                WorldMapManager.MaxLevelComplete = false;
                break;
    
            case EMAPICON_TYPE.OPENED:
                // Returns before _wasClicked is set, so the icon stays clickable.
                if (string.IsNullOrEmpty(levelName))
                    return;

                _wasClicked = true;

                // A first sub-area changes scene at once, with no tween.
                if (isFirstSubArea)
                    ChangeLevel();
                else
                {
                    iTween.ScaleTo(gameObject, iTween.Hash(
                                             "scale",       Vector3.one, 
                                             "delay",       3.0f,
                                             "time",        SCALE_ANIM_TIME, 
                                             "easetype",   iTween.EaseType.easeInBack,
                                             "oncomplete", "ChangeLevel", 
                                             "oncompletetarget", gameObject));
        
                    _wmManager.AnimatePlayersArea();
                }

                break;    
		}
    }

    /// <summary>
    /// Cheap animation
    /// </summary>
    void Update()
    {
        if (_isAnimating)
        {
            // Scale factor is 1.15 + 0.15·sin(4t − π/2): it is 1.0 at hover start, so there is no
            // jump, peaks at 1.3 and repeats about every 1.57 s.
            transform.localScale = Vector3.one * (Mathf.Sin((Time.time - _currentTime) * _PULSATING_SPEED - Mathf.PI / 2.0f) * _ICON_SCALING_VALUE + 1.0f + _ICON_SCALING_VALUE) * _initScale;
        }
        else
        {
			// Smooth things up
			transform.localScale = Vector3.one * Mathf.Lerp(transform.localScale.x, _initScale, (Time.time - _stopTime) / (_PULSATING_SPEED));
		}

		if (_animateCostDown && costText != null)
		{
			// Counts the shown cost down to 0 over two seconds; with a cost of 10, one second in
			// shows 5, and the int cast truncates.
			int newVal = (int)Mathf.Lerp(_wmManager.GetLevelCost(levelName), 0, (Time.time - _animateCostTime)/_ANIMATE_COST_TIME);
			costText.text = newVal.ToString();
			if (newVal == 0)
				_animateCostDown = false;
		}
    }

    void ScaleOpened()
    {
        // Deactivates the object holding this icon's SpriteRenderer, then tweens
        // nonOpenedContainer to full scale over SCALE_ANIM_TIME.
        _selfPlaceSprite.gameObject.SetActive(false);
        iTween.ScaleTo(nonOpenedContainer, iTween.Hash(
                                 "scale",       Vector3.one, 
                                 "time",        SCALE_ANIM_TIME,
                                 "easetype",    iTween.EaseType.easeOutBack // from small to bigger
                                 ));

        _wmManager.ShowCharactersContainer();
    }

    void ChangeLevel()
    {
        _wmManager.ChangeScene(levelName);
    }
}
