using UnityEngine;
using MoreMountains.Tools;

/// <summary>
/// Fades the associated canvas group out or in. Also asserts what sound to play so you may play different fade sounds or mute r override with another sound.
/// </summary>
public class CanvasGroupOverlay : MonoBehaviour
{
    /// <summary>
    /// The duration of the fade in operation. Pass -1 for no fade in / instant fade in.
    /// </summary>
    public float fadeInDuration;

    /// <summary>
    /// The duration of the fade out operation. Pass -1 for no fade out / instant fade out.
    /// </summary>
    public float fadeOutDuration;

    /// <summary>
    /// The name of the sound to play when fading in.
    /// </summary>
    public string showSoundName;

    /// <summary>
    /// The name of the sound to play when fading out.
    /// </summary>
    public string hideSoundName;

    /// <summary>
    /// When non-empty, this replaces showSoundName for fade ins until ResetOverrides clears it.
    /// </summary>
    [HideInInspector]
    public string overrideShowSoundName;

    [HideInInspector]
    public string overrideHideSoundName;

    /// <summary>
    /// The cached CanvasGroup associated with this game object.
    /// </summary>
    protected CanvasGroup cachedCanvasGroup;

    /// <summary>
    /// Whether or not we were initialized. Used to avoid reinitialization.
    /// </summary>
    protected bool initialized;

    /// <summary>
    /// On Awake, we maybe initialize.
    /// Legacy from when the overlay wasn't an instantiated global game object that needed a prefab.
    /// </summary>
    protected virtual void Awake() {
        // Awake and both fade methods go through MaybeInitialize, so a fade called before Awake
        // still finds its CanvasGroup.
        MaybeInitialize();
    }

    /// <summary>
    /// Initializes the component if it wasn't already initialized.
    /// </summary>
    protected virtual void MaybeInitialize() {
        // Guards against repeating the CanvasGroup lookup and the warning log.
        if (initialized) {
            return;
        }

        CanvasGroupOverlayInitialize();
    }

    /// <summary>
    /// Initializes the component.
    /// </summary>
    public virtual void CanvasGroupOverlayInitialize() {
        // Takes the first CanvasGroup on this object or its children; with none found, the fades
        // pass null to the UIManager.
        cachedCanvasGroup = gameObject.GetComponentInChildren<CanvasGroup>();
        ZENDATRALog.Warning("CanvasGroupOverlay Initializing {0} with canvasGroup {1}", gameObject.name, cachedCanvasGroup);

        initialized = true;
    }

    /// <summary>
    /// Resets any names set by overrides used to override what sound is played when we fade.
    /// </summary>
    public virtual void ResetOverrides() {
        overrideShowSoundName = string.Empty;
        overrideHideSoundName = string.Empty;
    }

    /// <summary>
    /// Fade in to complete opacity and play either the overriden sound if overriden or the standard fadeIn sound.
    /// </summary>
    public virtual void FadeIn() {
        MaybeInitialize();

        // An empty override counts as unset, which is what ResetOverrides restores.
        if (string.IsNullOrEmpty(overrideShowSoundName)) {
            ZENDATRAUtils.PlaySound(this, showSoundName);
        }
        else {
            ZENDATRAUtils.PlaySound(this, overrideShowSoundName);
        }
        // The sound is played before the fade starts, so both begin in the same frame.
        PersistentSingleton<UIManager>.Instance.ShowFadingCanvasGroupOverlay(cachedCanvasGroup, fadeInDuration);
    }

    /// <summary>
    /// Fade out to zero opacity and play either the overriden sound if overriden or the standard fadeOut sound.
    /// </summary>
    public virtual void FadeOut() {
        MaybeInitialize();

        if (string.IsNullOrEmpty(overrideHideSoundName)) {
            ZENDATRAUtils.PlaySound(this, hideSoundName);
        }
        else {
            ZENDATRAUtils.PlaySound(this, overrideHideSoundName);
        }
        // The two -1 values fill the earlier parameters so fadeOutDuration lands in the fourth
        // argument of the same UIManager call FadeIn uses.
        PersistentSingleton<UIManager>.Instance.ShowFadingCanvasGroupOverlay(cachedCanvasGroup, -1, -1, fadeOutDuration);
    }
}
