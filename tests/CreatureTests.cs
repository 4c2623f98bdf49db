/*
 * xUnit tests that step Engine frame by frame to check creature scripts: mantas taking off and
 * leaving, hyenas eating, howling and attacking, baby hyenas and their list, patrols, shark fins,
 * crabs, fish and the lizard shadow. Watch samples a value after every frame and keeps only its
 * changes with their times. Tests can therefore assert the order of states and the gaps between
 * them rather than single frames. Scenes are built inside Engine.Load or with Host helpers, and
 * many timing checks accept a range rather than one time.
 */
using System.Collections.Generic;
using System.Linq;
using AC;
using Anima2D;
using UnityEngine;
using Xunit;

public class CreatureTests : Host
{
    /// <summary>Steps frames and returns each change of the value read, with its time.</summary>
    static List<(float time, T value)> Watch<T>(float seconds, System.Func<T> read)
    {
        // Entry 0 is the value before any step, so index 1 is the first change. The loop runs
        // seconds / Frame rounded to whole frames and stamps each change with i * Frame. Equals
        // compares boxed values, so strings and bools compare by value.
        var changes = new List<(float, T)> { (0f, read()) };
        for (int i = 1; i <= (int)System.Math.Round(seconds / Frame); i++)
        {
            Engine.Step(Frame);
            if (!Equals(read(), changes.Last().Item2)) changes.Add((i * Frame, read()));
        }
        return changes;
    }

    [Fact]
    public void MantasTakeOffOneAfterAnotherAndLeave()
    {
        var mantas = new Manta[3];
        Engine.Load(() =>
        {
            KickStarter.player = Add<Player>("Lana");
            var manager = Add<MantaManager>("Mantas");
            for (int i = 0; i < 3; i++)
            {
                mantas[i] = Obj("Manta" + i, manager.gameObject, typeof(Animator)).AddComponent<Manta>();
                mantas[i].transform.position = new Vector3(new[] { 5, 20, -9 }[i], 0, 0);
                mantas[i].shadow = Obj("Shadow" + i).transform;
            }
        });
        // The flags are packed into one string, so any manta's change makes a new entry. They must
        // take off in index order 0, 1, 2, the third 0.05 to 0.07 s after the second, all within
        // 0.2 s.
        var flying = Watch(0.2f, () => string.Concat(mantas.Select(m => m.IsFlying ? 1 : 0)));
        Assert.Equal(new[] { "000", "100", "110", "111" }, flying.Select(c => c.value));
        Assert.InRange(flying[3].time - flying[2].time, 0.05f, 0.07f);
        Assert.True(Playing(mantas[0].GetComponent<Animator>(), "Manta_Idle2Fly"));

        // Fly on a manta already playing Manta_Fly: after two frames it has moved by (-0.2, 0.2)
        // and its shadow by (0, -0.1), and normalizedTime must equal 2 * Frame exactly.
        var animator = mantas[1].GetComponent<Animator>();
        animator.Play("Manta_Fly");
        Vector3 position = mantas[1].transform.position, shadow = mantas[1].shadow.position;
        mantas[1].Fly();
        Run(2 * Frame);
        Assert.Equal(position + new Vector3(-0.2f, 0.2f, 0), mantas[1].transform.position);
        Assert.Equal(shadow + new Vector3(0, -0.1f, 0), mantas[1].shadow.position);
        Assert.True(Playing(animator, "Manta_Fly"));
        Assert.Equal(2 * Frame, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        // All three mantas still exist 7.5 s later and are destroyed within the next 0.5 s.
        Run(7.5f);
        Assert.True(mantas.All(m => m));
        Run(0.5f);
        Assert.True(mantas.All(m => !m));
    }

    [Fact]
    public void HyenasEatHowlAndAttack()
    {
        // Thirteen global variables make index 12 available; its value picks which attack list
        // runs below.
        for (int i = 0; i < 13; i++) KickStarter.runtimeVariables.globalVars.Add(new GVar());
        var lana = Lana();
        // The Player-tagged feet collider starts 10 units away and is moved onto the hyena to
        // touch it.
        var feet = Obj("Feet", lana.gameObject, typeof(BoxCollider2D));
        feet.tag = "Player";
        feet.transform.localPosition = new Vector3(10, 0, 0);
        Hyena hyena = null;
        Engine.Load(() =>
        {
            var pack = Obj("Pack");
            // The pack starts mirrored with x scale -1. The hyena's parent is set to 1 during the
            // attack and back to -1 afterwards.
            pack.transform.localScale = new Vector3(-1, 1, 1);
            hyena = Obj("Hyena", pack, typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D)).AddComponent<Hyena>();
            hyena.GetComponent<BoxCollider2D>().isTrigger = true;
            hyena.IsHungry = hyena.isBoss = true;
            hyena.attackActionList = Add<ActionList>("Attack");
            hyena.whalehallerAttackActionList = Add<ActionList>("WhalehallerAttack");
            hyena.howlingSounds = new[] { new AudioClip() };
            hyena.laughingSounds = new AudioClip[0];
        });
        var animator = hyena.GetComponent<Animator>();
        // The first three changes of the eating state come 2 to 6 s in, then 5 to 10 s later, then
        // 2 to 6 s after that.
        var eating = Watch(25f, () => Playing(animator, "Hyena_Eat"));
        Assert.InRange(eating[1].time, 2f, 6f);
        Assert.InRange(eating[2].time - eating[1].time, 5f, 10f);
        Assert.InRange(eating[3].time - eating[2].time, 2f, 6f);

        foreach (var whalehaller in new[] { 0, 1 })
        {
            // With variable 12 at 0 only attackActionList may run, and with 1 only
            // whalehallerAttackActionList. Both passes also expect Lana's surprise clip, the growl
            // and the parent flipped to 1.
            KickStarter.runtimeVariables.globalVars[12].val = whalehaller;
            feet.transform.localPosition = Vector3.zero;
            Engine.Step(Frame);
            Assert.True(KickStarter.actionListManager.IsListRunning(whalehaller == 1 ? hyena.whalehallerAttackActionList : hyena.attackActionList));
            Assert.False(KickStarter.actionListManager.IsListRunning(whalehaller == 1 ? hyena.attackActionList : hyena.whalehallerAttackActionList));
            Assert.Equal("Lana_Surprise R", Clip(lana));
            Assert.True(Playing(animator, "Hyena_Growl"));
            Assert.Equal(1f, hyena.transform.parent.localScale.x);
            feet.transform.localPosition = new Vector3(10, 0, 0);
            Run(1f);
            // A second touch 1 s after the first must leave no action list active.
            feet.transform.localPosition = Vector3.zero;
            Engine.Step(Frame);
            Assert.False(KickStarter.actionListManager.IsActiveList);
            feet.transform.localPosition = new Vector3(10, 0, 0);
            // Counted from the frame the first touch was seen, the growl still plays 2.7 s later
            // and idle is back by 2.8 s. The pack faces -1 again, and eating resumes 2 to 6 s on.
            Run(1.7f - Frame);
            Assert.True(Playing(animator, "Hyena_Growl"));
            Run(0.1f);
            Assert.True(Playing(animator, "Hyena_Idle"));
            Assert.Equal(-1f, hyena.transform.parent.localScale.x);
            Assert.InRange(Watch(6f, () => Playing(animator, "Hyena_Eat"))[1].time, 2f, 6f);
        }
    }

