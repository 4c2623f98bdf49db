/*
 * Configures the adventure framework for a named level. It replaces the registered player
 * characters with a level-specific pair, then loads that level's InventoryManager asset from
 * "Inventories/" in Resources. The `as` cast yields null if the asset is missing or of another
 * type. A name missing from either table returns early and leaves all settings untouched.
 */
using System.Collections.Generic;
using UnityEngine;
using AC;

/// <summary>
/// Called when beginning a new level load.
/// </summary>
public class LevelDataManager : MonoBehaviour 
{
    /// <summary>
    /// Characters per level; only the keys are read, as a guard in SetLevelData.
    /// </summary>
    private static readonly Dictionary<string, List<string>> _LEVEL_PLAYERS = 
        new Dictionary<string, List<string>>()
        {   {"WhaleBoneyard",   new List<string>(){"Lana", "Disguise"}},
            {"Shipyard",        new List<string>(){"Lana", "Board"}}     };

    private readonly Dictionary<string, string> _LEVEL_INVENTORIES = new Dictionary<string, string>()
    {
        {"WhaleBoneyard",   "PuzzleTest_InventoryManager"},
        {"Shipyard",        "PuzzleTest_InventoryManager"}
    };

    public void SetLevelData(string levelName)
    {
        if (!_LEVEL_PLAYERS.ContainsKey(levelName) || !_LEVEL_INVENTORIES.ContainsKey(levelName))
            return;

        // Cleared only after both lookups pass, so an unknown name never empties the player list.
        KickStarter.settingsManager.players.Clear();

        if (levelName == "WhaleBoneyard")
        {
            // In both levels Lana is the default player with ID 0 and the second character takes
            // ID 1.
            PlayerPrefab lana = new PlayerPrefab(new int[]{}){
                isDefault = true, ID = 0, playerOb = PlayersManager.Lana};
            KickStarter.settingsManager.players.Add(lana);

            PlayerPrefab disguise = new PlayerPrefab(new int[]{1}){
                isDefault = false, ID = 1, playerOb = PlayersManager.Disguise};
            KickStarter.settingsManager.players.Add(disguise);
        }
        else if (levelName == "Shipyard") 
        {
            PlayerPrefab lana = new PlayerPrefab(new int[]{}){
                isDefault = true, ID = 0, playerOb = PlayersManager.Lana};
            KickStarter.settingsManager.players.Add(lana);

            PlayerPrefab board = new PlayerPrefab(new int[]{1}){
                isDefault = false, ID = 1, playerOb = PlayersManager.Board};
            KickStarter.settingsManager.players.Add(board);
        }

        // Load the correct inventories
        KickStarter.inventoryManager = Resources.Load("Inventories/" + _LEVEL_INVENTORIES[levelName]) as InventoryManager;
    }
}
