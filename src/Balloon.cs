using DG.Tweening;
using UnityEngine;
using AdvancedInspector;
using UnityEngine.UI;

/// <summary>
/// Drives a speech balloon's sprite, size and show/hide tweens, picking the sprite that fits the
/// current era when an alternate is given.
/// </summary>
public class Balloon : MonoBehaviour
{
    public DOTweenAnimation tweenInMove;
    public DOTweenAnimation tweenInScale;
    public DOTweenAnimation tweenOutMove;
    public DOTweenAnimation tweenOutScale;

    [HideInInspector]
    public bool balloonVisible;

    /// <summary>
    /// Set by the caller that shows the balloon so a later caller can stop its pending hide
    /// coroutine by name through StopLastHideCoroutine.
    /// </summary>
    [HideInInspector]
    public MonoBehaviour lastShownBy;

    [HideInInspector]
    public string lastShownHideCoroutine;

    /// <summary>
    /// Returns the Canvas that this balloon belongs to.
    /// </summary>
    protected Canvas cachedCanvas;

    /// <summary>
    /// Returns the Image component that displays the sprite of this balloon.
    /// </summary>
    protected Image cachedImage;

    /// <summary>
    /// The base sprite for this balloon. This sprite is replaced by the alternate if years are passed forwards or backwards or disabled in the AgeManager.
    /// </summary>
    protected Sprite balloonSprite;

    /// <summary>
    /// The alternate sprite used if years are passed in time. This takes precedence over the BalloonSprite.
    /// </summary>
    protected Sprite balloonSpriteAlternate;

    /// <summary>
    /// The currently shown sprite.
    /// </summary>
    protected Sprite currentBalloonSprite;

    /// <summary>
    /// The default size of the balloon, used when the native size is not.
    /// </summary>
    protected Vector2 defaultBalloonSize = new Vector2(128f, 128f);

    /// <summary>
    /// An internal variable to keep track of the balloon's true size.
    /// </summary>
    protected Vector2 balloonSize = new Vector2(128, 128);

    /// <summary>
    /// If true, the native (pixel perfect) size of the Sprite is used instead of the Balloon Size.
    /// </summary>
    protected bool useNativeSize;

    /// <summary>
    /// A non cached version of the the last initial local position of the speaking balloon.
    /// </summary>
    protected Vector3 savedInitialLocalPosition;

