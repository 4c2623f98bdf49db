using UnityEngine;
using AC;

public class CrabEnabler : MonoBehaviour
{
    public Hotspot crabHotspot;
    public Collider2D hotspotOtherCollider;

    private HotspotClickableHandler _hotspotClickableHandler;

	void Awake()
    {
        _hotspotClickableHandler = crabHotspot.GetComponent<HotspotClickableHandler>();
	}

    void OnTriggerEnter2D(Collider2D coll2d)
    {
        if (coll2d == hotspotOtherCollider)
        {
            // The crab can be used only while the other collider overlaps this trigger, so it
            // takes clicks then.
            crabHotspot.provideUseInteraction = true;
            crabHotspot.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }

    void OnTriggerExit2D(Collider2D coll2d)
    {
        if (coll2d == hotspotOtherCollider)
        {
            crabHotspot.provideUseInteraction = false;
            _hotspotClickableHandler.ForceIgnoreRaycast();
        }
    }
}