    [Fact]
    public void TheHowlComesFiveToFifteenSecondsAfterStart()
    {
        var hyena = Obj("Hyena", null, typeof(Animator), typeof(AudioSource)).AddComponent<Hyena>();
        hyena.howlingSounds = new[] { new AudioClip() };
        // Only a howl clip is set, and the AudioSource must first start playing between 5 and 15
        // s.
        var howl = Watch(16f, () => hyena.GetComponent<AudioSource>().isPlaying);
        Assert.InRange(howl[1].time, 5f, 15f);
    }

    [Theory]
    [InlineData("Player", true)]
    [InlineData("Marco", false)]
    public void BabyHyenasRunTheirListWhenThePlayerComes(string tag, bool runs)
    {
        BabyHyena baby = null;
        Engine.Load(() =>
        {
            baby = Obj("Baby", null, typeof(ActionList), typeof(BoxCollider2D)).AddComponent<BabyHyena>();
            baby.GetComponent<BoxCollider2D>().isTrigger = true;
        });
        // Neither object is moved, so the visitor's box overlaps the baby's trigger on the first
        // step; only the Player tag may start its ActionList.
        Obj("Visitor", null, typeof(BoxCollider2D)).tag = tag;
        Engine.Step(Frame);
        Assert.Equal(runs, KickStarter.actionListManager.IsListRunning(baby.GetComponent<ActionList>()));
    }

