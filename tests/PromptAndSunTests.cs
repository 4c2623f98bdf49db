/*
 * Tests a paged prompt and the sun heat meter on one scene built in the constructor. The scene
 * holds a hidden prompt canvas with four page strings, a sun with two images, a 2 by 2 trigger at
 * the origin carrying HeatTrigger, a collider tagged Player, and a second collider far away. The
 * prompt shows pages in left and right pairs, advances on NextPage, and closes after the last
 * pair, raising EventClosedPrompt. Heat is read as the sun colour's green channel on a 0..255
 * scale, which falls as heat builds.
 */
using System;
using System.Collections.Generic;
using AC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PromptAndSunTests : Host
{
    ScreenPrompt _prompt;
    HeatManager _heat;
    GameObject _player, _stranger;

    public PromptAndSunTests()
    {
        // Fourteen globals are added so that index 13 exists.
        for (int i = 0; i < 14; i++) KickStarter.runtimeVariables.globalVars.Add(new GVar());
        Engine.Load(() =>
        {
            _prompt = Obj("Book", null, typeof(Canvas)).AddComponent<ScreenPrompt>();
            _prompt.GetComponent<Canvas>().enabled = false;
            // The first page holds a literal backslash and n, which the prompt is expected to show
            // as a real line break.
            _prompt.pageTexts = new List<string> { "One\\nline two", "Two", "Three", "Four" };
            _prompt.promptObject = Obj("Prompt", _prompt.gameObject);
            _prompt.promptObject.SetActive(false);
            _prompt.leftPage = Add<Text>("Left", _prompt.promptObject);
            _prompt.rightPage = Add<Text>("Right", _prompt.promptObject);

            _heat = Sun();
            var shade = Add<BoxCollider2D>("Shade");
            shade.size = new Vector2(2, 2);
            shade.isTrigger = true;
            shade.gameObject.AddComponent<HeatTrigger>();
            _player = Obj("PlayerCollider", null, typeof(BoxCollider2D));
            _player.tag = "Player";
            _stranger = Obj("Crab", null, typeof(BoxCollider2D));
            _stranger.transform.position = new Vector3(20, 0, 0);
        });
        Engine.Step(Frame);
    }

    static HeatManager Sun()
    {
        var heat = Obj("Sun", null, typeof(Interaction)).AddComponent<HeatManager>();
        heat.sun = Add<Image>("SunImage", heat.gameObject);
        heat.sunOutline = Add<Image>("SunOutline", heat.gameObject);
        return heat;
    }

    float Green() { return _heat.sun.color.g * 255; }

    [Fact]
    public void ThePromptTurnsItsPagesAndCloses()
    {
        int closed = 0;
        Action onClosed = () => closed++;
        // The event is static, so the handler is removed in finally to keep it out of later tests.
        ScreenPrompt.EventClosedPrompt += onClosed;
        try
        {
            KickStarter.runtimeVariables.globalVars[13].val = 5;
            Add<ActionList>("Intro").RunFromIndex(0);
            _prompt.TurnOn();
            Assert.True(_prompt.GetComponent<Canvas>().enabled && _prompt.promptObject.activeSelf);
            Assert.Equal("One\nline two", _prompt.leftPage.text);
            Assert.Equal("Two", _prompt.rightPage.text);
            // TurnOn sets global 13 to 1 whatever it held, and NextPage later sets it to 0.
            Assert.Equal(1, KickStarter.runtimeVariables.globalVars[13].val);
            Engine.Step(Frame);
            // With Intro running, the state is still Normal after one frame and becomes Cutscene
            // after the second.
            Assert.Equal(GameState.Normal, KickStarter.stateHandler.gameState);
            Engine.Step(Frame);
            Assert.Equal(GameState.Cutscene, KickStarter.stateHandler.gameState);

            _prompt.NextPage();
            Assert.Equal("Three", _prompt.leftPage.text);
            Assert.Equal("Four", _prompt.rightPage.text);
            Assert.Equal(0, KickStarter.runtimeVariables.globalVars[13].val);
            // Calling TurnOn while open keeps the current pair instead of returning to page one.
            _prompt.TurnOn();
            Assert.Equal("Three", _prompt.leftPage.text);

            _prompt.NextPage();
            Assert.False(_prompt.promptObject.activeSelf);
            Assert.Equal(GameState.Normal, KickStarter.stateHandler.gameState);
            Assert.Equal(1, closed);

            Add<ActionList>("Intro").RunFromIndex(0);
            _prompt.TurnOn();
            _prompt.NextPage();
            _prompt.NextPage();
            // Opening and closing within a single frame still leaves the state Normal after three
            // frames.
            Run(3 * Frame);
            Assert.Equal(GameState.Normal, KickStarter.stateHandler.gameState);
        }
        finally { ScreenPrompt.EventClosedPrompt -= onClosed; }
    }

    [Fact]
    public void TheSunHeatsInTheOpenAndCoolsInTheShade()
    {
        Assert.False(_heat.sun.gameObject.activeSelf || _heat.sunOutline.gameObject.activeSelf);
        Assert.Equal(new Color(1, 200 / 255f, 0), _heat.sun.color);
        _heat.IncreaseHeat();
        _prompt.TurnOn();
        _prompt.NextPage();
        _prompt.NextPage();
        // The images show once the prompt has closed after IncreaseHeat, and green stays 200 while
        // the player stays in the shade.
        Assert.True(_heat.sun.gameObject.activeSelf && _heat.sunOutline.gameObject.activeSelf);
        Run(1f);
        Assert.Equal(200f, Green(), 1);

        _player.transform.position = new Vector3(10, 0, 0);
        // In the open, green falls about 20 per second, from 200 to 100 in 5 s. Another collider
        // in the shade does not stop this.
        Run(5f);
        Assert.Equal(100f, Green(), 0);
        _stranger.transform.position = Vector3.zero;
        Run(1f);
        Assert.Equal(80f, Green(), 0);
        _player.transform.position = Vector3.zero;
        // Back in the shade it recovers at the same rate and caps at 200.
        Run(1f);
        Assert.Equal(100f, Green(), 0);
        Run(10f);
        Assert.Equal(200f, Green(), 1);

        _player.transform.position = new Vector3(10, 0, 0);
        var sunDown = _heat.GetComponent<Interaction>();
        int runs = 0;
        for (float t = 0; t < 12f; t += Frame)
        {
            Engine.Step(Frame);
            // Green hits 0 about ten seconds after leaving the shade. The sun's interaction is
            // expected to run on one frame only, between 9.9 and 10.2 s.
            if (KickStarter.actionListManager.IsListRunning(sunDown) && runs++ == 0) Assert.InRange(t, 9.9f, 10.2f);
        }
        Assert.Equal(1, runs);
        Assert.Equal(0f, Green(), 1);

        _heat.ResetSun();
        Assert.Equal(200f, Green(), 1);
        _heat.EnableSun();
        _player.transform.position = Vector3.zero;
        Engine.Step(Frame);
        _player.transform.position = new Vector3(10, 0, 0);
        Run(1f);
        // StopSun freezes the meter, so green stays 180 after another second in the open.
        _heat.StopSun();
        Run(1f);
        Assert.Equal(180f, Green(), 0);
        _heat.DisableSun();
        Assert.False(_heat.sun.gameObject.activeSelf || _heat.sunOutline.gameObject.activeSelf);

        // Instance follows the newest HeatManager, so after a scene load and a new sun it points
        // at the new one.
        Assert.Same(_heat, HeatManager.Instance);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Beach");
        Engine.Step(Frame);
        Engine.Load(() => _heat = Sun());
        Assert.Same(_heat, HeatManager.Instance);
    }
}
