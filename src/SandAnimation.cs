/*
 * Flashes the child sprites one at a time in a shuffled order. Every 0.75 seconds Update advances
 * through that order and starts a coroutine that fades the chosen sprite in and then out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Weather animations (Temporary Animation For Whaleboneyard)
/// </summary>
public class SandAnimation : MonoBehaviour 
{
    private const float _ANIMATION_INTERVAL = 0.75f;
    private const float _ANIMATION_TIME = 0.25f;

    private SpriteRenderer[] _sprites;
    private int[] _spriteAnimationOrder;
    private float _currentTime;
    private int _currentIndex;

    // Use this for initialization
    void Awake () 
    {
        _sprites = GetComponentsInChildren<SpriteRenderer>();
    
        // Set the random sprite order
        List<int> randomSprites = new List<int>();
        for (int i = 0; i < _sprites.Length; i++)
        {
            randomSprites.Add(i);
        }

        // From http://stackoverflow.com/questions/273313/randomize-a-listt
        for (int i = 0; i < randomSprites.Count; i++)
        {
            int temp = randomSprites[i];
            // Fisher-Yates step: integer Random.Range excludes its upper bound, so r falls in [i,
            // Count) and each position is filled from the entries not yet placed.
            int r = Random.Range(i, randomSprites.Count);
            randomSprites[i] = randomSprites[r];
            randomSprites[r] = temp;
        }

        _spriteAnimationOrder = randomSprites.ToArray();

        _currentTime = Time.time;
        _currentIndex = 0;
	}

    // Update is called once per frame
    void Update()
    {
        if (Time.time - _currentTime >= _ANIMATION_INTERVAL)
        {
            // Incremented before use, so the first sprite animated is order[1], or order[0] when
            // there is only one sprite.
            _currentIndex++;

            if (_currentIndex >= _sprites.Length)
            {
                _currentIndex = 0;
            }

            StartCoroutine(AnimateSprite(_sprites[_spriteAnimationOrder[_currentIndex]]));
        
            _currentTime = Time.time;
        }
    }

    /// <summary>
    /// Each phase ends once Lerp clamps at its end value, about 0.25 s in, so a flash takes roughly
    /// 0.5 s and finishes before the next starts 0.75 s later; the RGB is reset to white.
    /// </summary>
    IEnumerator AnimateSprite(SpriteRenderer spriteRenderer)
    {
        float currentAlpha = 0.0f;
        float currentTime = Time.time;

        do
        {
            currentAlpha = Mathf.Lerp(0.0f, 1.0f, (Time.time - currentTime) / _ANIMATION_TIME);
            spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
            yield return null;
        } while (currentAlpha < 1.0f);

        currentAlpha = 1.0f;
        currentTime = Time.time;

        do
        {
            currentAlpha = Mathf.Lerp(1.0f, 0.0f, (Time.time - currentTime) / _ANIMATION_TIME);
            spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
            yield return null;
        } while (currentAlpha > 0.0f);
    }
}
