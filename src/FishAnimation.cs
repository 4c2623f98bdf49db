/*
 * Plays a fish's legacy Animation after delayStart and flips the fish between in-water and
 * out-of-water each time SwitchLayers is called. Going out raises the sprite to sorting order 800
 * on the "Default" layer and shows its mesh. Going back in restores the sorting saved in Awake,
 * hides the mesh and freezes every animation state until DelayLoop resumes them after loopDelay
 * seconds. Each switch replays the splash from its start.
 */
using UnityEngine;
using System.Collections;
using Anima2D;

public class FishAnimation : MonoBehaviour
{
    #region Public Variables
    public SpriteMeshInstance fishSprite;
    public float delayStart;
    public Animator splashAnimator;
    public float loopDelay;
    #endregion

    #region Private Variables
    private int _defaultOrder                        = 0;
    private string _defaultLayer                     = "";
    private bool _stopAnimating                      = false;
    private bool _isOutOfWater                       = false;
    private Animation _animation                     = null;
    private SkinnedMeshRenderer _meshRenderer        = null;
    #endregion

    private void Awake()
    {
        _defaultOrder   = fishSprite.sortingOrder;
        _defaultLayer   = fishSprite.sortingLayerName;
        _meshRenderer   = fishSprite.GetComponent<SkinnedMeshRenderer>();
        _animation      = GetComponent<Animation>();

        Invoke("DelayStartAnim", delayStart);
    }

    public void SwitchLayers()
    {
        // Once StopAnimating has set the flag, only the return to the water is allowed, so a jump
        // already under way still finishes.
        if (_stopAnimating && !_isOutOfWater) return;

        if (_isOutOfWater)
        {
            fishSprite.sortingOrder      = _defaultOrder;
            fishSprite.sortingLayerName  = _defaultLayer;
            _meshRenderer.enabled        = false;
        }
        else
        {
            fishSprite.sortingOrder      = 800;
            fishSprite.sortingLayerName  = "Default";
            _meshRenderer.enabled        = true;
        }

        // Rebind resets the splash animator so "SPLASH B" restarts even if it is already playing.
        splashAnimator.Rebind();
        splashAnimator.Play("SPLASH B");

        _isOutOfWater = !_isOutOfWater;

        // After the flip, false means the fish has just gone back into the water.
        if (!_isOutOfWater)
        {    
            foreach (AnimationState state in _animation)
            {
                state.speed = 0f;
            }

            StartCoroutine(DelayLoop());
        }
    }

    private void DelayStartAnim()
    {
        _animation.Play();  
    }

    private IEnumerator DelayLoop()
    {
        yield return new WaitForSeconds(loopDelay);

        foreach (AnimationState state in _animation)
        {
            state.speed = 1f;
        }
    }

    private void StopAnimating()
    {
        _stopAnimating = true;
    }
}
