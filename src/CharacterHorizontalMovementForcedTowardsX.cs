using MoreMountains.CorgiEngine;
using UnityEngine;
using MoreMountains.Tools;

/// <summary>
/// Inherits from the standard horizontal movement ability, but can force the character to walk towards a certain point,
/// and keeps walking until that point is reached or cancelled by input.
/// </summary>
public class CharacterHorizontalMovementForcedTowardsX : CharacterHorizontalMovement
{
    /// <summary>
    /// The X target to move towards. Note that you also need to call ForceMoveTowardsTargetX to begin moving until the target is reached.
    /// </summary>
    [Header("Interaction")]
    public float targetX;

    /// <summary>
    /// An override for the targetX as a transform.
    /// </summary>
    public Transform overrideTarget;

    /// <summary>
    /// The forced movement will stop when the character is closer than this distance to the target X.
    /// </summary>
    public float goalReachedThreshold;

    /// <summary>
    /// Enable this to break the movement whenever the player is present and gives a firm input in the forced direction,
    /// thus cancelling force movement, if the player is required to move themselves as well.
    /// </summary>
    [Space(10)]
    public bool inputBreaksMovement;

    /// <summary>
    /// If inputBreaksMovement is true, then a threshold needs to be passed from gamepad or keyboard controls for the forced movement to be cancelled.
    /// This implementation allows for slightly angled inputs to not stop the movement.
    /// </summary>
    public float breakMovementThreshold;

    /// <summary>
    /// A delegate for move events.
    /// </summary>
    public delegate void MovementEvent(CharacterHorizontalMovementForcedTowardsX movement);

    /// <summary>
    /// The direction we're currently moving in. Positive for right and negative for left.
    /// </summary>
    protected int xDirection;

    /// <summary>
    /// Whether or not the forced movement is active.
    /// </summary>
    protected bool isForcedlyMoving;

    /// <summary>
    /// Broadcasted if the forced move is cancelled by input.
    /// </summary>
    public event MovementEvent OnCancel;

    /// <summary>
    /// Broadcasted if the forced move reaches the goal X.
    /// </summary>
    public event MovementEvent OnReachedX;

    /// <summary>
    /// Exposes the forced movement state and updates the timer icon when it changes.
    /// </summary>
    public bool IsForcedlyMoving {
        // Setter only reacts on a real change, so the timer icon is refreshed once per start or
        // stop.
        get {
            return isForcedlyMoving;
        }
        set {
            if (value != isForcedlyMoving) {
                isForcedlyMoving = value;
                PersistentSingleton<UIManager>.Instance.UpdateTimerIcon();
            }
        }
    }

    /// <summary>
    /// Handles getting player input and ending forced movement if the option is selected.
    /// </summary>
    protected override void HandleInput() {
        // Outside forced movement this behaves like the base ability and reads the stick directly.
        if (!IsForcedlyMoving) {
            _horizontalMovement = _inputManager.PrimaryMovement.x;
        }
        else {
            // Break the movement if the input is enough and breaking is enabled; a player-controlled main character must also be allowed to cancel actions.
            if ((ZENDATRAUtils.IsAIControlled(_character) && inputBreaksMovement && Mathf.Abs(_inputManager.PrimaryMovement.x) > breakMovementThreshold)
                || (!ZENDATRAUtils.IsAIControlled(_character) && inputBreaksMovement && Singleton<MainCharacter>.Instance.CanCancelActions && Mathf.Abs(_inputManager.PrimaryMovement.x) > breakMovementThreshold)) {
                // Cancelling hands control back to the stick in the same frame, so the character
                // does not stop for one frame first.
                IsForcedlyMoving = false;

                if (OnCancel != null) {
                    OnCancel(this);
                }

                _horizontalMovement = _inputManager.PrimaryMovement.x;
            }
            else {
                // Stop the movement if we're close enough to the target X.
                if (ReachedGoalX()) {
                    // Reaching the goal zeroes movement and raises OnReachedX once, since
                    // IsForcedlyMoving is now false.
                    IsForcedlyMoving = false;

                    if (OnReachedX != null) {
                        OnReachedX(this);
                    }

                    _horizontalMovement = 0f;
                }
                else {
                    // xDirection is -1 or 1, so forced walking always runs at full speed in one
                    // direction.
                    _horizontalMovement = xDirection;
                }
            }
        }
    }

