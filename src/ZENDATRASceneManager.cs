using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
#if UNITY_5_5_OR_NEWER
using UnityEngine.SceneManagement;
using UnityEngine.UI;
#endif

/// <summary>
/// Store level spawn points and spawns the player
/// </summary>
public class ZENDATRASceneManager : LevelManager
{
    #region PROPERTIES
    
    [AdvancedInspector.Inspect(3)] 
    public Vector2 cameraSceneOffset;

    [AdvancedInspector.Title(FontStyle.Bold, "Age")]
    [AdvancedInspector.Inspect(4)]
    public bool forceAgeChange = false;

    [AdvancedInspector.Inspect("IsForceAgeChangeSelected", 5)]
    public Ages forcedSceneStartAge;
    private bool IsForceAgeChangeSelected() { return forceAgeChange; }

    [AdvancedInspector.Inspect(6)]
    public bool forceSwitchAgeAvailability = false;
    [AdvancedInspector.Inspect("IsForcedSwitchAgeAvailabilitySelected", 7)]
    public bool isAgeSwitchAvailable = false;
    private bool IsForcedSwitchAgeAvailabilitySelected() { return forceSwitchAgeAvailability; }
    
    public bool canSaveGame = true;
    [AdvancedInspector.Title(FontStyle.Bold, "Player")]
    [AdvancedInspector.DescriptorAttribute("Start Speed", "")]
    [AdvancedInspector.RestrictAttribute("getPlayerWalkSpeeds")]
    [AdvancedInspector.Inspect(10)]
    public string sceneStartMainCharWalkingSpeedName = "Default";
    private System.Collections.IList getPlayerWalkSpeeds() { return Enum.GetNames(typeof(MainCharacter.MainCharacterSpeeds)).ToList(); }
    
    [AdvancedInspector.Restrict("getMusicThemeList")]
    [Header("Music\nTheme")]
    [AdvancedInspector.Inspect(12)]
    [Space(8f)]
    public string musicThemeName;
    private System.Collections.IList getMusicThemeList()
    {
        return GlobalGameSettings.Instance.musicThemes.Select(s => s.key).ToList();
    }
    
    [HideInInspector]
    [SerializeField]
    protected float cameraSceneOrthoSize;
    
    #endregion

    #region STANDARD METHODS
    public static ZENDATRASceneManager Instance
    {
        get {
            if (LevelManager._instance == null)
            {
                ZENDATRASceneManager._instance = UnityEngine.Object.FindObjectOfType<ZENDATRASceneManager>();
                if (ZENDATRASceneManager._instance == null)
                {
                    GameObject gameObject = new GameObject();
                    ZENDATRASceneManager._instance = gameObject.AddComponent<ZENDATRASceneManager>();
                }
            }
            return ZENDATRASceneManager._instance as ZENDATRASceneManager;
        }
    }
    protected override void Awake()
    {
        base.Awake();
        if(String.IsNullOrEmpty(sceneStartMainCharWalkingSpeedName))
        {
            sceneStartMainCharWalkingSpeedName = "Default";
            ZENDATRAUtils.SetAsDirty(this);
            ZENDATRAUtils.SetAsDirty(gameObject);
        }
    }
    public override void Start()
    {
        if(ZENDATRAUtils.ExistsInScene<ZENDATRAGameManager>())
        {
            SceneStart();
        }
        else
        {
            SceneStart();
        }
    }
    protected virtual void SceneStart()
    {
        if( (Players == null) || (Players.Count ==0 ) )
        {
            return;
        }
        _cameraController = FindObjectOfType<CameraController>();
        _savedPoints = 0;
        _started = System.DateTime.UtcNow;
        Checkpoints = null;
        CurrentCheckPoint = null;
        if (GUIManager.Instance != null)
        {
            GUIManager.Instance.SetLevelName(SceneManager.GetActiveScene().name);
        }
        if (Players.Count==1)
        {
            SpawnPoint chosenSpawnPoint = null;
            DebugSpawnPoint debugSpawnPoint = FindObjectOfType<DebugSpawnPoint>();
            SpawnPoint[] spawnPoints = FindObjectsOfType<SpawnPoint>();
            
            ZENDATRALog.Log("Attempting to spawn player...");
            if(!ZENDATRAUtils.ExistsInSceneOrError<ZENDATRAGameManager>())
            {
                ZENDATRALog.Error("ZENDATRAGameManager missing in ZENDATRASceneManager Start - Spawning the player");
                return;
            }
            var sci = ZENDATRAGameManager.Instance.pendingSceneChangeInfo;
            if(ZENDATRAGameManager.Instance.isChangingScene)
            {
                ZENDATRALog.Log("Looking for spawn point called: " + sci.destinationObjectName);
                GameObject spGo = GameObject.Find(sci.destinationObjectName);
                SpawnPoint sp = spGo ? spGo.GetComponent<SpawnPoint>() : null;
                if(sp)
                    chosenSpawnPoint = sp;
                else
                {
                    ZENDATRALog.Warning("Couldn't find a named spawnpoint, check the syntax!");
                    chosenSpawnPoint = null;
                }
                
            }
            
            if(chosenSpawnPoint == null)
            {
                if(debugSpawnPoint)
                {
                    ZENDATRALog.Log("Using the debug spawn point...");
                    chosenSpawnPoint = debugSpawnPoint;
                }
                else
                {
                    if(!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("BootScene"))
                        ZENDATRALog.Error("CRITICAL: no desired SpawnPoint or DebugSpawnPoint available, picking the first spawn point in the list.");
                    if((spawnPoints != null) && (spawnPoints.Length > 0) && (spawnPoints[0] != null) )
                    {
                        chosenSpawnPoint = spawnPoints[0];
                    }
                    else
                    {
                        ZENDATRALog.Error("CRITICAL: no spawn points available!");
                        chosenSpawnPoint = null;
                    }
                }
            } 
            if(!chosenSpawnPoint)
            {
                ZENDATRALog.Error("CRITICAL: Unable to find any spawnpoint. Aborting player spawning...");
                return;
            }
            ZENDATRALog.Log("Chosen SpawnPoint: " + chosenSpawnPoint.name + " " + chosenSpawnPoint.transform.position.ToString());
            chosenSpawnPoint.SpawnPlayer(Players[0]);
        }
    }

