using UnityEngine;

public enum TriggerTypes
{
    OnUse,
    OnPlayerStart,
    OnAgeChange,
    BeforeSceneStartMusicThemePlay,
    AfterSceneStartMusicThemePlay
}

/// <summary>
/// Base of the dialogue actions: the effect runs when the event named by triggerType happens and
/// the action is enabled.
/// </summary>
public class ActionBehaviour : MonoBehaviour
{
    public TriggerTypes triggerType;

    [SerializeField]
    protected bool actionEnabled = true;

    public virtual bool ActionEnabled
    {
        get { return actionEnabled; }
        set { actionEnabled = value; }
    }

    public virtual void DoOnPlayerStart(MainCharacter mainCharacter)
    {
        MaybeDoActionEffect(TriggerTypes.OnPlayerStart, mainCharacter);
    }

    public virtual void NotifyAgeChanged(Ages age)
    {
        MaybeDoActionEffect(TriggerTypes.OnAgeChange, null);
    }

    public virtual void NotifyBeforeSceneStartMusicThemePlay()
    {
        MaybeDoActionEffect(TriggerTypes.BeforeSceneStartMusicThemePlay, null);
    }

    public virtual void NotifyAfterSceneStartMusicThemePlay()
    {
        MaybeDoActionEffect(TriggerTypes.AfterSceneStartMusicThemePlay, null);
    }

    /// <summary>
    /// Sent by the Dialogue System when the player uses this object.
    /// </summary>
    public virtual void OnUse(Transform actor)
    {
        MaybeDoActionEffect(TriggerTypes.OnUse, actor);
    }

    protected virtual void MaybeDoActionEffect(TriggerTypes trigger, UnityEngine.Object obj)
    {
        if (triggerType == trigger && ActionEnabled)
        {
            DoActionEffect(obj);
        }
    }

    /// <summary>
    /// The action's effect; obj is the user, the player or null. Subclasses override it.
    /// </summary>
    protected virtual void DoActionEffect(UnityEngine.Object obj)
    {
    }
}
