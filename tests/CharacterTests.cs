/*
 * xUnit tests that drive character scripts through Engine and check how they behave over time:
 * clips chosen by state, facing and custom plays, held, thrown and placed items, talking and
 * blinking faces, footprints, and the windsurf board on the dune. Most tests build a scene inside
 * Engine.Load or through Host helpers such as Lana. They then advance time with Engine.Step for
 * one frame or Run for longer spans. They assert clip names, positions, alpha values and frame
 * indexes at fixed times, often as a range where only a span is known.
 */
using System.Collections.Generic;
using System.Linq;
using AC;
using Anima2D;
using UnityEngine;
using Xunit;

public class CharacterTests : Host
{
    [Fact]
    public void ClipsFollowStateAndFacingWithCustomClipsLocked()
    {
        var lana = Lana();
        // Rows run in order, each starting from the state the previous row left. With x scale -1,
        // the idle row expects the L clip, but the walking row still expects the R clip.
        var steps = new (CharState state, bool run, float scale, string clip)[]
        {
            (CharState.Idle, false, 1, "Lana_Idle R"), (CharState.Move, false, 1, "Lana_Walk R"), (CharState.Move, true, 1, "Lana_Run R"),
            (CharState.Idle, false, -1, "Lana_Idle L"), (CharState.Move, false, -1, "Lana_Walk R"), (CharState.Idle, false, 1, "Lana_Idle R"),
        };
        foreach (var step in steps)
        {
            lana.charState = step.state;
            lana.isRunning = step.run;
            lana.spriteChild.localScale = new Vector3(step.scale, 1, 1);
            Run(2 * Frame);
            Assert.Equal(step.clip, Clip(lana));
        }

        var animator = (CharacterAnimator)lana.GetAnimEngine();
        // The Hold clip must still show at 0.9 s and idle must be back by 1.1 s, so returnToIdle
        // hands back to idle between those times.
        animator.PlayCustom("Hold", returnToIdle: true);
        Assert.Equal("Lana_Hold R", Clip(lana));
        Run(0.9f);
        Assert.Equal("Lana_Hold R", Clip(lana));
        Run(0.2f);
        Assert.Equal("Lana_Idle R", Clip(lana));

        // Victory, then Hold without returnToIdle, then Victory again 0.7 s later. The victory
        // clip is expected 0.7 s after the second call and idle 0.2 s after that, so Hold is no
        // longer showing at the end.
        animator.PlayVictory();
        animator.PlayCustom("Hold");
        Run(0.7f);
        animator.PlayVictory();
        Run(0.7f);
        Assert.Equal("Lana_Victory R", Clip(lana));
        Run(0.2f);
        Assert.Equal("Lana_Idle R", Clip(lana));
    }

    [Fact]
    public void ACharacterWithoutARunClipKeepsWalking()
    {
        Player marco = null;
        Engine.Load(() =>
        {
            marco = Add<Player>("Marco");
            marco.customAnimationClass = "CharacterAnimator";
            marco.spriteChild = Obj("Sprite", marco.gameObject).transform;
            // Only idle and walk clip names are registered, so setting isRunning must leave the
            // walk clip playing.
            Clips(marco.spriteChild.gameObject, 1f, "Marco_Idle R", "Marco_Walk R");
        });
        marco.charState = CharState.Move;
        Engine.Step(Frame);
        marco.isRunning = true;
        Engine.Step(Frame);
        Assert.Equal("Marco_Walk R", Clip(marco));
    }

