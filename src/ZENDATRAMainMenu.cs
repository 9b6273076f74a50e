using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using TMPro;

/// <summary>
/// The main menu's GPS line: GPSManager's messages are shown there, and when clickable a click on
/// it starts the GPS check again.
/// </summary>
public class ZENDATRAMainMenu : PersistentSingleton<ZENDATRAMainMenu>
{
    public TextMeshProUGUI gpsText;
    public Button gpsButton;

    protected override void Awake()
    {
        base.Awake();
        gpsButton.onClick.AddListener(OnGPSTextClicked);
    }

    public virtual void SetGPSText(string locKey, bool clickable)
    {
        ZENDATRAUtils.SetLocalizedTextField(gpsText, locKey);
        gpsButton.interactable = clickable;
    }

    protected virtual void OnGPSTextClicked()
    {
        PersistentSingleton<GPSManager>.Instance.BeginGPSCheck();
    }
}
