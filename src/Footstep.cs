/*
 * Plays one footstep clip, picked at random from the parent FootstepsPool's list for the current
 * surface type. The parent transform must hold a FootstepsPool.
 */
using UnityEngine;

public class Footstep : MonoBehaviour
{
    #region Private Variables
    private FootstepsPool _footstepsPool  = null;
    private AudioSource _audioSource      = null;
    #endregion

    void Awake()
    {
        _footstepsPool  = transform.parent.GetComponent<FootstepsPool>();
        _audioSource    = GetComponent<AudioSource>();
    }

    public void PlayFootstepSound()
    {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked. An empty list leaves the previous clip assigned, and that clip is played
        // again.
        switch (_footstepsPool.footstepSound)
        {
            case E_FOOTSTEP_SOUND.GROUND:
                if (_footstepsPool.footstepGroundSound.Length > 0)
                {
                    _audioSource.clip = _footstepsPool.footstepGroundSound[Random.Range(0, _footstepsPool.footstepGroundSound.Length)];
                }
                break;
            case E_FOOTSTEP_SOUND.SAND_WALK:
                if (_footstepsPool.footstepSandWalkSound.Length > 0)
                {
                    _audioSource.clip = _footstepsPool.footstepSandWalkSound[Random.Range(0, _footstepsPool.footstepSandWalkSound.Length)];
                }
                break;
            case E_FOOTSTEP_SOUND.SAND_RUN:
                if (_footstepsPool.footstepSandRunSound.Length > 0)
                {
                    _audioSource.clip = _footstepsPool.footstepSandRunSound[Random.Range(0, _footstepsPool.footstepSandRunSound.Length)];
                }
                break;
            case E_FOOTSTEP_SOUND.METAL_STAIRS:
                if (_footstepsPool.footstepStairsMetalSound.Length > 0)
                {
                    _audioSource.clip = _footstepsPool.footstepStairsMetalSound[Random.Range(0, _footstepsPool.footstepStairsMetalSound.Length)];
                }
                break;
            // An unknown type is logged, but a clip assigned earlier still plays below.
            default:
                Debug.LogError("Unknown Footstep ground type!");
                break;
        }

        if (_audioSource.clip)
        {
        	_audioSource.Play();
        }
    }
}
