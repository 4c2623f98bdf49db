/*
 * Drives the world map flow: spending collected water to open the next level, refusing
 * unaffordable or out-of-order levels, flagging the highest level as complete, and the water
 * meter's arithmetic. WorldMap seeds the saved water, resets the static level counters that all
 * tests share, and builds a scene with one Shipyard area costing 5 water, the players, an animated
 * Lana and a map icon. Tests then click, let time pass and check the static state, the water
 * total, the AC players and inventory and the active scene.
 */
using AC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldMapTests : Host
{
    WorldMapManager _map;
    WaterManager _water;

    MapIcon WorldMap(int water, int level = 1, int maxLevel = 0)
    {
        PlayerPrefs.SetInt("CollectedWater", water);
        // Static level state persists between tests, so it is reset here before each map is built.
        WorldMapManager.MaxLevel = maxLevel;
        WorldMapManager.MaxLevelComplete = false;
        WorldMapManager.CurrentLevel = 0;
        // The water manager mirrors its total into this AC global variable, as the meter test
        // shows by reading globalVars[0].
        KickStarter.runtimeVariables.globalVars.Add(new GVar { label = "CollectedWater" });
        MapIcon icon = null;
        Engine.Load(() =>
        {
            MainCamera();
            _water = WaterMeter();
            _map = Add<WorldMapManager>("WorldMapManager");
            _map.levelAreas = new[] { new WorldMapManager.LevelArea { levelName = "Shipyard", cost = 5 } };
            _map.lowWaterWarning = Obj("LowWaterWarning");
            _map.lowWaterWarning.SetActive(false);
            Add<LevelDataManager>("LevelDataManager");
            var players = Add<PlayersManager>("PlayersManager");
            players.lana = Add<Player>("Lana", players.gameObject);
            players.disguise = Add<Player>("Disguise", players.gameObject);
            players.board = Add<Player>("Board", players.gameObject);
            var lana = Obj("Lana");
            // Lana starts at x = -6 so that her walk to the origin can be timed.
            lana.transform.position = new Vector3(-6, 0, 0);
            foreach (AnimationState clip in Clips(lana, 1f, "Lana_Idle R", "Lana_Run R")) clip.clip.isLooping = true;
            lana.AddComponent<WorldMapCharacterAnimator>();
            icon = Obj("Shipyard", null, typeof(BoxCollider2D)).AddComponent<MapIcon>();
            icon.level = level;
            icon.levelName = "Shipyard";
        });
        // One frame lets the loaded components start before the helper returns.
        Engine.Step(Frame);
        return icon;
    }

    /// <summary>
    /// Presses the mouse at (400, 300) and steps one frame so that the click is handled.
    /// </summary>
    static void ClickCentre() { Engine.Mouse(400, 300, true); Engine.Step(Frame); }

    [Fact]
    public void ClickingTheNextLevelPaysWaterAndLoadsIt()
    {
        InGameMap completed = Add<InGameMap>("InGameMap");
        var icon = WorldMap(10);
        // SetCompleted is sent as a message, and with CurrentLevel and MaxLevel both 0 it marks
        // the highest level complete.
        completed.gameObject.SendMessage("SetCompleted");
        Assert.True(WorldMapManager.MaxLevelComplete);

        // Paying the cost of 5 turns 10 water into 5, moves MaxLevel and CurrentLevel to 1 and
        // clears the completion flag for the new level.
        ClickCentre();
        Assert.Equal(5, WaterManager.CollectedWater);
        Assert.Equal(1, WorldMapManager.MaxLevel);
        Assert.False(WorldMapManager.MaxLevelComplete);
        Assert.Equal(1, WorldMapManager.CurrentLevel);

        var character = Object.FindObjectOfType<WorldMapCharacterAnimator>().GetComponent<Animation>();
        // Lana walks from x = -6 to 0 in about three seconds, roughly two units per second, so at
        // 1.5 s she is near -3 and running, and after 3.1 s she idles at the origin.
        Run(1.5f);
        Assert.InRange(character.transform.position.x, -3.1f, -2.9f);
        Assert.True(character.IsPlaying("Lana_Run R"));
        Run(1.6f);
        Assert.Equal(Vector3.zero, character.transform.position);
        Assert.True(character.IsPlaying("Lana_Idle R"));

        // A second later the Shipyard scene is active, the AC players are Lana and Board with IDs
        // 0 and 1 and Lana as default, and the icon reads false because Unity treats a destroyed
        // object as null.
        Run(1f);
        var players = KickStarter.settingsManager.players;
        Assert.Equal(new[] { "Lana", "Board" }, players.ConvertAll(p => p.playerOb.name));
        Assert.Equal(new[] { 0, 1 }, players.ConvertAll(p => p.ID));
        Assert.True(players[0].isDefault && !players[1].isDefault);
        Assert.Equal("PuzzleTest_InventoryManager", KickStarter.inventoryManager.name);
        Assert.Equal("Shipyard", SceneManager.GetActiveScene().name);
        Assert.False(icon);
    }

    [Theory]
    [InlineData(3, 1)]
    [InlineData(10, 2)]
    public void TooLittleWaterOrASkippedLevelIsRefused(int water, int level)
    {
        WorldMap(water, level);
        WorldMapManager.MaxLevelComplete = true;
        ClickCentre();
        Run(4f);
        Assert.True(_map.lowWaterWarning.activeSelf);
        Assert.Equal(water, WaterManager.CollectedWater);
        Assert.Equal(0, WorldMapManager.MaxLevel);
        Assert.Equal(0, WorldMapManager.CurrentLevel);
        Assert.Equal("", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SetCompletedOnlyCountsOnTheHighestLevel()
    {
        WorldMap(10, maxLevel: 2);
        var map = Add<InGameMap>("InGameMap");
        // Completion counts only when CurrentLevel equals MaxLevel, so level 1 of 2 leaves the
        // flag clear.
        WorldMapManager.CurrentLevel = 1;
        map.gameObject.SendMessage("SetCompleted");
        Assert.False(WorldMapManager.MaxLevelComplete);
        WorldMapManager.CurrentLevel = 2;
        map.gameObject.SendMessage("SetCompleted");
        Assert.True(WorldMapManager.MaxLevelComplete);
    }

    [Fact]
    public void WaterMeterConsumesAndCountsDown()
    {
        KickStarter.runtimeVariables.globalVars.Add(new GVar { label = "CollectedWater" });
        WaterManager water = null;
        // The meter starts at 10, shown as text and as a fill of 10 / 100 = 0.1.
        Engine.Load(() => water = WaterMeter());
        Engine.Step(Frame);
        Assert.Equal("10", water.waterText.text);
        Assert.Equal(0.1f, water.water.fillAmount, 4);

        // Consuming updates the total and the AC variable at once, while the shown number counts
        // down about two per second: 8 after 1 s and 6 after 2.1 s.
        water.ConsumeWater(4);
        Assert.Equal(6, WaterManager.CollectedWater);
        Assert.Equal(6, KickStarter.runtimeVariables.globalVars[0].val);
        Assert.True(Playing(water.animator, "Water_Lose"));
        Run(1f);
        Assert.Equal("8", water.waterText.text);
        Run(1.1f);
        Assert.Equal("6", water.waterText.text);

        // Totals are clamped to 0..100, so collecting 200 gives 100 and consuming 500 gives 0.
        water.CollectWater(200);
        Assert.Equal(100, WaterManager.CollectedWater);
        water.ConsumeWater(500);
        Assert.Equal(0, WaterManager.CollectedWater);
        water.CollectWater(12);
        // Failing a mini game takes 5, so 12 becomes 7. ReturnStartWater then restores the
        // starting 10 in both the total and the AC variable.
        water.FailMiniGame();
        Assert.Equal(7, WaterManager.CollectedWater);
        water.ReturnStartWater();
        Assert.Equal(10, WaterManager.CollectedWater);
        Assert.Equal(10, KickStarter.runtimeVariables.globalVars[0].val);
    }
}
