/*
 * Plays character sound clips through the AudioSource on the same object, fetched in Awake, which
 * must run before any Play method. Each call swaps the clip and restarts playback, cutting off any
 * sound already playing. The tired and scared sounds play once each until ResetStates clears their
 * flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayCharacterAnimationSound : MonoBehaviour {
    public AudioClip victorySound;
    public AudioClip tiredSound;
    public AudioClip scaredSound;
    public AudioClip wheelSound;

    public AudioClip[] metalStairsSound;

    // Private variables
    AudioSource _audioSource;

    /// <summary>
    /// Set by PlayScaredSound and cleared only by ResetStates.
    /// </summary>
    bool _isSurprised = false;
    bool _isTired = false;

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void PlayVictorySound() {
        _audioSource.clip = victorySound;
        _audioSource.Play();
    }

    public void PlayTiredSound() {
        // Check if play tired sound already
        if(_isTired) {
            return;
        }

        _isTired = true;

        _audioSource.clip = tiredSound;
        _audioSource.Play();
    }

    public void PlayScaredSound() {
        // Check if play surprised sound already
        if(_isSurprised) {
            return;
        }

        _isSurprised = true;

        _audioSource.clip = scaredSound;
        _audioSource.Play();
    }

    public void PlayWheelSound() {
        _audioSource.clip = wheelSound;
        _audioSource.Play();
    }
    
    public void PlayMetalStairsSound() {
        // The integer Range excludes its upper bound, so any index from 0 to Length-1 can be
        // picked; an empty array throws here.
        _audioSource.clip = metalStairsSound[UnityEngine.Random.Range(0, metalStairsSound.Length)];
        _audioSource.Play();
    }

    public void ResetStates() {
        _isSurprised = false;
        _isTired = false;
    }
}
