/*
 * Exercises the scene components built around hotspots: an item popup that follows a hotspot and
 * runs its look, use and inventory interactions, layer switching while an item is held, pooled
 * click effects on the walkable area, double-click running, idle action lists and background
 * lists. Most tests build a scene inside Engine.Load and drive it with SendMessage, inventory
 * selection or simulated mouse input. They then advance time with Engine.Step or Run before
 * asserting. Selecting or deselecting an item in KickStarter.runtimeInventory is the trigger
 * several components react to. Layer 2 (Unity's Ignore Raycast) is checked against layer 0
 * (Default).
 */
using System.Collections.Generic;
using System.Linq;
using AC;
using UnityEngine;
using Xunit;

public class HotspotTests : Host
{
    static Interaction NewInteraction(string name) { return Add<Interaction>(name); }
    static bool Running(ActionList list) { return KickStarter.actionListManager.IsListRunning(list); }

    static Hotspot NewHotspot(bool use, bool look, int icon = 0)
    {
        // The 2 by 2 collider centred at (3, 2) covers x 2..4 and y 1..3.
        var hotspot = Obj("Hotspot", null, typeof(BoxCollider2D)).AddComponent<Hotspot>();
        hotspot.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        hotspot.transform.position = new Vector3(3, 2, 0);
        hotspot.provideUseInteraction = use;
        hotspot.provideLookInteraction = look;
        // The theory passes icon 3 to check that a nonzero icon picks the talk sprites.
        hotspot.useButtons.Add(new Button { iconID = icon, interaction = NewInteraction("Use") });
        hotspot.lookButton = new Button { interaction = NewInteraction("Look") };
        // invID 5 matches the item the popup test adds and selects, so ClickItemUse runs this
        // button's interaction.
        hotspot.invButtons.Add(new Button { invID = 5, interaction = NewInteraction("Give") });
        return hotspot;
    }

    static ItemPopup Popup()
    {
        ItemPopup popup = null;
        Engine.Load(() =>
        {
            MainCamera(4f);
            Obj("ClickItemSound", null, typeof(AudioSource), typeof(Sound)).GetComponent<AudioSource>().clip = new AudioClip();
            popup = Obj("Popup", null, typeof(BoxCollider2D)).AddComponent<ItemPopup>();
            Clips(popup.gameObject, 1f, "ShowView", "ShowInteraction", "ShowInteractionSolo");
            popup.thisCollider = popup.GetComponent<BoxCollider2D>();
            popup.buttonsContainer = Obj("Buttons", popup.gameObject).transform;
            popup.useButton = Add<SpriteRenderer>("Use", popup.buttonsContainer.gameObject).transform;
            popup.lookButton = Obj("Look", popup.buttonsContainer.gameObject).transform;
            // Each array holds one distinct sprite, so Assert.Same and the theory can tell which
            // array the popup chose.
            popup.useSprites = new[] { new Sprite() };
            popup.talkSprites = new[] { new Sprite() };
            popup.recyclableSprites = new[] { new Sprite() };
        });
        return popup;
    }

    static AnimationState Shown(ItemPopup popup)
    {
        // Single throws unless exactly one clip plays, so every call also asserts that no two show
        // clips play at once.
        return popup.GetComponent<Animation>().Cast<AnimationState>().Single(s => popup.GetComponent<Animation>().IsPlaying(s.name));
    }

