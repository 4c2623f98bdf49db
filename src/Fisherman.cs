/*
 * Turns off the fight gate once the player has gathered four items. Inventory additions call
 * CheckAllItems, which sets local variable 5 to 1 when items 8 through 11 are all carried. Update
 * polls local variables 3, 5 and 6, and ActivateDisguise sets 6 to 1 and turns off fightGate. The
 * subscription lasts from OnEnable to OnDisable.
 */
using AC;
using UnityEngine;

public class Fisherman : MonoBehaviour
{
    #region Inspector Variables

    public GameObject fightGate;

    #endregion

    void OnEnable()
    {
        EventManager.OnInventoryAdd += CheckAllItems;
    }

    void OnDisable()
    {
        EventManager.OnInventoryAdd -= CheckAllItems;
    }
  
    void Update()
    {
        // ActivateDisguise sets variable 6 to 1, so after it runs this test fails on later frames
        // unless variable 6 is reset.
        if (GameObject.FindWithTag("GameController").GetComponent<LocalVariables>().localVars[6].val == 0 &&
            GameObject.FindWithTag("GameController").GetComponent<LocalVariables>().localVars[3].val == 1 &&
            GameObject.FindWithTag("GameController").GetComponent<LocalVariables>().localVars[5].val == 1)
        {
            ActivateDisguise();
        }
    }

    private void CheckAllItems(InvItem invItem, int amount)
    {
        var inv = KickStarter.runtimeInventory;

        if (inv.IsCarryingItem(8) && 
            inv.IsCarryingItem(9) && 
            inv.IsCarryingItem(10) && 
            inv.IsCarryingItem(11))
        {
            GameObject.FindWithTag("GameController").GetComponent<LocalVariables>().localVars[5].val = 1;
        }
    }

    private void ActivateDisguise()
    {
        GameObject.FindWithTag("GameController").GetComponent<LocalVariables>().localVars[6].val = 1;
        //Set fight gate off
        fightGate.SetActive(false);
        Debug.Log("ACTIVATE DRESS UP ANIMATION");
    }
}
