/*
 * Tests puzzle components through globals, locals, inventory and SendMessage: a timed power, a
 * pushable box, floor lights that come on in order, a gate that closes once four items are
 * carried, and two managers that show and hide object groups. Each test builds its own objects and
 * triggers the component by a call, a message or an inventory change. It then advances time with
 * Run and checks active flags, positions or variables. Run rounds each span to whole frames, so
 * times are within a frame of those listed.
 */
using System.Collections.Generic;
using System.Linq;
using AC;
using UnityEngine;
using Xunit;

public class PuzzleTests : Host
{
    /// <summary>
    /// Reads a global's value by index, so each test first adds enough GVar entries.
    /// </summary>
    static int Global(int index) { return KickStarter.runtimeVariables.globalVars[index].val; }

    [Fact]
    public void MarcosPowerLastsTenSecondsThenRecharges()
    {
        for (int i = 0; i < 3; i++) KickStarter.runtimeVariables.globalVars.Add(new GVar());
        var power = Add<MarcoArmsPower>("Marco");
        power.ActivatePower();
        Assert.Equal(1, Global(2));
        Run(5f);
        // A second activation at 5 s does not extend the power: global 2 is still 1 at about 9.9 s
        // and 0 after about 10.1 s.
        power.ActivatePower();
        Run(4.9f);
        Assert.Equal(1, Global(2));
        Run(0.2f);
        Assert.Equal(0, Global(2));
        // Activations over the next ten seconds do nothing, so global 2 is 0 at about 19.9 s; at
        // about 20.2 s activating works again.
        power.ActivatePower();
        Run(9.8f);
        power.ActivatePower();
        Assert.Equal(0, Global(2));
        Run(0.3f);
        power.ActivatePower();
        Assert.Equal(1, Global(2));
    }

    [Fact]
    public void PushingMovesTheObjectAndThePlayerFollows()
    {
        MovableObject box = null;
        GameObject player = null, arrows = null;
        Engine.Load(() =>
        {
            player = Obj("Lana");
            player.tag = "Player";
            Add<NPC>("Marco").tag = "Marco";
            box = Obj("Box", null, typeof(Rigidbody2D)).AddComponent<MovableObject>();
            arrows = Obj("Arrows", box.gameObject);
            box.arrows = arrows;
            box.leftArrow = Obj("Left", arrows); box.rightArrow = Obj("Right", arrows);
            box.upArrow = Obj("Up", arrows); box.downArrow = Obj("Down", arrows);
        });
        var rigidbody = box.GetComponent<Rigidbody2D>();
        // Each move shifts the box five units and ends with the player at the listed spot. The
        // moves come in opposite pairs, so the box returns to the origin.
        var expected = new (string move, Vector3 box, Vector3 player)[]
        {
            ("MoveLeft", new Vector3(-5, 0, 0), new Vector3(5, 0, 0)),
            ("MoveRight", Vector3.zero, Vector3.zero),
            ("MoveUp", new Vector3(0, 5, 0), new Vector3(0, 5, 0)),
            ("MoveDown", Vector3.zero, Vector3.zero),
        };
        foreach (var step in expected)
        {
            box.gameObject.SendMessage(step.move);
            // While moving, the body keeps mass 1 and every arrow is hidden. At rest it returns to
            // mass 1000 and the arrows show again.
            Assert.Equal(1f, rigidbody.mass);
            Assert.False(box.leftArrow.activeSelf || box.rightArrow.activeSelf || box.upArrow.activeSelf || box.downArrow.activeSelf);
            Run(2.5f);
            Assert.NotEqual(step.box, box.transform.position);
            Run(2.5f);
            Assert.Equal(step.box, box.transform.position);
            Assert.Equal(step.player, player.transform.position);
            Assert.Equal(1000f, rigidbody.mass);
            Assert.True(box.leftArrow.activeSelf && box.rightArrow.activeSelf && box.upArrow.activeSelf && box.downArrow.activeSelf);
        }
        box.DeactivateArrows();
        Assert.False(arrows.activeSelf);
        box.ActivateArrows();
        Assert.True(arrows.activeSelf);
    }

    [Fact]
    public void LightsFlickerOnFloorByFloor()
    {
        var power = Add<PowerManager>("Power");
        power.firstFloorLights = new List<GameObject> { Obj("A"), Obj("B") };
        power.secondFloorLights = new List<GameObject> { Obj("C") };
        power.thirdFloorLights = new List<GameObject> { Obj("D") };
        Engine.Step(Frame);
        power.EnablePower();
        // Each row is a time and the state of each floor. The first floor comes on at 1.1, goes
        // off at 1.3, on at 1.5, off at 2.0, and stays on from 2.2. The second floor follows at
        // 4.2 and the third at 5.2.
        var expected = new (float time, bool first, bool second, bool third)[]
        {
            (0.1f, false, false, false), (1.1f, true, false, false), (1.3f, false, false, false), (1.5f, true, false, false),
            (2.0f, false, false, false), (2.2f, true, false, false), (4.1f, true, false, false), (4.2f, true, true, false),
            (5.1f, true, true, false), (5.2f, true, true, true),
        };
        float now = 0;
        foreach (var e in expected)
        {
            // Only the gap since the last row is run, and each gap is rounded alone; for example,
            // 0.2 s becomes 13 frames.
            Run(e.time - now);
            now = e.time;
            // The first value appears twice because both first-floor lights must match.
            Assert.Equal(new[] { e.first, e.first, e.second, e.third },
                power.firstFloorLights.Concat(power.secondFloorLights).Concat(power.thirdFloorLights).Select(l => l.activeSelf));
        }
    }

