/*
 * Holds the one persistent age for the scene and decides which root layer object is shown.
 * GatherAgeLayers finds the present, alternate and common roots among the active scene's root
 * objects by name and caches their AgeLayerManager components. AgeManagerStart, run from Start and
 * OnNewSceneLoaded, then picks a forced or valid starting age. Each age change in this class goes
 * through the CurrentAge setter, which logs an analytics event, shows one root and hides the other
 * through ApplyAge, then notifies AgeChangingBehaviour, ActionBehaviour and Balloon components and
 * the music manager. GatherAgeLayers must run before ages are applied, because validity checks and
 * visibility read the cached roots.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;
using MoreMountains.Tools;
using UnityEngine.SceneManagement;
using PixelCrushers.DialogueSystem;

public class AgeManager : PersistentSingleton<AgeManager>
{
    [AdvancedInspector.Inspect]
    public Ages CurrentAge 
    {
        get{ return currentAge;}
        set
        {
            // The event is built before currentAge is overwritten, so "Previous Age" holds the old
            // value; the setter reapplies everything even when value equals the stored age, and
            // SwitchAge is the path that skips repeats.
            string eventName = "Age Change";
            var customParams = new Dictionary<string, object>()
            {
                { "Previous Age" , currentAge.ToString()},
                { "Current Age", value.ToString() },
            };
            Fabric.Answers.Answers.LogCustom(eventName, customParams);
                
            currentAge = value;
            // Every non-Present value takes the alternate branch, which applies alternateAge found
            // by GatherAgeLayers rather than value, so the dialogue variable set in ApplyAge
            // receives alternateAge.
            if (value == Ages.Present)
            {
                SwitchToPresent();                    
            }
            else
            {
                SwitchToAlternate();
            }
        
            // Listeners are notified only after the layers have been switched.
            BroadcastAgeChange(value);
        }
    }
    /// <summary>
    /// Serialized so the age chosen while editing is kept with the scene; AgeManagerStart uses it
    /// as the default starting age.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    protected Ages currentAge = Ages.Present;
    
    public AgeSwitchMode ageSwitchMode;
    [ReadOnly]
    public bool canSwitchAge;
    public string presentAgeLayerName;
    public string alternateAgeLayerName;
    public string commonLayerName;
    [HideInInspector]
    public Ages alternateAge = Ages.Present;
    [HideInInspector]
    public bool isTemporary = false;
    [HideInInspector]
    public GameObject presentRoot = null;
    [HideInInspector]
    public GameObject alternateRoot = null;
    [HideInInspector]
    public GameObject commonRoot = null;
    [HideInInspector]
    public List<GameObject> rootLayers;
    /// <summary>
    /// Two slots: the one indexed by (int)Ages.Present holds the present layer's manager and slot 1
    /// the alternate layer's; GatherAgeLayers fills them and either may stay null.
    /// </summary>
    [HideInInspector]
    public AgeLayerManager[] ageLayerManagers = new AgeLayerManager[2];

    protected AgeLayerManager currentAgeLayerManager;
        
    protected override void Awake()
    {
        base.Awake();

        // An instance with no layer names is marked temporary, excluded from saving and given
        // default names; DestroyTemporaryAgeManagers later destroys the AgeManager component of
        // such instances.
        if (string.IsNullOrEmpty(presentAgeLayerName) || string.IsNullOrEmpty(alternateAgeLayerName))
        {
            gameObject.name = "(AUTODELETES ON SAVE)";
            gameObject.hideFlags = HideFlags.DontSave;
            isTemporary = true;
            presentAgeLayerName = "PresentAgeLayer";
            alternateAgeLayerName = "AlternateAgeLayer";
            commonLayerName = "CommonLayer";
        }
    }

    public virtual void DestroyHelperAgeManager()
    {
        DestroyImmediate(gameObject);      
    }
    
    public virtual void GatherAgeLayers()
    {   
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();

        // Matching is by exact name, so if several roots share a name the last one in root order
        // wins, and a root that is not found keeps whatever reference it had before.
        foreach (GameObject go in roots)
        {
         
            if (go.name == presentAgeLayerName)
            {
                presentRoot = go;
            }
            if (go.name == alternateAgeLayerName)
            {
                alternateRoot = go;
            }
            if (go.name == commonLayerName)
            {
                commonRoot = go;
            }
        }
        
        alternateAge = GetAlternateAge();
        // Cleared here and refreshed by the next ApplyAge.
        currentAgeLayerManager = null;
        
        if (presentRoot)
        {
            // Each found present or alternate root is expected to carry an AgeLayerManager, whose
            // parallax is initialised as soon as it is cached.
            ageLayerManagers[(int)Ages.Present] = presentRoot.GetComponent<AgeLayerManager>();
            ageLayerManagers[(int)Ages.Present].MaybeInitializeParallax();
        }
        if(alternateRoot)
        {
            ageLayerManagers[1] = alternateRoot.GetComponent<AgeLayerManager>();
            ageLayerManagers[1].MaybeInitializeParallax();
        }

        // Rebuilt on every call and holding only the roots found, in present, alternate, common
        // order.
        rootLayers = new List<GameObject>();
        if (presentRoot)
        {
            rootLayers.Add(presentRoot);
        }
        if(alternateRoot)
        {
            rootLayers.Add(alternateRoot);
        }
        if(commonRoot)
        {
            rootLayers.Add(commonRoot);
        }
    }

    public static void DestroyTemporaryAgeManagers()
    {
        AgeManager[] ams = GameObject.FindObjectsOfType<AgeManager>();
        // Walks a snapshot array backwards and destroys each temporary manager at once.
        for (int i = ams.Length - 1; i >= 0; --i)
        {
            if(ams[i].isTemporary)
                DestroyImmediate(ams[i]);
        }
    }

    public AgeLayerManager GetCurrentAgeLayerManager()
    {
        // Decides from the singleton's stored age rather than from any argument, so callers must
        // update currentAge first.
        if (IsPresent())
        {
            return ageLayerManagers[(int)Ages.Present];
        }
        else
        {
            return ageLayerManagers[1];
        }
    }

    public AgeLayerManager GetOtherAgeLayerManager()
    {
        if (IsPresent())
        {
            return ageLayerManagers[1];
        }
        else
        {
            return ageLayerManagers[(int)Ages.Present];
        }
    }

    public virtual void OnSceneUnloading(SceneChangeInfo newSceneInfo)
    {
        ZENDATRALog.Warning("AgeManager receiving OnSceneUnloading for some reason");
        
        ZENDATRALog.Log("AgeManager: resetting layers on unload");
        // Only the present and alternate roots are cleared; commonRoot and the cached layer
        // managers keep their values until the next GatherAgeLayers.
        presentRoot = null;
        alternateRoot = null;
        alternateAge = Ages.Present;
    }
    
    public virtual void OnNewSceneLoaded(SceneChangeInfo newSceneInfo)
    {
        ZENDATRALog.Warning("AgeManager receiving OnNewSceneLoaded for some reason");
        
        // Same sequence as Start: age setup first, then the music notifications around
        // PlayAppropriateMusic.
        AgeManagerStart();
        
        //ADDING THE ACTUAL MUSIC HERE for the new scene - helps avoid CPU spikes on repeated scenes otherwise
        BroadcastBeforeSceneStartMusicThemePlay();
        
        // The music manager is only called in play mode, so edit-mode calls skip it.
        if (Application.isPlaying)
        {
            ZENDATRAMusicManager.Instance.PlayAppropriateMusic();
        }
        
        BroadcastAfterSceneStartMusicThemePlay();

    }
    
    protected virtual void Start()
    {
        AgeManagerStart();
        
        //ADDING THE ACTUAL MUSIC HERE
        BroadcastBeforeSceneStartMusicThemePlay();
        
        if (Application.isPlaying)
        {
            ZENDATRAMusicManager.Instance.PlayAppropriateMusic();
        }
        
        BroadcastAfterSceneStartMusicThemePlay();
    }

    public virtual void BroadcastBeforeSceneStartMusicThemePlay()
    {
        ActionBehaviour[] toBroadcast = GameObject.FindObjectsOfType<ActionBehaviour>();
        foreach (ActionBehaviour item in toBroadcast)
        {
            item.NotifyBeforeSceneStartMusicThemePlay();
        }
    }

    public virtual void BroadcastAfterSceneStartMusicThemePlay()
    {
        ActionBehaviour[] toBroadcast = GameObject.FindObjectsOfType<ActionBehaviour>();
        foreach (ActionBehaviour item in toBroadcast)
        {
            item.NotifyAfterSceneStartMusicThemePlay();
        }
    }
    
    protected virtual void AgeManagerStart()
    {
        GatherAgeLayers();

        // Without any forced age, the serialized currentAge is the starting age.
        Ages ageToApply = currentAge;
        ZENDATRASceneManager sceneManager = null;
        ZENDATRAGameManager gameManager = null;
        
        if (ZENDATRAUtils.ExistsInScene<ZENDATRAGameManager>())
        {
            gameManager = ZENDATRAGameManager.Instance;
        }

        
        // The game manager is optional here, while the scene manager lookup uses the OrError
        // variant.
        if (ZENDATRAUtils.ExistsInSceneOrError<ZENDATRASceneManager>())
        {
            sceneManager = ZENDATRASceneManager.Instance;
        }

        // The scene manager can override whether the player may switch age.
        if (sceneManager && sceneManager.forceSwitchAgeAvailability)
        {
            canSwitchAge = sceneManager.isAgeSwitchAvailable;
        }
        
        
        // A forced age from a pending scene change wins over the scene's own forced start age; for
        // example, a pending destinationAge of Egypt with forceAge true plus a scene
        // forcedSceneStartAge of Present yields Egypt.
        if((sceneManager && sceneManager.forceAgeChange) || (gameManager && gameManager.pendingSceneChangeInfo!= null && gameManager.pendingSceneChangeInfo.forceAge == true))
        {
            if (gameManager && gameManager.pendingSceneChangeInfo!= null && gameManager.pendingSceneChangeInfo.forceAge == true)
            {
                ageToApply = gameManager.pendingSceneChangeInfo.destinationAge;
            }
            else if (sceneManager && sceneManager.forceAgeChange)
            {
                ageToApply = sceneManager.forcedSceneStartAge;
            }
                
            if (IsValidAge(ageToApply))
            {
                // Forced so the layers are applied even when ageToApply already equals currentAge;
                // on a match the method returns and SwitchToValidAge is skipped.
                Ages appliedAge = SwitchAge(ageToApply, true, true);
                if (appliedAge == ageToApply)
                {   
                    return;
                }
                else
                {
                    ZENDATRALog.Warning("Forced age change was not possible from " + currentAge.ToString() + " to " + ageToApply.ToString());
                }
            }
            else
            {
                ZENDATRALog.Warning("Starting Forced age " + ageToApply.ToString() + " is not valid...");
            }
        }

        ZENDATRALog.Log("Trying to switch to a valid age...");
        SwitchToValidAge(true, true);
    }

    /// <summary>
    /// Any non-Present age counts as available whenever an alternate root exists, whatever age that
    /// root holds; SceneHasAgeLayer compares the layer's actual age.
    /// </summary>
    public virtual bool IsAgeAvailable(Ages age)
    {
        if (age == Ages.Present && presentRoot != null)
            return true;
        if (age != Ages.Present && alternateRoot != null)
            return true;
        
        return false;
    }

    public virtual bool SceneHasAgeLayer(Ages age)
    {
        AgeLayerManager alm = null;
        // For Present with no present root, and for any other age, the alternate root's manager is
        // read, so the result is true only when that manager's age equals the one asked for.
        if (presentRoot && age == Ages.Present)
        {   
            alm = presentRoot.GetComponent<AgeLayerManager>();
        }
        else if(alternateRoot)
        {
            alm = alternateRoot.GetComponent<AgeLayerManager>();
        }
        
        if (alm)
        {
            return age == alm.age;
        }

        return false;
    }
    
    
    /// <summary>
    /// Static and independent of any instance: reports Present if the present root is active,
    /// otherwise the alternate layer's age if that root is active, otherwise Present; an active
    /// alternate root must carry an AgeLayerManager.
    /// </summary>
    public static Ages GetAgeFromRootStates(string presentAgeLayerName = "PresentAgeLayer", string alternateAgeLayerName = "AlternateAgeLayer")
    {
        GameObject presentRoot = null;
        GameObject alternateRoot = null;
        GameObject[] roots = SceneManager.GetActiveScene().GetRootGameObjects();

        foreach (GameObject go in roots)
        {

            if (go.name == presentAgeLayerName)
            {
                presentRoot = go;
            }

            if (go.name == alternateAgeLayerName)
            {
                alternateRoot = go;
            }
        }

        if (presentRoot != null && presentRoot.activeSelf)
            return Ages.Present;
        else if (alternateRoot != null && alternateRoot.activeSelf)
            return alternateRoot.GetComponent<AgeLayerManager>().age;
        else
            return Ages.Present;
    }
    
    public virtual Ages GetAlternateAge()
    {
        // Present doubles as "no alternate" for callers, returned both when the root is missing
        // and when it has no manager.
        if (alternateRoot == null)
        {
            ZENDATRALog.Log("Attempt to access an alternate age but no alternate ages are available. Returning Present");
            return Ages.Present;
        }
        
        AgeLayerManager alm = alternateRoot.GetComponent<AgeLayerManager>();
        if (alm == null)
        {
            ZENDATRALog.Error("Trying to get the alternate age but alternate age layer is missing the AgeLayerManager. Returning to present");    
            return Ages.Present;
        }

        return alm.age;
    }

    public virtual bool IsValidAge(Ages age)
    {
        return IsAgeAvailable(age);
    }
    
    /// <summary>
    /// Example: age Present, no present root, alternateAge Egypt gives Egypt; with alternateAge
    /// also Present it warns and still returns Present. A missing non-Present age refreshes
    /// alternateAge through GetAlternateAge before choosing.
    /// </summary>
    public virtual Ages GetValidAge(Ages age)
    {
        if (!IsAgeAvailable(age))
        {
            if (age == Ages.Present)
            {
                if (alternateAge != Ages.Present)
                {
                    return alternateAge;
                }
                else
                {
                    ZENDATRALog.Warning("No valid age available. Switching to Present");
                    return Ages.Present;
                }
            }
            else
            {
                if (age == alternateAge)
                {
                    return alternateAge;
                } 
                
                alternateAge = GetAlternateAge();
                
                if (alternateAge == Ages.Present)
                {
                    ZENDATRALog.Warning("No valid alternate ages available. Switching to Present");
                    alternateAge = Ages.Present;
                    return Ages.Present;
                }

                if (IsAgeAvailable(Ages.Present))
                {
                    ZENDATRALog.Warning(age + " is not available  switching to Present");
                    return Ages.Present;
                }
                else
                {
                    ZENDATRALog.Warning(age + " is not available  switching to " + alternateAge);
                    return alternateAge;
                }
            }
        }
        else
        {
            return age;
        }
    }

    /// <summary>
    /// If GetValidAge finds nothing different from the current age, Present is forced; otherwise
    /// the replacement is applied without forcing. A valid current age is reapplied with the
    /// caller's flags, which AgeManagerStart passes as true so the right layers are shown on start.
    /// </summary>
    public virtual Ages SwitchToValidAge(bool immediate = false, bool forceSwitch = false)
    {
        if (!IsValidAge(currentAge))
        {
            Ages validAge = GetValidAge(currentAge);

            if (validAge == currentAge)
            {
                ZENDATRALog.Error("Trying to switch to a valid Age but no one is present. Switching to present. This should not happen! Please make sure the scene is properly configured. Contact the prolix developer for more info :)");
                return SwitchAge(Ages.Present, true);
            }
            
            else
            {
                ZENDATRALog.Warning(currentAge + " is invalid. Switching to " + validAge);
                return SwitchAge(validAge, false);
            }
        }
        else
        {
            return SwitchAge(currentAge, immediate, forceSwitch);
        }
    }
    
    /// <summary>
    /// The requested age is returned as is, without checking validity; a repeat of the current age
    /// is skipped unless forceSwitch is true.
    /// </summary>
    public virtual Ages SwitchAge(Ages age, bool immediate = false, bool forceSwitch = false)
    {
        if (age == currentAge && forceSwitch == false)
            return age;
 
        CurrentAge = age;
        return age;
    }
    
    public virtual void SetAgeRootsVisibility(bool presentVis, bool alternateVis)
    {
        // Parallax is initialised before each root is activated or hidden, and a missing root is
        // skipped.
        if (presentRoot)
        {	
            MaybeInitializeParallax((int)Ages.Present);
            presentRoot.SetActive(presentVis);
            CrowdWalker[] crowds = presentRoot.GetComponentsInChildren<CrowdWalker>();
            foreach (CrowdWalker c in crowds)
            {
                c.Freeze(presentVis);
            }
        }

        if (alternateRoot)
        {
            MaybeInitializeParallax(1);
            alternateRoot.SetActive(alternateVis);
            CrowdWalker[] crowds = alternateRoot.GetComponentsInChildren<CrowdWalker>();
            foreach (CrowdWalker c in crowds)
            {
                c.Freeze(presentVis);
            }
        }
    }

    protected virtual void MaybeInitializeParallax(int ageIndex)
    {
        // Indexes other than 0 and 1, and empty slots, are ignored.
        if(ageIndex < 0 || ageIndex > 1)
            return;
        
        if(ageIndex == 0 && ageLayerManagers[(int)Ages.Present] == null)
            return;
        
        if(ageIndex == 1 && ageLayerManagers[1] == null)
            return;
        
        ageLayerManagers[ageIndex].MaybeInitializeParallax();
    }

    public virtual Ages SwitchToPresent(bool immediate = false)
    {
        return ApplyAge(Ages.Present, immediate);
    }

    public virtual Ages SwitchToAlternate(bool immediate = false)
    {
        return ApplyAge(alternateAge, immediate);
    }

    /// <summary>
    /// Updates visible layers, the cached layer manager, the dialogue variable CurrentAge, ambient
    /// light and, in play mode, ambience, but never stores the age; only the CurrentAge setter does
    /// that, before calling here.
    /// </summary>
    public virtual Ages ApplyAge(Ages age, bool immediate = false)
    {
        ZENDATRALog.Warning("Applying Age: {0}", age);
        
        if (IsPresent(age))
        {
            SetAgeRootsVisibility(true, false);
        }
        else
        {
            SetAgeRootsVisibility(false, true);
        }

        currentAgeLayerManager = GetCurrentAgeLayerManager();
        AgeLayerManager otherAgeLayerManager = GetOtherAgeLayerManager();
        
        DialogueLua.SetVariable("CurrentAge", age.ToString());

        if (currentAgeLayerManager)
        {
            // Ambient light is left as it was when the shown layer has no manager.
            RenderSettings.ambientLight = currentAgeLayerManager.ambientColor;
        }

        if(Application.isPlaying)
            ZENDATRAMusicManager.Instance.HandleAmbienceAgeSwitch(currentAgeLayerManager, otherAgeLayerManager);
        
        return age;
    }

    public virtual Ages ToggleAge(bool immediate = false)
    {
        // From Present this goes to alternateAge; from any other age it goes to Present.
        if (IsPresent(currentAge))
        {
            Ages ageToApply = alternateAge;
            CurrentAge = ageToApply;
            return ageToApply;
        }
        else
        {
            Ages ageToApply = Ages.Present;
            CurrentAge = ageToApply;
            return ageToApply;
        }
    }

    public virtual Ages NextAge()
    {
        return NextAge(ageSwitchMode);
    }
    
    /// <summary>
    /// Chronological cycles Egypt, Pompeii, Bourbon, Present, then back to Egypt; any other
    /// non-Toggle mode cycles the same ages in reverse. An age outside these four is returned
    /// without a switch.
    /// </summary>
    public virtual Ages NextAge(AgeSwitchMode switchMode)
    {
        if (switchMode == AgeSwitchMode.Toggle)
        {
            return ToggleAge();
        }
        
        if (switchMode == AgeSwitchMode.Chronological)
        {
            switch (currentAge)
            {
                case Ages.Egypt:
                    CurrentAge = Ages.Pompeii;
                    return Ages.Pompeii;
                case Ages.Pompeii:
                    CurrentAge = Ages.Bourbon;
                    return Ages.Bourbon;
                case Ages.Bourbon:
                    CurrentAge = Ages.Present;
                    return Ages.Present;
                case Ages.Present:
                    CurrentAge = Ages.Egypt;
                    return Ages.Egypt;
                default:
                    return currentAge;
            }
        }

        switch (currentAge)
        {
            case Ages.Present:
                CurrentAge = Ages.Bourbon;
                return Ages.Bourbon;
            case Ages.Bourbon:
                CurrentAge = Ages.Pompeii;
                return Ages.Pompeii;
            case Ages.Pompeii:
                CurrentAge = Ages.Egypt;
                return Ages.Egypt;
            case Ages.Egypt:
                CurrentAge = Ages.Present;
                return Ages.Present;
        }
        
        return currentAge;
    }
    
    public virtual Ages ToggleAgeImmediate()
    {
        return ToggleAge(true);
    }
    
    public static bool IsPresent()
    {
        // Reads the singleton's field directly, bypassing the property.
        return IsPresent(Instance.currentAge);
    }
    
    public static bool IsPresent(Ages age)
    {
        return age == Ages.Present;
    }

    /// <summary>
    /// Static shortcut to the singleton; setting runs the full CurrentAge setter.
    /// </summary>
    public static Ages Age
    {
        get { return Instance.CurrentAge; }
        set { Instance.CurrentAge = value; }
    }

    public static Ages EditorAge
    {
        get { return Instance.CurrentAge; }
        // Shows both roots and regathers the layers before the setter hides the inactive root
        // again.
        set 
        {
            Instance.SetAgeRootsVisibility(true, true);
            Instance.GatherAgeLayers();
            Instance.CurrentAge = value;
        }
    }

    protected virtual void BroadcastAgeChange(Ages age)
    {
        // FindObjectsOfType skips inactive objects, so components under a root hidden by this
        // change are not notified here; AlternateAgeAttribute catches up in its OnEnable.
        AgeChangingBehaviour[] toBroadcast = FindObjectsOfType<AgeChangingBehaviour>();
        ActionBehaviour[] toBroadcastActions = FindObjectsOfType<ActionBehaviour>();
        Balloon[] toBroadcastBalloons = FindObjectsOfType<Balloon>();

        foreach (AgeChangingBehaviour item in toBroadcast)
        {
            // forceChange true makes every AgeChangingBehaviour reapply even when its recorded age
            // already matches.
            item.NotifyAgeChanged(age, true);
        }

        foreach (ActionBehaviour item in toBroadcastActions)
        {
            item.NotifyAgeChanged(age);
        }

        foreach (Balloon item in toBroadcastBalloons)
        {
            item.NotifyAgeChanged(age);
        }
        
        if(Application.isPlaying)
            ZENDATRAMusicManager.Instance.NotifyAgeChanged(age);
    }
    
    
    protected virtual void LateUpdate() 
    {
        if(!Application.isPlaying)
            return;
        
	    // In play mode each frame, the parallax of the layer that is not current is updated, and
	    // only while presentRoot exists.
	    if (IsPresent())	
	    {	
	        if(presentRoot && ageLayerManagers[1]!= null)
	            ageLayerManagers[1].ForceParallaxLateUpdate();
	    }
	    else
	    {
	        if(presentRoot && ageLayerManagers[(int)Ages.Present]!= null)
	            ageLayerManagers[(int)Ages.Present].ForceParallaxLateUpdate();
	    }
	}
    
    public static Ages ToggleAgeStatic(bool immediate = false)
    {
        return Instance.ToggleAge(immediate);
    }

    /// <summary>
    /// Inspector button: regathers the roots, then shows both for editing.
    /// </summary>
    [InspectAttribute(1)]
    public virtual void MakeAllLayersVisible()
    {  
        GatherAgeLayers();
        SetAgeRootsVisibility(true, true);
    }
    
    /// <summary>
    /// Inspector quick switches route through EditorAge so both roots are regathered first.
    /// </summary>
    [InspectAttribute(101)]
    [Spacing(Before = 1)]
    protected virtual void QuickSwitchToPresent()
    {
        EditorAge = Ages.Present;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToBourbon()
    {
        EditorAge = Ages.Bourbon;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToEgypt()
    {
        EditorAge = Ages.Egypt;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToPompeii()
    {
        EditorAge = Ages.Pompeii;
    }
}