    /// <summary>
    /// We manually call update for AI characters to simulate input.
    /// </summary>
    protected virtual void Update() {
        // AI characters get no input handling, so forced movement for them is driven here each
        // frame instead.
        Character character = GetComponent<Character>();

        if (character == null) {
            return;
        }
        if (character.CharacterType != Character.CharacterTypes.AI) {
            return;
        }
        if (!IsForcedlyMoving) {
            return;
        }

        // Stop the movement if we're close enough to the target X.
        if (ReachedGoalX()) {
            IsForcedlyMoving = false;

            if (OnReachedX != null) {
                OnReachedX(this);
            }

            _horizontalMovement = 0f;
        }
        else {
            SetHorizontalMove(xDirection);
        }
    }

    /// <summary>
    /// Force-moves the character towards the set target X.
    /// </summary>
    public virtual bool ForceMoveTowardsTargetX() {
        // A set overrideTarget always wins over both targetX and any passed value.
        if (overrideTarget != null) {
            return ForceMoveTowardsX(overrideTarget);
        }

        return ForceMoveTowardsX(targetX);
    }

    /// <summary>
    /// Force-moves the character towards the given target X, unless an override target is set.
    /// </summary>
    public virtual bool ForceMoveTowardsTargetX(float target) {
        if (overrideTarget != null) {
            return ForceMoveTowardsX(overrideTarget);
        }

        return ForceMoveTowardsX(target);
    }

    /// <summary>
    /// Force-moves the character towards the given X. Overrides the targetX float as well.
    /// </summary>
    /// <param name="targetX">The x value to move towards.</param>
    public virtual bool ForceMoveTowardsX(float targetX) {
        // targetX is stored before the goal check, so even a call that returns false leaves the
        // new target in place.
        this.targetX = targetX;

        // We keep track of the x direction to handle cases in which we jumped past the goal.
        xDirection = Mathf.RoundToInt(Mathf.Sign(this.targetX - transform.position.x));

        // Returns false when already within goalReachedThreshold; ReachedGoalX then also snaps the
        // position onto the target.
        if (ReachedGoalX()) {
            return false;
        }

        IsForcedlyMoving = true;

        return true;
    }

    /// <summary>
    /// Force-moves the character towards the given target. Overrides the previous targetX.
    /// </summary>
    /// <param name="target">The X value of this transform will be used for the target X value.</param>
    public virtual bool ForceMoveTowardsX(Transform target) {
        // A null transform targets the current X, so the goal counts as reached and nothing
        // starts.
        return ForceMoveTowardsX(target != null ? target.position.x : transform.position.x);
    }

    /// <summary>
    /// Whether or not we travelled far enough to reach the goal X.
    /// Clamps the player position to the target X if true.
    /// </summary>
    public virtual bool ReachedGoalX() {
        // With goalReachedThreshold at zero or below this never passes; only the overshoot check
        // below can then end the move.
        if (Mathf.Abs(transform.position.x - targetX) < goalReachedThreshold) {
            // If we're close enough, clamp the position to that X.
            transform.position = new Vector3(targetX, transform.position.y, transform.position.z);
            return true;
        }

        if (IsForcedlyMoving) {
            // Moving in the wrong direction somehow.
            if (Mathf.Sign(targetX - transform.position.x) != xDirection) {
                transform.position = new Vector3(targetX, transform.position.y, transform.position.z);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reset any delegates so they are reregistered.
    /// </summary>
    private void OnDisable() {
        // Clears all subscribers so listeners must subscribe again after the component is
        // re-enabled.
        OnCancel = null;
        OnReachedX = null;
    }
}
