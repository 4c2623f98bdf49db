/*
 * Removes the inventory item with id 1 from the runtime inventory when it is deselected, listening
 * to OnInventoryDeselect only while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AC;


public class RemoveAfterUse : MonoBehaviour
{
    private const int _INV_NPC_ID = 1;

    private void OnEnable()
    {
        EventManager.OnInventoryDeselect += RemoveFromInventory;
    }

    private void OnDisable()
    {
        EventManager.OnInventoryDeselect -= RemoveFromInventory;
    }

    private void RemoveFromInventory(InvItem item)
    {
        if (item.id == _INV_NPC_ID)
        {
            StartCoroutine(RemoveCoroutine(item));
        }
    }

    private IEnumerator RemoveCoroutine(InvItem item)
    {
        // Removal waits one frame, so it happens after the deselect event has been handled.
        yield return null;
        KickStarter.runtimeInventory.Remove(item);
    }
}
