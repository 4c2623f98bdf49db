/*
 * Plays a one-shot water animation and sound when asked, then returns itself to the Recycler's
 * pool when the clip ends. Awake chooses the animation state by active scene name, speeds up the
 * Animator, and finds the Recycler and the sound object by name. PlayEffect enables the Animator
 * and restarts the clip from its beginning. Update waits for normalized time past 1 outside a
 * transition, then disables the Animator and calls WaterEffectDone.
 */
using UnityEngine;

public class WaterEffect : MonoBehaviour
{
    private const float _ANIM_SPEED = 2f;
    private const string _WATER_WHALEBONEYARD = "Water_GET_WhaleBoneyard";
    private const string _WATER_SHIPYARD = "Water_GET_Shipyard";
    private const string _WATER_SHIPYARD_CRUISE = "Water_GET_Shipyard_Cruise";
    private const string _WATER_OILRIG = "Water_GET_Oilrig";

    private Animator _animator;
    private AC.Sound _waterParticlesSound;
    private string _animationName;
    private Recycler _recycler;



    private void Awake()
    {
        _waterParticlesSound = GameObject.Find("WaterParticlesSound").GetComponent<AC.Sound>();
        _animator = GetComponent<Animator>();
        // Multiplies the Animator's starting speed, so a 1 s clip plays in 0.5 s.
        _animator.speed *= _ANIM_SPEED;
        _recycler = FindObjectOfType<Recycler>();

        // In any scene not listed here, _animationName is left unset.
        switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "WhaleBoneyard":
                {
                    _animationName = _WATER_WHALEBONEYARD;
                    break;
                }
            case "Shipyard":
                {
                    _animationName = _WATER_SHIPYARD;
                    break;
                }
            case "Shipyard_Cruise":
                {
                    _animationName = _WATER_SHIPYARD_CRUISE;
                    break;
                }
            case "Oilrig":
                {
                    _animationName = _WATER_OILRIG;
                    break;
                }
        }
    }

    private void Update()
    {
        if (_animator.isActiveAndEnabled)
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_animationName))
            {
                if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f
                    && !_animator.IsInTransition(0))
                {
                    // Disabling the Animator makes isActiveAndEnabled false, so this check, and
                    // the return to the pool, happens once per PlayEffect.
                    _animator.enabled = false;
                    _recycler.WaterEffectDone(this);
                }
            }
        }
    }



    public void PlayEffect()
    {

        _animator.enabled = true;
        // Layer -1 with normalized time 0 restarts the clip from the beginning, even if the effect
        // is reused straight after finishing.
        _animator.Play(_animationName, -1, 0f);
        _waterParticlesSound.Play();
    }
}
