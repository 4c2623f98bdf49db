/*
 * Holds a set of scene objects that SetEnabled shows or hides together, one SetActive call per
 * entry.
 */
using UnityEngine;

public class AssetManagerZone : MonoBehaviour
{
    public GameObject[] sceneObjects;

    public void SetEnabled(bool value)
    {
        for (int i = 0; i < sceneObjects.Length; ++i) 
        {
            sceneObjects[i].SetActive(value);
        }
    }
}
