/*
 * Steps through a list of 2D game cameras with the mouse wheel, forward on positive scroll and
 * back on negative, blending over cameraTransitionTime. The index stops at both ends of the list
 * and moves at most one camera per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using AC;

public class ScrollSwitchCamera : MonoBehaviour
{
    public List<GameCamera2D> cameras;
    public float cameraTransitionTime;

    private int _currentCamIndex;

    void Awake()
    {
        // Index 0 is taken as the current camera without switching to it.
        _currentCamIndex = 0;
    }

    void Update()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        
        if (scroll > 0f && _currentCamIndex < cameras.Count - 1) // forward
        {
            KickStarter.mainCamera.SetGameCamera(cameras[++_currentCamIndex], cameraTransitionTime);
        }
        else if (scroll < 0f && _currentCamIndex > 0) // backwards
        {
            KickStarter.mainCamera.SetGameCamera(cameras[--_currentCamIndex], cameraTransitionTime);
        }
    }
}
