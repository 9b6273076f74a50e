/*
 * Xunit tests drive GPSManager with Input.location values the tests set themselves. Build starts
 * the demo scene and adds an English text for each GPS message key. It configures a target point
 * with a 500 m radius, a 3 s timeout and a 2 s retry delay, and creates the main menu whose text
 * and button show the outcome. Tests call BeginGPSCheck or MaybeBeginGPSCheck and step time. They
 * then check the menu text, the button state, the GPSNearbyMuseum Lua variable and the analytics
 * events whose names start with GPS.
 */
using System.Linq;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class GPSTests
{
    /// <summary>
    /// Target coordinates in degrees.
    /// </summary>
    const float Lat = 40.8533f, Lon = 14.2506f;
    readonly ITestOutputHelper output;
    /// <summary>
    /// Set by Build, and Text reads its gpsText.
    /// </summary>
    ZENDATRAMainMenu menu;

    public GPSTests(ITestOutputHelper output) { this.output = output; }

    string Text => menu.gpsText.text;
    /// <summary>
    /// Recorded analytics events filtered by the GPS prefix, so other events in the scene do not
    /// affect counts or indexes.
    /// </summary>
    static System.Collections.Generic.List<(string eventName, System.Collections.Generic.Dictionary<string, object> customAttributes)> Events
        => Fabric.Answers.Answers.Events.Where(e => e.eventName.StartsWith("GPS")).ToList();

    /// <summary>The street scene plus the persistent GPSManager and main menu, with English messages.</summary>
    GPSManager Build(float lat, float lon)
    {
        DemoScene.Start();
        var texts = DialogueManager.Instance.displaySettings.localizationSettings.localizedText;
        // Each key K becomes entry GPSK with text msg K, so the menu text shows which message was
        // chosen.
        foreach (var key in new[] { "Disabled", "Checking", "Timeout", "Failed", "Close", "Far", "Retry" })
            texts.Add("en", "GPS" + key, "msg " + key);
        DialogueManager.SetLanguage("en");

        var gps = new GameObject("GPSManager").AddComponent<GPSManager>();
        gps.targetLocationLatitude = Lat;
        gps.targetLocationLongitude = Lon;
        gps.targetMaxDistance = 500f;
        gps.checkTimeout = 3;
        gps.delayBeforeRetry = 2f;
        gps.messageGPSDisabledRef = "GPSDisabled";
        gps.messageGPSCheckingRef = "GPSChecking";
        gps.messageGPSTimeoutRef = "GPSTimeout";
        gps.messageGPSFailedRef = "GPSFailed";
        gps.messageGPSSuccessCloseRef = "GPSClose";
        gps.messageGPSSuccessFarRef = "GPSFar";
        gps.messageGPSRetryCheckRef = "GPSRetry";

        var menuObject = new GameObject("MainMenu");
        // Kept inactive until gpsText and gpsButton are assigned.
        menuObject.SetActive(false);
        menu = menuObject.AddComponent<ZENDATRAMainMenu>();
        menu.gpsText = menuObject.AddComponent<TextMeshProUGUI>();
        menu.gpsButton = menuObject.AddComponent<Button>();
        menuObject.SetActive(true);

        // The third argument is the altitude GPSDebugInfo later shows as 12.
        Input.location.lastData = new LocationInfo(lat, lon, 12f, 5f, 1700000000);
        return gps;
    }

    [Fact]
    public void NearFixSetsLuaTrueAndShowsCloseMessageWithAnalytics()
    {
        // 0.001 degree of latitude is about 111 m, inside the 500 m radius, so DistanceAtStart
        // must fall between 100 and 125.
        var gps = Build(Lat + 0.001f, Lon);
        gps.BeginGPSCheck();
        DemoScene.Step(1);
        var events = Events;
        output.WriteLine("text={0} lua={1} events={2}", Text, DialogueLua.GetVariable("GPSNearbyMuseum").AsBool,
            string.Join("; ", events.Select(e => e.eventName + "=" + e.customAttributes.Values.First())));
        Assert.Equal("msg Close", Text);
        Assert.False(menu.gpsButton.interactable);
        Assert.True(DialogueLua.GetVariable("GPSNearbyMuseum").AsBool);
        // Exactly four GPS events in this order, with the near flag carried by the last one.
        Assert.Equal(new[] { "GPS Distance", "GPS Latitude", "GPS Longitude", "GPS Near Museum" }, events.Select(e => e.eventName));
        Assert.InRange((float)events[0].customAttributes["DistanceAtStart"], 100f, 125f);
        Assert.Equal(true, events[3].customAttributes["NearMuseum"]);
        // A completed check must leave the location service stopped.
        Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
    }

    [Fact]
    public void FarFixShowsClickableFarMessageThenRetryAndAClickChecksAgain()
    {
        // 0.1 degree of latitude is about 11 km, beyond 500 m, so the Far text shows and the
        // button stays clickable.
        var gps = Build(Lat + 0.1f, Lon);
        gps.BeginGPSCheck();
        output.WriteLine("after check: {0} clickable={1}", Text, menu.gpsButton.interactable);
        Assert.Equal("msg Far", Text);
        Assert.True(menu.gpsButton.interactable);
        Assert.False(DialogueLua.GetVariable("GPSNearbyMuseum").AsBool);

        // At 1.5 s the Far text remains; at 2.5 s, past the 2 s delayBeforeRetry, the Retry text
        // must appear.
        EngineHost.Step(0.5f, 3);
        Assert.Equal("msg Far", Text);
        EngineHost.Step(0.5f, 2);
        output.WriteLine("after {0}s: {1}", gps.delayBeforeRetry, Text);
        Assert.Equal("msg Retry", Text);

        Input.location.lastData = new LocationInfo(Lat, Lon + 0.001f);
        // With a new fix about 84 m east, a click on the menu button checks again and shows Close
        // without any stepping.
        menu.gpsButton.onClick.Invoke();
        output.WriteLine("after click: {0}", Text);
        Assert.Equal("msg Close", Text);
        Assert.True(DialogueLua.GetVariable("GPSNearbyMuseum").AsBool);
    }

    [Theory]
    [InlineData("disabled", "msg Disabled")]
    [InlineData("timeout", "msg Timeout")]
    [InlineData("failed", "msg Failed")]
    public void FailureExitsShowTheirMessageThenRetry(string exit, string message)
    {
        var gps = Build(Lat, Lon);
        // The disabled case removes user permission; the others start the service into
        // Initializing for timeout or Failed for failed.
        Input.location.isEnabledByUser = exit != "disabled";
        Input.location.statusAfterStart = exit == "timeout" ? LocationServiceStatus.Initializing : LocationServiceStatus.Failed;
        gps.BeginGPSCheck();
        if (exit == "timeout")
        {
            Assert.Equal("msg Checking", Text);
            // Checking shows while the service is Initializing; stepping checkTimeout seconds, 3,
            // reaches the timeout.
            EngineHost.Step(1f, gps.checkTimeout);
        }
        output.WriteLine("{0}: {1} clickable={2}", exit, Text, menu.gpsButton.interactable);
        Assert.Equal(message, Text);
        Assert.True(menu.gpsButton.interactable);
        // None of the three failure paths may send a GPS event.
        Assert.Empty(Events);
        EngineHost.Step(1f, 2);
        Assert.Equal("msg Retry", Text);
    }

    [Fact]
    public void MaybeBeginGPSCheckIsIgnoredWhileACheckRuns()
    {
        var gps = Build(Lat, Lon);
        Input.location.statusAfterStart = LocationServiceStatus.Initializing;
        gps.MaybeBeginGPSCheck();
        EngineHost.Step(1f, 2);
        // A second call at 2 s must not restart the check, so the original 3 s timeout has expired
        // by 4 s.
        gps.MaybeBeginGPSCheck();
        EngineHost.Step(1f, 2);
        output.WriteLine("after 4s with a 3s timeout: {0}", Text);
        Assert.Equal("msg Timeout", Text);
    }

    [Fact]
    public void HaversineGivesMetresAndKilometres()
    {
        var gps = Build(Lat, Lon);
        // 0.01 degree of latitude must come out between 1112 and 1114 m. 0.1 degree at the target
        // must come out between 11.12 and 11.14 km, since latitude degrees are almost the same
        // length everywhere.
        float m = gps.GPSDistanceInMetres(0f, 0f, 0.01f, 0f);
        float km = gps.GPSDistanceInKilometres(Lat, Lon, Lat + 0.1f, Lon);
        output.WriteLine("0.01 deg lat = {0} m, 0.1 deg = {1} km", m, km);
        Assert.InRange(m, 1112f, 1114f);
        Assert.InRange(km, 11.12f, 11.14f);
    }

    [Fact]
    public void ForceDebugLocationMeasuresFromTheDebugCoordinates()
    {
        var gps = Build(Lat + 0.1f, Lon);
        // The distance is measured from the debug point, about 84 m east, while the Latitude event
        // still reports the device fix.
        gps.forceDebugLocation = true;
        gps.debugLocationLatitude = Lat;
        gps.debugLocationLongitude = Lon + 0.001f;
        gps.BeginGPSCheck();
        output.WriteLine("forced: {0} inRange={1}", Text, gps.isInRange);
        Assert.Equal("msg Close", Text);
        Assert.Equal(Lat + 0.1f, (float)Events[1].customAttributes["Latitude"]);
    }

    [Fact]
    public void SetLuaVariableToAppropriateValueReappliesTheLastResult()
    {
        var gps = Build(Lat + 0.001f, Lon);
        // Before any check the variable reads false. After a near check it is cleared by hand, and
        // this call must set it back to true from the stored result.
        gps.SetLuaVariableToAppropriateValue();
        Assert.False(DialogueLua.GetVariable("GPSNearbyMuseum").AsBool);
        gps.BeginGPSCheck();
        DialogueLua.SetVariable("GPSNearbyMuseum", false);
        gps.SetLuaVariableToAppropriateValue();
        Assert.True(DialogueLua.GetVariable("GPSNearbyMuseum").AsBool);
    }

    [Fact]
    public void GPSDebugInfoShowsTheFixEveryCheckDelay()
    {
        var gps = Build(Lat + 0.001f, Lon);
        var infoObject = new GameObject("GPSDebugInfo");
        infoObject.SetActive(false);
        var text = infoObject.AddComponent<TextMeshProUGUI>();
        // Before a check, the info text shows Latitude 0.
        infoObject.AddComponent<GPSDebugInfo>().checkDelay = 1f;
        infoObject.SetActive(true);
        DemoScene.Step(1);
        output.WriteLine("before check: {0}", text.text);
        Assert.Contains("Latitude: 0", text.text);

        gps.BeginGPSCheck();
        // 1.5 s covers one 1 s checkDelay after the check, so the text must show the near fix,
        // altitude 12 and the stopped service.
        EngineHost.Step(0.5f, 3);
        output.WriteLine("after check: {0}", text.text);
        Assert.Contains("Latitude: " + (Lat + 0.001f), text.text);
        Assert.Contains("Altitude: 12", text.text);
        Assert.Contains("GPS: Stopped", text.text);
    }
}