    [Fact]
    public void HeldItemsAreShownThenThrownOrPlaced()
    {
        var lana = Lana();
        var force = lana.GetComponent<ForceAnimation>();
        var hold = new Vector3(1, 2, 0);
        // The ladder clip is started and then stopped before PlayUse. PlayUse(0) must put a Tire
        // copy under holdObject at the hold point (1, 2, 0).
        lana.gameObject.SendMessage("PlayLadder_Up");
        force.StopCustom();
        lana.gameObject.SendMessage("PlayUse", 0);
        var tire = force.holdObject.GetChild(0);
        Assert.Equal(("Tire(Clone)", hold), (tire.name, tire.position));
        Assert.Equal("Lana_Hold R", Clip(lana));
        // The held tire still exists at 0.9 s and is destroyed by 1.1 s, the same span in which
        // Hold gives way to idle.
        Run(0.9f);
        Assert.True(tire);
        Run(0.2f);
        Assert.False(tire);
        Assert.Equal("Lana_Idle R", Clip(lana));

        lana.gameObject.SendMessage("PlayThrow", 2);
        // PlayThrow(2) shows a MutatedCrab copy in the hand and records 2 as LastItemIndex before
        // anything is thrown.
        Assert.Equal("MutatedCrab(Clone)", force.holdObject.GetChild(0).name);
        Assert.Equal(2, force.LastItemIndex);
        Assert.Equal("Lana_Throw R", Clip(lana));
        lana.GetComponent<ThrowAnimation>().ContinueThrow();
        // One frame after ContinueThrow the crab has left holdObject. With Run(0.375 - Frame) it
        // has been 0.375 s in flight at the first check, at hold + (3, 1.15), and 0.775 s at the
        // second, at hold + (6, -1.7).
        Engine.Step(Frame);
        var thrown = GameObject.Find("MutatedCrab(Clone)").transform;
        Assert.Equal(0, force.holdObject.childCount);
        Run(0.375f - Frame);
        Assert.Equal(hold + new Vector3(3, 1.15f, 0), thrown.position);
        Run(0.4f);
        Assert.Equal(hold + new Vector3(6, -1.7f, 0), thrown.position);

        lana.gameObject.SendMessage("PlayThrow", 5);
        // PlayThrow(5) with ContinuePlace instead puts a SodaCan copy down: after 2 s it sits
        // unparented exactly at the hold point.
        lana.GetComponent<ThrowAnimation>().ContinuePlace();
        Engine.Step(Frame);
        Assert.Equal(0, force.holdObject.childCount);
        Run(2f);
        var placed = GameObject.FindObjectsOfType<Transform>().Single(t => t.name == "SodaCan(Clone)");
        Assert.Equal((hold, null), (placed.position, placed.parent));

        force.PlaySurprise();
        Assert.Equal("Lana_Surprise R", Clip(lana));
    }

    [Fact]
    public void TheStartClipPlaysAfterItsDelay()
    {
        var lana = Lana(skipStart: false);
        // Lana(skipStart: false) keeps the start clip, whose delay must end between 0.45 and 0.55
        // s.
        Run(0.45f);
        Assert.Equal("Lana_Idle R", Clip(lana));
        Run(0.1f);
        Assert.Equal("Lana_Fish R", Clip(lana));
    }

    /// <summary>
    /// Builds a Face with a SpriteMeshInstance and a SpriteMeshAnimation whose frames are distinct
    /// SpriteMesh instances, so Assert.Same can tell which frame is shown.
    /// </summary>
    static SpriteMeshAnimation Face(GameObject parent, int frames)
    {
        var face = Obj("Face", parent, typeof(SpriteMeshInstance)).AddComponent<SpriteMeshAnimation>();
        face.frames = Enumerable.Range(0, frames).Select(_ => ScriptableObject.CreateInstance<SpriteMesh>()).ToArray();
        return face;
    }

    [Fact]
    public void TheFaceTalksThroughItsFrames()
    {
        CharacterTalkManager talk = null;
        Engine.Load(() =>
        {
            talk = Add<CharacterTalkManager>("Lizard");
            talk.gameObject.AddComponent<NPC>();
            talk.faceMeshAnimation = Face(talk.gameObject, 3);
            talk.talkIndexes = new[] { 1, 2 };
        });
        var face = talk.faceMeshAnimation;
        var mesh = face.GetComponent<SpriteMeshInstance>();
        talk.GetComponent<NPC>().isTalking = true;
        // No mesh is assigned within the first 0.2 s of talking. Then at 0.45, 0.7 and 0.95 s the
        // shown frame follows talkIndexes as 1, 2, 1.
        Run(0.2f);
        Assert.Null(mesh.spriteMesh);
        foreach (var frame in new[] { 1, 2, 1 })
        {
            Run(0.25f);
            Assert.Same(face.frames[frame], mesh.spriteMesh);
        }
        // One frame after talking stops, frame 0 must be shown again.
        talk.GetComponent<NPC>().isTalking = false;
        Engine.Step(Frame);
        Assert.Same(face.frames[0], mesh.spriteMesh);
    }

