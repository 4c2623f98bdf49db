using UnityEngine;

/// <summary>
/// Base for managers that switch AssetManagerZone groups by index through the overridable
/// Enable/Disable methods.
/// </summary>
public class AssetsManager : MonoBehaviour 
{
    protected AssetManagerZone[] _zones;

    void Awake()
    {

    }

    protected virtual void EnableZone(int zoneIndex)
    {
  
    }

    protected virtual void DisableZone(int zoneIndex = -1)
    {
    }
}
