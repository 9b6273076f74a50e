/*
 * Logs the executing assembly's version at Start and draws it as a label at the padding offset
 * whenever showVersionInformation is set. In timed mode it turns display on, fades the label out
 * over the given seconds and destroys itself when they elapse. DontDestroyOnLoad keeps it across
 * scene loads.
 */
using System.Reflection;
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
    public bool showVersionInformation;
    public bool showVersionTimed = true;
    public float seconds;
    public Rect labelBounds = new Rect(0f, 0f, 100f, 20f);
    public Vector2 padding;

    protected float timeLeft;

    private string version;

    public string Version
    {
        get
        {
            if (version == null)
            {
                // Computed once and then cached. The string has the major.minor.build.revision
                // form.
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            return version;
        }
    }

    void Start()
    {
        DontDestroyOnLoad(this);
        Debug.Log(string.Format("Currently running version is {0}", Version));
        if (showVersionTimed)
        {
            showVersionInformation = true;
            timeLeft = seconds;
            // Removes only this component, not its GameObject.
            Destroy(this, seconds);
        }
        labelBounds.x = padding.x;
        labelBounds.y = padding.y;
    }

    
    void Update()
    {
        if (showVersionTimed)
        {
            timeLeft -= Time.deltaTime;
        }
    }

    void OnGUI()
    {
        if (!showVersionInformation)
        {
            return;
        }

        Color textColor = Color.white;

        // Alpha fades linearly from 1 to 0 over the timed period, e.g. with 4 seconds it is 0.5
        // after 2 seconds; untimed, it stays 1.
        textColor.a = showVersionTimed ? Mathf.Clamp01(timeLeft / seconds) : 1f;

        GUI.contentColor = textColor;

        GUI.color = textColor;

        GUI.Label(labelBounds, string.Format("v{0}", Version));
    }
}
