/*
 * Writes the location service status and the GPSManager singleton's last stored reading into this
 * object's TextMeshProUGUI. It refreshes every checkDelay seconds from Start until the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MoreMountains.Tools;

public class GPSDebugInfo : MonoBehaviour {

    public float checkDelay;

    protected TextMeshProUGUI debugText;
    protected LocationInfo info;

	// Use this for initialization
	protected virtual void Awake () 
    {
        debugText = GetComponent<TextMeshProUGUI>();
	}

    protected virtual void Start()
    {
        // The repeat is set up by method name, so renaming CheckGPS breaks both this call and the
        // CancelInvoke in OnDestroy.
        InvokeRepeating("CheckGPS", 0, checkDelay);
    }

    public virtual void CheckGPS()
    {
        // GPSManager updates this stored copy only when a check gets past its failure exits, so
        // until then the fields hold defaults.
        info = PersistentSingleton<GPSManager>.Instance.lastGPSData;

        debugText.text = string.Format("GPS: {0}\nLatitude: {1}\nLongitude: {2}\nAltitude: {3}\nLastUpdate: {4}",
                                       Input.location.status,
                                       info.latitude,
                                       info.longitude,
                                       info.altitude,
                                       ZENDATRAUtils.GetLocalGPSTime(info.timestamp));
    }

    void OnDestroy()
    {
        CancelInvoke("CheckGPS");
    }
}