    [Fact]
    public void EyesBlinkOnTheirInterval()
    {
        BlinkAnimation blink = null;
        Engine.Load(() =>
        {
            var face = Face(null, 4);
            blink = face.gameObject.AddComponent<BlinkAnimation>();
            // Equal minimum and maximum intervals make the blink timing fixed, so an exact frame
            // sequence can be checked.
            blink.animationMinInterval = blink.animationMaxInterval = 1f;
        });
        var frames = new List<int> { 0 };
        var changes = new List<float>();
        // Each pass steps one frame and records the frame index whenever it changes, with t as the
        // time after that step.
        for (float t = Frame; t <= 2.5f; t += Frame)
        {
            Engine.Step(Frame);
            int frame = blink.GetComponent<SpriteMeshAnimation>().frame;
            if (frame != frames.Last()) { frames.Add(frame); changes.Add(t); }
        }
        // Two full blinks are expected. The first change comes 1 to 1.05 s in, and the five
        // further changes of that blink take 0.15 to 0.175 s (0.03 to 0.035 s each). The next
        // blink starts 1 to 1.1 s after the first ends.
        Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 0, 1, 2, 3, 2, 1, 0 }, frames);
        Assert.InRange(changes[0], 1f, 1.05f);
        Assert.InRange(changes[5] - changes[0], 5 * 0.03f, 5 * 0.035f);
        Assert.InRange(changes[6] - changes[5], 1f, 1.1f);
    }

    [Fact]
    public void FootprintsFollowMovingCharacters()
    {
        var prefab = Engine.Prefab("Footstep");
        // The prefab gets a SpriteRenderer, an AudioSource and a Footstep, which the six pooled
        // copies are read through below.
        foreach (var type in new[] { typeof(SpriteRenderer), typeof(AudioSource), typeof(Footstep) }) prefab.AddComponent(type);
        AudioClip ground = new AudioClip(), sand = new AudioClip();
        FootstepsPool pool = null;
        Player lana = null;
        NPC lizard = null;
        Engine.Load(() =>
        {
            KickStarter.player = lana = Add<Player>("Lana");
            lizard = Add<NPC>("Lizard");
            lizard.transform.position = new Vector3(10, 0, 0);
            pool = Add<FootstepsPool>("Footsteps");
            pool.characters = new Char[] { lana, lizard };
            pool.footstepPrefab = prefab;
            pool.numPooledFootsteps = 6;
            pool.footstepGroundSound = new[] { ground };
            pool.footstepSandWalkSound = new[] { sand };
            pool.footstepSandRunSound = pool.footstepStairsMetalSound = new AudioClip[0];
        });
        var prints = pool.GetComponentsInChildren<SpriteRenderer>();
        Assert.Equal(6, prints.Length);
        // At returns the one visible print (alpha above 0.02) at a position and throws on none or
        // several, so the bare At calls below act as assertions.
        SpriteRenderer At(Vector3 p) { return prints.Single(s => s.transform.position == p && s.color.a > 0.02f); }

        // Walking leaves no print before 0.48 s and one at the origin by 0.52 s, with alpha 0.34
        // to 0.35 and the ground clip playing. A second later that print has faded to about 0.22.
        lana.isMovingAlongPath = true;
        Run(0.48f);
        Assert.All(prints, s => Assert.Equal(0f, s.color.a));
        Run(0.04f);
        var first = At(Vector3.zero);
        Assert.InRange(first.color.a, 0.34f, 0.35f);
        Assert.Same(ground, first.GetComponent<AudioSource>().clip);
        Assert.True(first.GetComponent<AudioSource>().isPlaying);
        Run(1f);
        Assert.InRange(first.color.a, 0.215f, 0.225f);

        // After switching to sand and running, a single frame gives a sand print at (2, 0, 0).
        // After a move to (4, 0, 0) only two prints are visible at 0.23 s, and one appears there
        // by 0.27 s.
        pool.SetFootStepTypeSand();
        lana.transform.position = new Vector3(2, 0, 0);
        lana.isRunning = true;
        Engine.Step(Frame);
        Assert.Same(sand, At(lana.transform.position).GetComponent<AudioSource>().clip);
        lana.transform.position = new Vector3(4, 0, 0);
        Run(0.23f);
        Assert.Equal(2, prints.Count(s => s.color.a > 0.02f));
        Run(0.04f);
        At(lana.transform.position);

        lana.isMovingAlongPath = false;
        // The lizard stands still at (10, 0, 0) yet leaves two prints within 0.26 s: one at its
        // position and one offset by 0.085 on x and y. Three seconds after it stops, every print
        // has faded to zero.
        lizard.isMovingAlongPath = true;
        Run(0.26f);
        At(new Vector3(10, 0, 0));
        At(new Vector3(10.085f, 0.085f, 0));
        lizard.isMovingAlongPath = false;
        Run(3f);
        Assert.All(prints, s => Assert.Equal(0f, s.color.a));

        // While footsteps are disabled, a walking player leaves no visible print for a full
        // second.
        pool.DisableFootsteps();
        lana.isMovingAlongPath = true;
        lana.transform.position = new Vector3(6, 0, 0);
        Run(1f);
        Assert.All(prints, s => Assert.Equal(0f, s.color.a));
        pool.EnableFootsteps();
        // With footsteps enabled but dontShowFootSteps set, a print at the player still plays the
        // sand clip but stays at alpha 0.
        pool.dontShowFootSteps = true;
        Run(0.1f);
        var hidden = prints.Single(s => s.transform.position == lana.transform.position && s.GetComponent<AudioSource>().isPlaying && s.GetComponent<AudioSource>().clip == sand);
        Assert.Equal(0f, hidden.color.a);

        // The metal sound list was loaded empty, and playing the sound again must keep the sand
        // clip.
        pool.SetFootStepTypeMetal();
        hidden.GetComponent<Footstep>().PlayFootstepSound();
        Assert.Same(sand, hidden.GetComponent<AudioSource>().clip);

        // Assigning a new KickStarter.player must replace the first pool character at once,
        // without a frame step.
        var disguise = Add<Player>("Disguise");
        KickStarter.player = disguise;
        Assert.Same(disguise, pool.characters[0]);
    }

    [Fact]
    public void TheBoardSlidesDownTheDuneAndIsSteeredByTaps()
    {
        var camera = MainCamera();
        WindsurfBoardPlayer board = null;
        Engine.Load(() =>
        {
            // The dune polygon spans -1000 to 1000 on both axes, so the board stays inside it for
            // the whole test.
            Obj("Dune NavMesh", null, typeof(PolygonCollider2D)).GetComponent<PolygonCollider2D>().points =
                new[] { new Vector2(-1000, -1000), new Vector2(1000, -1000), new Vector2(1000, 1000), new Vector2(-1000, 1000) };
            var pool = Add<FootstepsPool>("Footsteps");
            pool.characters = new Char[0];
            pool.footstepPrefab = Engine.Prefab("Footstep");
            board = Add<WindsurfBoardPlayer>("Board");
            board.transform.position = new Vector3(0, -40, 0);
            board.finSplash = Obj("Splash", board.gameObject);
            Add<Animator>("Sprite", board.gameObject);
        });
        var animator = board.GetComponentInChildren<Animator>();
        Engine.Step(Frame);
        Assert.False(board.finSplash.activeSelf);
        // Direction divides one frame's displacement by 12 frames, so (1.2, -0.4) means 14.4 units
        // per second on x and -4.8 on y.
        Vector3 Direction()
        {
            var before = board.transform.position;
            Engine.Step(Frame);
            return (board.transform.position - before) / (12 * Frame);
        }
        // Tap re-centres the camera on the board before clicking at (400 + 60 dx, 300 + 60 dy), so
        // a tap keeps the same offset from the board wherever it has slid.
        void Tap(float dx, float dy)
        {
            camera.transform.position = board.transform.position + new Vector3(0, 0, -10);
            Engine.Mouse(400 + 60 * dx, 300 + 60 * dy, true);
        }

        // Dropping must show the fin splash, play Board_Slide, leave the footsteps pool inactive
        // and give a first heading of (1.2, -0.4).
        board.DropDune();
        Assert.True(board.finSplash.activeSelf && Playing(animator, "Board_Slide"));
        Assert.False(FootstepsPool.Instance.IsActive);
        Assert.Equal(new Vector3(1.2f, -0.4f, 0), Direction());
        // Taps are checked in order, each from the heading the previous tap left. x stays 1.2
        // while y becomes 0 or -0.6, and the leftward tap (-2, 1) still gives -0.6.
        foreach (var (dx, dy, y) in new[] { (2f, 1f, 0f), (2f, -2f, -0.6f), (2f, -0.4f, 0f), (2f, -0.6f, -0.6f), (-2f, 1f, -0.6f) })
        {
            Tap(dx, dy);
            Assert.Equal(new Vector3(1.2f, y, 0), Direction());
        }
        Vector3 direction;
        // Without taps the heading later leaves -0.6 for -0.15, and the board must then be within
        // half a unit in y of the line y = -0.266x - 47.49.
        do direction = Direction(); while (Mathf.Abs(direction.y + 0.6f) < 0.01f);
        Assert.Equal(-0.15f, direction.y, 2);
        var p = board.transform.position;
        Assert.InRange(p.y - (-0.266f * p.x - 47.49f), -0.5f, 0.5f);
        // The next change, from -0.15 to -0.45, must happen within half a unit of the line y =
        // -0.262x - 33.722.
        do direction = Direction(); while (Mathf.Abs(direction.y + 0.15f) < 0.01f);
        Assert.Equal(-0.45f, direction.y, 2);
        p = board.transform.position;
        Assert.InRange(p.y - (-0.262f * p.x - 33.722f), -0.5f, 0.5f);

        // Stopping plays Board_Stop and hides the splash. The board is still moving right at 1 to
        // 1.2 and has stopped within a second. ResetScale then restores a unit scale.
        board.Stop();
        Assert.True(Playing(animator, "Board_Stop") && !board.finSplash.activeSelf);
        Assert.InRange(Direction().x, 1f, 1.2f);
        Run(1f);
        Assert.Equal(Vector3.zero, Direction());
        board.transform.localScale = new Vector3(2, 2, 2);
        board.ResetScale();
        Assert.Equal(Vector3.one, board.transform.localScale);
    }
}
