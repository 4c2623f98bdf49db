using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// More temporary scripts
/// </summary>
public class ChangeScene : MonoBehaviour 
{
    private float _currentTime;

    public float sceneChangeTime = 13.0f;

	// Use this for initialization
	void Awake () 
    {
        Cursor.visible = false;
        _currentTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // The strict > means the load happens only after sceneChangeTime seconds have passed since
        // Awake.
        if (Time.time - _currentTime > sceneChangeTime)
        {
            // Loading by name needs "CamTests" to be in the build settings.
            SceneManager.LoadScene("CamTests");
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
	}
}
