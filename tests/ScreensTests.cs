/*
 * Checks the front-end and UI behaviours: logo and loading-screen fades, the credits run, scene
 * changes and resets, a scene and address loader, a menu loader, camera switching by button and
 * scroll wheel, a custom cursor and button, click placement of a target and a map character's idle
 * and run clips. Each test builds its objects, drives time, mouse or scroll input through Engine,
 * and reads back colours, active flags, scene names and positions.
 */
using System;
using System.IO;
using System.Linq;
using AC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.SceneUtils;
using Xunit;

public class ScreensTests : Host
{
    /// <summary>
    /// Stores whatever transform is handed to SetTarget, so the click test can check which
    /// transform was sent.
    /// </summary>
    class TargetReceiver : MonoBehaviour
    {
        public Transform target;
        void SetTarget(Transform t) { target = t; }
    }

    /// <summary>
    /// Name of the active scene, used to see whether a load has happened yet.
    /// </summary>
    static string Scene() { return SceneManager.GetActiveScene().name; }

    [Fact]
    public void TheLogoFadesInHoldsFadesOutThenLoadsBuildIndexOne()
    {
        // Registers the scenes in order, so build index 1 is Menu.
        Engine.Scenes.AddRange(new[] { "Logo", "Menu" });
        LogoScene logo = null;
        Engine.Load(() =>
        {
            logo = Add<LogoScene>("Logo");
            logo.logo = Add<Image>("Image");
            logo.fadeTime = 1f;
            logo.fadePauseTime = 0.5f;
        });
        Assert.Equal(0f, logo.logo.color.a);
        // With a 1 s fade and 0.5 s hold the alpha is 0.5 at 0.5 s, 1 at 1 s and 1.5 s, and 0.5
        // again at 2 s.
        foreach (var alpha in new[] { 0.5f, 1f, 1f, 0.5f })
        {
            Run(0.5f);
            Assert.Equal(alpha, logo.logo.color.a, 2);
        }
        // The fade-out ends at 2.5 s; no scene loads before that, and the load lands within two
        // frames after.
        Run(0.4f);
        Assert.Equal("", Scene());
        Run(0.1f + 2 * Frame);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void TheLoadingScreenFadesAnImageInAndOut()
    {
        LoadingScreenImages screen = null;
        Image image = null;
        Engine.Load(() =>
        {
            screen = Add<LoadingScreenImages>("LoadingScreen");
            screen.shockingImagesObj = Add<ShockingImages>("Image");
            image = screen.shockingImagesObj.gameObject.AddComponent<Image>();
            screen.shockingImagesObj.shockingImages = new System.Collections.Generic.List<Sprite> { new Sprite(), new Sprite() };
            screen.loadingText = Obj("Loading");
            screen.pressKeyText = Obj("PressKey");
            screen.blackPanel = Obj("Black");
        });
        // Starting with the loading text and black panel hidden shows which of them each call
        // turns on.
        screen.loadingText.SetActive(false);
        screen.blackPanel.SetActive(false);

        // FadeIn picks one of the listed sprites, shows the loading text and fades the image from
        // 0 through 0.5 at 1 s to white at 2 s.
        screen.FadeIn();
        Assert.Contains(image.sprite, screen.shockingImagesObj.shockingImages);
        Assert.True(screen.loadingText.activeSelf);
        Run(Frame);
        Assert.Equal(0f, image.color.a, 1);
        Run(1f);
        Assert.Equal(0.5f, image.color.a, 1);
        Run(1f);
        Assert.Equal(Color.white, image.color);

        // LoadingDone swaps the loading text for the press-key text; FadeOut then shows the black
        // panel, hides the press-key text and fades the image to 0 over 2 s.
        screen.LoadingDone();
        Assert.True(screen.IsLoadingDone && screen.pressKeyText.activeSelf && !screen.loadingText.activeSelf);
        screen.FadeOut();
        Assert.True(screen.blackPanel.activeSelf && !screen.pressKeyText.activeSelf);
        Run(2f);
        Assert.Equal(0f, image.color.a, 2);
    }

    [Fact]
    public void CreditsFadeInScrollFadeOutAndGo()
    {
        // Fourteen globals, so index 13 exists for the credits to set.
        for (int i = 0; i < 14; i++) KickStarter.runtimeVariables.globalVars.Add(new GVar());
        var invIcon = new Menu { title = "InvIcon", isOn = true };
        KickStarter.playerMenus.menus.Add(invIcon);
        Credits credits = null;
        Engine.Load(() =>
        {
            credits = Add<Credits>("Credits");
            credits.background = Add<Image>("Background", credits.gameObject);
            credits.textTransform = Add<RectTransform>("Text", credits.gameObject);
            Add<Text>("Names", credits.textTransform.gameObject).color = new Color(1, 1, 0, 1);
            Add<Image>("Logo", credits.textTransform.gameObject);
            credits.scrollSpeed = 800;
            credits.fadeSpeed = 0.5f;
        });
        var graphics = credits.GetComponentsInChildren<Graphic>();
        // On load every graphic is transparent, global 13 is 1, the game is in a cutscene and
        // InvIcon is hidden.
        Assert.All(graphics, g => Assert.Equal(0f, g.color.a));
        Assert.Equal(1, KickStarter.runtimeVariables.globalVars[13].val);
        Assert.Equal(GameState.Cutscene, KickStarter.stateHandler.gameState);
        Assert.False(invIcon.isOn);

        // After 1 s all graphics are opaque with their own RGB kept, and the text has reached 800,
        // scrollSpeed times 1 s.
        Run(1f);
        Assert.All(graphics, g => Assert.Equal(1f, g.color.a));
        Assert.Equal(new Color(1, 1, 0, 1), credits.GetComponentInChildren<Text>().color);
        Assert.Equal(800f, credits.textTransform.anchoredPosition.y, 0);
        // Just past 2 s global 13 is back to 0, the state to Normal and InvIcon shows again; a
        // further second and the credits object is destroyed.
        Run(1f + Frame);
        Assert.Equal(0, KickStarter.runtimeVariables.globalVars[13].val);
        Assert.Equal(GameState.Normal, KickStarter.stateHandler.gameState);
        Assert.True(invIcon.isOn);
        Run(1f);
        Assert.False(credits);
    }

    [Fact]
    public void ChangeSceneHidesTheCursorAndLoadsCamTests()
    {
        Add<ChangeScene>("ChangeScene").sceneChangeTime = 2f;
        // The cursor is hidden at once, and CamTests loads after the 2 s change time, not at 1.9
        // s.
        Assert.False(Cursor.visible);
        Run(1.9f);
        Assert.Equal("", Scene());
        Run(0.2f);
        Assert.Equal("CamTests", Scene());
    }

    [Fact]
    public void LevelResetReloadsTheFirstScene()
    {
        Engine.Reset("Level");
        LevelReset reset = null;
        // Each load adds a fresh LevelReset, so after the reload the live one is a new object and
        // the first is destroyed.
        SceneManager.sceneLoaded += (scene, mode) => reset = Add<LevelReset>("Reset");
        var first = reset = Add<LevelReset>("Reset");
        reset.OnPointerClick(new PointerEventData());
        Engine.Step(Frame);
        Assert.False(first);
        Assert.True(reset && reset != first);
        Assert.Equal("Level", Scene());
    }

    [Fact]
    public void TheSceneLoaderClosesThePauseMenuAndOpensAddresses()
    {
        SceneAndURLLoader loader = null;
        Engine.Load(() => Add<PauseMenu>("PauseMenu", (loader = Add<SceneAndURLLoader>("Loader")).gameObject));
        var pause = loader.GetComponentInChildren<PauseMenu>();
        // Time starts frozen so the test can see SceneLoad set the scale back to 1 and close the
        // pause menu under the loader; the scene itself loads one frame later.
        Time.timeScale = 0;
        loader.SceneLoad("Menu");
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Engine.Step(Frame);
        Assert.Equal("Menu", Scene());

        // Standard output is redirected to catch what LoadURL writes, and restored in finally so
        // later tests keep their console.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { Add<SceneAndURLLoader>("Loader").LoadURL("https://example.org/"); }
        finally { Console.SetOut(console); }
        Assert.Contains("https://example.org/", output.ToString());
    }

    [Fact]
    public void MenuSceneLoaderMakesOneMenu()
    {
        var menu = Engine.Prefab("MenuUI");
        menu.AddComponent<Canvas>();
        Engine.Load(() => Add<MenuSceneLoader>("Loader").menuUI = menu);
        // Only one Canvas, the one from the menu prefab, exists after load.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Canvas>());
    }

    [Fact]
    public void CameraSwitchShowsOneObjectAtATime()
    {
        CameraSwitch cameraSwitch = null;
        Engine.Load(() =>
        {
            cameraSwitch = Add<CameraSwitch>("Switch");
            cameraSwitch.objects = new[] { Obj("A"), Obj("B"), Obj("C") };
            cameraSwitch.text = Add<Text>("Label");
        });
        // The label shows the active object's name; NextCamera steps to B, C and back to A,
        // leaving only that one active.
        Assert.Equal("A", cameraSwitch.text.text);
        foreach (var expected in new[] { "B", "C", "A" })
        {
            cameraSwitch.NextCamera();
            Assert.Equal(expected, cameraSwitch.text.text);
            Assert.Equal(new[] { expected }, cameraSwitch.objects.Where(o => o.activeSelf).Select(o => o.name));
        }
    }

    [Fact]
    public void TheCustomCursorFollowsTheMouse()
    {
        MainCamera();
        var cursor = Add<CustomCursor>("Cursor");
        cursor.transform.position = new Vector3(3, 3, 3);
        // With this camera, mouse (400, 300) maps to the world origin and (520, 360) to (2, 1, 0),
        // so 60 pixels per unit.
        Engine.Mouse(400, 300);
        Engine.Step(Frame);
        Assert.False(Cursor.visible);
        Assert.Equal(Vector3.zero, cursor.transform.position);
        Engine.Mouse(520, 360);
        Engine.Step(Frame);
        Assert.Equal(new Vector3(2, 1, 0), cursor.transform.position);
    }

    [Fact]
    public void CustomButtonsFireWhenClicked()
    {
        MainCamera();
        var button = Obj("Button", null, typeof(BoxCollider2D)).AddComponent<CustomButton>();
        int clicks = 0;
        button.ev = new UnityEvent();
        button.ev.AddListener(() => clicks++);
        // The press at (100, 100) misses the collider at the origin; only the one at (400, 300)
        // fires.
        Engine.Mouse(100, 100, true);
        Engine.Step(Frame);
        Engine.Mouse(400, 300, true);
        Engine.Step(Frame);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void ScrollingSwitchesBetweenGameCameras()
    {
        var scroll = Add<ScrollSwitchCamera>("Cameras");
        scroll.cameras = new System.Collections.Generic.List<GameCamera2D> { Add<GameCamera2D>("First"), Add<GameCamera2D>("Second") };
        // Scrolling up moves to the second camera and stays there at the end of the list;
        // scrolling down returns to the first.
        foreach (var (delta, expected) in new[] { (1f, 1), (1f, 1), (-1f, 0) })
        {
            Engine.Scroll(delta);
            Engine.Step(Frame);
            Assert.Same(scroll.cameras[expected], KickStarter.mainCamera.attachedCamera);
        }
    }

    [Fact]
    public void ClicksPlaceTheTargetOffTheSurface()
    {
        MainCamera();
        // The wall is a 2-unit box with its face at z -1; the target lands at z -2.5, 1.5 units
        // off it, and the receiver gets the target's transform.
        Obj("Wall", null, typeof(BoxCollider)).transform.localScale = new Vector3(2, 2, 2);
        var place = Add<PlaceTargetWithMouse>("Target");
        place.setTargetOn = Obj("Receiver", null, typeof(TargetReceiver));
        Engine.Mouse(400, 300, true);
        Engine.Step(Frame);
        Assert.Equal(new Vector3(0, 0, -2.5f), place.transform.position);
        Assert.Same(place.transform, place.setTargetOn.GetComponent<TargetReceiver>().target);
        // A click that hits nothing leaves the target where it was.
        Engine.Mouse(10, 10, true);
        Engine.Step(Frame);
        Assert.Equal(new Vector3(0, 0, -2.5f), place.transform.position);
    }

    [Fact]
    public void MapCharactersRunWhileTheyMove()
    {
        var lana = Obj("Lana");
        var clips = Clips(lana, 1f, "Lana_Idle R", "Lana_Run R");
        lana.AddComponent<WorldMapCharacterAnimator>();
        // Idle plays while standing, Run on a frame where the character moved, and Idle again on
        // the next still frame.
        Assert.True(clips.IsPlaying("Lana_Idle R"));
        lana.transform.position = Vector3.right;
        Engine.Step(Frame);
        Assert.True(clips.IsPlaying("Lana_Run R"));
        Engine.Step(Frame);
        Assert.True(clips.IsPlaying("Lana_Idle R"));
    }
}
