/*
 * Greys a sprite hierarchy while it overlaps trigger colliders tagged ShadowCollider, and restores
 * it after the last one is left. Awake collects every SpriteMeshInstance among all descendants.
 * The trigger handlers count overlapping shadow colliders so that only the first entry and the
 * final exit start a fade. Each fade is a coroutine that moves one shared grey value by 0.05 per
 * frame and writes it, plus extraColorOffset, to every mesh and to this object's own
 * SpriteRenderer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anima2D;

public class ShadowEffect : MonoBehaviour
{
    private const float _LERP_COLOR_STEP = 0.05f;
    private const float _NORMAL_COLOR = 1f;
    private const float _SHADOW_COLOR = 0.7f;

    /// <summary>
    /// Added to the grey colour on every step, so it shifts the tint without changing when a fade
    /// stops.
    /// </summary>
    public Color extraColorOffset;

    private List<SpriteMeshInstance> _sprites;
    private SpriteRenderer _spriteRenderer;
    private List<GameObject> _listOfChildren;
    private IEnumerator _colorCoroutine;
    private int _shadowsCount;
    /// <summary>
    /// Shared by both coroutines, so a fade interrupted midway continues from the current grey
    /// instead of jumping back to an end value.
    /// </summary>
    private float _greyValue = _NORMAL_COLOR;

    // Use this for initialization
    void Awake()
    {
        _listOfChildren = new List<GameObject>();
        _sprites = new List<SpriteMeshInstance>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _shadowsCount = 0;

        GetChildren(this.gameObject);

        foreach (GameObject child in _listOfChildren)
        {
            var sprite = child.GetComponent<SpriteMeshInstance>();
            if (sprite != null)
            {
                _sprites.Add(sprite);
            }
        }
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "ShadowCollider")
        {
            return;
        }

        // One named collider is ignored for certain named objects and anything tagged Shadowed;
        // the same test in OnTriggerExit2D keeps the count balanced.
        if (other.gameObject.name == "Lizards Rock Shadow Collider" &&
            (gameObject.name == "Marco" ||
            (gameObject.transform.parent != null && gameObject.transform.parent.name == "Lana") ||
            gameObject.tag == "Shadowed"))
        {
            return;
        }

        _shadowsCount++;

        // Only the first overlapping collider starts the fade; any further ones only raise the
        // count.
        if (_shadowsCount > 1)
        {
            return;
        }

        // StartCoroutine cannot run on an inactive object, so an inactive object only stores the
        // new coroutine and keeps its current colour.
        if (null != _colorCoroutine && gameObject.activeInHierarchy)
        {
            StopCoroutine(_colorCoroutine);
        }

        _colorCoroutine = ShowShadow();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(_colorCoroutine);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag != "ShadowCollider")
        {
            return;
        }

        if (other.gameObject.name == "Lizards Rock Shadow Collider" &&
            (gameObject.name == "Marco" ||
            (gameObject.transform.parent != null && gameObject.transform.parent.name == "Lana") ||
            gameObject.tag == "Shadowed"))
        {
            return;
        }

        _shadowsCount--;

        // Example: with two shadows overlapping, leaving one brings the count to 1 and the object
        // stays grey.
        if (_shadowsCount >= 1)
        {
            return;
        }

        if (null != _colorCoroutine && gameObject.activeInHierarchy)
        {
            StopCoroutine(_colorCoroutine);
        }

        _colorCoroutine = HideShadow();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(_colorCoroutine);
        }
    }

    /// <summary>
    /// Depth-first walk that adds every descendant, but not obj itself, to _listOfChildren.
    /// </summary>
    void GetChildren(GameObject obj)
    {
        if (null == obj)
        {
            return;
        }

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            _listOfChildren.Add(child.gameObject);
            GetChildren(child.gameObject);
        }
    }

    IEnumerator ShowShadow()
    {
        // Progress is kept without the offset, and every mesh takes the same grey.
        while (_greyValue > _SHADOW_COLOR)
        {
            // Waits a frame before each step, so the first change shows one frame after the
            // trigger.
            yield return null;

            // There is no clamping: the loop ends after the step that brings grey to 0.7 or below,
            // on whatever value that step produced.
            _greyValue -= _LERP_COLOR_STEP;
            foreach (SpriteMeshInstance sprite in _sprites)
            {
                // The offset is added on top of the grey step.
                sprite.color = new Color(_greyValue, _greyValue, _greyValue) + extraColorOffset;
            }

            if (_spriteRenderer != null)
            {
                _spriteRenderer.color = new Color(_greyValue, _greyValue, _greyValue) + extraColorOffset;
            }

        }
    }

    IEnumerator HideShadow()
    {
        while (_greyValue < _NORMAL_COLOR)
        {
            yield return null;
            // Ends after the step that brings grey to 1 or above, again without clamping.
            _greyValue += _LERP_COLOR_STEP;
            foreach (SpriteMeshInstance sprite in _sprites)
            {
                sprite.color = new Color(_greyValue, _greyValue, _greyValue) + extraColorOffset;
            }

            if (_spriteRenderer != null)
            {
                _spriteRenderer.color = new Color(_greyValue, _greyValue, _greyValue) + extraColorOffset;
            }
        }
    }
}
