/*
 * Plays a short blink on an Anima2D SpriteMeshAnimation at random intervals. It waits a random
 * time between the minimum and maximum interval, then steps the frame up and back down once every
 * spriteSwitchTime seconds, and then waits again.
 */
using UnityEngine;

public class BlinkAnimation : MonoBehaviour 
{
    public float animationMinInterval;
    public float animationMaxInterval;
    public float spriteSwitchTime = 0.03f;

    const int _NUM_SPRITES = 3;

    int _currentSprite;
    Anima2D.SpriteMeshAnimation _spriteMeshAnimation;
    float _currentTime;
    bool _isAnimating = false;
    float _randomInterval;
    bool _onReverseAnimation;

    void Awake()
    {
        _currentSprite = 0;
        _spriteMeshAnimation = GetComponent<Anima2D.SpriteMeshAnimation>();
        _currentTime = Time.time;
        // The float overload of Random.Range includes both ends, so the first blink starts between
        // min and max seconds after Awake.
        _randomInterval = Random.Range(animationMinInterval, animationMaxInterval);
    }

    void Update()
    {
        if (_isAnimating == false)
        {
            if (Time.time - _currentTime >= _randomInterval)
            {
                _isAnimating = true;
                // Restarting the timer here makes the first frame step come spriteSwitchTime after
                // the wait ends.
                _currentTime = Time.time;
            }
        }
        else
        {
            if (Time.time - _currentTime >= spriteSwitchTime)
            {
                // With three sprites the frames run 1, 2, 3 going up and 2, 1, 0 coming down; the
                // step after 0 reaches -1, which is reset to 0 and ends the blink.
                _currentSprite += _onReverseAnimation ? -1 : 1;

                if (_onReverseAnimation == false)
                {
                    if (_currentSprite == _NUM_SPRITES)
                    {
                        _onReverseAnimation = true;
                    }
                }
                else
                {
                    if (_currentSprite == -1)
                    {
                        _currentSprite = 0;
                        _isAnimating = false;
                        _randomInterval = Random.Range(animationMinInterval, animationMaxInterval);
                        _onReverseAnimation = false;
                    }
                }

                _spriteMeshAnimation.frame = _currentSprite;
                _currentTime = Time.time;
            }
        }
    }
}