    [Fact]
    public void ThePopupFollowsItsHotspotAndRunsItsInteractions()
    {
        var popup = Popup();
        var hotspot = NewHotspot(true, true);
        var sound = GameObject.Find("ClickItemSound").GetComponent<AudioSource>();
        popup.SetHotspot(hotspot);
        Assert.Equal(hotspot.transform.position, popup.transform.position);
        Assert.True(popup.useButton.gameObject.activeSelf && popup.lookButton.gameObject.activeSelf);

        popup.Show();
        // With both contexts on, Show plays the two-button clip forward at half speed.
        Assert.Equal(("ShowInteraction", 0.5f), (Shown(popup).name, Shown(popup).speed));
        Assert.Same(popup.useSprites[0], popup.useButton.GetComponent<SpriteRenderer>().sprite);
        Engine.Step(Frame);
        // After one frame the buttons sit 1.1 units above the hotspot at (3, 2), and the hotspot
        // is moved to layer 2.
        Assert.Equal(new Vector3(3, 3.1f, 0), popup.buttonsContainer.position);
        Assert.True(popup.buttonsContainer.gameObject.activeSelf);
        Assert.Equal(2, hotspot.gameObject.layer);

        popup.gameObject.SendMessage("ClickView");
        // This is checked before any step, so the look list and the click sound start on the click
        // itself.
        Assert.True(Running(hotspot.lookButton.interaction) && sound.isPlaying);
        Engine.Step(Frame);
        Assert.False(popup.buttonsContainer.gameObject.activeSelf);
        Run(0.1f);
        popup.gameObject.SendMessage("ClickUse");
        Assert.True(Running(hotspot.useButtons[0].interaction));
        Run(0.1f);

        // Holding item 5 switches the popup to item mode. The buttons hide, the hotspot goes back
        // to layer 0, and the popup's own collider stays enabled for ClickItemUse.
        KickStarter.inventoryManager.items.Add(new InvItem { id = 5 });
        KickStarter.runtimeInventory.Add(5);
        KickStarter.runtimeInventory.SelectItem(KickStarter.runtimeInventory.localItems[0]);
        Engine.Step(Frame);
        Assert.False(popup.buttonsContainer.gameObject.activeSelf);
        Assert.Equal(0, hotspot.gameObject.layer);
        Assert.True(popup.thisCollider.enabled);
        popup.gameObject.SendMessage("ClickItemUse");
        Assert.True(Running(hotspot.invButtons[0].interaction));

        popup.Hide();
        Assert.Equal(ItemPopup.PopupState.Hidden, popup.State);
        // Hiding reuses the same clip at negative speed, starting near its end (normalizedTime
        // 0.9..1) and running back.
        Assert.Equal(("ShowInteraction", -0.5f), (Shown(popup).name, Shown(popup).speed));
        Assert.InRange(Shown(popup).normalizedTime, 0.9f, 1f);

        popup.Show();
        // Turning the hotspot off while the popup shows hides the popup on the next frame by
        // reversing the clip.
        hotspot.TurnOff();
        Engine.Step(Frame);
        Assert.Equal(ItemPopup.PopupState.Hidden, popup.State);
        Assert.Equal(("ShowInteraction", -0.5f), (Shown(popup).name, Shown(popup).speed));
        // Once hidden, the popup no longer follows: moving the hotspot to the origin leaves the
        // popup at (3, 2).
        hotspot.transform.position = Vector3.zero;
        Engine.Step(Frame);
        Assert.Equal(new Vector3(3, 2, 0), popup.transform.position);
    }

