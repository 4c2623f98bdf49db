// The start: does the Unity player's part for the world map. It builds the scene, marks level 0
// complete, clicks the level-1 icon and runs four seconds of frames on the stand-ins in stubs/.
using System;
using AC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static GameObject Obj(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the child's local transform as it was rather
        // than recomputing it so its world position is unchanged.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Main()
    {
        Engine.Reset("NewWorldMap");
        // GlobalVariables reads and writes variables by their position in this list, so the order
        // of these Adds decides each variable's index.
        KickStarter.runtimeVariables.globalVars.Add(new GVar { label = "CollectedWater" });
        // Declared outside the load callback so the callback can assign it and Main can still
        // reach the map after loading.
        InGameMap inGameMap = null;
        Engine.Load(() =>
        {
            var camera = Obj("Main Camera");
            // The stub's Camera.main returns the first live object tagged MainCamera that has an
            // enabled Camera, so the screen-to-world mapping depends on this tag.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // Only x and y matter for the click: with the camera at x 0 and y 0, the screen centre
            // maps to world x 0 and y 0.
            camera.transform.position = new Vector3(0, 0, -10);

            var water = Obj("WaterManager").AddComponent<WaterManager>();
            var canvas = Obj("Canvas", water.gameObject);
            canvas.AddComponent<Canvas>();
            water.water = Obj("Water", canvas).AddComponent<Image>();
            water.waterText = Obj("WaterText", canvas).AddComponent<Text>();
            water.animator = water.gameObject.AddComponent<Animator>();

            var map = Obj("WorldMapManager").AddComponent<WorldMapManager>();
            // The name matches the icon's levelName, so GetLevelCost("Shipyard") returns 5 and not
            // the 0 it gives for an unknown name.
            map.levelAreas = new[] { new WorldMapManager.LevelArea { levelName = "Shipyard", cost = 5 } };
            Obj("LevelDataManager").AddComponent<LevelDataManager>();

            var players = Obj("PlayersManager").AddComponent<PlayersManager>();
            players.lana = Obj("Lana", players.gameObject).AddComponent<Player>();
            players.disguise = Obj("Disguise", players.gameObject).AddComponent<Player>();
            players.board = Obj("Board", players.gameObject).AddComponent<Player>();

            var icon = Obj("Shipyard");
            icon.AddComponent<BoxCollider2D>();
            var mapIcon = icon.AddComponent<MapIcon>();
            mapIcon.level = 1;
            mapIcon.iconType = EMAPICON_TYPE.OPENED;
            mapIcon.levelName = "Shipyard";

            inGameMap = Obj("InGameMap").AddComponent<InGameMap>();
        });
        Engine.Step(1f / 60);

        inGameMap.gameObject.SendMessage("SetCompleted");
        Console.WriteLine("Water before: " + WaterManager.CollectedWater);
        // With the stub screen at 800 by 600, this clicks pixel (400, 300), which
        // ScreenToWorldPoint maps to world (0, 0), where the icon's BoxCollider2D sits because the
        // icon was never moved.
        Engine.Mouse(Screen.width / 2f, Screen.height / 2f, true);
        // 240 steps of 1/60 s give 4 s, more than the 3 s WorldMapManager spends moving the
        // characters.
        for (int i = 0; i < 240; i++) Engine.Step(1f / 60);

        Console.WriteLine("Water after: " + WaterManager.CollectedWater);
        Console.WriteLine("MaxLevel: " + WorldMapManager.MaxLevel);
        foreach (var player in KickStarter.settingsManager.players)
            Console.WriteLine("Player: " + player.playerOb.name + ", ID " + player.ID + (player.isDefault ? ", default" : ""));
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
    }
}
