/*
 * Checks the UI parts in the demo scene: timed overlays and canvas-group fades, menus, the
 * countdown, paged letter text, speech balloons, era-dependent sprites, area triggers and small
 * display components. Loc adds an English entry to the Dialogue System localized text and selects
 * English, so keys passed to the UI resolve to that text. Timings are checked by stepping frames
 * at 60 per second and comparing alpha, active state or text against the durations passed to each
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using AudioToolKit;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UITests
{
    static void Loc(string key, string text)
    {
        DialogueManager.Instance.displaySettings.localizationSettings.localizedText.Add("en", key, text);
        DialogueManager.SetLanguage("en");
    }

    [Fact]
    public void OverlayFadesInStaysAndOutWithLocalizedTexts()
    {
        DemoScene.Start();
        Loc("Title", "Chapter One");
        var ui = UIManager.Instance;
        var group = ui.overlayPanel.GetComponent<CanvasGroup>();
        // 0.5 s in, a 1 s hold and 0.5 s out make 120 frames. At frame 30 the panel is fully shown
        // with the localized title and an empty subtitle for the unknown key; at 90 it is still
        // active; at 130 it is gone.
        ui.ShowFadingOverlay("Title", "NoSuchKey", GlobalGameSettings.Instance.overlaySpriteBlack, 0.5f, 1f, 0.5f, true);
        DemoScene.Step(30);
        Assert.True(group.alpha == 1f && ui.overlayPanelMainText.text == "Chapter One" && ui.overlayPanelSubText.text == "");
        Assert.Equal("Black", ui.overlayPanel.GetComponent<Image>().sprite.name);
        DemoScene.Step(60);
        Assert.True(ui.overlayPanel.activeSelf);
        DemoScene.Step(40);
        Assert.False(ui.overlayPanel.activeSelf);
    }

    [Fact]
    public void HideOverlayAtOnceOrFading()
    {
        DemoScene.Start();
        var ui = UIManager.Instance;
        ui.ShowOverlay();
        // A zero duration hides the overlay at once. With 0.5 s, alpha is near 0.5 after 15 frames
        // and the panel is inactive after 35.
        ui.HideOverlay(0f);
        Assert.False(ui.overlayPanel.activeSelf);
        ui.ShowOverlay();
        ui.HideOverlay(0.5f);
        DemoScene.Step(15);
        Assert.InRange(ui.overlayPanel.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
        DemoScene.Step(20);
        Assert.False(ui.overlayPanel.activeSelf);
    }

    [Fact]
    public void CanvasGroupFoundByNameFadesInStaysAndOut()
    {
        DemoScene.Start();
        var ui = UIManager.Instance;
        var panel = new GameObject("Credits").AddComponent<CanvasGroup>();
        // GetCanvasGroup finds groups by object name in runtimeReferenceList and gives null when
        // none matches.
        ui.runtimeReferenceList.Add(panel);
        Assert.Null(ui.GetCanvasGroup("Nothing"));
        // 0.25 + 0.5 + 0.25 makes one second: full alpha after 16 frames, just past the 15-frame
        // fade-in, and inactive after 86.
        ui.ShowFadingCanvasGroupOverlay(ui.GetCanvasGroup("Credits"), 0.25f, 0.5f, 0.25f);
        DemoScene.Step(16);
        Assert.Equal(1f, panel.alpha);
        DemoScene.Step(70);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void CanvasGroupOverlayFadesWithItsSoundOrTheOverride()
    {
        DemoScene.Start();
        foreach (var id in new[] { "Show", "Hide", "Slam" }) AudioController.AddItem(id, "UI");
        var group = new GameObject("Popup").AddComponent<CanvasGroup>();
        var overlay = group.gameObject.AddComponent<CanvasGroupOverlay>();
        overlay.fadeInDuration = overlay.fadeOutDuration = 0.5f;
        (overlay.showSoundName, overlay.hideSoundName) = ("Show", "Hide");
        overlay.FadeIn();
        DemoScene.Step(40);
        Assert.True(group.alpha == 1f && group.gameObject.activeSelf && AudioController.IsPlaying("Show"));
        // overrideHideSoundName replaces hideSoundName for this fade-out, so Slam plays and Hide
        // does not.
        overlay.overrideHideSoundName = "Slam";
        overlay.FadeOut();
        DemoScene.Step(40);
        Assert.True(!group.gameObject.activeSelf && AudioController.IsPlaying("Slam") && !AudioController.IsPlaying("Hide"));
    }

    [Fact]
    public void MainMenuShowsAndHides()
    {
        DemoScene.Start();
        var ui = UIManager.Instance;
        ui.ShowMainMenu();
        Assert.True(ui.mainMenuObject.activeSelf);
        ui.HideMainMenu();
        Assert.False(ui.mainMenuObject.activeSelf);
    }

    [Fact]
    public void CountdownShowsTheSecondsLeftAndFillsUp()
    {
        DemoScene.Start();
        var ui = UIManager.Instance;
        var timer = ui.countdownTimer;
        // The countdown hides the age-switch icon, and over 180 frames its text shows 3, 2, 1. The
        // sweep is full two frames later, and SwitchToSwitchAgeUI swaps the two back.
        ui.BeginCountdown(3f);
        Assert.True(!ui.ageSwitchObject.activeSelf && timer.gameObject.activeSelf);
        var shown = new List<string>();
        // The text is read before each step, so the first entry is the value right after
        // BeginCountdown.
        for (int i = 0; i < 180; i++, DemoScene.Step(1)) shown.Add(timer.counterTextHolder.text);
        Assert.Equal(new[] { "3", "2", "1" }, shown.Distinct());
        DemoScene.Step(2);
        Assert.Equal(1f, timer.sweepingImage.fillAmount);
        ui.SwitchToSwitchAgeUI();
        Assert.True(ui.ageSwitchObject.activeSelf && !timer.gameObject.activeSelf);
    }

    [Fact]
    public void SketchShowsAndHides()
    {
        DemoScene.Start();
        var sketch = new Sprite();
        UIManager.Instance.ShowSketchUI(sketch);
        var ui = UIManager.Instance.sketchPanelUI;
        Assert.True(ui.gameObject.activeSelf && ui.GetIsSketchVisible() && ui.sketchImage.sprite == sketch);
        UIManager.Instance.HideSketchUI();
        Assert.True(ui.GetIsSketchHiddenOrClosed() && !ui.gameObject.activeSelf);
    }

    [Fact]
    public void ArrowsAndAgeIconHideWhileAGameLoads()
    {
        DemoScene.Start();
        var arrows = GUIManager.Instance.Arrows;
        Assert.True(arrows.activeSelf && UIManager.Instance.ageSwitchObject.activeSelf);
        // While isLoadingGame is set, the arrows and the age icon are hidden within a frame; the
        // arrows return a frame after it clears.
        ZENDATRAGameManager.Instance.isLoadingGame = true;
        DemoScene.Step(1);
        Assert.False(arrows.activeSelf || UIManager.Instance.ageSwitchObject.activeSelf);
        ZENDATRAGameManager.Instance.isLoadingGame = false;
        DemoScene.Step(1);
        Assert.True(arrows.activeSelf);
    }

    [Fact]
    public void FatherLetterPagesForwardAndBack()
    {
        DemoScene.Start();
        AudioController.AddItem("Paper", "UI");
        // The <page> markers split the text into three pages. The third NextPage stays on page 3,
        // giving 1/3, 2/3, 3/3, 3/3, 2/3, and pageToDisplay follows the page number.
        Loc("FatherLetterLoc", "Dear son,<page>the city<page>remembers.");
        var letter = UIManager.Instance.fatherLetter;
        letter.ShowPagedTextUI("", "Paper", "", "Paper", "");
        DemoScene.Step(1);
        var pages = new List<string> { letter.pageNumbersBox.text };
        foreach (var next in new[] { true, true, true, false })
        {
            if (next) letter.NextPage(); else letter.PreviousPage();
            pages.Add(letter.pageNumbersBox.text + "@" + letter.textBox.pageToDisplay);
        }
        Assert.Equal(new[] { "1/3", "2/3@2", "3/3@3", "3/3@3", "2/3@2" }, pages);
        Assert.Equal(3, AudioController.PlayingAudioObjects.Count(a => a.audioID == "Paper"));
        letter.HidePagedTextUI();
        Assert.False(letter.gameObject.activeSelf);
    }

    [Fact]
    public void BalloonShowsTheEraSpriteAndHides()
    {
        DemoScene.Start();
        // The prototype is a canvas root whose Image child holds the Balloon and four DOTween
        // animations for its in and out moves and scales.
        GlobalGameSettings.Instance.balloonPrototype = EngineHost.Prefab("Balloon", root =>
        {
            root.AddComponent<Canvas>();
            var go = DemoScene.Child(root, "Image");
            go.AddComponent<Image>();
            var b = go.AddComponent<Balloon>();
            DOTweenAnimation Tween() => go.AddComponent<DOTweenAnimation>();
            (b.tweenInMove, b.tweenInScale, b.tweenOutMove, b.tweenOutScale) = (Tween(), Tween(), Tween(), Tween());
        });
        var player = MainCharacter.Instance.transform;
        var balloon = Balloon.InstantiateBalloonOn(player);
        var image = balloon.GetComponent<Image>();
        Assert.True(balloon.transform.parent.parent == player && !image.enabled);
        Sprite present = new Sprite(), old = new Sprite();
        // In the other era Show uses the old sprite; toggling back while visible swaps in the
        // present one. Hide plays the out tweens, and HideImmediately disables the image.
        AgeManager.ToggleAgeStatic();
        balloon.Show(present, old);
        Assert.True(image.sprite == old && image.enabled && balloon.tweenInMove.tween.IsPlaying() && balloon.tweenInScale.tween.IsPlaying());
        AgeManager.ToggleAgeStatic();
        Assert.Same(present, image.sprite);
        balloon.Hide();
        Assert.True(balloon.tweenOutMove.tween.IsPlaying() && balloon.tweenOutScale.tween.IsPlaying() && !balloon.balloonVisible);
        balloon.HideImmediately();
        Assert.False(image.enabled);
    }

    [Fact]
    public void EgyptSculptureStepsThroughItsSprites()
    {
        DemoScene.Start();
        var go = new GameObject("Sculpture");
        // Inactive while the list is filled, so the sculpture shows the first sprite when it
        // starts; NextSprite moves to the second.
        go.SetActive(false);
        var renderer = go.AddComponent<SpriteRenderer>();
        var sculpture = go.AddComponent<EgyptSculpture>();
        Sprite whole = new Sprite(), cracked = new Sprite();
        sculpture.spriteList.AddRange(new[] { whole, cracked });
        go.SetActive(true);
        Assert.Same(whole, renderer.sprite);
        sculpture.NextSprite();
        Assert.Same(cracked, renderer.sprite);
    }

    class AreaListener : MonoBehaviour
    {
        public string heard = "";
        /// <summary>
        /// The string records the order and count of the enter and exit messages.
        /// </summary>
        void OnTriggerEnter(AreaActionTrigger t) { heard += "in "; }
        void OnTriggerExit(AreaActionTrigger t) { heard += "out"; }
    }

    [Fact]
    public void AreaActionTriggerSendsEnterAndExitOnceAsThePlayerWalksThrough()
    {
        DemoScene.Start();
        var area = new GameObject("Area");
        area.SetActive(false);
        var box = DemoScene.Child(area, "Box");
        box.transform.position = new Vector3(4f, 0f, 0f);
        var renderer = box.AddComponent<SpriteRenderer>();
        var listener = box.AddComponent<AreaListener>();
        area.AddComponent<AreaActionTrigger>();
        area.SetActive(true);
        var player = MainCharacter.Instance.transform;
        player.GetComponent<InputManager>().PrimaryMovement = new Vector2(1f, 0f);
        // The player walks right from x = 2 through the box at x = 4 until it passes x = 6, capped
        // at 120 frames. It must cause one enter, then one exit, and the box renderer ends up
        // disabled.
        for (int i = 0; i < 120 && player.position.x < 6f; i++) DemoScene.Step(1);
        Assert.True(listener.heard == "in out" && !renderer.enabled);
    }

    [Fact]
    public void FPSCounterShowsTheFrameRate()
    {
        DemoScene.Start();
        var text = new GameObject("FPS").AddComponent<TextMeshProUGUI>();
        text.gameObject.AddComponent<FPSCounterTMPro>();
        DemoScene.Step(40);
        Assert.Equal("FPS: 60.00", text.text);
    }

    [Fact]
    public void VersionLabelShowsThenGoes()
    {
        DemoScene.Start();
        var version = new GameObject("Version").AddComponent<VersionNumber>();
        // With one second set, the label is drawn on the first frame. After 71 frames the
        // component is destroyed, so Unity's == null holds and no label remains.
        version.seconds = 1f;
        DemoScene.Step(1);
        Assert.Equal("v" + typeof(VersionNumber).Assembly.GetName().Version, EngineHost.GuiLabels.Single().text);
        DemoScene.Step(70);
        Assert.True(version == null && EngineHost.GuiLabels.Count == 0);
    }
}
