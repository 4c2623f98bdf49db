using UnityEngine;

/// <summary>
/// The pause menu object; SceneAndURLLoader closes it before loading a scene.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public void MenuOff()
    {
        gameObject.SetActive(false);
        // Time was stopped while paused.
        Time.timeScale = 1f;
    }
}
