/*
 * Persistent singleton that drives the shared UI. Each frame it shows the age-switch icon only
 * when switching is allowed and the player is free. It offers a full-screen overlay that can fade
 * in, stay and fade out, timed fades for any CanvasGroup, countdown and sketch panels, and lookup
 * of listed components by object name. Fades run as coroutines started by name, each carrying its
 * texts, sprite and durations in an info object. The overlay's CanvasGroup and Image are cached in
 * Awake from overlayPanel, and the show, set and fade methods depend on them.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Add this component to any object that owns UI to make it persistent across scenes.
/// </summary>
public class UIManager : PersistentSingleton<UIManager>
{
    /// <summary>
    /// OverlayFadeInfo is a class containing info used in ShowFadingOverlayCo coroutine to manage the animation
    /// of the Transition Screen Overlay which is used for in-game scene transitions
    /// </summary>
    public class OverlayFadeInfo
    {
        public string mainText;
        public string subText;
        public Sprite overlaySprite;
        public float fadeInDuration;
        public float fullyShownDuration;
        public float fadeOutDuration;

        /// <summary>
        /// The sprite-only form leaves both texts empty. HideOverlay uses it with a null sprite,
        /// since its coroutine reads only fadeOutDuration.
        /// </summary>
        public OverlayFadeInfo(Sprite overlaySprite, float fadeInDuration, float fullyShownDuration, float fadeOutDuration)
        {
            this.mainText = string.Empty;
            this.subText = string.Empty;
            this.overlaySprite = overlaySprite;
            this.fadeInDuration = fadeInDuration;
            this.fullyShownDuration = fullyShownDuration;
            this.fadeOutDuration = fadeOutDuration;
        }

        /// <summary>
        /// The text form always uses the black overlay sprite from GlobalGameSettings, read when
        /// the object is built.
        /// </summary>
        public OverlayFadeInfo(string mainText, string subText, float fadeInDuration, float fullyShownDuration, float fadeOutDuration)
        {
            this.mainText = mainText;
            this.subText = subText;
            this.overlaySprite = GlobalGameSettings.Instance.overlaySpriteBlack;
            this.fadeInDuration = fadeInDuration;
            this.fullyShownDuration = fullyShownDuration;
            this.fadeOutDuration = fadeOutDuration;
        }

        public OverlayFadeInfo(string mainText, string subText, Sprite overlaySprite, float fadeInDuration, float fullyShownDuration, float fadeOutDuration)
        {
            this.mainText = mainText;
            this.subText = subText;
            this.overlaySprite = overlaySprite;
            this.fadeInDuration = fadeInDuration;
            this.fullyShownDuration = fullyShownDuration;
            this.fadeOutDuration = fadeOutDuration;
        }
    }

    /// <summary>
    /// Timing for fading an arbitrary CanvasGroup. Its coroutine skips the stay or fade-out phase
    /// only for negative durations.
    /// </summary>
    public class CanvasGroupOverlayFadeInfo
    {
        public CanvasGroup canvasGroup;
        public float fadeInDuration;
        public float fullyShownDuration;
        public float fadeOutDuration;

        public CanvasGroupOverlayFadeInfo(CanvasGroup canvasGroup, float fadeInDuration, float fullyShownDuration, float fadeOutDuration)
        {
            this.canvasGroup = canvasGroup;
            this.fadeInDuration = fadeInDuration;
            this.fullyShownDuration = fullyShownDuration;
            this.fadeOutDuration = fadeOutDuration;
        }
    }

    public GameObject ageSwitchObject;
    public CountdownTimer countdownTimer;
    public GameObject mainMenuObject;
    public GameObject overlayPanel;
    public TMPro.TextMeshProUGUI overlayPanelMainText;
    public TMPro.TextMeshProUGUI overlayPanelSubText;
    public UIPagedText fatherLetter;
    public UISketch sketchPanelUI;
    /// <summary>
    /// GetCanvasGroup searches this list, matching entries by their GameObject name.
    /// </summary>
    public System.Collections.Generic.List<Component> runtimeReferenceList;

    // Cache
    protected CanvasGroup cachedOverlayPanelCanvasGroup;
    protected Image cachedOverlayPanelImage;

    protected override void Awake()
    {
        base.Awake();
        cachedOverlayPanelCanvasGroup = overlayPanel.GetComponentInChildren<CanvasGroup>();
        cachedOverlayPanelImage = overlayPanel.GetComponentInChildren<Image>();
    }

    /// <summary>
    /// The icon shows only when no game is loading, age switching is allowed, no conversation is
    /// active, a MainCharacter exists, and that character has a forced-movement ability that is not
    /// moving it. A missing ability hides the icon.
    /// </summary>
    public virtual void UpdateTimerIcon()
    {
        // Put conditionals where the age switch icon should be hidden
        bool result = !ZENDATRAGameManager.Instance.isLoadingGame;
        CharacterHorizontalMovementForcedTowardsX forcedMovement;
        if (result && AgeManager.Instance.canSwitchAge && !DialogueManager.IsConversationActive && ZENDATRAUtils.ExistsInScene<MainCharacter>())
        {
            forcedMovement = Singleton<MainCharacter>.Instance.GetComponentInChildren<CharacterHorizontalMovementForcedTowardsX>();
            if (forcedMovement != null) result = !forcedMovement.IsForcedlyMoving;
            else result = false;
        }
        else result = false;

        // This runs every frame from Update, so it overrides on the next frame whatever
        // SwitchToSwitchAgeUI or SwitchToCountdownUI set on ageSwitchObject.
        ageSwitchObject.SetActive(result);
    }

    public virtual void Update()
    {
        UpdateTimerIcon();

        // The GUIManager arrows are hidden for as long as a game is loading.
        Singleton<GUIManager>.Instance.Arrows.gameObject.SetActive(!ZENDATRAGameManager.Instance.isLoadingGame);
    }

    public virtual void FadeInOverlay()
    {
        ZENDATRALog.Log("OVERLAY FadeIn");
        // Alpha is zeroed before activation, so the panel cannot appear for a frame at a leftover
        // alpha.
        cachedOverlayPanelCanvasGroup.alpha = 0.0f;
        overlayPanel.SetActive(true);
    }

    /// <summary>
    /// Only makes the panel fully opaque and active. The texts and sprite come from an earlier
    /// SetOverlay call.
    /// </summary>
    public virtual void ShowOverlay(string mainText = "", string subText = "", Sprite spriteOverlay = null)
    {
        ZENDATRALog.Log("OVERLAY Show {0}", spriteOverlay);
        cachedOverlayPanelCanvasGroup.alpha = 1.0f;
        overlayPanel.SetActive(true);
    }

    public virtual void HideOverlay()
    {
        ZENDATRALog.Log("OVERLAY Hide");
        // Deactivates without touching alpha; FadeInOverlay and ShowOverlay reset alpha when they
        // show the panel again.
        overlayPanel.SetActive(false);
    }

    public virtual void ShowMainMenu()
    {
        mainMenuObject.SetActive(true);
    }

    public virtual void HideMainMenu()
    {
        mainMenuObject.SetActive(false);
    }

    /// <summary>
    /// A duration of zero or less hides at once. Otherwise the panel fades out from whatever alpha
    /// it currently has.
    /// </summary>
    public virtual void HideOverlay(float fadeOutDuration)
    {
        ZENDATRALog.Log("OVERLAY Hide In fadeOutDuration:{0}", fadeOutDuration);
        if (fadeOutDuration <= 0.0f)
        {
            ZENDATRALog.Log("OVERLAY hide 0 duration");
            HideOverlay();
        }
        else StartCoroutine("HideOverlayCo", new OverlayFadeInfo(null, 0.0f, 0.0f, fadeOutDuration));
    }

    protected virtual IEnumerator HideOverlayCo(OverlayFadeInfo info)
    {
        ZENDATRALog.Log("OVERLAY HideOverlayCo fadeOutDuration:{0}", info.fadeOutDuration);
        float _alpha = cachedOverlayPanelCanvasGroup.alpha;
        // The rate makes the fade last fadeOutDuration from the current alpha: alpha 0.6 over 2 s
        // falls by 0.3 per second.
        float _alphaSpeed = _alpha / info.fadeOutDuration;
        while (_alpha > 0.0f)
        {
            // The loop ends on the first frame the alpha reaches zero or below, and the panel is
            // then deactivated.
            _alpha -= Time.deltaTime * _alphaSpeed;
            cachedOverlayPanelCanvasGroup.alpha = _alpha;
            yield return null;
        }

        overlayPanel.SetActive(false);
        ZENDATRALog.Log("OVERLAY HideOverlayCo COMPLETE");
    }

    public virtual void SetOverlay(string mainText = "", string subText = "", Sprite spriteOverlay = null)
    {
        ZENDATRALog.Log("OVERLAY Set mainText:{0} subText:{1} spriteOverlay:{2}", mainText, subText, spriteOverlay);
        cachedOverlayPanelImage.sprite = spriteOverlay;
        overlayPanelMainText.text = string.Empty;
        overlayPanelSubText.text = string.Empty;

        ZENDATRAUtils.SetLocalizedTextField(overlayPanelMainText, mainText);
        ZENDATRAUtils.SetLocalizedTextField(overlayPanelSubText, subText);
    }

    public virtual void ShowFadingOverlay(string mainText, string subText, Sprite spriteOverlay, float fadeInDuration, float fullyShownDuration, float fadeOutDuration, bool blockRaycasts)
    {
        ZENDATRALog.Log("OVERLAY ShowFadingOverlay mainText:{0} subText:{1} spriteOverlay:{2} fadeInDuration:{3} fullyShownDuration:{4} fadeOutDuration:{5} blockRaycasts:{6}", mainText, subText, spriteOverlay, fadeInDuration, fullyShownDuration, fadeOutDuration, blockRaycasts);
        // All three flags follow blockRaycasts, so true makes the overlay catch clicks. They are
        // not reset when the fade ends.
        cachedOverlayPanelCanvasGroup.interactable = blockRaycasts;
        cachedOverlayPanelCanvasGroup.blocksRaycasts = blockRaycasts;
        cachedOverlayPanelImage.raycastTarget = blockRaycasts;
        // Started by name, so it can be stopped with StopCoroutine using the same name.
        StartCoroutine("ShowFadingOverlayCo", new OverlayFadeInfo(mainText, subText, spriteOverlay, fadeInDuration, fullyShownDuration, fadeOutDuration));
    }

    protected virtual IEnumerator ShowFadingOverlayCo(OverlayFadeInfo info)
    {
        ZENDATRALog.Log("OVERLAY ShowFadingOverlayCo mainText:{0} subText:{1} spriteOverlay:{2} fadeInDuration:{3} fullyShownDuration:{4} fadeOutDuration:{5}", info.mainText, info.subText, info.overlaySprite, info.fadeInDuration, info.fullyShownDuration, info.fadeOutDuration);
        // The texts and sprite are set even when every duration is zero. In that case all phases
        // are skipped and the panel is simply hidden.
        SetOverlay(info.mainText, info.subText, info.overlaySprite);
        float _alpha = 0.0f;
        // A fade-in of zero or less skips straight to the stay phase without activating the panel;
        // the stay or fade-out phase then makes it visible.
        if (info.fadeInDuration > 0.0f)
        {
            ZENDATRALog.Log("OVERLAY FadeIn duration is not instant");
            FadeInOverlay();

            // Cross-fade from alpha = 0.0f to alpha = 1.0f
            _alpha = 0.0f;
            while (_alpha < 1.0f)
            {
                // Each frame adds deltaTime divided by the duration: 0.5 s at 60 fps raises alpha
                // by about 0.033 per frame and reaches 1 in about 30 frames.
                _alpha = Mathf.Min(_alpha + Time.deltaTime / info.fadeInDuration, 1.0f);
                cachedOverlayPanelCanvasGroup.alpha = _alpha;
                yield return null;
            }

            // Holds one extra frame at full alpha before the stay phase.
            yield return null;
            ZENDATRALog.Log("OVERLAY FadeIn COMPLETE");
        }

        if (info.fullyShownDuration > 0.0f)
        {
            ZENDATRALog.Log("OVERLAY Stay duration is greater than 0");
            _alpha = 1.0f;

            // Set the overlay so the text will be instantly visible
            ShowOverlay(string.Empty, string.Empty, null);
            yield return null;
            // The total hold is one frame plus fullyShownDuration in scaled game time.
            yield return new WaitForSeconds(info.fullyShownDuration);
            ZENDATRALog.Log("OVERLAY Stay COMPLETE");
        }

        if (info.fadeOutDuration > 0.0f)
        {
            ZENDATRALog.Log("OVERLAY FadeOut duration is not instant");
            _alpha = 1.0f;
            // The panel is shown at alpha 1 before fading out, so the fade-out always starts from
            // fully opaque whatever came before.
            ShowOverlay(string.Empty, string.Empty, null);
            yield return null;

            while (_alpha > 0.0f)
            {
                // Mathf.Max lands exactly on zero on the last step, which ends the loop.
                _alpha = Mathf.Max(_alpha - Time.deltaTime / info.fadeOutDuration, 0.0f);
                cachedOverlayPanelCanvasGroup.alpha = _alpha;
                yield return null;
            }
            ZENDATRALog.Log("OVERLAY FadeOut COMPLETE");
        }

        ZENDATRALog.Log("OVERLAY FadeInStayOut about to Hide Overlay");
        // Deactivates the panel. With no fade-out, this cuts straight from fully shown to hidden.
        HideOverlay();
        ZENDATRALog.Log("OVERLAY FadeInStayOut COMPLETE");
    }

    /// <summary>
    /// With the -1 defaults, the stay and fade-out phases are skipped, so after a positive fade-in
    /// the group stays active at full alpha. If the fade-in is also zero, alpha is still 0 and the
    /// group is deactivated at once.
    /// </summary>
    public virtual void ShowFadingCanvasGroupOverlay(CanvasGroup canvasGroup, float fadeInDuration, float fullyShownDuration = -1f, float fadeOutDuration = -1f)
    {
        StartCoroutine("ShowFadingCanvasGroupOverlayCo", new CanvasGroupOverlayFadeInfo(canvasGroup, fadeInDuration, fullyShownDuration, fadeOutDuration));
    }

    protected virtual IEnumerator ShowFadingCanvasGroupOverlayCo(CanvasGroupOverlayFadeInfo info)
    {
        float _alpha = 0f;
        CanvasGroup _cg = info.canvasGroup;
        // The group is forced to alpha 0 and activated first, so a zero fade-in leaves it
        // invisible until the stay phase sets full alpha.
        _cg.alpha = 0f;
        _cg.gameObject.SetActive(true);
        if (info.fadeInDuration > 0.0f)
        {
            ZENDATRALog.Log("OVERLAYCG FadeIn duration is not instant");
            _cg.alpha = 0f;

            // Cross-fade from alpha = 0.0f to alpha = 1.0f
            while (_alpha < 1.0f)
            {
                _alpha = Mathf.Min(_alpha + Time.deltaTime / info.fadeInDuration, 1.0f);
                _cg.alpha = _alpha;
                yield return null;
            }

            yield return null;
            ZENDATRALog.Log("OVERLAYCG FadeIn COMPLETE");

            _alpha = 1.0f;
        }

        // Unlike the panel overlay's > 0 test, a stay of exactly 0 still snaps to full alpha and
        // waits a frame; only a negative value skips this phase.
        if (info.fullyShownDuration >= 0.0f)
        {
            ZENDATRALog.Log("OVERLAYCG Stay duration is greater than 0");
            _alpha = 1.0f;
            _cg.alpha = _alpha;
            yield return null;

            yield return new WaitForSeconds(info.fullyShownDuration);
            ZENDATRALog.Log("OVERLAYCG Stay COMPLETE");
        }

        // A fade-out of exactly 0 makes the step infinite, which Mathf.Max clamps to 0, so the
        // group vanishes on the first loop frame.
        if (info.fadeOutDuration >= 0.0f)
        {
            ZENDATRALog.Log("OVERLAYCG FadeOut duration is not instant");
            _alpha = 1.0f;
            _cg.alpha = _alpha;
            yield return null;

            while (_alpha > 0.0f)
            {
                _alpha = Mathf.Max(_alpha - Time.deltaTime / info.fadeOutDuration, 0.0f);
                _cg.alpha = _alpha;
                yield return null;
            }
            ZENDATRALog.Log("OVERLAYCG FadeOut COMPLETE");
        }

        ZENDATRALog.Log("OVERLAYCG FadeInStayOut about to Hide Overlay");
        // The group is deactivated only when alpha ended at zero. A group left at full alpha stays
        // active.
        if (_alpha <= 0f)
        {
            info.canvasGroup.gameObject.SetActive(false);
        }
        ZENDATRALog.Log("OVERLAYCG FadeInStayOut COMPLETE");
    }

    public virtual void BeginCountdown(float duration = 0f)
    {
        // The icon is hidden here, but UpdateTimerIcon may show it again on the next frame if its
        // conditions hold.
        SwitchToCountdownUI();

        countdownTimer.BeginCountdown(duration);
    }

    public virtual void SwitchToCountdownUI()
    {
        ageSwitchObject.SetActive(false);
        countdownTimer.gameObject.SetActive(true);
    }

    public virtual void SwitchToSwitchAgeUI()
    {
        ageSwitchObject.SetActive(true);
        countdownTimer.gameObject.SetActive(false);
    }

    public virtual void ShowSketchUI(Sprite sketchSprite)
    {
        sketchPanelUI.ShowSketch(sketchSprite);
    }

    public virtual void HideSketchUI()
    {
        sketchPanelUI.HideSketch();
    }

    public virtual CanvasGroup GetCanvasGroup(string canvasGroupName)
    {
        // SingleOrDefault throws if two entries share the name. The cast gives null when nothing
        // matches or the match is not a CanvasGroup.
        return runtimeReferenceList.SingleOrDefault(o => o.gameObject.name == canvasGroupName) as CanvasGroup;
    }
}
