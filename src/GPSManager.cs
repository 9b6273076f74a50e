/*
 * Runs a location check that decides whether the device is within targetMaxDistance metres of a
 * target point. The answer goes to a Dialogue System Lua variable and, when a main menu exists in
 * the scene, to that menu's GPS text. BeginGPSCheck restarts the GPSCheckCo coroutine. The
 * coroutine starts the location service and waits up to checkTimeout seconds. It then either fails
 * through GPSFail, which shows a clickable message and later a retry message, or stores
 * lastGPSData and calls CheckLocationInGPSRange. Distance comes from the haversine formula on an
 * equatorial radius.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using AdvancedInspector;
using System.Collections.Generic;

public class GPSManager : PersistentSingleton<GPSManager> {

    // Target museum to check for nearby from other related settings
    public float targetLocationLatitude;
    public float targetLocationLongitude;
    /// <summary>
    /// In metres, because CheckLocationInGPSRange compares it with GPSDistanceInMetres.
    /// </summary>
    public float targetMaxDistance;

    // How many seconds to wait for check GPS timeout
    public int checkTimeout;

    // Message references for GPS texts
    public string messageGPSDisabledRef;
    public string messageGPSCheckingRef;
    public string messageGPSTimeoutRef;
    public string messageGPSFailedRef;
    public string messageGPSSuccessCloseRef;
    public string messageGPSSuccessFarRef;
    /// <summary>
    /// Each of these is passed unchanged to ZENDATRAMainMenu.SetGPSText, and is dropped when no
    /// main menu exists in the scene.
    /// </summary>
    public string messageGPSRetryCheckRef;

    // How long to delay the display of the retry button
    public float delayBeforeRetry;

    // Results from GPSCheckCO
    [HideInInspector]
    public bool isInRange;

    /// <summary>
    /// Both CheckLocationInGPSRange and SetLuaVariableToAppropriateValue write isInRange to the Lua
    /// variable named here.
    /// </summary>
    [AdvancedInspector.ReadOnly]
    public string luaVariableName = "GPSNearbyMuseum";

    [HideInInspector]
    public LocationInfo lastGPSData;

    // Debug controls for overriding physical location data from editor
    public bool forceDebugLocation = false;
    /// <summary>
    /// When forceDebugLocation is set, these replace the device position only as the distance
    /// input. The Answers events still log the device's own latitude and longitude.
    /// </summary>
    public float debugLocationLatitude;
    public float debugLocationLongitude;

    /// <summary>
    /// Set at the start of GPSCheckCo and cleared before each of its result branches, so
    /// MaybeBeginGPSCheck does nothing while a check runs. BeginGPSCheck ignores this flag.
    /// </summary>
    protected bool isCheckingGPS;

    /// <summary>
    /// Kilometres, so HaversineInKM returns kilometres.
    /// </summary>
    protected float _equatorialEarthRadius = 6378.137f;
    protected float _d2r = (Mathf.PI / 180.0f);

    protected virtual void Start()
    {
        
    }

    public virtual void BeginGPSCheck()
    {
        // Also stops a pending EnableRetryButtonCo, so a retry message from an earlier check can't
        // overwrite the new check's text.
        StopAllCoroutines();
        StartCoroutine("GPSCheckCo");
    }

    public virtual void MaybeBeginGPSCheck()
    {
        if( isCheckingGPS )
            return;

        BeginGPSCheck();
    }

    protected virtual IEnumerator GPSCheckCo()
    {
        isCheckingGPS = true;

        MaybeUpdateGPSText(messageGPSCheckingRef);

        // Fails before the service is started, so this exit has nothing to stop.
        if (!Input.location.isEnabledByUser)
        {
            isCheckingGPS = false;
            GPSFail(messageGPSDisabledRef);
            ZENDATRALog.Warning("GPS Disabled!!!");
            yield break;
        }

        // Start service before querying location
        Input.location.Start();

        // Counts whole seconds, one per loop pass. A checkTimeout of 0 or less skips the wait, and a
        // service still initializing then ends at the timeout exit.
        int maxWait = checkTimeout;
        // Wait until service initializes
        while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
        {
            yield return new WaitForSeconds(1);
            ZENDATRALog.Log("GPS waiting 1 second...");
            maxWait--;
        }

        // Service didn't initialize within the timeout
        if (maxWait < 1 && Input.location.status == LocationServiceStatus.Initializing)
        {
            isCheckingGPS = false;
            GPSFail(messageGPSTimeoutRef);
            ZENDATRALog.Warning("GPS Timed out");
            Input.location.Stop();
            yield break;
        }

        // Connection has failed
        if (Input.location.status == LocationServiceStatus.Failed)
        {
            isCheckingGPS = false;
            GPSFail(messageGPSFailedRef);
            ZENDATRALog.Warning("GPS Unable to determine device location");
            Input.location.Stop();
            yield break;
        }

        // Stored before the range check, so GPSDebugInfo shows the same reading this check used.
        lastGPSData = Input.location.lastData;

        ZENDATRALog.Warning("Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp);

        float distanceAtStart;
        // isInRange is passed directly as the out argument, so the field already holds the new
        // result when the branch below reads it.
        CheckLocationInGPSRange(lastGPSData,
                                targetLocationLatitude,
                                targetLocationLongitude,
                                targetMaxDistance,
                                luaVariableName,
                                out isInRange,
                                out distanceAtStart);

        isCheckingGPS = false;

        if( isInRange )
        {
            MaybeUpdateGPSText(messageGPSSuccessCloseRef);
            ZENDATRALog.Warning( "GPS said yes! We're nearby the target! Extra content unlocked!" ); 
        }
        else
        {
            // A far result also goes through GPSFail, so the user gets the clickable text and
            // later the retry prompt.
            GPSFail(messageGPSSuccessFarRef);
            ZENDATRALog.Warning( "GPS said no! No extra content for you!" ); 
        }

        Input.location.Stop();
    }

    protected virtual void GPSFail(string locString)
    {
        // The text is made clickable. After delayBeforeRetry seconds, EnableRetryButtonCo replaces
        // it with the retry message, unless a new BeginGPSCheck stops it first.
        MaybeUpdateGPSText(locString, true);
        StartCoroutine("EnableRetryButtonCo");
    }

    protected virtual IEnumerator EnableRetryButtonCo()
    {
        yield return new WaitForSeconds(delayBeforeRetry);
        MaybeUpdateGPSText(messageGPSRetryCheckRef, true);
    }

    public virtual void MaybeUpdateGPSText(string locString, bool makeTextClickable = false)
    {
        if( ZENDATRAUtils.ExistsInScene<ZENDATRAMainMenu>() )
        {
            PersistentSingleton<ZENDATRAMainMenu>.Instance.SetGPSText(locString, makeTextClickable);
        }
    }

    public virtual void CheckLocationInGPSRange(LocationInfo currentLoc, float targetLocLat, float targetLocLong, float targetMaxDist, string luaName, out bool inRange, out float distance)
    {
        float calcDistance;
        if( forceDebugLocation )
        {
            calcDistance = GPSDistanceInMetres(debugLocationLatitude, debugLocationLongitude, targetLocLat, targetLocLong);
        }
        else
        {
            calcDistance = GPSDistanceInMetres(currentLoc.latitude, currentLoc.longitude, targetLocLat, targetLocLong);
        }

        ZENDATRALog.Warning("GPS Distance in metres: {0}", calcDistance);

        Fabric.Answers.Answers.LogCustom("GPS Distance", new Dictionary<string,object>() { { "DistanceAtStart", calcDistance } });
        Fabric.Answers.Answers.LogCustom("GPS Latitude", new Dictionary<string,object>() { { "Latitude", currentLoc.latitude } });
        Fabric.Answers.Answers.LogCustom("GPS Longitude", new Dictionary<string,object>() { { "Longitude", currentLoc.longitude } });

        // Strict comparison: with targetMaxDist 100, a distance of exactly 100 metres is out of
        // range.
        inRange = (calcDistance < targetMaxDist);
        distance = calcDistance;

        Fabric.Answers.Answers.LogCustom("GPS Near Museum", new Dictionary<string,object>() { { "NearMuseum", inRange } });

        // Written here so dialogue conditions see the result as soon as the check finishes.
        DialogueLua.SetVariable(luaName, inRange);
    }

    public virtual float GPSDistanceInMetres(float lat1, float long1, float lat2, float long2)
    {
        return 1000.0f * HaversineInKM(lat1, long1, lat2, long2);
    }

    public virtual float GPSDistanceInKilometres(float lat1, float long1, float lat2, float long2)
    {
        return HaversineInKM(lat1, long1, lat2, long2);
    }

    public virtual void SetLuaVariableToAppropriateValue()
    {
        DialogueLua.SetVariable(luaVariableName, isInRange);
    }

    protected virtual float HaversineInKM(float lat1, float long1, float lat2, float long2)
    {
        // Inputs are in degrees, converted with _d2r. Example: two points 1 degree of latitude
        // apart on the same longitude give dlat ≈ 0.017453, a ≈ 0.0000762, c ≈ 0.017453, and d ≈
        // 6378.137 × 0.017453 ≈ 111.32 km.
        float dlong = (long2 - long1) * _d2r;
        float dlat = (lat2 - lat1) * _d2r;
        float a = Mathf.Pow(Mathf.Sin(dlat/2.0f), 2.0f) + Mathf.Cos(lat1*_d2r) * Mathf.Cos(lat2*_d2r) * Mathf.Pow(Mathf.Sin(dlong/2.0f), 2.0f);
        float c = 2.0f * Mathf.Atan2(Mathf.Sqrt(a), Mathf.Sqrt(1.0f-a));
        float d = _equatorialEarthRadius * c;

        return d;
    }
}