    [Fact]
    public void TheEngineRoomHyenaPatrols()
    {
        // The hyena patrols x from 0 to 45 and back at 7 units per second, so one leg takes 45/7 ≈
        // 6.43 s and it is near 22.5 halfway. Its x scale is -1 on the way out and 1 on the way
        // back.
        var hyena = Add<HienaEngineRoom>("Hyena");
        Engine.Step(Frame);
        Assert.Equal(-1f, hyena.transform.localScale.x);
        Run(45f / 7 / 2);
        Assert.InRange(hyena.transform.position.x, 22f, 23f);
        Run(45f / 7 / 2);
        Assert.Equal(45f, hyena.transform.position.x, 1);
        Assert.Equal(1f, hyena.transform.localScale.x);
        Run(45f / 7 + Frame);
        Assert.Equal(0f, hyena.transform.position.x, 1);
        Assert.Equal(-1f, hyena.transform.localScale.x);
    }

    [Fact]
    public void SharkFinsTurnAtTheEndsAndDive()
    {
        MoveShark shark = null;
        Engine.Load(() =>
        {
            shark = Add<MoveShark>("Fin");
            shark.speed = 1f;
            shark.moveBy = new Vector3(4, 0, 0);
            shark.diveY = 2f;
            Clips(shark.gameObject, 0.5f, "Fin_Turn");
            // Fin_Turn lasts 0.5 s and Fin_Swim 1 s with looping on, so the swim clip keeps
            // playing between turns.
            Clips(shark.gameObject, 1f, "Fin_Swim")["Fin_Swim"].clip.isLooping = true;
            shark.splash = Add<SpriteRenderer>("Splash", shark.gameObject).transform;
        });
        var animation = shark.GetComponent<Animation>();
        var splash = shark.splash.GetComponent<SpriteRenderer>();
        // After 1 s the splash width must equal |sin(π x / 4)| for the fin's x, to four decimals.
        Run(1f);
        float factor = shark.transform.position.x / 4;
        Assert.Equal(Mathf.Abs(Mathf.Sin(factor * Mathf.PI)), shark.splash.localScale.x, 4);
        float turn = 1f;
        // turn counts elapsed time until Fin_Turn is seen playing, and it must be between π/2 and
        // π/2 + 0.05 s from the start.
        for (; !animation.IsPlaying("Fin_Turn"); turn += Frame) Engine.Step(Frame);
        Assert.InRange(turn, Mathf.PI / 2, Mathf.PI / 2 + 0.05f);
        float x = shark.transform.position.x;
        Assert.False(splash.enabled);
        // During the turn the fin holds its x with the splash hidden. By 0.6 s the swim clip and
        // splash are back, x scale is -1 and x is decreasing.
        Run(0.4f);
        Assert.Equal(x, shark.transform.position.x);
        Run(0.2f);
        Assert.True(animation.IsPlaying("Fin_Swim") && splash.enabled);
        Assert.Equal(-1f, shark.transform.localScale.x);
        Assert.True(shark.transform.position.x < x);

        // Dive sinks the fin to y = -2 within 1.1 s, and Rise brings it back to 0 in the same
        // time.
        shark.gameObject.SendMessage("Dive");
        Run(1.1f);
        Assert.Equal(-2f, shark.transform.position.y);
        shark.gameObject.SendMessage("Rise");
        Run(1.1f);
        Assert.Equal(0f, shark.transform.position.y, 1);
    }

    [Fact]
    public void CrabsWalkOutHoldAndWalkBack()
    {
        CrabMovement crab = null;
        Animator animator = null;
        Engine.Load(() =>
        {
            crab = Add<CrabMovement>("Crab");
            crab.offsets = new[] { new Vector3(2, 0, 0), new Vector3(4, 0, 0) };
            animator = Add<Animator>("Sprite", crab.gameObject);
            animator.Play("Crab_Walk");
        });
        // Each row runs its seconds, checks x to one decimal, then plays the named state if there
        // is one. The crab goes out to 2 and 4, holds at 4 for 0.5 s after Crab_WalkBack, then
        // comes back through 2 to 0.
        foreach (var (seconds, state, x) in new[] { (1.75f, "", 2f), (1.75f, "Crab_Idle", 4f), (0.5f, "Crab_WalkBack", 4f), (1.75f, "", 2f), (1.75f, "", 0f) })
        {
            Run(seconds);
            Assert.Equal(x, crab.transform.position.x, 1);
            if (state != "") animator.Play(state);
        }
    }

