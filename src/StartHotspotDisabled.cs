/*
 * Turns off the Hotspot on this object in Awake, so it starts non-interactive.
 */
using UnityEngine;
using AC;

[RequireComponent(typeof(AC.Hotspot))]
public class StartHotspotDisabled : MonoBehaviour
{
    private Hotspot _hotspot;

    void Awake()
    {
        _hotspot = GetComponent<Hotspot>();
        _hotspot.TurnOff();
    }
}
