/*
 * Tracks the player's water, from 0 to 100, in PlayerPrefs under "CollectedWater", copies it into
 * the Adventure Creator global variable with the same label, and shows it as a fill image and a
 * number. CollectWater and ConsumeWater change the stored amount, clamp it, write it to the global
 * variable and redraw through UpdateWaterLevel. Consuming also plays the lose animation and makes
 * Update count the number down over two seconds. Start records the amount at level start for
 * ReturnStartWater and finds the global variable's index, which stays -1 until then.
 */
using UnityEngine;
using UnityEngine.UI;
using AC;

public class WaterManager : MonoBehaviour 
{
    #region Constants
    private const string _COLLECTED_WATER_AC_VAR = "CollectedWater";
    private const string _LOSE_WATER_STATE       = "Water_Lose";
    private const int _WATER_BOTTLE_CAPACITY     = 100;
    private const float _WATER_DROP_ANIMATION_TIME   = 1f;
    private const float _TEXT_UPDATE_TIME            = 2f;
    private const int _FAIL_MINI_GAME_WATER_COST     = 5;
    #endregion

    #region Inspector Variables
    public GameObject waterObj;
    public Image water;
    public Text waterText;
    public Animator animator;
    #endregion

    #region Private Variables
    private static bool _hasCheckedOnce            = false;
    private static WaterManager _instance          = null;
    private Recycler _recycler                     = null;
    private bool _updatingValue                    = false;
    private bool _isConsumingWater                 = false;
    private int _currentValue                      = 0;
    private float _currentTextTime                 = 0f;
    private int _startLevelWater                   = 0;
    private int _collectedWaterACVarIndex          = -1;
    #endregion

    #region Properties
    public static int CollectedWater
    {
        get
        {
            // With no saved key, the amount starts at 10.
            return PlayerPrefs.GetInt(_COLLECTED_WATER_AC_VAR, 10);
        }
        set
        {
            PlayerPrefs.SetInt(_COLLECTED_WATER_AC_VAR, value);
        }
    }

    public static WaterManager Instance
    {
        get
        {
            // Finds the first WaterManager in the scene on first use and caches it.
            _instance = (_instance == null) ? FindObjectOfType(typeof(WaterManager)) as WaterManager : _instance;
            return _instance;
        }
    }
    #endregion

    #region Unity Events
    void Awake()
    {
        _recycler = FindObjectOfType<Recycler>();
        GetComponentInChildren<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        GetComponentInChildren<Canvas>().worldCamera = Camera.main;

        // In the "Oilrig" scene the canvas is drawn 3 units in front of the camera.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Oilrig")
        {
            GetComponentInChildren<Canvas>().planeDistance = 3f;
        }
    }

    void Start()
    {
        _startLevelWater = CollectedWater;
        _currentValue = CollectedWater;

        UpdateWaterLevel();
        waterText.text = CollectedWater.ToString();

        var vars = GlobalVariables.GetAllVars();
        if (vars != null)
        {
            // If several variables share the label, the last one found wins; if none matches, the
            // index stays -1.
            for (int i = 0; i < vars.Count; i++)
            {
                if (vars[i].label == _COLLECTED_WATER_AC_VAR)
                {
                    _collectedWaterACVarIndex = i;
                }
            }
        }
    }

    void Update()
    {
        // Runs only while a consume has started a count that is still pending.
        if (!_updatingValue || !_isConsumingWater) return;

        // Example: counting from 50 to 45, after 1 s t is 0.5 and Lerp gives 47.5, which the cast
        // cuts to 47. Truncation lets the count land on the target just before the two seconds
        // end.
        var value = (int) Mathf.Lerp(_currentValue, CollectedWater, (Time.time - _currentTextTime) / _TEXT_UPDATE_TIME);
        waterText.text = value.ToString();

        if (value == CollectedWater)
        {
            _currentValue      = value;
            _updatingValue     = false;
            _isConsumingWater  = false;
        }
    }
    #endregion

    #region Public Methods
    public void CollectWater(int value)
    {
        // The total is capped at the bottle capacity of 100.
        CollectedWater = CollectedWater + value;

        if (CollectedWater > _WATER_BOTTLE_CAPACITY)
        {
            CollectedWater = _WATER_BOTTLE_CAPACITY;
        }
        GlobalVariables.SetIntegerValue(_collectedWaterACVarIndex, CollectedWater, true);
        // The counter starts from the collected amount when water is consumed later.
        _currentValue = CollectedWater;
        UpdateWaterLevel();
    }

    private void DisableDrop()
    {
        UpdateWaterLevel();
    }
    #endregion

    #region Private Methods
    private void UpdateWaterLevel()
    {
        // Example: 45 water gives a fill of 0.45.
        water.fillAmount = (float)CollectedWater / _WATER_BOTTLE_CAPACITY;

        // The count arms only during a consume that changes the value. The final number written
        // below is then overwritten each frame by Update until the count finishes.
        if (_isConsumingWater && (_currentValue != CollectedWater))
        {
            _updatingValue = true;
            _currentTextTime = Time.time;
        }

        waterText.text = CollectedWater.ToString();
    }

    public void ConsumeWater(int value)
    {
        // The amount never goes below 0.
        CollectedWater -= value;

        if (CollectedWater < 0)
        {
            CollectedWater = 0;
        }

        GlobalVariables.SetIntegerValue(_collectedWaterACVarIndex, CollectedWater, true);

        animator.enabled = true;
        animator.Play(_LOSE_WATER_STATE); 

        _isConsumingWater = true;
        UpdateWaterLevel();
    }

    public void FailMiniGame()
    {
        //---Fail mini game
        ConsumeWater(_FAIL_MINI_GAME_WATER_COST);
    }

    public void ReturnStartWater()
    {
        // Restores the amount recorded in Start, capped at 100.
        CollectedWater = _startLevelWater;

        if (CollectedWater > _WATER_BOTTLE_CAPACITY)
        {
            CollectedWater = _WATER_BOTTLE_CAPACITY;
        }

        GlobalVariables.SetIntegerValue(_collectedWaterACVarIndex, CollectedWater, true);
    }
    #endregion
}
