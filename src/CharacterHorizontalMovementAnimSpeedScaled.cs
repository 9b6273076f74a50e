using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

/// <summary>
/// Exactly like the horizontal movement class, but with an animSpeedMultiplier modifier.
/// </summary>
public class CharacterHorizontalMovementAnimSpeedScaled : CharacterHorizontalMovement
{
    /// <summary>
    /// Scales the speed value sent to the animator.
    /// </summary>
    public float animSpeedMultiplier;

    /// <summary>
    /// Overrides the regular update anim to account for the new animSpeedMultiplier.
    /// </summary>
    public override void UpdateAnimator() {
        // The multiplier only scales the animator Speed value; the movement speed itself is not
        // changed. Abs keeps it non-negative in either direction.
        MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(animSpeedMultiplier * _normalizedHorizontalSpeed), _character._animatorParameters);
        MMAnimator.UpdateAnimatorBool(_animator, "Walking", (_movement.CurrentState == CharacterStates.MovementStates.Walking), _character._animatorParameters);
    }
}