    [Fact]
    public void CarryingAllFourItemsActivatesTheDisguiseOnce()
    {
        for (int id = 8; id <= 11; id++) KickStarter.inventoryManager.items.Add(new InvItem { id = id });
        var variables = Add<LocalVariables>("GameController");
        variables.tag = "GameController";
        for (int i = 0; i < 7; i++) variables.localVars.Add(new GVar());
        // Local 3 is set to 1 before the items arrive.
        variables.localVars[3].val = 1;
        var fisherman = Add<Fisherman>("Fisherman");
        fisherman.fightGate = Obj("FightGate");

        for (int id = 8; id <= 10; id++) KickStarter.runtimeInventory.Add(id);
        Run(0.1f);
        Assert.Equal(0, variables.localVars[5].val);
        Assert.True(fisherman.fightGate.activeSelf);

        KickStarter.runtimeInventory.Add(11);
        // The fourth item sets local 5 at once, and local 6 and the hidden gate follow within 0.1
        // s.
        Assert.Equal(1, variables.localVars[5].val);
        Run(0.1f);
        Assert.Equal(1, variables.localVars[6].val);
        Assert.False(fisherman.fightGate.activeSelf);
        // Reactivating the gate and waiting shows that it is hidden only once.
        fisherman.fightGate.SetActive(true);
        Run(0.1f);
        Assert.True(fisherman.fightGate.activeSelf);
    }

    [Fact]
    public void AssetZonesShowAndHideByMessage()
    {
        WhaleboneyardAssetsManager manager = null;
        var zones = new List<AssetManagerZone>();
        Engine.Load(() =>
        {
            manager = Add<WhaleboneyardAssetsManager>("AssetsManager");
            for (int i = 0; i < 2; i++)
            {
                var zone = Add<AssetManagerZone>("Zone" + i, manager.gameObject);
                zone.sceneObjects = new[] { Obj("Rock" + i), Obj("Bone" + i) };
                zones.Add(zone);
            }
        });
        zones[1].SetEnabled(false);

        // Zone 1 starts disabled, yet EnableZone with 1 shows every object of both zones.
        // DisableZone 1 then hides only zone 1, and -1 hides all zones.
        manager.gameObject.SendMessage("EnableZone", 1);
        Assert.All(zones.SelectMany(z => z.sceneObjects), o => Assert.True(o.activeSelf));
        manager.gameObject.SendMessage("DisableZone", 1);
        Assert.All(zones[0].sceneObjects, o => Assert.True(o.activeSelf));
        Assert.All(zones[1].sceneObjects, o => Assert.False(o.activeSelf));
        manager.gameObject.SendMessage("DisableZone", -1);
        Assert.All(zones.SelectMany(z => z.sceneObjects), o => Assert.False(o.activeSelf));
    }

    [Fact]
    public void ShipyardSwitchesShowAndHideTheirGroups()
    {
        var shipyard = Add<ShipyardAssetsManager>("ShipyardAssetsManager");
        var groups = new Dictionary<string, GameObject>
        {
            { "Hyenas", shipyard.hyenas = Obj("Hyenas") }, { "Mantas", shipyard.mantas = Obj("Mantas") },
            { "Lizards", shipyard.lizards = Obj("Lizards") }, { "Clouds", shipyard.clouds = Obj("Clouds") },
        };
        foreach (var group in groups)
        {
            // Message names are built from the dictionary key, so each key must match a method
            // suffix.
            shipyard.gameObject.SendMessage("Disable" + group.Key);
            Assert.False(group.Value.activeSelf);
            shipyard.gameObject.SendMessage("Enable" + group.Key);
            Assert.True(group.Value.activeSelf);
        }
        shipyard.stopDuneBotTrigger = Obj("StopDuneBotTrigger");
        shipyard.stopDuneBotTrigger.SetActive(false);
        shipyard.EnableStopDuneBotTrigger();
        Assert.True(shipyard.stopDuneBotTrigger.activeSelf);

        Engine.Load(() => (shipyard.whaleMultiSorting = Add<MultiFollowSortingMap>("Whale")).sprites = new Anima2D.SpriteMeshInstance[0]);
        shipyard.whaleSorting = shipyard.whaleMultiSorting.GetComponent<FollowSortingMap>();
        shipyard.DisableWhaleSorting();
        // DisableWhaleSorting is expected to turn off both components and clear followSortingMap.
        Assert.False(shipyard.whaleMultiSorting.enabled || shipyard.whaleSorting.enabled || shipyard.whaleSorting.followSortingMap);
    }
}
