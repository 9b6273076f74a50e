// Stand-in for the editor's GizmoIconUtility (scene-view icons of objects), for running the game's scripts without Unity.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Keeps each object's icon: a LabelIcon, an Icon or a Texture2D.</summary>
public static class GizmoIconUtility
{
    public enum LabelIcon
    {
        None = -1,
        Gray,
        Blue,
        Teal,
        Green,
        Yellow,
        Orange,
        Red,
        Purple
    }

    public enum Icon
    {
        None = -1,
        CircleGray,
        CircleBlue,
        CircleGreen,
        CircleRed,
        DiamondGray,
        DiamondBlue,
        DiamondGreen,
        DiamondRed
    }

    private static readonly Dictionary<GameObject, object> icons = new Dictionary<GameObject, object>();

    static GizmoIconUtility()
    {
        EngineHost.Resetting += icons.Clear;
    }

    public static void SetIcon(GameObject gObj, LabelIcon icon)
    {
        icons[gObj] = icon;
    }

    public static void SetIcon(GameObject gObj, Icon icon)
    {
        icons[gObj] = icon;
    }

    public static void SetIcon(GameObject gObj, Texture2D texture)
    {
        icons[gObj] = texture;
    }

    public static void RemoveIcon(GameObject gObj)
    {
        icons.Remove(gObj);
    }

    /// <summary>The object's icon, or null when it has none.</summary>
    public static object GetIcon(GameObject gObj)
    {
        return icons.TryGetValue(gObj, out var icon) ? icon : null;
    }
}