    [Theory]
    [InlineData(false, true, 0, "", "ShowView")]
    [InlineData(true, false, 0, "", "ShowInteractionSolo")]
    [InlineData(true, false, 0, "RecyclableItem", "ShowInteractionSolo")]
    [InlineData(true, false, 3, "", "ShowInteractionSolo")]
    public void ThePopupShowsTheContextsTheHotspotGives(bool use, bool look, int icon, string tag, string clip)
    {
        var popup = Popup();
        var hotspot = NewHotspot(use, look, icon);
        if (tag != "") hotspot.tag = tag;
        popup.SetHotspot(hotspot);
        Assert.Equal((use, look), (popup.useButton.gameObject.activeSelf, popup.lookButton.gameObject.activeSelf));
        popup.Show();
        Assert.Equal(clip, Shown(popup).name);
        // The expected sprite set has a priority order. The RecyclableItem tag beats a nonzero
        // icon, which beats the use sprites. For example, the row (true, false, 3, "") expects
        // talk sprites and ShowInteractionSolo. With use off, the renderer holds no sprite.
        var sprites = tag != "" ? popup.recyclableSprites : icon != 0 ? popup.talkSprites : popup.useSprites;
        Assert.Equal(use ? sprites[0] : null, popup.useButton.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void HotspotsTakeClicksOnlyWhileAnItemIsHeld()
    {
        var handler = Add<HotspotClickableHandler>("Crab");
        InvItem shell = new InvItem { id = 1 }, bone = new InvItem { id = 2 };
        // With nothing held the handler sits on layer 2. Selecting an item moves it to 0, and
        // deselecting or combining returns it to 2.
        Assert.Equal(2, handler.gameObject.layer);
        KickStarter.runtimeInventory.SelectItem(shell);
        Assert.Equal(0, handler.gameObject.layer);
        KickStarter.runtimeInventory.SetNull();
        Assert.Equal(2, handler.gameObject.layer);
        KickStarter.runtimeInventory.SelectItem(shell);
        KickStarter.runtimeInventory.Combine(shell, bone);
        Assert.Equal(2, handler.gameObject.layer);
        KickStarter.runtimeInventory.SelectItem(shell);
        // ForceIgnoreRaycast returns it to layer 2 even while the shell is held, and selecting the
        // bone brings it back to 0.
        handler.ForceIgnoreRaycast();
        Assert.Equal(2, handler.gameObject.layer);
        KickStarter.runtimeInventory.SelectItem(bone);
        Assert.Equal(0, handler.gameObject.layer);
    }

    [Fact]
    public void StartHotspotDisabledAddsAHotspotAndTurnsItOff()
    {
        var hotspot = Add<StartHotspotDisabled>("Door").GetComponent<Hotspot>();
        Assert.False(hotspot.IsOn());
    }

    [Fact]
    public void DeselectingItemOneRemovesIt()
    {
        KickStarter.inventoryManager.items.AddRange(new[] { new InvItem { id = 1 }, new InvItem { id = 2 } });
        KickStarter.runtimeInventory.Add(1);
        KickStarter.runtimeInventory.Add(2);
        Add<RemoveAfterUse>("NPC");
        // ToList copies the items first, and each one is then selected and deselected in turn.
        foreach (var item in KickStarter.runtimeInventory.localItems.ToList())
        {
            KickStarter.runtimeInventory.SelectItem(item);
            KickStarter.runtimeInventory.SetNull();
        }
        // Removal waits: item 1 is still carried until two frames pass, and item 2 is never
        // removed.
        Assert.True(KickStarter.runtimeInventory.IsCarryingItem(1));
        Engine.Step(Frame);
        Engine.Step(Frame);
        Assert.False(KickStarter.runtimeInventory.IsCarryingItem(1));
        Assert.True(KickStarter.runtimeInventory.IsCarryingItem(2));
    }

    [Fact]
    public void ClicksOnTheWalkableAreaShowPooledEffects()
    {
        var effect = Engine.Prefab("NavClick");
        effect.AddComponent<Animation>().clip = new AnimationClip { name = "Click", length = 0.5f };
        NavMeshClickEffect clicks = null;
        GameObject hole = null;
        Engine.Load(() =>
        {
            MainCamera();
            var walkable = Obj("NavMesh", null, typeof(NavigationMesh));
            walkable.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-4, -4), new Vector2(4, -4), new Vector2(4, 4), new Vector2(-4, 4) };
            hole = Obj("Hole", null, typeof(PolygonCollider2D));
            // The hole starts on layer 2, and the test expects it on 0 after the first frame.
            hole.layer = 2;
            walkable.GetComponent<NavigationMesh>().polygonColliderHoles.Add(hole.GetComponent<PolygonCollider2D>());
            clicks = walkable.AddComponent<NavMeshClickEffect>();
            clicks.navClickPrefab = effect;
            Add<BoxCollider2D>("Shell").tag = "PickupItemCollider";
            // The shell at (4.5, 4.5) lies outside the walkable square spanning -4..4. The first
            // click still shows an effect there because of the PickupItemCollider tag, while the
            // later click at (4.8, -4.8) shows none.
            GameObject.Find("Shell").transform.position = new Vector3(4.5f, 4.5f, 0);
        });
        var pool = GameObject.Find("_NavPool").GetComponentsInChildren<Animation>();
        // The effect is pooled up front as five instances under _NavPool.
        Assert.Equal(5, pool.Length);
        Engine.Step(Frame);
        Assert.Equal(0, hole.layer);

        // Maps world units to pixels at 60 per unit around (400, 300); for example, (4.5, 4.5)
        // becomes (670, 570). Each click steps one frame.
        void Click(float x, float y) { Engine.Mouse(400 + 60 * x, 300 + 60 * y, true); Engine.Step(Frame); }
        Click(4.5f, 4.5f);
        Assert.Equal(new Vector3(4.5f, 4.5f, 0), pool[0].transform.position);
        // These five clicks take pool[1] through pool[4] and then wrap to pool[0], so the pool is
        // used round-robin.
        for (int i = 1; i <= 5; i++) Click(i - 3, 1);
        Assert.Equal(new Vector3(-2, 1, 0), pool[1].transform.position);
        Assert.Equal(new Vector3(2, 1, 0), pool[0].transform.position);
        Assert.True(pool.All(a => a.isPlaying));

        Run(1f);
        Click(4.8f, -4.8f);
        Add<ActionList>("Cutscene").RunFromIndex(0);
        // While a cutscene runs, a click shows no effect either, so by now every 0.5 s clip has
        // ended.
        Click(1, -1);
        Assert.DoesNotContain(pool, a => a.isPlaying);
        // ForceUpdate places the next pooled effect directly; after pool[0] was reused, the next
        // one is pool[1].
        clicks.ForceUpdate(new Vector3(0, -3, 0));
        Assert.Equal(new Vector3(0, -3, 0), pool[1].transform.position);
        Assert.True(pool[1].isPlaying);
    }

