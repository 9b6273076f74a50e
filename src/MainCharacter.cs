/*
 * Player character built on a Corgi Engine Character. Awake caches the animator, horizontal
 * movement and input manager. Movement, interaction and action cancelling are gated behind sitting
 * and driving states. Speed follows a Lua running flag: Running writes the flag, and
 * SetAppropriateSpeed reads it back to choose either the running speed or the scene's walking
 * speed. Sitting is a timed sequence. BeginSitDown is followed 1.5 s later by TweeningToSit.
 * EndSitDown is followed 1.5 s later by SetCanMoveToTrue, which restores movement and the
 * interactable. Update ends sitting early when the player pushes horizontally. Driving parents the
 * character to the vehicle's driver point until LeaveVehicle.
 */
using System.Linq;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using PixelCrushers.DialogueSystem;

public class MainCharacter : Singleton<MainCharacter> {

    /// <summary>
    /// Set by BeginSitDown and cleared by EndSitDown. While it is true, CanMove reads false and its
    /// setter forces canMove to false.
    /// </summary>
    [HideInInspector]
    public bool isSitting;

    [HideInInspector]
    public bool isDriving;

    /// <summary>
    /// Mirrors the last value passed to Running. SetAppropriateSpeed reads the Lua variable rather
    /// than this field.
    /// </summary>
    [HideInInspector]
    public bool isRunning;

    // Cached comps
    protected Animator cachedAnimator;
    protected Spine.Unity.SkeletonAnimator cachedSkeletonAnimator;
    protected Character cachedCharacter;
    protected CharacterHorizontalMovement cachedHorizontalMovement;
    protected InputManager cachedInputManager;

    // Locals
    protected bool isPlayingSitDownAnimation;
    /// <summary>
    /// Together with isPlayingSitDownAnimation, this blocks the Update auto-stand while either 1.5
    /// s transition is running.
    /// </summary>
    protected bool isPlayingStandUpAnimation;
    /// <summary>
    /// The interactable that started the current sit or drive. For sitting, it is disabled until
    /// SetCanMoveToTrue re-enables it.
    /// </summary>
    protected Interactable triggeringInteractable;
    protected Interactable lastTriggeringInteractable;

    public enum MainCharacterSpeeds { Default = 0, Indoor = 5, Custom = 500 };

    [HideInInspector]
    public ActionDialogue currentActionDialogue;

    /// <summary>
    /// Raw flags. The properties below apply the sitting and driving overrides on top of them.
    /// </summary>
    [HideInInspector]
    public bool canMove = true;
    
    [HideInInspector]    
    public bool canInteract = true;

    [HideInInspector]
    public bool canCancelActions = true;

    public virtual bool CanMove
    {
        get
        {
            if( isSitting || isDriving )
                return false;
            else
                return canMove;
        }
        // The result is also pushed to the Corgi character, so setting true while sitting or
        // driving still leaves the character frozen.
        set
        {
            if( isSitting || isDriving )
                canMove = false;
            else
                canMove = value;

            ZENDATRALog.Warning("MainChar set to move {0}", canMove);
            ZENDATRAUtils.SetCorgiCharacterCanMove(gameObject, canMove);
        }
    }

    public virtual bool CanInteract
    {
        get
        {
            return canInteract;
        }
        set
        {
            canInteract = value;
            ZENDATRALog.Warning("MainChar set CanInteract {0}", canInteract);
        }
    }

    public virtual bool Running
    {
        get
        {
            return isRunning;
        }
        set
        {
            ZENDATRALog.Log("RUNNING: {0}", isRunning);
            isRunning = value;
           
            // The Lua variable is written before SetAppropriateSpeed, because that method reads
            // the running state back from Lua.
            DialogueLua.SetVariable(GlobalGameSettings.Instance.mainCharRunningLUAVariableName, value);

            SetAppropriateSpeed();
        }
    }

    public virtual InputManager PlayerInputManager
    {
        get
        {
            return cachedInputManager;
        }
    }