    public virtual Vector2 BalloonSize {
        get {
            return balloonSize;
        }
        // Setting this resizes the image rect immediately, so cachedImage must already be set by
        // Awake before any assignment.
        set {
            balloonSize = value;
            cachedImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, balloonSize.x);
            cachedImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, balloonSize.y);
        }
    }

    [Inspect(InspectorLevel.Debug)]
    public virtual Sprite BalloonSprite {
        get {
            return currentBalloonSprite;
        }
        // Assigns straight to the cached Image, so this also requires Awake to have run first.
        set {
            currentBalloonSprite = value;
            cachedImage.sprite = currentBalloonSprite;
        }
    }

    [Inspect(InspectorLevel.Debug)]
    public virtual bool UseNativeSize {
        get {
            return useNativeSize;
        }
        set {
            useNativeSize = value;

            // With native size on, the stored balloonSize is left unchanged; only turning it off
            // resets the rect to defaultBalloonSize.
            if (useNativeSize)
            {
                cachedImage.SetNativeSize();
                return;
            }

            BalloonSize = defaultBalloonSize;
        }
    }

    /// <summary>
    /// Cache the data used to figure out if a balloon should be shown.
    /// </summary>
    public virtual void Awake()
    {
        // The Canvas may sit above or below this object; the Image is then looked up under that
        // Canvas, not under this transform.
        cachedCanvas = ZENDATRAUtils.GetComponentInChildrenAndParent<Canvas>(transform);

        cachedImage = cachedCanvas.GetComponentInChildren<Image>();
        // Starts hidden so nothing shows until Show is called.
        cachedImage.enabled = false;

        // The position at Awake is kept as the resting point every show and hide restarts from, so
        // the tweens never drift across repeated plays.
        savedInitialLocalPosition = transform.localPosition;
    }

    /// <summary>
    /// Shows the Balloon by fading it in.
    /// </summary>
    /// <param name="balloonSprite">The base sprite to use. This should be in the appropriate time period. The GetAppropriateSprite function will account for whatever play mode we're in.</param>
    /// <param name="balloonSpriteAlternate">An optional alternate to use if, for instance, the player is in the future or past.</param>
    public virtual void Show(Sprite balloonSprite, Sprite balloonSpriteAlternate = null)
    {
        // Both sprites are stored so the parameterless SetAppropriateSprite can re-pick after an
        // era change.
        this.balloonSprite = balloonSprite;
        this.balloonSpriteAlternate = balloonSpriteAlternate;

        BalloonSprite = GetAppropriateSprite(balloonSprite, balloonSpriteAlternate);

        // Scale starts at zero so the scale-in tween grows the balloon from nothing; the image is
        // enabled only after both tweens restart.
        transform.localScale = Vector3.zero;
        transform.localPosition = savedInitialLocalPosition;
        tweenInMove.tween.Restart(true);
        tweenInScale.tween.Restart(true);
        cachedImage.enabled = true;
        balloonVisible = true;
    }

    /// <summary>
    /// Stops the last hide coroutine, used when another Balloon is being shown, while one is still visible.
    /// </summary>
    public virtual void StopLastHideCoroutine() {
        // Needs both the owner and a coroutine name, since StopCoroutine by string only stops
        // coroutines started by name on that same MonoBehaviour.
        if (lastShownBy != null && !string.IsNullOrEmpty(lastShownHideCoroutine))
        {
            lastShownBy.StopCoroutine(lastShownHideCoroutine);
        }
    }

    /// <summary>
    /// Resets the appropriate sprite after a year change or similar event.
    /// </summary>
    public virtual Sprite SetAppropriateSprite(Sprite balloonSprite, Sprite balloonSpriteAlternate = null)
    {
        return BalloonSprite = GetAppropriateSprite(balloonSprite, balloonSpriteAlternate);
    }

    /// <summary>
    /// Resets the appropriate sprite after a year change or similar event.
    /// </summary>
    public virtual Sprite SetAppropriateSprite()
    {
        return BalloonSprite = GetAppropriateSprite(balloonSprite, balloonSpriteAlternate);
    }

    /// <summary>
    /// Gets the appropriate sprite for the given play mode and given sprites.
    /// </summary>
    /// <param name="balloonSprite">Generally used as the present-time character sprite.</param>
    /// <param name="balloonSpriteAlternate">Generally used as the alternative time character sprite.</param>
    public virtual Sprite GetAppropriateSprite(Sprite balloonSprite, Sprite balloonSpriteAlternate) {
        // With no alternate, the base sprite is used in every era.
        if (balloonSpriteAlternate == null) {
            return balloonSprite;
        }

        // Without an AgeManager in the scene the base sprite is the fallback, so scenes without
        // era switching still show a balloon.
        if(ZENDATRAUtils.ExistsInScene<AgeManager>()) {
            if (AgeManager.IsPresent()) {
                return balloonSprite;
            }
            else {
                return balloonSpriteAlternate;
            }
        } else {
            return balloonSprite;
        }
    }

    /// <summary>
    /// Hides the balloon.
    /// </summary>
    public virtual void Hide()
    {
        // Hide starts from full scale, unlike Show, so the out tweens always shrink from the same
        // state; the image stays enabled until something disables it.
        transform.localScale = Vector3.one;
        transform.localPosition = savedInitialLocalPosition;
        tweenOutMove.tween.Restart(true);
        tweenOutScale.tween.Restart(true);
        balloonVisible = false;
    }

    /// <summary>
    /// Hides the balloon without animating it.
    /// </summary>
    public virtual void HideImmediately() {
        // Unlike Hide, the image is turned off here at once and no tween runs.
        cachedImage.enabled = false;
        transform.localScale = Vector3.one;
        transform.localPosition = savedInitialLocalPosition;
        balloonVisible = false;
    }

    /// <summary>
    /// Parents the global balloon prefab under the given transform at its pose and returns the
    /// Balloon found anywhere under the new instance.
    /// </summary>
    public static Balloon InstantiateBalloonOn(Transform trans) {
        GameObject balloon = Instantiate(GlobalGameSettings.Instance.balloonPrototype, trans.position, trans.rotation);
        balloon.transform.parent = trans;

        return balloon.GetComponentInChildren<Balloon>();
    }

    /// <summary>
    /// The age argument is unused; the choice is re-read from AgeManager through
    /// GetAppropriateSprite.
    /// </summary>
    public virtual void NotifyAgeChanged(Ages age) {
        SetAppropriateSprite();
    }
}