    [Fact]
    public void DoubleClicksMakeThePlayerRun()
    {
        var player = KickStarter.player = Add<Player>("Lana");
        var movement = Add<SwitchMovementBehaviour>("Movement");
        var input = KickStarter.playerInput;
        // These are the defaults the component sets: always walk, move straight to the cursor, and
        // a one-second double-click window.
        Assert.Equal((PlayerMoveLock.AlwaysWalk, MovementMethod.StraightToCursor, 1f),
            (input.runLock, KickStarter.settingsManager.movementMethod, input.doubleClickDelay));

        input.mouseState = MouseState.DoubleClick;
        Engine.Step(Frame);
        // A double click starts running and locks it on. Running continues while pathfinding and
        // ends, with the lock back to walking, once pathfinding stops.
        Assert.True(player.isRunning && input.runLock == PlayerMoveLock.AlwaysRun);
        input.mouseState = MouseState.Normal;
        player.isPathfinding = true;
        Engine.Step(Frame);
        Assert.True(player.isRunning);
        player.isPathfinding = false;
        Engine.Step(Frame);
        Assert.True(!player.isRunning && input.runLock == PlayerMoveLock.AlwaysWalk);

        movement.DisableRunning();
        input.mouseState = MouseState.DoubleClick;
        // While running is disabled a double click does nothing. mouseState stays DoubleClick, so
        // enabling running lets it take effect on the next frame.
        Engine.Step(Frame);
        Assert.False(player.isRunning);
        movement.EnableRunning();
        Engine.Step(Frame);
        Assert.True(player.isRunning);

        var shell = new InvItem { id = 1 };
        KickStarter.playerInteraction.hotspotMovingTo = Add<Hotspot>("Rock");
        // Selecting an item clears the hotspot being walked to and turns movement off. Deselecting
        // restores StraightToCursor, and so does combining.
        KickStarter.runtimeInventory.SelectItem(shell);
        Assert.Null(KickStarter.playerInteraction.hotspotMovingTo);
        Assert.Equal(MovementMethod.None, KickStarter.settingsManager.movementMethod);
        KickStarter.runtimeInventory.SetNull();
        Assert.Equal(MovementMethod.StraightToCursor, KickStarter.settingsManager.movementMethod);
        KickStarter.runtimeInventory.SelectItem(shell);
        KickStarter.runtimeInventory.Combine(shell, new InvItem { id = 2 });
        Assert.Equal(MovementMethod.StraightToCursor, KickStarter.settingsManager.movementMethod);
    }

    [Fact]
    public void IdleListsTakeTurnsAfterTheIdleTime()
    {
        KickStarter.player = Add<Player>("Lana");
        var idle = Add<IdleActionLists>("Idle");
        idle.idleTime = 2f;
        idle.actionLists = new[] { ScriptableObject.CreateInstance<ActionListAsset>(), ScriptableObject.CreateInstance<ActionListAsset>() };
        float now = 0;
        var seen = new List<(float, int)>();
        void Watch(float seconds, System.Action each = null)
        {
            // The 1e-4 margin stops float drift from adding a frame. For example, Watch(6.1f) runs
            // 391 frames and leaves now at 6.109375, with each running list logged once per frame
            // at the frame's start time rounded to 0.1 s.
            for (float end = now + seconds; now < end - 1e-4f; now += Frame)
            {
                if (each != null) each();
                Engine.Step(Frame);
                for (int i = 0; i < 2; i++) if (KickStarter.actionListAssetManager.IsListRunning(idle.actionLists[i])) seen.Add(((float)System.Math.Round(now, 1), i));
            }
        }
        Watch(6.1f);
        // Every two idle seconds a list runs, alternating 0, 1, 0, and each is seen on one frame
        // only.
        Assert.Equal(new[] { (2f, 0), (4f, 1), (6f, 0) }, seen);

        KickStarter.player.charState = CharState.Move;
        Watch(3f);
        KickStarter.player.charState = CharState.Idle;
        var cutscene = Add<ActionList>("Cutscene");
        Watch(1f, () => cutscene.RunFromIndex(0));
        // Moving and a cutscene restart the idle timer. The next list is 1, continuing the turn
        // order, at 12.1 s, about two seconds after the cutscene's last frame near 10.1 s.
        Watch(1.9f);
        Assert.Equal(3, seen.Count);
        Watch(0.2f);
        Assert.Equal((12.1f, 1), seen[3]);
    }

    [Fact]
    public void BackgroundListsDoNotBlockGameplay()
    {
        var list = Add<BackgroundActionList>("Ambience");
        Engine.Step(Frame);
        list.RunFromIndex(0);
        // The list counts as active, yet gameplay is not blocked.
        Assert.True(KickStarter.actionListManager.IsActiveList);
        Assert.False(KickStarter.actionListManager.IsGameplayBlocked());
    }
}
