/*
 * Passes the player's movement through this 2D trigger to the scene's HeatManager: entering the
 * area makes heat fall and leaving it makes heat rise.
 */
using UnityEngine;

public class HeatTrigger : MonoBehaviour
{
    private HeatManager _heatManager;

    private void Awake()
    {
        // Looked up once, so a HeatManager must be active in the scene when this Awake runs.
        _heatManager = FindObjectOfType<HeatManager>();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag != "Player")
        {
            return;
        }

        _heatManager.DecreaseHeat();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag != "Player")
        {
            return;
        }

        _heatManager.IncreaseHeat();
    }
}
