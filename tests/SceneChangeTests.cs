/*
 * Covers level start-up: choice of spawn point, the global managers that a DebugSpawnPoint brings,
 * camera locking and bounds, the scene's orthographic size and the fade at player start. Most
 * tests use the demo scene, whose debug spawn point is at x = 2 and whose ortho size is 3. The
 * scene-change test also registers Harbour, built by BuildHarbour without globals of its own, and
 * checks that spawn, era, facing and camera follow the SceneChangeInfo. Fade reads the fader image
 * alpha; Logged searches the captured log messages.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SceneChangeTests
{
    const string Harbour = "Harbour";

    /// <summary>A second level with no globals of its own: scene manager, era roots, spawn point Pier and player.</summary>
    static void BuildHarbour()
    {
        var sceneManager = new GameObject("SceneManager").AddComponent<ZENDATRASceneManager>();
        sceneManager.musicThemeName = "Street";
        // The offset (0, 0.5) and ortho size 4 are the values the scene-change test later finds on
        // the camera.
        sceneManager.cameraSceneOffset = new Vector2(0f, 0.5f);
        DemoScene.Set(sceneManager, "cameraSceneOrthoSize", 4f);
        new GameObject("PresentAgeLayer").AddComponent<AgeLayerManager>().age = Ages.Present;
        new GameObject("AlternateAgeLayer").AddComponent<AgeLayerManager>().age = Ages.Egypt;
        var pier = new GameObject("Pier");
        pier.transform.position = new Vector3(20f, 1f, 0f);
        pier.AddComponent<SpawnPoint>();
        var player = new GameObject("Player");
        // Same inactive-then-activate order as a saved scene, so MainCharacter starts up with all
        // the Corgi components present.
        player.SetActive(false);
        player.AddComponent<Character>().CharacterType = Character.CharacterTypes.Player;
        player.AddComponent<InputManager>();
        player.AddComponent<CorgiController>();
        player.AddComponent<CharacterHorizontalMovementForcedTowardsX>();
        DemoScene.Child(player, "Model").AddComponent<Animator>();
        player.AddComponent<MainCharacter>();
        player.SetActive(true);
    }

    static ZENDATRACameraManager Cam => ZENDATRACameraManager.Instance;
    static float Fade() => GUIManager.Instance.Fader.GetComponent<Image>().color.a;
    static bool Logged(string text) => EngineHost.Logs.Any(l => l.message.Contains(text));

    [Fact]
    public void SceneStartedOnItsOwnSpawnsAtItsDebugSpawnPointWithTheGlobalsOnce()
    {
        DemoScene.Start();
        Assert.Equal(new Vector3(2f, 0f, 0f), Object.FindObjectOfType<MainCharacter>().transform.position);
        Assert.Single(Object.FindObjectsOfType<ZENDATRAGameManager>());
        Assert.Single(Object.FindObjectsOfType<GUIManager>());
        Assert.Same(Camera.main, Cam.cachedCamera);
        Assert.Equal(3f, Camera.main.orthographicSize);
    }

    [Fact]
    public void SpawnFallsBackToTheDebugSpawnPointThenTheFirstSpawnPointThenNone()
    {
        DemoScene.Start();
        var player = Object.FindObjectOfType<MainCharacter>().transform;
        var sceneManager = ZENDATRASceneManager.Instance;
        // Start is called by hand during a change whose destination name matches nothing. Each
        // stage removes the last fallback: the debug spawn point at x 2, then the first
        // SpawnPoint, Gate, at x 5, then none, which leaves the player at x 9.
        ZENDATRAGameManager.Instance.isChangingScene = true;
        ZENDATRAGameManager.Instance.pendingSceneChangeInfo = new SceneChangeInfo { destinationObjectName = "Nowhere" };
        player.position = new Vector3(9f, 0f, 0f);
        sceneManager.Start();
        Assert.Equal(2f, player.position.x);
        Assert.True(Logged("Couldn't find a named spawnpoint"));

        // DestroyImmediate is used because Destroy takes effect only at the end of the frame, and
        // the next Start would still find the object.
        Object.DestroyImmediate(Object.FindObjectOfType<DebugSpawnPoint>().gameObject);
        var gate = new GameObject("Gate");
        gate.transform.position = new Vector3(5f, 0f, 0f);
        gate.AddComponent<SpawnPoint>();
        sceneManager.Start();
        Assert.Equal(5f, player.position.x);
        Assert.True(Logged("CRITICAL: no desired SpawnPoint"));

        Object.DestroyImmediate(gate);
        player.position = new Vector3(9f, 0f, 0f);
        sceneManager.Start();
        Assert.Equal(9f, player.position.x);
        Assert.True(Logged("CRITICAL: no spawn points available!"));
    }

    [Fact]
    public void PlayerStartFadesInThreeFramesLaterAndEndsTheSceneChange()
    {
        DemoScene.Start();
        DemoScene.Step(60);
        var gameManager = ZENDATRAGameManager.Instance;
        gameManager.isChangingScene = true;
        gameManager.pendingSceneChangeInfo = new SceneChangeInfo();
        GUIManager.Instance.Fader.GetComponent<Image>().color = Color.black;
        // The change stays open for two frames and ends on the third, clearing the pending info.
        // The fader is near half alpha 30 frames later and clear 31 after that, a fade of about
        // one second.
        ZENDATRASceneManager.Instance.OnPlayerStart(Object.FindObjectOfType<MainCharacter>());
        DemoScene.Step(2);
        Assert.True(gameManager.isChangingScene);
        DemoScene.Step(1);
        Assert.False(gameManager.isChangingScene);
        Assert.Null(gameManager.pendingSceneChangeInfo);
        DemoScene.Step(30);
        Assert.InRange(Fade(), 0.45f, 0.55f);
        DemoScene.Step(31);
        Assert.Equal(0f, Fade());
    }

    [Fact]
    public void SceneOrthoSizeSetsTheCameraIsReadBackFromItResetsAndIsApplied()
    {
        DemoScene.Start();
        var sceneManager = ZENDATRASceneManager.Instance;
        // The setter writes through to the camera, and GetOrthoValueFromCamera copies it back.
        // OnReset restores 3 and a zero offset, and ApplyCameraSceneOrthoSize pushes the stored
        // size again.
        sceneManager.CameraSceneOrthoSize = 5f;
        Assert.Equal(5f, Camera.main.orthographicSize);
        Camera.main.orthographicSize = 6f;
        sceneManager.GetOrthoValueFromCamera();
        Assert.Equal(6f, sceneManager.CameraSceneOrthoSize);
        sceneManager.cameraSceneOffset = Vector2.one;
        sceneManager.OnReset();
        Assert.Equal(3f, sceneManager.CameraSceneOrthoSize);
        Assert.Equal(Vector2.zero, sceneManager.cameraSceneOffset);
        sceneManager.ApplyCameraSceneOrthoSize();
        Assert.Equal(3f, Camera.main.orthographicSize);
    }

    [Fact]
    public void SceneChangeSpawnsAtTheDestinationInTheForcedEraAndRelocksTheCamera()
    {
        DemoScene.Start();
        EngineHost.RegisterScene(Harbour, BuildHarbour);
        var music = ZENDATRAMusicManager.Instance;
        music.startLevelAgeChangeGraceTimePassed = true;
        ZENDATRAGameManager.Instance.ChangeScene(new SceneChangeInfo { destinationScene = Harbour, destinationObjectName = "Pier",
            forceAge = true, destinationAge = Ages.Egypt, forceFacing = true, destinationFacing = Character.FacingDirections.Left });
        // Before any frame has run, the grace flag is cleared, the camera targets are emptied, the
        // camera is parked at (0, 0, -10) and unlocked, and the fader is opaque.
        Assert.False(music.startLevelAgeChangeGraceTimePassed);
        Assert.Empty(Cam.cachedProCamera.CameraTargets);
        Assert.Equal(new Vector3(0f, 0f, -10f), Cam.transform.position);
        Assert.False(Cam.hasLockedOnPlayer);
        Assert.Equal(1f, Fade());

        // Frame 1 spawns the player at Pier (20, 1), facing left, in Egypt, at ortho size 4. The
        // camera locks on frame 3 at (20, 2.5). After 68 frames the grace time has passed, the
        // change has ended, the fade is clear and no exception has been logged.
        DemoScene.Step(1);
        var player = Object.FindObjectOfType<MainCharacter>();
        Assert.Equal(new Vector3(20f, 1f, 0f), player.transform.position);
        Assert.False(player.GetComponent<Character>().IsFacingRight);
        Assert.Equal(Ages.Egypt, AgeManager.Instance.CurrentAge);
        Assert.Equal(4f, Camera.main.orthographicSize);
        DemoScene.Step(1);
        Assert.False(Cam.hasLockedOnPlayer);
        DemoScene.Step(1);
        Assert.True(Cam.hasLockedOnPlayer);
        Assert.Equal(new Vector2(20f, 2.5f), (Vector2)Cam.transform.position);
        Assert.True(Cam.transform.position.z < 0f);
        DemoScene.Step(65);
        Assert.True(music.startLevelAgeChangeGraceTimePassed);
        Assert.False(ZENDATRAGameManager.Instance.isChangingScene);
        Assert.Equal(0f, Fade());
        Assert.DoesNotContain(EngineHost.Logs, l => l.type == LogType.Exception);
    }

    [Fact]
    public void DebugSpawnPointInstantiatesTheGlobalsOnlyWhenMissingAndDestroysThem()
    {
        DemoScene.Start();
        // A second DebugSpawnPoint leaves a single GUIManager. After DestroyGlobalGameObjects
        // removes the clones, a third one creates them again.
        new GameObject("Debug2").AddComponent<DebugSpawnPoint>();
        Assert.Single(Object.FindObjectsOfType<GUIManager>());
        Object.FindObjectOfType<DebugSpawnPoint>().DestroyGlobalGameObjects();
        Assert.Null(GameObject.Find("/GlobalGameManagers(Clone)"));
        Assert.Empty(Object.FindObjectsOfType<GUIManager>());
        new GameObject("Debug3").AddComponent<DebugSpawnPoint>();
        Assert.NotNull(GameObject.Find("/GlobalUICamera(Clone)"));
        Assert.Single(Object.FindObjectsOfType<ZENDATRAGameManager>());
    }

    [Fact]
    public void CameraLockShiftsTheCrowdsUnderTheEraRoots()
    {
        DemoScene.Start();
        var crowd = DemoScene.Add<CrowdSystem>(AgeManager.Instance.presentRoot, "Crowd");
        var walker = DemoScene.Add<PoolableCrowdElement>(crowd.gameObject, "Walker");
        walker.enabled = false;
        DemoScene.Step(1);
        var player = Object.FindObjectOfType<MainCharacter>().transform;
        player.position = new Vector3(10f, 0f, 0f);
        // Locking on a player at (10, 0) puts the camera at (10, 1) and moves the crowd walker
        // under the present root to x = 8.
        Cam.LockOnMainCharacter(player);
        Assert.Equal(new Vector2(10f, 1f), (Vector2)Cam.transform.position);
        Assert.Equal(8f, walker.transform.position.x);
    }

    [Fact]
    public void CameraCachesTheViewBoundsEachFrame()
    {
        DemoScene.Start();
        Cam.MoveCameraInstantlyToPosition(new Vector3(10f, 0f, -10f));
        DemoScene.Step(1);
        // Ortho size 3 gives a half-height of 3 and, at 16:9, a half-width of 3 × 16 / 9 ≈ 5.333.
        // With 1 added on each side, the bounds around x = 10 are about 3.667 and 16.333.
        Assert.Equal(10f - 3f * 16f / 9f - 1f, Cam.cachedCameraXBoundLeft, 4);
        Assert.Equal(10f + 3f * 16f / 9f + 1f, Cam.cachedCameraXBoundRight, 4);
    }

    [Fact]
    public void PendingValidateRunsWhenTheSceneIsFullyLoaded()
    {
        DemoScene.Start();
        // Before the scene is fully loaded, OnValidatee leaves the size at 3 even after the camera
        // changes to 5; NotifySceneFullyLoaded then runs it, reading 5.
        Cam.OnValidatee();
        Camera.main.orthographicSize = 5f;
        Cam.OnValidatee();
        Assert.Equal(3f, ZENDATRASceneManager.Instance.CameraSceneOrthoSize);
        Cam.NotifySceneFullyLoaded();
        Assert.Equal(5f, ZENDATRASceneManager.Instance.CameraSceneOrthoSize);
    }

    [Fact]
    public void WaterFXGetsTheGlobalCameraThreeFramesAfterItIsEnabled()
    {
        DemoScene.Start();
        var water = new GameObject("Water").AddComponent<WaterFX>();
        water.gameObject.AddComponent<WaterFXAutoAssignGlobalCamera>();
        // WaterFX starts disabled, stays so for two frames and is enabled on the third with the
        // main camera as its target.
        Assert.False(water.enabled);
        DemoScene.Step(2);
        Assert.False(water.enabled);
        DemoScene.Step(1);
        Assert.True(water.enabled);
        Assert.Same(Camera.main, water.m_targetCamera);
    }
}
