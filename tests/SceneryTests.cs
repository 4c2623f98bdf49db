/*
 * Checks the scenery behaviours one at a time, each built in its own small scene: a pooled cloud
 * spawner, fading sand sprites, shadow tinting on characters, sine and linear movers, delayed
 * animations, forced rotation, an added kinematic body and sorting-order propagation. Each test
 * creates its objects inside Engine.Load or with Add, lets time pass with Run or single frames,
 * and reads back positions, colours and orders.
 */
using System.Linq;
using Anima2D;
using AC;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class SceneryTests : Host
{
    [Theory]
    [InlineData("Cloud_Generic")]
    [InlineData("Cloud_Generic_alt")]
    public void CloudsFillTheSkyFastThenComeEveryTwoSeconds(string clip)
    {
        // The cloud prefab gets an animation clip and a mesh renderer, so spawned clouds have a
        // clip to play and a mesh slot to fill.
        var prefab = Engine.Prefab("Cloud");
        Clips(prefab, 10f, clip).clip = prefab.GetComponent<Animation>()[clip].clip;
        Obj("Mesh", prefab, typeof(MeshFilter), typeof(MeshRenderer));
        CloudSpawner spawner = null;
        Engine.Load(() =>
        {
            spawner = Add<CloudSpawner>("Clouds");
            spawner.transform.localPosition = new Vector3(10, 0, 0);
            spawner.prefab = prefab;
            spawner.usableMeshes = new[] { new Mesh(), new Mesh() };
            spawner.poolSize = 3;
            spawner.spawnInterval = 2f;
            spawner.minSpeed = 0.5f;
            spawner.maxSpeed = 1f;
            spawner.randomXOffset = 3f;
            spawner.orderInLayer = 4;
        });
        // The pool of three clouds is created up front as children of the spawner.
        Assert.Equal(3, spawner.transform.childCount);
        var clouds = spawner.GetComponentsInChildren<Animation>().Select(a => a[clip]).ToArray();
        var meshes = spawner.GetComponentsInChildren<MeshFilter>();

        Run(0.1f);
        Assert.All(meshes, m => Assert.Contains(m.sharedMesh, spawner.usableMeshes));
        // Clouds are placed within randomXOffset of the spawner's x of 10, so between 7 and 13.
        Assert.All(meshes, m => Assert.InRange(m.transform.localPosition.x, 7f, 13f));
        Assert.All(meshes, m => Assert.Equal(4, m.GetComponent<MeshRenderer>().sortingOrder));
        // At first each clip runs a hundred times faster (50 to 100 against the 0.5 to 1 range) to
        // fill the sky; by 0.7 s speeds are back in range.
        Assert.All(clouds, c => Assert.InRange(c.speed, 50f, 100f));
        Assert.All(spawner.GetComponentsInChildren<Animation>(), a => Assert.True(a.IsPlaying(clip)));

        Run(0.6f);
        Assert.All(clouds, c => Assert.InRange(c.speed, 0.5f, 1f));
        // Clearing every mesh lets the test see later spawns as meshes being set again.
        foreach (var m in meshes) m.sharedMesh = null;
        Run(2.1f);
        // After the interval a single cloud is respawned, and two seconds later the next one in
        // pool order, wrapping after the last; with first at 2 that is index 0.
        var first = System.Array.FindIndex(meshes, m => m.sharedMesh != null);
        Assert.Single(meshes, m => m.sharedMesh != null);
        Run(2f);
        Assert.Equal(2, meshes.Count(m => m.sharedMesh != null));
        Assert.NotNull(meshes[(first + 1) % 3].sharedMesh);
    }

    [Fact]
    public void SandSpritesFadeInAndOutInAShuffledOrder()
    {
        SpriteRenderer[] sprites = null;
        Engine.Load(() =>
        {
            var sand = Add<SandAnimation>("Sand");
            // Three clear grains; at 1 s exactly one is fully shown and the others stay hidden.
            for (int i = 0; i < 3; i++) Add<SpriteRenderer>("Grain" + i, sand.gameObject).color = Color.clear;
            sprites = sand.GetComponentsInChildren<SpriteRenderer>();
        });
        Run(1f);
        var shown = sprites.Single(s => s.color.a == 1f);
        Assert.All(sprites.Where(s => s != shown), s => Assert.Equal(0f, s.color.a));
        // The shown grain fades out within 0.3 s.
        Run(0.3f);
        Assert.Equal(0f, shown.color.a);
        var order = new[] { shown, null, null };
        // Each next grain is fully shown 0.45 s later, and over three turns every grain gets one.
        for (int i = 1; i < 3; i++)
        {
            Run(0.45f);
            order[i] = sprites.Single(s => s.color.a == 1f);
            Run(0.3f);
        }
        Assert.Equal(3, order.Distinct().Count());
    }

    [Fact]
    public void ShadowsDarkenUntilTheLastOneIsLeft()
    {
        ShadowEffect lana = null, marco = null;
        Engine.Load(() =>
        {
            lana = Obj("Lana", null, typeof(BoxCollider2D)).AddComponent<ShadowEffect>();
            marco = Obj("Marco", null, typeof(BoxCollider2D)).AddComponent<ShadowEffect>();
            // Both characters start out of every shadow, at x 10.
            foreach (var character in new[] { lana, marco })
            {
                Add<SpriteMeshInstance>("Body", character.gameObject);
                Add<SpriteMeshInstance>("Head", character.gameObject);
                character.transform.position = new Vector3(10, 0, 0);
            }
            // A red offset of 0.05 lets the test tell Lana's lit colour, 1.05, from plain white.
            lana.extraColorOffset = new Color(0.05f, 0, 0, 0);
            foreach (var (name, x) in new[] { ("Palm Shadow", 0f), ("Lizards Rock Shadow Collider", 0.5f) })
            {
                // Trigger colliders tagged ShadowCollider mark the shadows, at x 0 and 0.5.
                var shadow = Add<BoxCollider2D>(name);
                shadow.isTrigger = true;
                shadow.tag = "ShadowCollider";
                shadow.transform.position = new Vector3(x, 0, 0);
            }
        });
        var sprites = lana.GetComponentsInChildren<SpriteMeshInstance>();
        lana.transform.position = Vector3.zero;
        marco.transform.position = new Vector3(1.2f, 0, 0);
        // Lana at the origin darkens gradually: 0.85 to 0.95 after three frames, 0.75 after half a
        // second, while Marco at 1.2 stays at 1.
        Run(3 * Frame);
        Assert.All(sprites, s => Assert.InRange(s.color.r, 0.85f, 0.95f));
        Run(0.5f);
        Assert.All(sprites, s => Assert.Equal(0.75f, s.color.r, 3));
        Assert.All(marco.GetComponentsInChildren<SpriteMeshInstance>(), s => Assert.Equal(1f, s.color.r));

        // Moved to 1.2 Lana stays dark; moved back to 10 she returns to 1 plus her 0.05 offset.
        lana.transform.position = new Vector3(1.2f, 0, 0);
        Run(0.5f);
        Assert.All(sprites, s => Assert.Equal(0.75f, s.color.r, 3));
        lana.transform.position = new Vector3(10, 0, 0);
        Run(0.5f);
        Assert.All(sprites, s => Assert.Equal(1.05f, s.color.r, 3));
    }

    [Fact]
    public void MoveLoopSwingsOnASine()
    {
        MoveLoop loop = null;
        Engine.Load(() =>
        {
            loop = Add<MoveLoop>("Gull");
            loop.speed = 1f;
            loop.moveBy = new Vector3(2, 0, 0);
        });
        // With speed 1 and moveBy 2 the gull is near x 1 after one frame and reaches 2 a quarter
        // period, π/2 s, later.
        Engine.Step(Frame);
        Assert.Equal(1f, loop.transform.position.x, 3);
        Run(Mathf.PI / 2);
        Assert.Equal(2f, loop.transform.position.x, 2);
    }

    [Theory]
    [InlineData(true, -1f)]
    [InlineData(false, -5f)]
    public void MoveObjectScrollsAndLoops(bool useLoops, float expected)
    {
        var mover = Add<MoveObject>("Dunes");
        // Scrolls left at 2 units per second.
        mover.speed = -2f;
        mover.xLimit = 4f;
        mover.useLoops = useLoops;
        Run(1f);
        Assert.Equal(-2f, mover.transform.position.x, 3);
        // At 2.5 s the plain mover is at -5; with loops it has passed the limit of 4 and is
        // shifted back by it, giving -1.
        Run(1.5f);
        Assert.Equal(expected, mover.transform.position.x, 1);
    }

    [Fact]
    public void DelayedAnimationsStartHalfWayAfterTheDelay()
    {
        DelayAnimation delay = null;
        Animation animation = null;
        // Five seconds pass first, so the delay is shown to count from load rather than from scene
        // start.
        Run(5f);
        Engine.Load(() =>
        {
            delay = Add<DelayAnimation>("Flag");
            animation = Clips(delay.gameObject, 2f, "Wave");
            animation.clip = animation["Wave"].clip;
            delay.useDelay = delay.useStartNormalizedTime = true;
            delay.delay = 1f;
            delay.startNormalizedTime = 0.5f;
        });
        // The start time is applied at load, before playback.
        Assert.Equal(0.5f, animation["Wave"].normalizedTime);
        // Nothing plays until the 1 s delay is over; just after, the clip plays from just past
        // half way.
        Run(0.9f);
        Assert.False(animation.isPlaying);
        Run(0.2f);
        Assert.True(animation.IsPlaying("Wave"));
        Assert.InRange(animation["Wave"].normalizedTime, 0.5f, 0.6f);
    }

    [Fact]
    public void ForceRotationKeepsTheTargetButTheExceptedAxis()
    {
        var rotation = Add<ForceRotation>("Sign");
        rotation.targetRotation = new Vector3(10, 20, 30);
        rotation.exceptY = true;
        rotation.transform.eulerAngles = new Vector3(1, 2, 3);
        Engine.Step(Frame);
        // Only the Y angle keeps its current value; X and Z take the target.
        Assert.Equal(new Vector3(10, 2, 30), rotation.transform.eulerAngles);
    }

    [Fact]
    public void AddRigidbody2DAddsAKinematicBody()
    {
        Assert.Equal(RigidbodyType2D.Kinematic, Add<AddRigidbody2D>("Crate").GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void SortingFollowsTheMapOrderAndKeepsOffsets()
    {
        MultiFollowSortingMap multi = null;
        Engine.Load(() =>
        {
            multi = Add<MultiFollowSortingMap>("Whale");
            multi.sprites = new SpriteMeshInstance[0];
            multi.sortGroup = multi.gameObject.AddComponent<SortingGroup>();
            // The order comes as text; "abc" cannot be read as a number and leaves the previous 30
            // in place.
            multi.GetComponent<FollowSortingMap>().order = "20";
            Add<SpriteMeshInstance>("Tail", multi.gameObject).sortingOrder = 3;
            Add<SpriteMeshInstance>("Fin", Obj("Body", multi.gameObject)).sortingOrder = 5;
        });
        var sprites = multi.GetComponentsInChildren<SpriteMeshInstance>();
        foreach (var (order, expected) in new[] { ("20", 20), ("30", 30), ("abc", 30) })
        {
            multi.GetComponent<FollowSortingMap>().order = order;
            Engine.Step(Frame);
            // Each child, including one nested under Body, keeps its own offset on top of the base
            // order, and the sorting group takes the base.
            Assert.Equal(new[] { expected + 3, expected + 5 }, sprites.Select(s => s.sortingOrder));
            Assert.Equal(expected, multi.sortGroup.sortingOrder);
        }
    }
}
