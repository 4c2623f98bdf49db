/*
 * Builds a WhaleBoneyard scene with three global variables, three inventory items, the inventory
 * menus, a Recycler merchant with one bin per recycle type, two recyclable world items and the
 * pickup component, then checks recycling through it. Picking up an item selects it and sends a
 * sprite copy flying to the bag. Using the item on a bin either recycles it for water or flies it
 * back into the inventory. Other tests cover the merchant's landing and take-off, its shadow, and
 * how the inventory menus swap icons and close by themselves. Each test starts from a fresh scene
 * built by the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using AC;
using UnityEngine;
using Xunit;

public class RecyclingTests : Host
{
    /// <summary>
    /// Animator states the merchant can play, in the order Merchant() checks them; a state not
    /// listed here reads as null.
    /// </summary>
    static readonly string[] MerchantStates =
    {
        "Merchant_Idle R", "Merchant_RecycleStart R", "Merchant_RecycleLoop R", "Merchant_RecycleStop R", "Merchant_Cheers R",
        "Merchant_FlyTakeoff R", "Merchant_FlyLoop R", "Merchant_FlyLand R",
    };
    /// <summary>
    /// World point the flying sprites head for; tests measure their distance to it rather than
    /// expecting an exact position.
    /// </summary>
    static readonly Vector3 Bag = new Vector3(4, 4, 0);

    Recycler _recycler;
    RecyclableItem _battery, _glass;
    ShowInventoryAfterPickup _pickup;
    readonly Dictionary<EITEM_RECYCLE_TYPE, RecycleContainer> _bins = new Dictionary<EITEM_RECYCLE_TYPE, RecycleContainer>();
    /// <summary>
    /// Kept as a field so the pickup test can check that the flying copy shows the Shell item's own
    /// texture.
    /// </summary>
    readonly Texture2D _shellTexture = new Texture2D(8, 8);

    public RecyclingTests()
    {
        Engine.Reset("WhaleBoneyard");
        // Global indices follow this order: 0 is AllItemsRecycled, 1 is RecyclableItemsInInventory
        // and 2 is CollectedWater, which is how Global(n) is read below.
        foreach (var label in new[] { "AllItemsRecycled", "RecyclableItemsInInventory", "CollectedWater" })
            KickStarter.runtimeVariables.globalVars.Add(new GVar { label = label });
        // Starts the count at 4, so the 1 expected after a single pickup shows the count is
        // rebuilt from the inventory, not added to the old value.
        KickStarter.runtimeVariables.globalVars[1].val = 4;
        KickStarter.inventoryManager.items.AddRange(new[]
        {
            new InvItem { id = 1, label = "Battery Item" }, new InvItem { id = 2, label = "Glass Item" },
            new InvItem { id = 3, label = "Shell", tex = _shellTexture },
        });
        foreach (var title in new[] { "Inventory", "InvIcon", "InvIconBig", "RecycleInvIcon", "RecycleInventory" })
            KickStarter.playerMenus.menus.Add(new Menu { title = title });
        PlayerMenus.GetMenuWithName("InvIcon").elements.Add(new MenuElement { slotCentre = new Vector2(640, 60) });

        // Builds a world item with a 4×4 sprite and a Hotspot child; that sprite's texture is what
        // the picked-up inventory entry must carry.
        RecyclableItem Item(string name, EITEM_RECYCLE_TYPE type)
        {
            var item = Add<RecyclableItem>(name);
            item.recycleType = type;
            item.itemSpriteRenderer = Add<SpriteRenderer>("Sprite", item.gameObject);
            item.itemSpriteRenderer.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            Add<Hotspot>("Hotspot", item.gameObject);
            return item;
        }

        Engine.Load(() =>
        {
            KickStarter.mainCamera.attachedCamera = MainCamera().gameObject.AddComponent<GameCamera2D>();
            KickStarter.player = Add<Player>("Lana");
            KickStarter.player.transform.position = new Vector3(-3, 0, 0);
            foreach (var sound in new[] { "ItemFlyingToBagSound", "WaterParticlesSound" })
                Obj(sound, null, typeof(Sound)).GetComponent<AudioSource>().clip = new AudioClip();
            WaterMeter();
            _recycler = Add<Recycler>("Merchant");
            _recycler.transform.localScale = new Vector3(2, 2, 1);
            Add<Animator>("Sprite", _recycler.gameObject);
            _recycler.shadow = Obj("Shadow", _recycler.gameObject);
            _recycler.talkingHotspot = Obj("Talk", _recycler.gameObject);
            _recycler.goodByeActionList = Add<ActionList>("GoodBye");
            _recycler.waterParticles = Obj("WaterParticles", _recycler.gameObject);
            // Two water effects under the particles object; the right-bin test expects exactly one
            // of them to play the GET animation.
            for (int i = 0; i < 2; i++) Obj("Water" + i, _recycler.waterParticles, typeof(Animator), typeof(WaterEffect));
            // One bin per enum value, each hole two units further along x ((int)type * 2), so the
            // wrong-bin test knows where the returning flight starts.
            foreach (EITEM_RECYCLE_TYPE type in System.Enum.GetValues(typeof(EITEM_RECYCLE_TYPE)))
            {
                var bin = _bins[type] = Add<RecycleContainer>(type + " Bin");
                bin.recycleType = type;
                bin.containerHole = Obj("Hole", bin.gameObject).transform;
                bin.containerHole.position = new Vector3((int)type * 2, -2, 0);
                bin.wrongContainerActionList = Add<ActionList>("Wrong", bin.gameObject);
            }
            _recycler.batteryContainer = _bins[EITEM_RECYCLE_TYPE.BATTERY];
            _recycler.glassContainer = _bins[EITEM_RECYCLE_TYPE.GLASS];
            _recycler.metalPlasticsContainer = _bins[EITEM_RECYCLE_TYPE.METAL_AND_PLASTIC];
            _recycler.paperContainer = _bins[EITEM_RECYCLE_TYPE.PAPER];
            _battery = Item("Battery", EITEM_RECYCLE_TYPE.BATTERY);
            _glass = Item("Glass", EITEM_RECYCLE_TYPE.GLASS);
            _pickup = Add<ShowInventoryAfterPickup>("Pickup");
            _pickup.openTexture = new Texture2D(1, 1);
            _pickup.closedTexture = new Texture2D(1, 1);
        });
        // One frame lets the components created in Load run their start-up before any test acts.
        Engine.Step(Frame);
    }

    static int Global(int index) { return KickStarter.runtimeVariables.globalVars[index].val; }
    static Menu Menu(string title) { return PlayerMenus.GetMenuWithName(title); }
    /// <summary>
    /// Flying copies are told apart from scene sprites by their sorting order of 9999.
    /// </summary>
    static SpriteRenderer[] Flying() { return Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.sortingOrder == 9999).ToArray(); }
    /// <summary>
    /// Name of the first listed state the merchant's animator is playing, or null when it plays
    /// none of them.
    /// </summary>
    string Merchant() { return MerchantStates.FirstOrDefault(s => Playing(_recycler.GetComponentInChildren<Animator>(), s)); }

    /// <summary>
    /// Mirrors a real pickup: the world item is told, the inventory entry is added and selected,
    /// and the added entry, the last one, is returned for the asserts.
    /// </summary>
    InvItem PickUp(RecyclableItem item, int id)
    {
        item.PickedUpItem();
        KickStarter.runtimeInventory.Add(id);
        var added = KickStarter.runtimeInventory.localItems.Last();
        KickStarter.runtimeInventory.SelectItem(added);
        return added;
    }

    [Fact]
    public void TheRightBinTakesTheItemForWater()
    {
        var battery = PickUp(_battery, 1);
        // One recyclable item is now counted.
        Assert.Equal(1, Global(1));
        // The new entry takes the world sprite's texture and an empty label.
        Assert.Equal((_battery.itemSpriteRenderer.sprite.texture, ""), (battery.tex, battery.label));
        var flying = Flying().Single();
        Assert.Same(battery.tex, flying.sprite.texture);
        Assert.Equal(KickStarter.player.transform.position, flying.transform.position);
        // The flight lasts about one second: near the bag at 0.95 s and destroyed by 1.05 s.
        Run(0.95f);
        Assert.InRange(Vector3.Distance(flying.transform.position, Bag), 0f, 2f);
        Run(0.1f);
        Assert.False(flying);

        // Using the battery on its own bin empties the inventory, drops the count to 0 and raises
        // water from the starting 10 (see the wrong-bin test) to 11, mirrored into global 2.
        _recycler.UsedBatteryItem();
        _bins[EITEM_RECYCLE_TYPE.BATTERY].RecycleItem();
        Assert.Empty(KickStarter.runtimeInventory.localItems);
        Assert.Equal(0, Global(1));
        Assert.Equal((11, 11), (WaterManager.CollectedWater, Global(2)));
        Assert.Single(_recycler.GetComponentsInChildren<WaterEffect>(), w => Playing(w.GetComponent<Animator>(), "Water_GET_WhaleBoneyard"));

        // Records each change of merchant state with its time over 7 * 64 frames, and notes
        // whether the goodbye list ran at any point.
        var states = new List<(float, string)>();
        bool goodBye = false;
        for (int i = 1; i <= 7 * 64; i++)
        {
            if (Merchant() != (states.Count > 0 ? states.Last().Item2 : null)) states.Add((i * Frame, Merchant()));
            Engine.Step(Frame);
            goodBye |= KickStarter.actionListManager.IsListRunning(_recycler.goodByeActionList);
        }
        Assert.Equal(new[] { "Merchant_RecycleStart R", "Merchant_RecycleLoop R", "Merchant_RecycleStop R", "Merchant_Cheers R", "Merchant_Idle R" },
                     states.Select(s => s.Item2));
        // About 3 s pass between entering RecycleLoop and RecycleStop.
        Assert.InRange(states[2].Item1 - states[1].Item1, 3f, 3.1f);
        Assert.True(goodBye);
        Assert.Equal(0, Global(0));

        // Recycling the glass as well, in the right bin, sets AllItemsRecycled to 1.
        PickUp(_glass, 2);
        _recycler.UsedGlassItem();
        Assert.True(_recycler.RecycleItem(EITEM_RECYCLE_TYPE.GLASS, Vector3.zero));
        Assert.Equal(1, Global(0));
    }

    [Fact]
    public void AWrongBinHandsTheItemBack()
    {
        PickUp(_battery, 1);
        var glass = PickUp(_glass, 2);
        // Lets both pickup flights end, so the only flying sprite left later is the returning one.
        Run(1.1f);
        _recycler.UsedGlassItem();
        var hole = _bins[EITEM_RECYCLE_TYPE.BATTERY].containerHole.position;
        // A wrong bin refuses the item and runs that bin's wrong-container list; the count stays 2
        // and the glass is no longer carried.
        Assert.False(_recycler.RecycleItem(EITEM_RECYCLE_TYPE.BATTERY, hole));
        KickStarter.runtimeInventory.SelectItem(KickStarter.runtimeInventory.localItems[0]);
        Assert.True(KickStarter.actionListManager.IsListRunning(_bins[EITEM_RECYCLE_TYPE.BATTERY].wrongContainerActionList));
        Assert.Equal(2, Global(1));
        Assert.False(KickStarter.runtimeInventory.IsCarryingItem(2));
        // The return flight starts at the wrong bin's hole, is near the midpoint of hole and bag
        // at 0.35 s, and is gone by 0.75 s.
        var flying = Flying().Single();
        Assert.Equal(hole, flying.transform.position);
        Run(0.35f);
        Assert.InRange(Vector3.Distance((hole + Bag) / 2, flying.transform.position), 0f, 0.1f);
        Run(0.4f);
        Assert.False(flying);
        // The glass comes back as a new last entry with id 2, its texture and an empty label, and
        // no water is gained.
        Assert.Equal(new[] { 1, 2 }, KickStarter.runtimeInventory.localItems.Select(i => i.id));
        var back = KickStarter.runtimeInventory.localItems.Last();
        Assert.Equal((2, glass.tex, ""), (back.id, back.tex, back.label));
        Assert.Empty(Flying());
        Assert.Equal(10, WaterManager.CollectedWater);
        Assert.Equal(0, Global(0));

        // A later pickup still launches its own flight after a return.
        PickUp(_battery, 1);
        Assert.Single(Flying());
    }

    [Fact]
    public void TheMerchantLandsAndFliesAway()
    {
        // From y 25, landing reaches 12.5 halfway, at 4 s, and 0 at 8 s, while the shadow stays
        // pinned at its world position.
        _recycler.transform.position = new Vector3(0, 25, 0);
        var shadow = _recycler.shadow.transform;
        var pinned = shadow.position;
        _recycler.Land();
        Run(4f);
        Assert.Equal(12.5f, _recycler.transform.position.y, 3);
        Assert.InRange(Vector3.Distance(pinned, shadow.position), 0f, 0.1f);
        Assert.Equal("Merchant_FlyLoop R", Merchant());
        Run(4f);
        Assert.Equal(0f, _recycler.transform.position.y, 3);
        // On the ground the shadow is at its full 13.5 scale.
        Assert.Equal(new Vector3(13.5f, 13.5f, 0), shadow.localScale);
        Assert.Equal("Merchant_FlyLand R", Merchant());
        Run(1.1f);
        Assert.Equal("Merchant_Idle R", Merchant());

        // Take-off plays about 1.1 s before the flight loop; 3 s later the merchant is at y 50 and
        // the shadow has shrunk to zero, still pinned.
        _recycler.FlyAway();
        Assert.Equal("Merchant_FlyTakeoff R", Merchant());
        Run(1.1f);
        Assert.Equal("Merchant_FlyLoop R", Merchant());
        Run(3f);
        Assert.Equal(50f, _recycler.transform.position.y, 3);
        Assert.Equal(Vector3.zero, shadow.localScale);
        Assert.InRange(Vector3.Distance(pinned, shadow.position), 0f, 0.1f);

        // ShowInventory swaps the normal icon for the recycle menus and switches hotspot detection
        // to mouse-over; HideInventory restores the icon and sets player vicinity.
        Menu("InvIcon").isOn = true;
        _recycler.ShowInventory();
        Assert.Equal((false, true, true, HotspotDetection.MouseOver),
            (Menu("InvIcon").isOn, Menu("RecycleInvIcon").isOn, Menu("RecycleInventory").isOn, KickStarter.settingsManager.hotspotDetection));
        _recycler.HideInventory();
        Assert.Equal((true, false, false, HotspotDetection.PlayerVicinity),
            (Menu("InvIcon").isOn, Menu("RecycleInvIcon").isOn, Menu("RecycleInventory").isOn, KickStarter.settingsManager.hotspotDetection));
    }

    [Fact]
    public void TheShadowShrinksFromFullSizeAsTheMerchantLeaves()
    {
        var shadow = _recycler.shadow.transform;
        var pinned = shadow.position;
        _recycler.FlyAway();
        while (Merchant() != "Merchant_FlyLoop R") Engine.Step(Frame);
        // The shadow is still near its full 13.5 when the flight loop begins, and shrinks only
        // after that.
        Assert.InRange(shadow.localScale.x, 13f, 13.5f);
        Assert.Equal(pinned, shadow.position);
        Run(3f);
        Assert.Equal(Vector3.zero, shadow.localScale);
    }

    [Fact]
    public void PickupsFlyToTheBagAndTheInventoryClosesByItself()
    {
        var sound = GameObject.Find("ItemFlyingToBagSound").GetComponent<AudioSource>();
        Menu("InvIcon").isOn = true;
        KickStarter.runtimeInventory.Add(3);
        var flying = Flying().Single();
        // The flying copy is on layer 2, shows the Shell texture and starts at the player.
        Assert.Equal((2, _shellTexture), (flying.gameObject.layer, flying.sprite.texture));
        Assert.Equal(KickStarter.player.transform.position, flying.transform.position);
        // The flying sound starts only after a short delay, by 0.15 s.
        Assert.False(sound.isPlaying);
        Run(0.15f);
        Assert.True(sound.isPlaying);
        Run(0.85f);
        Assert.False(flying);
        // When the flight ends the big icon replaces InvIcon for a moment, and about 0.11 s later
        // they swap back.
        Assert.Equal((false, true), (Menu("InvIcon").isOn, Menu("InvIconBig").isOn));
        Run(0.11f);
        Assert.Equal((true, false), (Menu("InvIcon").isOn, Menu("InvIconBig").isOn));

        Menu("Inventory").TurnOn();
        // Opening the inventory puts the open texture on both icons.
        Assert.Same(_pickup.openTexture, Menu("InvIcon").backgroundTexture);
        Assert.Same(_pickup.openTexture, Menu("InvIconBig").backgroundTexture);
        // Neither the mouse over a menu nor a selected item lets the inventory close, each tried
        // over 3.5 s.
        KickStarter.playerMenus.mouseOverMenu = true;
        Run(3.5f);
        KickStarter.playerMenus.mouseOverMenu = false;
        KickStarter.runtimeInventory.SelectItem(KickStarter.runtimeInventory.localItems[0]);
        Run(3.5f);
        Assert.True(Menu("Inventory").isOn);
        // Deselecting closes it on the next frame, and both icons get the closed texture.
        KickStarter.runtimeInventory.SetNull();
        Engine.Step(Frame);
        Assert.False(Menu("Inventory").isOn);
        Assert.Same(_pickup.closedTexture, Menu("InvIcon").backgroundTexture);
        Assert.Same(_pickup.closedTexture, Menu("InvIconBig").backgroundTexture);
    }
}
