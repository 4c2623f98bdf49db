/*
 * Shows a random sprite from a list on this object's Image and fades it in or out over two
 * seconds. FadeIn and FadeOut choose which fade Update runs and restart its timer; a fade's flag
 * stays set until the other method is called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Defines which Image is shown randomly as the top loading image on black background
/// </summary>
public class ShockingImages : MonoBehaviour
{
    private const float _FADE_IN_TIME = 2.0f;

    public List<Sprite> shockingImages;
    private float _currentTime;
    private Image _imageShowing;
    private bool _onFadeIn;
    private bool _onFadeOut;

    // Use this for initialization
    void Awake () 
    {
        _imageShowing = GetComponent<Image>();
        _currentTime = Time.time;
	}

    void Update()
    {
        if (_onFadeIn)
        {
            // Inside this branch the ternary always takes its second arm, giving Lerp(white,
            // clear, 1 − t/2): clear at t = 0, white from t = 2, then clamped.
            _imageShowing.color = Color.Lerp(Color.white, Color.clear, (!_onFadeIn) ? (Time.time - _currentTime) / _FADE_IN_TIME : (1.0f - (Time.time - _currentTime) / _FADE_IN_TIME));
        }

        if (_onFadeOut)
        {
            // Mirrors the fade-in: white at t = 0, clear after two seconds.
            _imageShowing.color = Color.Lerp(Color.clear, Color.white, (!_onFadeOut) ? (Time.time - _currentTime) / _FADE_IN_TIME : (1.0f - (Time.time - _currentTime) / _FADE_IN_TIME));
        }
    }

    public void FadeIn()
    {
        _onFadeOut = false;
        _onFadeIn = true;
        _currentTime = Time.time;
        _imageShowing.sprite = PickRandomImage();
    }

    public void FadeOut()
    {
        _onFadeIn = false;
        _onFadeOut = true;
        _currentTime = Time.time;
    }

    Sprite PickRandomImage()
    {
        return (shockingImages[Random.Range(0, shockingImages.Count)]);
    }
}
