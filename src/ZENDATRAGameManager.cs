using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;

/// <summary>
/// Lives on the persistent GlobalGameManagers and runs scene changes: the age, camera, music and
/// scene managers are told the scene is unloading, the destination loads, then the three persistent
/// managers are told it has loaded. The change is over when the new scene fades in.
/// </summary>
public class ZENDATRAGameManager : PersistentSingleton<ZENDATRAGameManager>
{
    /// <summary>
    /// The scene list of the last game manager that woke, for pickers when none is in the scene.
    /// </summary>
    public static List<string> gameScenesStatic = new List<string>();

    public List<string> gameScenes = new List<string>();

    [HideInInspector]
    public bool isLoadingGame;
    [HideInInspector]
    public bool isChangingScene;
    [HideInInspector]
    public SceneChangeInfo pendingSceneChangeInfo;

    protected override void Awake()
    {
        base.Awake();
        if (_instance == this)
        {
            gameScenesStatic = new List<string>(gameScenes);
        }
    }

    public virtual void ChangeScene(SceneChangeInfo sceneChangeInfo)
    {
        ZENDATRALog.Log("Changing scene to " + sceneChangeInfo.destinationScene);
        pendingSceneChangeInfo = sceneChangeInfo;
        isChangingScene = true;

        AgeManager.Instance.OnSceneUnloading(sceneChangeInfo);
        ZENDATRACameraManager.Instance.OnSceneUnloading(sceneChangeInfo);
        ZENDATRAMusicManager.Instance.OnSceneUnloading(sceneChangeInfo);
        ZENDATRASceneManager.Instance.OnSceneUnloading();

        SceneManager.LoadScene(sceneChangeInfo.destinationScene);
        StartCoroutine(NotifyNewSceneLoadedCo(sceneChangeInfo));
    }

    /// <summary>
    /// The scene loads at the end of the frame it is asked in; one frame later its objects have
    /// started.
    /// </summary>
    protected virtual IEnumerator NotifyNewSceneLoadedCo(SceneChangeInfo sceneChangeInfo)
    {
        yield return null;

        AgeManager.Instance.OnNewSceneLoaded(sceneChangeInfo);
        ZENDATRACameraManager.Instance.OnNewSceneLoaded(sceneChangeInfo);
        ZENDATRAMusicManager.Instance.OnNewSceneLoaded(sceneChangeInfo);
    }

    public virtual void OnSceneFadingIn()
    {
        isChangingScene = false;
        pendingSceneChangeInfo = null;
    }
}