    public virtual bool CanCancelActions
    {
        get
        {
            // Driving blocks cancelling whatever canCancelActions holds, although the setter still
            // stores the given value.
            if( isDriving )
                return false;
            else
                return canCancelActions;
        }
        set
        {
            canCancelActions = value;
            ZENDATRALog.Warning("MainChar sets CanCancelActions to {0}", canCancelActions);
        }
    }

    public virtual Interactable TriggeringInteractable
    {
        get
        {
            return triggeringInteractable;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        cachedAnimator = GetComponentInChildren<Animator>();
        // The result is used immediately, so an Animator must exist among the children.
        cachedAnimator.SetBool("Player", true);
        cachedSkeletonAnimator = GetComponentInChildren<Spine.Unity.SkeletonAnimator>();
        cachedHorizontalMovement = GetComponentInChildren<CharacterHorizontalMovement>();

        // Runs in Awake, so the GlobalGameSettings and ZENDATRASceneManager instances must already
        // exist.
        SetAppropriateSpeed();

        // Fetched after SetAppropriateSpeed, which needs only the animator and horizontal movement
        // cached above.
        cachedCharacter = GetComponentInChildren<Character>();
        cachedInputManager = cachedCharacter.LinkedInputManager;
    }

    public virtual void SetAppropriateSpeed()
    {
        MovementSpeedInfo info;
        // Reads Lua, so a running state set from dialogue also takes effect here. Running uses the
        // global running speed name, and walking uses the walking speed name of the current scene
        // manager.
        if( DialogueLua.GetVariable(GlobalGameSettings.Instance.mainCharRunningLUAVariableName).AsBool )
        {
            cachedAnimator.SetBool("Running", true);
            cachedAnimator.SetFloat("WalkToRunBlend", 1.0f);
            info = GlobalGameSettings.GetMainCharSpeedInfoFromName(GlobalGameSettings.Instance.mainCharRunningSpeedName);
        }
        else
        {
            cachedAnimator.SetBool("Running", false);
            cachedAnimator.SetFloat("WalkToRunBlend", 0.0f);
            info = GlobalGameSettings.GetMainCharSpeedInfoFromName(ZENDATRASceneManager.Instance.sceneStartMainCharWalkingSpeedName);
        }

        ApplyMovementSpeedInfo(info);
    }

    public virtual void ApplyMovementSpeedInfo(MovementSpeedInfo info)
    {
        // Both speed fields get the same value, and the walk animation is scaled by the info's
        // multiplier.
        cachedHorizontalMovement.MovementSpeed = info.movementSpeed;
        cachedHorizontalMovement.WalkSpeed = info.movementSpeed;
        cachedAnimator.SetFloat("WalkAnimationSpeedMultiplier", info.animationMultiplier);
    }

    protected virtual void Start()
    {
        // Apply OnPlayerStart behaviours
        var behaviours = FindObjectsOfType<ActionBehaviour>();

        // Only enabled behaviours with the OnPlayerStart trigger run, in the order
        // FindObjectsOfType returns them.
        var playerStartBehaviours = behaviours.Where(o => o.triggerType == TriggerTypes.OnPlayerStart && o.ActionEnabled).ToList();

        foreach (var behaviour in playerStartBehaviours)
        {
            behaviour.DoOnPlayerStart(this);
        }

        // If we are using a camera manager that requires us, set it up
        PersistentSingleton<ZENDATRACameraManager>.Instance.OnPlayerStart(this);

        // If we are using a scene manager that requires us, let it set it up
        ZENDATRASceneManager.Instance.OnPlayerStart(this);
    }

    public virtual void MoveToXPosition(float x)
    {
        Vector3 newPosition = new Vector3(x, transform.position.y, transform.position.z);

        // Moves by the world-space difference, so only X changes while Y and Z stay where they
        // are.
        transform.Translate(newPosition - transform.position, Space.World);
    }

    public virtual void BeginSitDown(bool reading = false, Interactable triggeringInteractable = null)
    {
        // Stored even when null, which clears any interactable kept from an earlier action.
        this.triggeringInteractable = triggeringInteractable;

        if( triggeringInteractable != null )    
            triggeringInteractable.IsInteractive = false;
        
        isSitting = true;
        CanMove = false;
        cachedAnimator.SetBool("Sitting", true);
        cachedAnimator.SetBool("Reading", reading);
        isPlayingSitDownAnimation = true;

        // After 1.5 s, TweeningToSit clears isPlayingSitDownAnimation, and from then on Update may
        // cancel the sit.
        Invoke("TweeningToSit", 1.5f);
    }

    public virtual void TweeningToSit()
    {
        isPlayingSitDownAnimation = false;
    }

    public virtual void EndSitDown()
    {
        ZENDATRALog.Warning("EndSitDown!");

        // Clearing isSitting first lets the CanMove setter in SetCanMoveToTrue accept true.
        isSitting = false;
        cachedAnimator.SetBool("Sitting", false);
        cachedAnimator.SetBool("Reading", false);        
        isPlayingStandUpAnimation = true;

        // Movement returns only through SetCanMoveToTrue after 1.5 s. Until then,
        // isPlayingStandUpAnimation stops Update from calling EndSitDown again.
        Invoke("SetCanMoveToTrue", 1.5f);
    }

    public virtual void EnterVehicle(ZENDATRAVehicle vehicle, Interactable triggeringInteractable)
    {
        // Stored but, unlike in BeginSitDown, not disabled. LeaveVehicle clears it.
        this.triggeringInteractable = triggeringInteractable;

        cachedCharacter.Face(vehicle.GetDriverFacing());
        // isDriving is set before the flag setters, so the CanMove and CanCancelActions getters
        // report false while driving.
        isDriving = true;
        CanCancelActions = false;
        CanMove = false;
        CanInteract = false;
        cachedAnimator.SetBool("Driving", true);
        // Zeroing the local position and rotation puts the character exactly on the driver point,
        // and it then moves with the vehicle.
        transform.parent = vehicle.driverTransform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    public virtual void LeaveVehicle(ZENDATRAVehicle vehicle)
    {
        // isDriving is cleared first so the CanMove setter accepts true.
        isDriving = false;
        CanCancelActions = true;
        CanMove = true;
        CanInteract = true;
        cachedAnimator.SetBool("Driving", false);
        // Unparenting keeps the current world position. Scale and rotation are then reset
        // explicitly.
        transform.parent = null;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        triggeringInteractable = null;
    }

    public virtual void SetDrivingStance(float drivingStance)
    {
        cachedAnimator.SetFloat("DrivingStance", drivingStance);
    }

    public virtual void SetCanMoveToTrue()
    {
        isPlayingStandUpAnimation = false;
        CanMove = true;

        // The interactable disabled in BeginSitDown is re-enabled, moved to
        // lastTriggeringInteractable, and cleared from the current slot.
        if( triggeringInteractable != null )
        {
            triggeringInteractable.IsInteractive = true;
            lastTriggeringInteractable = triggeringInteractable;
            triggeringInteractable = null;
        }
    }

    // Update is called once per frame
    protected virtual void Update ()
    {
        // !canMove reads the raw field, which BeginSitDown set to false. Both transition flags
        // must be clear, so the sit can't be cancelled during either 1.5 s animation window.
        if( isSitting && !canMove && !isPlayingSitDownAnimation && !isPlayingStandUpAnimation && PlayerIsTryingToMove() && CanCancelActions )
        {
            // Immediately stand up if we start walking and we can cancel sitting
            Singleton<MainCharacter>.Instance.EndSitDown();
        }
	}

    public void OnConversationStart(Transform actor)
    {
        
    }

    public void OnConversationEnd(Transform actor)
    {
        
    }

    public bool PlayerIsTryingToMove()
    {
        // Any non-zero horizontal input counts, however small.
        return cachedInputManager.PrimaryMovement.x != 0;
    }

    public bool PlayerIsTryingToMoveAndCanCancelActions()
    {
        return cachedInputManager.PrimaryMovement.x != 0 && CanCancelActions;
    }

    /// <summary>
    /// Cancels pending TweeningToSit and SetCanMoveToTrue invokes so they don't run after
    /// destruction.
    /// </summary>
    void OnDestroy()
    {
        // Handle cancelling all invokes here
        CancelInvoke();
    }
}
