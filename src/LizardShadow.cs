/*
 * Only MoveShadow acts: it slides this object linearly to a fixed point over 26 seconds, ignoring
 * the time scale.
 */
using UnityEngine;

public class LizardShadow : MonoBehaviour
{

    private void Awake()
    {
    }

    public void ActivateShadow()
    {
    }

    public void MoveShadow()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(-615.49f, 95.3819f, 0),
            "time", 26, "easetype", iTween.EaseType.linear, "ignoretimescale", true));
    }
}