    public virtual void OnPlayerStart(MainCharacter character)
    {
        StopCoroutine("OnPlayerStartCo");
        StartCoroutine("OnPlayerStartCo", character);
    }
    protected virtual IEnumerator OnPlayerStartCo(MainCharacter character)
    {
        yield return null;
        yield return null;
        yield return null;

        ScreenFadingManager.Instance.FadeIn(IntroFadeDuration, false);
        
        ZENDATRAGameManager.Instance.OnSceneFadingIn();
    }
    // Apply/Store current scene camera settings

    public virtual void ApplyCameraSceneOrthoSize()
    {
        if (ZENDATRACameraManager.Instance.cachedCamera)
            ZENDATRACameraManager.Instance.cachedCamera.orthographicSize = cameraSceneOrthoSize;
    }

    public virtual void OnSceneUnloading()
    {
        MoreMountains.Tools.Singleton<GUIManager>.Instance.Fader.GetComponent<Image>().color = new Color(0, 0, 0, 1);
    }
    
    #endregion

    #region CUSTOM METHODS
    
    
    [AdvancedInspector.Title(FontStyle.Bold, "Camera")]
    [AdvancedInspector.Inspect(1)]
    public virtual float CameraSceneOrthoSize
    {
        get {return cameraSceneOrthoSize;}
        set
        {
            if(ZENDATRAUtils.IsPrefab(this))
                return;
            if(value == cameraSceneOrthoSize)
            {
                ZENDATRALog.Warning("La Camera ha già orthosize {0}, ", cameraSceneOrthoSize, ZENDATRACameraManager.Instance.cachedCamera.orthographicSize);
                return;
            }
            ZENDATRALog.Log("orthosize was " + cameraSceneOrthoSize);
            cameraSceneOrthoSize = value;
            ZENDATRALog.Log("orthosize is" + value);
            if(ZENDATRACameraManager.Instance.cachedCamera && ZENDATRACameraManager.Instance.cachedCamera.orthographicSize != value)
            {
                ZENDATRALog.Log("updating camera to " + value);
                ZENDATRACameraManager.Instance.cachedCamera.orthographicSize = value;
            }

        }
    }

    [AdvancedInspector.Inspect(2)]
    public virtual void GetOrthoValueFromCamera()
    {
        cameraSceneOrthoSize = ZENDATRACameraManager.Instance.cachedCamera.orthographicSize;
    }

    public virtual void OnReset()
    {
        LevelBounds = new Bounds(Vector3.zero, Vector3.zero);
        cameraSceneOrthoSize = 3f;
        cameraSceneOffset = Vector2.zero;
        
    }
    #endregion

}
