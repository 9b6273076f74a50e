using AdvancedInspector;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// A helper spawn point class for debugging purposes.
/// Do not use this in a build, use the SpawnPoint prefab.
/// </summary>
public class DebugSpawnPoint : SpawnPoint
{
    /// <summary>
    /// A cached collection of our GlobalGameObjects if they were temporarily instantiated to avoid memory leaks.
    /// </summary>
    [HideInInspector]
    protected GameObject[] temporaryGlobalGameObjects;

    /// <summary>
    /// Instatiates the global game object manager prefabs.
    /// </summary>
    [Inspect(100), Title(FontStyle.Bold, "Utility"), Spacing(Before = 16)]
    public virtual void InstantiateGlobalGameObjects()
    {
        // Keeps the created instances so DestroyGlobalGameObjects can remove exactly these.
        temporaryGlobalGameObjects = ZENDATRAUtils.InstantiateGlobalGameObjects(false);
    }

    /// <summary>
    /// Destroys the global game object manager prefabs instantly to free memory (since this is intended for editor use).
    /// </summary>
    [Inspect(101)]
    public virtual void DestroyGlobalGameObjects()
    {
        // With nothing recorded, the global objects are found by their clone names at the scene
        // root.
        if (temporaryGlobalGameObjects == null || temporaryGlobalGameObjects.Length == 0) {
            temporaryGlobalGameObjects = new GameObject[3];

            temporaryGlobalGameObjects[0] = GameObject.Find("/GlobalGameManagers(Clone)");
            temporaryGlobalGameObjects[1] = GameObject.Find("/GlobalCamera(Clone)");
            temporaryGlobalGameObjects[2] = GameObject.Find("/GlobalUICamera(Clone)");
        }

        foreach (GameObject go in temporaryGlobalGameObjects) {
            // DestroyImmediate is used because these buttons run in the editor, where deferred
            // Destroy is not allowed.
            DestroyImmediate(go);
        }

        temporaryGlobalGameObjects = null;

        ZENDATRAUtils.DestroyGlobalGameObjects();
    }

    protected virtual void Awake() {
        ZENDATRALog.Warning("Father and Son DEBUG MODE: ON");

        // Passed by ref so the created objects are recorded for later cleanup.
        ZENDATRAUtils.MaybeInstantiateGlobalGameObjects(ref temporaryGlobalGameObjects);
    }

    protected virtual void Start() {
    }

    private void OnDestroy() {
    }

    [Inspect(200), Spacing(8)]
    protected virtual void MakeAllLayersVisible() {
        PersistentSingleton<AgeManager>.Instance.MakeAllLayersVisible();
    }

    [Inspect(201), Spacing(Before = 1)]
    protected virtual void QuickSwitchToPresent() {
        // These set EditorAge, not Age as DebugChangeAgeButtons does.
        AgeManager.EditorAge = Ages.Present;
    }

    [Inspect(201)]
    protected virtual void QuickSwitchToBourbon() {
        AgeManager.EditorAge = Ages.Bourbon;
    }

    [Inspect(201)]
    protected virtual void QuickSwitchToEgypt() {
        AgeManager.EditorAge = Ages.Egypt;
    }

    [Inspect(201)]
    protected virtual void QuickSwitchToPompeii() {
        AgeManager.EditorAge = Ages.Pompeii;
    }
}
