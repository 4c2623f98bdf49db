/*
 * Optionally sets the starting point of the first clip and, after a delay, plays the Animation on
 * this object or a child once.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class DelayAnimation : MonoBehaviour 
{
    public bool useDelay;
    public bool useStartNormalizedTime;
    public float delay;
    public float startNormalizedTime;

    Animation _anim;
    float _currentTime;

    void Awake()
    {
        _anim = GetComponentInChildren<Animation>();
        _currentTime = Time.time;

        if (useStartNormalizedTime == true)
        {
            // A normalizedTime of 0.5 starts the clip halfway through.
            _anim[_anim.clip.name].normalizedTime = startNormalizedTime;
        }
    }

    void Update()
    {
        // Delay is measured from Awake, and the clip is started once after it.
        if (useDelay == true && Time.time - _currentTime > delay)
        {
            _anim.Play();
            enabled = false;
        }
    }
}
