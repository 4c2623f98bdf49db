/*
 * Collects every AssetManagerZone among its children at Awake, including inactive ones, and lets
 * subclasses show one zone by index or hide one zone or all of them.
 */
using UnityEngine;

public class AssetsManager : MonoBehaviour 
{
    protected AssetManagerZone[] _zones;

    void Awake()
    {
        _zones = GetComponentsInChildren<AssetManagerZone>(true);
    }

    protected virtual void EnableZone(int zoneIndex)
    {
        _zones[zoneIndex].SetEnabled(true);
    }

    /// <summary>
    /// The default -1 hides every zone.
    /// </summary>
    protected virtual void DisableZone(int zoneIndex = -1)
    {
        for (int i = 0; i < _zones.Length; ++i)
        {
            // An index other than -1 that is outside 0..Length-1 matches no zone, so nothing is
            // hidden.
            if (zoneIndex == -1 || zoneIndex == i)
                _zones[i].SetEnabled(false);
        }
    }
}
