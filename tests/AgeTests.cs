/*
 * Xunit tests run the age system in a built demo scene through EngineHost and DemoScene. Each test
 * resets or starts the scene and changes the age in one of three ways: pressing the switch,
 * setting AgeManager.Age, or invoking private debug buttons. It then steps frames and checks the
 * roots, ambient light, Lua variable, audio categories and listening components. Press, Button and
 * Attribute are the shared helpers, and Press always steps one frame before it asserts. The
 * assembly attribute runs tests one at a time because all of them read and write static singletons
 * such as AgeManager.Instance and RenderSettings.
 */
using System.Reflection;
using AudioToolKit;
using DG.Tweening;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AgeTests
{
    /// <summary>
    /// Records the last value it was asked to apply and reports success, so assertions can read
    /// whether valuePresent or valueAlternate reached it.
    /// </summary>
    public class NameAttribute : AlternateAgeAttribute<string>
    {
        public string applied;
        public override bool ApplyAgeAttribute(string v) { applied = v; return true; }
    }

    /// <summary>
    /// Expected ambient colours for the Present and Egypt ages; the toggle test compares
    /// RenderSettings.ambientLight against them exactly.
    /// </summary>
    static readonly Color PresentLight = new Color(1f, 0.95f, 0.9f), EgyptLight = new Color(1f, 0.8f, 0.5f);

    /// <summary>
    /// Switches the age through the first AgeSwitchMethodContainer in the scene, as the switch
    /// button does, then advances one frame and asserts the age. Callers pass the age each press
    /// should land on, so a run of calls checks a whole cycle step by step.
    /// </summary>
    static void Press(Ages expected)
    {
        Object.FindObjectOfType<AgeSwitchMethodContainer>().AgeSwitch();
        DemoScene.Step(1);
        Assert.Equal(expected, AgeManager.Instance.CurrentAge);
    }

    static void Button(object target, string name)
    {
        // Reaches private parameterless instance methods; a misspelled name makes GetMethod return
        // null and Invoke then throws NullReferenceException.
        target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
    }

    static NameAttribute Attribute()
    {
        // Both values are filled before any frame is stepped, so the attribute has P and A ready
        // for its first application.
        var attr = new GameObject("Attr").AddComponent<NameAttribute>();
        attr.valuePresent = "P";
        attr.valueAlternate = "A";
        return attr;
    }

    // -1: not set. A scene change's pending age wins over the scene manager's forced age, which wins over the stored one.
    [Theory]
    [InlineData(Ages.Egypt, null, -1, -1, Ages.Egypt)]
    [InlineData(Ages.Present, "PresentAgeLayer", -1, -1, Ages.Egypt)]
    [InlineData(Ages.Egypt, "AlternateAgeLayer", -1, -1, Ages.Present)]
    [InlineData(Ages.Present, null, (int)Ages.Egypt, -1, Ages.Egypt)]
    [InlineData(Ages.Present, "AlternateAgeLayer", (int)Ages.Egypt, -1, Ages.Present)]
    [InlineData(Ages.Present, null, (int)Ages.Egypt, (int)Ages.Present, Ages.Present)]
    [InlineData(Ages.Present, null, (int)Ages.Present, (int)Ages.Egypt, Ages.Egypt)]
    public void StartAgeIsResolvedFromStoredForcedAndPendingAges(Ages stored, string removedRoot, int forced, int pending, Ages expected)
    {
        // Each case builds a fresh scene whose callback edits state before the first frame.
        // Removing a root changes what GetAgeFromRootStates reports, forced maps to the scene
        // manager flags, and pending maps to a SceneChangeInfo. Example: row two keeps stored
        // Present but removes PresentAgeLayer and expects Egypt. Row five forces Egypt but removes
        // AlternateAgeLayer and expects Present, so a missing root outweighs both stored and
        // forced ages.
        EngineHost.Reset();
        DemoScene.RegisterGlobals();
        EngineHost.RegisterScene("Variant", () =>
        {
            DemoScene.Build();
            if (removedRoot != null) Object.DestroyImmediate(GameObject.Find(removedRoot));
            DemoScene.Set(AgeManager.Instance, "currentAge", stored);
            var sceneManager = Object.FindObjectOfType<ZENDATRASceneManager>();
            sceneManager.forceAgeChange = forced >= 0;
            // Max turns -1 into 0, so the cast always yields a defined enum value; in that case
            // forceAgeChange is false.
            sceneManager.forcedSceneStartAge = (Ages)System.Math.Max(forced, 0);
            if (pending >= 0)
                ZENDATRAGameManager.Instance.pendingSceneChangeInfo = new SceneChangeInfo { forceAge = true, destinationAge = (Ages)pending };
        });
        EngineHost.LoadScene("Variant");
        // Two frames pass before the manager's age and the age read back from root activity are
        // both compared to the expected one.
        DemoScene.Step(2);

        Assert.Equal(expected, AgeManager.Instance.CurrentAge);
        Assert.Equal(expected, AgeManager.GetAgeFromRootStates());
    }

    [Fact]
    public void ToggleShowsOneRootWithItsLightAndLuaAge()
    {
        DemoScene.Start();
        var ages = AgeManager.Instance;
        // Starting from Present, the first press lands on Egypt and the second returns to Present,
        // so each pass checks every effect for one age.
        foreach (var age in new[] { Ages.Egypt, Ages.Present })
        {
            Press(age);
            Assert.Equal(age == Ages.Present, ages.presentRoot.activeSelf);
            Assert.Equal(age == Ages.Egypt, ages.alternateRoot.activeSelf);
            Assert.Equal(age == Ages.Present ? PresentLight : EgyptLight, RenderSettings.ambientLight);
            Assert.Equal(age.ToString(), DialogueLua.GetVariable("CurrentAge").AsString);
            Assert.Equal(age, AgeManager.GetAgeFromRootStates());
        }
    }

    [Fact]
    public void ChronologicalAndReverseModesWalkTheirCycles()
    {
        DemoScene.Start();
        // Chronological mode walks Egypt, Pompeii, Bourbon and back to Present in four presses;
        // reverse mode then walks the same ring backwards from Present.
        AgeManager.Instance.ageSwitchMode = AgeSwitchMode.Chronological;
        foreach (var age in new[] { Ages.Egypt, Ages.Pompeii, Ages.Bourbon, Ages.Present })
            Press(age);
        AgeManager.Instance.ageSwitchMode = AgeSwitchMode.ReverseChronological;
        foreach (var age in new[] { Ages.Bourbon, Ages.Pompeii, Ages.Egypt, Ages.Present })
            Press(age);
    }

    [Fact]
    public void AgeSwitchIsIgnoredWhileAGameLoads()
    {
        DemoScene.Start();
        // With isLoadingGame set, the press must leave the age at Present.
        ZENDATRAGameManager.Instance.isLoadingGame = true;
        Press(Ages.Present);
    }

    [Fact]
    public void AgeChangeReachesBehavioursActionsBalloonsAndMusic()
    {
        DemoScene.Start();
        var attr = Attribute();
        // Fires on age change with its availability left at default, and the test expects
        // canSwitchAge to be false after the press.
        var action = new GameObject("Action").AddComponent<OnUseSetAgeSwitchAvailability>();
        action.triggerType = TriggerTypes.OnAgeChange;
        var balloonObject = new GameObject("Balloon");
        balloonObject.AddComponent<Canvas>();
        balloonObject.AddComponent<Image>();
        var balloon = balloonObject.AddComponent<Balloon>();
        balloon.tweenInMove = balloon.tweenInScale = balloonObject.AddComponent<DOTweenAnimation>();
        Sprite present = new Sprite(), egypt = new Sprite();
        // The balloon gets the present and Egypt sprites, and after switching to Egypt it must
        // show the second one.
        balloon.Show(present, egypt);

        Press(Ages.Egypt);
        Assert.Equal("A", attr.applied);
        Assert.False(AgeManager.Instance.canSwitchAge);
        Assert.Same(egypt, balloon.BalloonSprite);
        // The music crossfade must be complete within the single frame Press steps.
        Assert.Equal(1f, AudioController.GetCategory("MusicAlternate").Volume);
        Assert.Equal(0f, AudioController.GetCategory("MusicPresent").Volume);
    }

    [Fact]
    public void CrowdsStandWhileThePresentShowsAndWalkInThePast()
    {
        DemoScene.Start();
        var walkers = new CrowdWalker[2];
        var roots = new[] { AgeManager.Instance.presentRoot, AgeManager.Instance.alternateRoot };
        // One walker goes under each age root, parented and configured while inactive and
        // activated last.
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Walker");
            go.SetActive(false);
            go.transform.SetParent(roots[i].transform, false);
            walkers[i] = go.AddComponent<CrowdWalker>();
            walkers[i].aspect = go;
            walkers[i].baseWalkingSpeed = 1f;
            go.SetActive(true);
        }

        // Sets the age directly; the walker under the present root must not move while Present
        // shows, and the one under the alternate root must move once Egypt shows.
        AgeManager.Age = Ages.Present;
        DemoScene.Step(10);
        Assert.Equal(0f, walkers[0].transform.position.x);
        AgeManager.Age = Ages.Egypt;
        DemoScene.Step(10);
        Assert.NotEqual(0f, walkers[1].transform.position.x);
    }

    [Fact]
    public void AlternateAgeAttributeAppliesOnStartEnableAndAgeChange()
    {
        DemoScene.Start();
        var attr = Attribute();
        // An unconfigured generic attribute is added as well, and NameAttribute must still receive
        // P.
        new GameObject("Unset").AddComponent<AlternateAgeAttribute<Sprite>>();
        DemoScene.Step(2);
        Assert.Equal("P", attr.applied);

        AgeManager.Age = Ages.Egypt;
        Assert.Equal("A", attr.applied);

        // While inactive, the object misses the change to Present and keeps A; re-enabling it
        // applies the current age.
        attr.gameObject.SetActive(false);
        AgeManager.Age = Ages.Present;
        Assert.Equal("A", attr.applied);
        attr.gameObject.SetActive(true);
        Assert.Equal("P", attr.applied);
    }

    [Fact]
    public void IconShowsOnlyWhileSwitchingIsAllowed()
    {
        EngineHost.Reset();
        DemoScene.RegisterGlobals();
        // The scene manager forces switching off, so after startup both canSwitchAge and the UI
        // icon must be off.
        EngineHost.RegisterScene("Locked", () =>
        {
            DemoScene.Build();
            var sceneManager = Object.FindObjectOfType<ZENDATRASceneManager>();
            sceneManager.forceSwitchAgeAvailability = true;
            sceneManager.isAgeSwitchAvailable = false;
        });
        EngineHost.LoadScene("Locked");
        DemoScene.Step(2);
        Assert.False(AgeManager.Instance.canSwitchAge);
        Assert.False(UIManager.Instance.ageSwitchObject.activeSelf);

        var unlock = new GameObject("Unlock").AddComponent<OnUseSetAgeSwitchAvailability>();
        unlock.ageSwitchAvailability = true;
        // OnUse receives the object's own transform, and one frame later the icon must show.
        unlock.gameObject.SendMessage("OnUse", unlock.transform);
        DemoScene.Step(1);
        Assert.True(UIManager.Instance.ageSwitchObject.activeSelf);
    }

    [Fact]
    public void DebugButtonsSwitchAgesAndShowAllLayers()
    {
        DemoScene.Start();
        var ages = AgeManager.Instance;
        // The quick-switch debug methods sit on different components and change the age
        // immediately, with no frame step.
        Button(new GameObject("Buttons").AddComponent<DebugChangeAgeButtons>(), "QuickSwitchToEgypt");
        Assert.Equal(Ages.Egypt, ages.CurrentAge);
        Assert.True(ages.alternateRoot.activeSelf);

        Button(Object.FindObjectOfType<DebugSpawnPoint>(), "QuickSwitchToPresent");
        Assert.Equal(Ages.Present, ages.CurrentAge);
        Assert.False(ages.alternateRoot.activeSelf);

        // Called on an attribute component, this must turn both roots on at once.
        Button(Attribute(), "MakeAllLayersVisible");
        Assert.True(ages.presentRoot.activeSelf && ages.alternateRoot.activeSelf);
    }

    [Fact]
    public void EditorAgeInASceneWithoutManagersUsesATemporaryOneThatIsDestroyed()
    {
        EngineHost.Reset();
        // No globals are registered, so the bare scene holds only two AgeLayerManager roots and no
        // AgeManager.
        EngineHost.RegisterScene("Bare", () =>
        {
            new GameObject("PresentAgeLayer").AddComponent<AgeLayerManager>();
            var egypt = new GameObject("AlternateAgeLayer");
            egypt.SetActive(false);
            egypt.AddComponent<AgeLayerManager>().age = Ages.Egypt;
        });
        EngineHost.LoadScene("Bare");

        // GameObject.Find returns only active objects, so the null shows that setting EditorAge
        // deactivated the present root through a temporary manager.
        AgeManager.EditorAge = Ages.Egypt;
        Assert.True(AgeManager.Instance.isTemporary);
        Assert.Equal(Ages.Egypt, AgeManager.GetAgeFromRootStates());
        Assert.Null(GameObject.Find("PresentAgeLayer"));

        // No AgeManager of any kind may remain afterwards.
        AgeManager.DestroyTemporaryAgeManagers();
        Assert.Empty(Object.FindObjectsOfType<AgeManager>());
    }
}
