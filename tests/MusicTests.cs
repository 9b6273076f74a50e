/*
 * Checks the music manager and audio controller in a demo scene. Each test starts the scene, may
 * change to a new scene with a chosen theme through ChangeTo, advances frames and checks which
 * tracks play and the volumes of the MusicPresent and MusicAlternate categories. Era switches go
 * through the scene's AgeSwitchMethodContainer. The FPS test in UITests expects 60.00, so Step(60)
 * is one second. Print writes the time, both volumes, the theme key and the playing IDs to the
 * test output.
 */
using System.Linq;
using AudioToolKit;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class MusicTests
{
    readonly ITestOutputHelper output;
    public MusicTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>Records whether the solo track was playing when its trigger came.</summary>
    class HeardMusic : ActionBehaviour
    {
        /// <summary>
        /// Stays null until the action fires, so null afterwards means the trigger never ran;
        /// otherwise it records whether SoloTrack was playing at that moment.
        /// </summary>
        public bool? heard;
        protected override void DoActionEffect(Object obj) { heard = AudioController.IsPlaying("SoloTrack"); }
    }

    static float Volume(string category) { return AudioController.GetCategory(category).Volume; }

    void Print(string what)
    {
        output.WriteLine("{0} t={1:F2} present={2:F3} alternate={3:F3} theme={4} playing=[{5}]", what, Time.time, Volume("MusicPresent"), Volume("MusicAlternate"),
            ZENDATRAMusicManager.Instance.currentMusicTheme?.key, string.Join(",", AudioController.PlayingAudioObjects.Select(a => a.audioID)));
    }

    static void Switch() { Object.FindObjectOfType<AgeSwitchMethodContainer>().AgeSwitch(); }

    /// <summary>Changes scene, through the game manager, to a street whose music theme is the given one.</summary>
    static void ChangeTo(string theme, bool egypt = false, System.Action extra = null)
    {
        // Adds the single-track Solo theme and its SoloTrack item on every call, so any test can
        // pass "Solo" as the theme.
        GlobalGameSettings.Instance.musicThemes.Add(new MusicTheme { key = "Solo", musicPresent = "SoloTrack", isSingleTrackTheme = true });
        AudioController.AddItem("SoloTrack", "MusicPresent");
        // The builder runs when Next loads: it builds the demo content, overrides the theme name
        // and then runs extra, which lets callers add objects to the new scene.
        EngineHost.RegisterScene("Next", () =>
        {
            DemoScene.Build();
            Object.FindObjectOfType<ZENDATRASceneManager>().musicThemeName = theme;
            extra?.Invoke();
        });
        // egypt only sets forceAge; destinationAge is always Egypt, so the era is forced only when
        // the flag is true.
        ZENDATRAGameManager.Instance.ChangeScene(new SceneChangeInfo { destinationScene = "Next", forceAge = egypt, destinationAge = Ages.Egypt });
        DemoScene.Step(2);
    }

    [Fact]
    public void PresentEraPlaysTheThemesPresentTrackAloneAudible()
    {
        DemoScene.Start();
        Print("start");
        Assert.Equal("Street", ZENDATRAMusicManager.Instance.currentMusicTheme.key);
        // Both layers of the Street theme play from the start, one track per category; only the
        // volumes decide which one is heard.
        Assert.Equal("StreetPresent", AudioController.GetPlayingAudioObjectsInCategory("MusicPresent", false).Single().audioID);
        Assert.Equal("StreetEgypt", AudioController.GetPlayingAudioObjectsInCategory("MusicAlternate", false).Single().audioID);
        Assert.Equal(1f, Volume("MusicPresent"));
        Assert.Equal(0f, Volume("MusicAlternate"));
    }

    [Fact]
    public void SwitchToEgyptAfterTheFirstSecondCrossfadesOverFourSeconds()
    {
        DemoScene.Start();
        ChangeTo("Street");
        // Sixty frames is one second, past the start-of-level grace time checked next, so the
        // switch is allowed to crossfade.
        DemoScene.Step(60);
        Print("after 1 s");
        Assert.True(ZENDATRAMusicManager.Instance.startLevelAgeChangeGraceTimePassed);
        Switch();
        // 120 frames is 2 s, half of a 4 s fade, so both volumes sit near 0.5.
        DemoScene.Step(120);
        Print("2 s into the fade");
        Assert.InRange(Volume("MusicPresent"), 0.45f, 0.55f);
        Assert.InRange(Volume("MusicAlternate"), 0.45f, 0.55f);
        // This brings the total since the switch to 245 frames, about 4.08 s, just past the end of
        // the fade.
        DemoScene.Step(125);
        Print("fade over");
        Assert.Equal(0f, Volume("MusicPresent"));
        Assert.Equal(1f, Volume("MusicAlternate"));
    }

    [Fact]
    public void SceneStartingInEgyptSnapsThenFadesPresentUpAndAlternateDown()
    {
        DemoScene.Start();
        // Starting in Egypt sets the volumes to 0 and 1 at once with no fade; the later switch
        // fades back the other way over the same 4 s.
        ChangeTo("Street", egypt: true);
        Print("scene start in Egypt");
        Assert.Equal(0f, Volume("MusicPresent"));
        Assert.Equal(1f, Volume("MusicAlternate"));
        DemoScene.Step(60);
        Switch();
        DemoScene.Step(120);
        Print("2 s into the fade");
        Assert.InRange(Volume("MusicPresent"), 0.45f, 0.55f);
        DemoScene.Step(125);
        Print("fade over");
        Assert.Equal(1f, Volume("MusicPresent"));
        Assert.Equal(0f, Volume("MusicAlternate"));
    }

    [Fact]
    public void SingleTrackThemeKeepsOnlyItsPresentTrackAudibleInEveryEra()
    {
        DemoScene.Start();
        ChangeTo("Solo");
        // After 300 frames (5 s, longer than the fade), the switch on a single-track theme has
        // started no alternate track, and the present volume stays at 1.
        Switch();
        DemoScene.Step(300);
        Print("single track, Egypt");
        Assert.Equal("SoloTrack", AudioController.GetPlayingAudioObjectsInCategory("MusicPresent", false).Single().audioID);
        Assert.Empty(AudioController.GetPlayingAudioObjectsInCategory("MusicAlternate", false));
        Assert.Equal(1f, Volume("MusicPresent"));
        Assert.Equal(0f, Volume("MusicAlternate"));
        Assert.True(ZENDATRAMusicManager.Instance.IsMusicThemePlaying(ZENDATRAMusicManager.Instance.currentMusicTheme));
    }

    [Fact]
    public void UnknownThemeFallsBackToTheNoneThemeWhichStopsTheMusic()
    {
        DemoScene.Start();
        ChangeTo("NoSuchTheme");
        Print("unknown theme");
        Assert.Equal("None", ZENDATRAMusicManager.Instance.currentMusicTheme.key);
        Assert.Empty(AudioController.GetPlayingAudioObjectsInCategory("MusicPresent", false));
        Assert.Empty(AudioController.GetPlayingAudioObjectsInCategory("MusicAlternate", false));
    }

    [Fact]
    public void AgeSwitchStartsTheNewLayersAmbienceAndStopsTheOther()
    {
        DemoScene.Start();
        Assert.True(AudioController.IsPlaying("AmbienceStreet"));
        Switch();
        Print("Egypt");
        Assert.True(AudioController.IsPlaying("AmbienceEgypt"));
        Assert.False(AudioController.IsPlaying("AmbienceStreet"));
    }

    [Fact]
    public void ListedSoundsStopWhenANewSceneLoadsAndTheSameThemePlaysOn()
    {
        DemoScene.Start();
        AudioController.AddItem("Jingle", "Sfx");
        ZENDATRAMusicManager.Instance.onNewSceneFadeOutSoundNames.Add("Jingle");
        // Holds the playing StreetPresent object so the final check proves by reference that the
        // same instance keeps playing across the scene change.
        var music = AudioController.PlayingAudioObjects.First(a => a.audioID == "StreetPresent");
        AudioController.Play("Jingle");
        ChangeTo("Street");
        Print("new scene");
        Assert.False(AudioController.IsPlaying("Jingle"));
        Assert.Contains(music, AudioController.PlayingAudioObjects);
    }

    [Fact]
    public void StopAllInCategoryButOneKeepsThatTrackAndAThemeNeedsBothTracks()
    {
        DemoScene.Start();
        AudioController.AddItem("Other", "MusicPresent");
        AudioController.Play("Other");
        var theme = ZENDATRAMusicManager.Instance.currentMusicTheme;
        // Keeping StreetPresent stops Other while the theme still counts as playing; keeping only
        // Other in MusicAlternate stops StreetEgypt, and the theme then no longer counts.
        ZENDATRAMusicManager.StopAllInCategoryButOne("MusicPresent", "StreetPresent");
        Assert.False(AudioController.IsPlaying("Other"));
        Assert.True(ZENDATRAMusicManager.Instance.IsMusicThemePlaying(theme));
        ZENDATRAMusicManager.StopAllInCategoryButOne("MusicAlternate", "Other");
        Assert.False(ZENDATRAMusicManager.Instance.IsMusicThemePlaying(theme));
    }

    [Fact]
    public void ActionsHearTheBroadcastsBeforeAndAfterTheSceneMusicStarts()
    {
        DemoScene.Start();
        HeardMusic before = null, after = null, onUse = null;
        // The actions are made inside the scene builder, before the music starts, so Before sees
        // SoloTrack silent and After sees it playing; OnUse keeps its default trigger and never
        // fires.
        ChangeTo("Solo", extra: () =>
        {
            before = DemoScene.Add<HeardMusic>(new GameObject("Actions"), "Before");
            before.triggerType = TriggerTypes.BeforeSceneStartMusicThemePlay;
            after = DemoScene.Add<HeardMusic>(before.transform.parent.gameObject, "After");
            after.triggerType = TriggerTypes.AfterSceneStartMusicThemePlay;
            onUse = DemoScene.Add<HeardMusic>(before.transform.parent.gameObject, "OnUse");
        });
        output.WriteLine("before={0} after={1} onUse={2}", before.heard, after.heard, onUse.heard);
        Assert.False(before.heard);
        Assert.True(after.heard);
        Assert.Null(onUse.heard);
    }

    [Fact]
    public void AutoStartPlayListPlaysTheFirstPlaylist()
    {
        DemoScene.Start();
        AudioController.AddItem("Song1", "Music");
        AudioController.AddItem("Song2", "Music");
        AudioController.AddPlaylist("Radio", "Song1", "Song2");
        AudioController.AddPlaylist("Other", "Song2");
        // Only the first playlist, Radio, starts, and at its first item, so Song1 plays and Song2
        // does not.
        new GameObject("Radio").AddComponent<AutoStartPlayList>();
        DemoScene.Step(1);
        Print("playlist");
        Assert.True(AudioController.IsPlaying("Song1"));
        Assert.False(AudioController.IsPlaying("Song2"));
    }
}
