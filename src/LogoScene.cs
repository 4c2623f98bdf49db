/*
 * Fades a logo in from transparent, holds it fully white for fadePauseTime, fades it out again,
 * then loads the scene at build index 1. Update drives these three phases with two flags and a
 * timestamp that is reset at each transition.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Logo scene, deals with the fading and title.
/// </summary>
public class LogoScene : MonoBehaviour
{
    public Image logo;

    public float fadeTime;
    public float fadePauseTime;

    private float _currentTime;
    private bool _isFadingOut;
    private bool _onFadePause;

	// Use this for initialization
	void Awake () 
    {
        logo.color = Color.clear;
        _currentTime = Time.time;
	}
	
    void Update()
    {
        if (!_isFadingOut && !_onFadePause)
        {
            // Fraction of fadeTime elapsed: with fadeTime 2, one second in gives 0.5 and a
            // half-transparent logo, and Lerp clamps values past 1.
            float currentDelta = (Time.time - _currentTime) / fadeTime;
            logo.color = Color.Lerp(Color.clear, Color.white, currentDelta);

            if (currentDelta >= 1.0f)
            {
                _onFadePause = true;
                _currentTime = Time.time;
            }
        }

        else if (!_isFadingOut && _onFadePause && Time.time - _currentTime >= fadePauseTime)
        {
            _onFadePause = false;
            _isFadingOut = true;
            _currentTime = Time.time;
        }
        
        else if (_isFadingOut)
        {
            float currentDelta = (Time.time - _currentTime) / fadeTime;
            logo.color = Color.Lerp(Color.white, Color.clear, currentDelta);

            if (currentDelta >= 1.0f)
            {
                SceneManager.LoadScene(1);
            }
        }
    }
}
