using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

/// <summary>
/// Game-wide settings, kept on the GlobalGameManagers prefab.
/// </summary>
public class GlobalGameSettings : Singleton<GlobalGameSettings>
{
    [Header("Prototypes")]
    public GameObject balloonPrototype;
    public Sprite overlaySpriteBlack;

    [Header("Music")]
    public List<MusicTheme> musicThemes = new List<MusicTheme>();
    public string musicThemeNameNone = "None";
    public string musicPresentCategoryName = "MusicPresent";
    public string musicAlternateCategoryName = "MusicAlternate";

    [Header("Main Character")]
    public string mainCharRunningLUAVariableName;
    public string mainCharRunningSpeedName;
    public List<MovementSpeedInfo> mainCharSpeedInfos = new List<MovementSpeedInfo>();

    /// <summary>
    /// Null when no speed info has that name.
    /// </summary>
    public static MovementSpeedInfo GetMainCharSpeedInfoFromName(string speedName)
    {
        return Instance.mainCharSpeedInfos.Find(info => info.name == speedName);
    }
}
