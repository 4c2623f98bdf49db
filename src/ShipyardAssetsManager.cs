/*
 * Gives other scene logic one-call methods to show or hide groups of shipyard objects (hyenas,
 * mantas, lizards and clouds) and to switch on a trigger object. DisableWhaleSorting turns off
 * both sorting components on the whale.
 */
using UnityEngine;

public class ShipyardAssetsManager : MonoBehaviour
{
    public GameObject hyenas;
    public GameObject mantas;
    public GameObject lizards;
    public GameObject clouds;

    public GameObject stopDuneBotTrigger;

    public MultiFollowSortingMap whaleMultiSorting;
    public AC.FollowSortingMap whaleSorting;

    public void EnableHyenas()
    {
        hyenas.SetActive(true);
    }

    public void DisableHyenas()
    {
        hyenas.SetActive(false);
    }

    public void EnableMantas()
    {
        mantas.SetActive(true);
    }

    public void DisableMantas()
    {
        mantas.SetActive(false);
    }

    public void EnableLizards()
    {
        lizards.SetActive(true);
    }

    public void DisableLizards()
    {
        lizards.SetActive(false);
    }

    public void EnableClouds()
    {
        clouds.SetActive(true);
    }

    public void DisableClouds()
    {
        clouds.SetActive(false);
    }

    public void EnableStopDuneBotTrigger()
    {
        stopDuneBotTrigger.SetActive(true);
    }

    public void DisableWhaleSorting()
    {
        whaleMultiSorting.enabled = false;
        // The AC component's followSortingMap flag is cleared as well as the component being
        // disabled.
        whaleSorting.followSortingMap = false;
        whaleSorting.enabled = false;
    }
}