    [Fact]
    public void TheCrabHotspotIsUsableWhileTheOtherColliderIsInside()
    {
        CrabEnabler enabler = null;
        GameObject other = null;
        Engine.Load(() =>
        {
            enabler = Obj("CrabArea", null, typeof(BoxCollider2D)).AddComponent<CrabEnabler>();
            enabler.GetComponent<BoxCollider2D>().isTrigger = true;
            enabler.crabHotspot = Obj("Crab", null, typeof(HotspotClickableHandler)).AddComponent<Hotspot>();
            other = Obj("Rock", null, typeof(BoxCollider2D));
            other.transform.position = new Vector3(5, 0, 0);
            enabler.hotspotOtherCollider = other.GetComponent<BoxCollider2D>();
        });
        // The hotspot is on layer 2 before the rock overlaps the area. With the rock inside, use
        // is enabled and the layer is 0. After an item is selected and the rock moves out, use is
        // off and layer 2 returns.
        Assert.Equal(2, enabler.crabHotspot.gameObject.layer);
        other.transform.position = Vector3.zero;
        Engine.Step(Frame);
        Assert.True(enabler.crabHotspot.provideUseInteraction);
        Assert.Equal(0, enabler.crabHotspot.gameObject.layer);
        KickStarter.runtimeInventory.SelectItem(new InvItem());
        other.transform.position = new Vector3(5, 0, 0);
        Engine.Step(Frame);
        Assert.False(enabler.crabHotspot.provideUseInteraction);
        Assert.Equal(2, enabler.crabHotspot.gameObject.layer);
    }

    [Fact]
    public void FishLeapOutOfTheWaterAndRest()
    {
        FishAnimation fish = null;
        Engine.Load(() =>
        {
            fish = Add<FishAnimation>("Fish");
            var jump = Clips(fish.gameObject, 3f, "Fish_Jump");
            jump.clip = jump["Fish_Jump"].clip;
            fish.fishSprite = Obj("Sprite", fish.gameObject, typeof(SkinnedMeshRenderer)).AddComponent<SpriteMeshInstance>();
            fish.fishSprite.sortingOrder = 5;
            fish.fishSprite.sortingLayerName = "Water";
            fish.splashAnimator = Add<Animator>("Splash");
            fish.delayStart = 1f;
            fish.loopDelay = 2f;
        });
        var animation = fish.GetComponent<Animation>();
        var renderer = fish.fishSprite.GetComponent<SkinnedMeshRenderer>();
        // With delayStart 1 s, the jump clip is not playing at 0.9 s and is playing by 1.1 s.
        Run(0.9f);
        Assert.False(animation.isPlaying);
        Run(0.2f);
        Assert.True(animation.isPlaying);

        // SwitchLayers toggles. The first call lifts the sprite to order 800 on Default, enables
        // the renderer and plays SPLASH B. The second restores order 5 on Water and disables the
        // renderer.
        fish.SwitchLayers();
        Assert.Equal((800, "Default", true), (fish.fishSprite.sortingOrder, fish.fishSprite.sortingLayerName, renderer.enabled));
        Assert.True(Playing(fish.splashAnimator, "SPLASH B"));
        fish.SwitchLayers();
        Assert.Equal((5, "Water", false), (fish.fishSprite.sortingOrder, fish.fishSprite.sortingLayerName, renderer.enabled));
        // Counted from the start, the jump clip's speed is 0 at 3.0 s and 1 again by 3.2 s.
        Run(1.9f);
        Assert.Equal(0f, animation["Fish_Jump"].speed);
        Run(0.2f);
        Assert.Equal(1f, animation["Fish_Jump"].speed);

        // After StopAnimating, SwitchLayers must leave the sorting order at 5.
        fish.gameObject.SendMessage("StopAnimating");
        fish.SwitchLayers();
        Assert.Equal(5, fish.fishSprite.sortingOrder);
    }

    [Fact]
    public void TheLizardShadowCrossesEvenWhilePaused()
    {
        var shadow = Add<LizardShadow>("Shadow");
        // With the time scale at 0 the shadow still moves: it is halfway to (-615.49, 95.3819)
        // after 13 s and there by 26.1 s.
        Time.timeScale = 0;
        shadow.MoveShadow();
        Run(13f);
        Assert.Equal(new Vector3(-615.49f, 95.3819f, 0) / 2, shadow.transform.position);
        Run(13.1f);
        Assert.Equal(new Vector3(-615.49f, 95.3819f, 0), shadow.transform.position);
    }
}
