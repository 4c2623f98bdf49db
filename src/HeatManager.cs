/*
 * Tracks a heat value from 0 to 1 that sets the green channel of a sun image, and runs the
 * Interaction on the same object once heat passes 1. The sun starts hidden and inactive. The
 * static ScreenPrompt.EventClosedPrompt event calls EnableSun, and after that Update moves heat up
 * or down by 0.1 per second depending on _isIncreasing. HeatTrigger sets that direction through
 * IncreaseHeat and DecreaseHeat. Instance finds the scene's HeatManager on first use and caches
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using AC;

public class HeatManager : MonoBehaviour
{
    private const int _SUN_RED_COLOR = 255;
    private const int _SUN_MIN_GREEN_COLOR = 1;
    private const int _SUN_MAX_GREEN_COLOR = 200;
    private const int _SUN_BLUE_COLOR = 0;

    private const float _HEAT_INCREMENT = 0.1f;

    public Image sun;
    public Image sunOutline;

    private bool _isIncreasing;
    private float _currentHeatVal;
    private Interaction _interaction;

    private bool _isSunActive;

    private static bool _hasCheckedOnce = false;
    private static HeatManager _instance;
    public static HeatManager Instance
    {
        get
        {
            // The scene is searched again while no live HeatManager is cached, so a newly loaded
            // scene finds its own.
            if (_hasCheckedOnce && _instance != null)
            {
                return _instance;
            }
            else
            {
                _instance = (_instance == null) ? FindObjectOfType(typeof(HeatManager)) as HeatManager : _instance;
                _hasCheckedOnce = true;
                return _instance;
            }
        }
    }

    private void Awake()
    {
        _interaction = GetComponent<Interaction>();

        _currentHeatVal = 0f;
        UpdateSunColor();
        sun.gameObject.SetActive(false);
        sunOutline.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        ScreenPrompt.EventClosedPrompt += EnableSun;
    }

    private void OnDisable()
    {
        ScreenPrompt.EventClosedPrompt -= EnableSun;
    }

    private void Update()
    {
        if (!_isSunActive)
        {
            return;
        }
        // Example: at 60 frames per second each frame adds 0.1 × 1/60 ≈ 0.0017, so heat climbs
        // from 0 to 1 in 10 seconds.
        _currentHeatVal += _HEAT_INCREMENT * Time.deltaTime * (_isIncreasing ? 1 : -1);

        // Passing 1 runs the Interaction only once, because _isSunActive is cleared and Update
        // returns early from then on.
        if (_currentHeatVal > 1f)
        {
            _currentHeatVal = 1f;
            _isSunActive = false;
            _interaction.RunFromIndex(0);
        }
        else
        {
            // Below 1 only the lower clamp can apply, which keeps heat from going negative while
            // it falls.
            _currentHeatVal = Mathf.Min(1f, Mathf.Max(0f, _currentHeatVal));
        }

        UpdateSunColor();
    }

    public void IncreaseHeat()
    {
        // Calls made while the sun is inactive are ignored, so the direction held before EnableSun
        // stays as it was.
        if (!_isSunActive)
        {
            return;
        }
        _isIncreasing = true;
    }

    public void DecreaseHeat()
    {
        if (!_isSunActive)
        {
            return;
        }
        _isIncreasing = false;
    }

    public void ResetSun()
    {
        // Unlike DisableSun, this leaves the sun images visible and only resets state and colour.
        _isSunActive = false;
        _isIncreasing = false;
        _currentHeatVal = 0;
        UpdateSunColor();
    }

    public void EnableSun()
    {
        _isSunActive = true;
        sun.gameObject.SetActive(true);
        sunOutline.gameObject.SetActive(true);
    }

    public void DisableSun()
    {
        _isSunActive = false;
        sun.gameObject.SetActive(false);
        sunOutline.gameObject.SetActive(false);
    }

    public void StopSun()
    {
        _isSunActive = false;
    }

    public void UpdateSunColor()
    {
        int red = _SUN_RED_COLOR;
        // Green falls linearly from 200 at heat 0 to 0 at heat 1; at heat 0.5 it is 100, while red
        // stays 255 and blue stays 0.
        float green = _SUN_MAX_GREEN_COLOR - (_currentHeatVal * _SUN_MAX_GREEN_COLOR);
        int blue = _SUN_BLUE_COLOR;

        // Each channel is divided by 255 because Color takes values from 0 to 1.
        sun.color = new Color(red / 255f, green / 255f, blue / 255f);
    }
}
