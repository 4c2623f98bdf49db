/*
 * Gives every test a freshly reset engine plus helpers that build objects, clips, the player, a
 * water meter and a camera, and that advance time in whole 1/64 s frames. Tests derive from Host,
 * and xUnit builds a new instance for each test, so the reset in the constructor runs before every
 * test body.
 */
using System;
using System.Linq;
using AC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a clean engine for each test, and small helpers that build scenes the way a
/// level holds them. Frames last 1/64 s, which adds up exactly in floating point.
/// </summary>
public abstract class Host
{
    protected const float Frame = 1f / 64;

    /// <summary>
    /// All tests share the static engine and KickStarter state, which is why this reset runs per
    /// test and parallel runs are turned off above.
    /// </summary>
    protected Host() { Engine.Reset(); }

    protected static GameObject Obj(string name, GameObject parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        // Passing false keeps the child's local transform as it is, so any localPosition set later
        // is relative to the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    protected static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    protected static void Run(float seconds)
    {
        // Rounds to whole frames. For example, Run(0.1f) steps 6 frames (6.4 rounded), which is
        // 0.09375 s, while Run(2.5f) steps exactly 160.
        for (int i = (int)Math.Round(seconds / Frame); i > 0; i--) Engine.Step(Frame);
    }

    protected static Animation Clips(GameObject go, float length, params string[] names)
    {
        var animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (var name in names) animation.AddClip(new AnimationClip { name = name, length = length }, name);
        return animation;
    }

    protected static string Clip(AC.Char c)
    {
        var animation = c.GetAnimation();
        // Returns the first playing state's name in enumeration order, or null when no clip plays.
        return animation.Cast<AnimationState>().Select(s => s.name).FirstOrDefault(animation.IsPlaying);
    }

    /// <summary>The player "Lana": clips by name, CharacterAnimator, ForceAnimation and ThrowAnimation.</summary>
    protected static Player Lana(bool skipStart = true)
    {
        Player lana = null;
        Engine.Load(() =>
        {
            lana = Add<Player>("Lana");
            lana.customAnimationClass = "CharacterAnimator";
            lana.spriteChild = Obj("Sprite", lana.gameObject).transform;
            Clips(lana.spriteChild.gameObject, 1f, "Lana_Idle R", "Lana_Idle L", "Lana_Walk R", "Lana_Run R", "Lana_Hold R", "Lana_Hold L");
            // Looping and resting clips last 1 s, and the one-off clips last 1.5 s.
            Clips(lana.spriteChild.gameObject, 1.5f, "Lana_Throw R", "Lana_Fish R", "Lana_Surprise R", "Lana_Victory R");
            lana.gameObject.AddComponent<SetDirectionScale>();
            var force = lana.gameObject.AddComponent<ForceAnimation>();
            // By default the delayed start clip ("Fish" after 0.5 s) is skipped.
            force.skipStart = skipStart;
            force.startAnimName = "Fish";
            force.startDelay = 0.5f;
            force.holdObject = Obj("Hold", lana.gameObject).transform;
            force.holdObject.localPosition = new Vector3(1, 2, 0);
            lana.gameObject.AddComponent<ThrowAnimation>().forceAnim = force;
        });
        return lana;
    }

    protected static bool Playing(Animator animator, string state)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    }

    protected static WaterManager WaterMeter()
    {
        var water = Add<WaterManager>("WaterManager");
        var canvas = Obj("Canvas", water.gameObject, typeof(Canvas));
        water.water = Add<Image>("Water", canvas);
        water.waterText = Add<Text>("WaterText", canvas);
        water.animator = water.gameObject.AddComponent<Animator>();
        return water;
    }

    protected static Camera MainCamera(float size = 5f)
    {
        var camera = Add<Camera>("Main Camera");
        // The tag makes Camera.main find this camera, and z -10 keeps it in front of objects at z
        // 0.
        camera.tag = "MainCamera";
        camera.orthographicSize = size;
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }
}
