using System;
using UnityEngine;
using MoreMountains.CorgiEngine;
using AudioToolKit;
using PixelCrushers.DialogueSystem;
using TMPro;

public static class ZENDATRAUtils
{
    /// <summary>
    /// Resources names of the prefabs every scene needs; the debug spawn point brings them in when
    /// a scene is played on its own.
    /// </summary>
    public static readonly string[] globalGameObjectNames = { "GlobalGameManagers", "GlobalCamera", "GlobalUICamera" };

    /// <summary>
    /// Looks for an active instance without creating one, unlike a singleton's Instance.
    /// </summary>
    public static bool ExistsInScene<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>() != null;
    }

    public static bool ExistsInSceneOrError<T>() where T : UnityEngine.Object
    {
        if (ExistsInScene<T>())
        {
            return true;
        }
        ZENDATRALog.Error("{0} is missing in the scene", typeof(T).Name);
        return false;
    }

    /// <summary>
    /// Searches the object and its children first, then its parents.
    /// </summary>
    public static T GetComponentInChildrenAndParent<T>(Transform trans) where T : Component
    {
        T found = trans.GetComponentInChildren<T>();
        return found != null ? found : trans.GetComponentInParent<T>();
    }

    public static DateTime GetLocalGPSTime(double unixSeconds)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixSeconds).ToLocalTime();
    }

    public static bool IsAIControlled(Character character)
    {
        return character.CharacterType == Character.CharacterTypes.AI;
    }

    /// <summary>
    /// True for a prefab asset, or a component on one, as opposed to an object in a scene.
    /// </summary>
    public static bool IsPrefab(this UnityEngine.Object obj)
    {
        Component component = obj as Component;
        GameObject go = component != null ? component.gameObject : obj as GameObject;
        return go != null && go.IsPrefab;
    }

    public static void PlaySound(Component source, string soundName)
    {
        if (!string.IsNullOrEmpty(soundName))
        {
            AudioController.Play(soundName);
        }
    }

    /// <summary>
    /// Marks an edited object for saving in the editor; there is nothing to save in play.
    /// </summary>
    public static void SetAsDirty(UnityEngine.Object obj)
    {
    }

    /// <summary>
    /// Permits or forbids the character's horizontal movement; a forbidden character also stops.
    /// </summary>
    public static void SetCorgiCharacterCanMove(GameObject character, bool canMove)
    {
        CharacterHorizontalMovement movement = character.GetComponentInChildren<CharacterHorizontalMovement>();
        movement.PermitAbility(canMove);
        if (!canMove)
        {
            movement.SetHorizontalMove(0f);
        }
    }

    /// <summary>
    /// Shows the text for key in the current language; a key without text empties the field.
    /// </summary>
    public static void SetLocalizedTextField(TextMeshProUGUI field, string key)
    {
        string text = string.IsNullOrEmpty(key) ? null : DialogueManager.DisplaySettings.localizationSettings.localizedText[key];
        field.text = text ?? string.Empty;
    }

    /// <summary>
    /// Instantiates the global prefabs from Resources. Unless saveWithScene, the copies are marked
    /// not to be saved with the scene being edited.
    /// </summary>
    public static GameObject[] InstantiateGlobalGameObjects(bool saveWithScene)
    {
        GameObject[] instances = new GameObject[globalGameObjectNames.Length];
        for (int i = 0; i < globalGameObjectNames.Length; i++)
        {
            GameObject prefab = Resources.Load<GameObject>(globalGameObjectNames[i]);
            if (prefab == null)
            {
                ZENDATRALog.Error("Global prefab {0} not found in Resources", globalGameObjectNames[i]);
                continue;
            }
            instances[i] = UnityEngine.Object.Instantiate(prefab);
            if (!saveWithScene)
            {
                instances[i].hideFlags = HideFlags.DontSave;
            }
        }
        return instances;
    }

    /// <summary>
    /// Instantiates the global prefabs only when the scene has no game manager yet (a scene played
    /// on its own), recording them in globalGameObjects.
    /// </summary>
    public static void MaybeInstantiateGlobalGameObjects(ref GameObject[] globalGameObjects)
    {
        if (!ExistsInScene<ZENDATRAGameManager>())
        {
            globalGameObjects = InstantiateGlobalGameObjects(false);
        }
    }

    /// <summary>
    /// Destroys every instantiated global object still at a scene root.
    /// </summary>
    public static void DestroyGlobalGameObjects()
    {
        foreach (string prefabName in globalGameObjectNames)
        {
            GameObject go;
            while ((go = GameObject.Find("/" + prefabName + "(Clone)")) != null)
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }
    }
}
