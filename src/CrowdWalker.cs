using UnityEngine;

/// <summary>
/// A crowd member that walks straight on in the way it faces, unless frozen.
/// </summary>
public class CrowdWalker : WalkerBase
{
    protected bool frozen;

    protected override void Awake()
    {
        base.Awake();
        walkingSpeed = baseWalkingSpeed;
        // Start from facing right, then flip (aspect included) if the walker starts facing left.
        facingDirection = FacingDirections.Right;
        direction = 1;
        Face(initialFacingDirection);
    }

    public virtual void Freeze(bool freeze)
    {
        frozen = freeze;
    }

    public override void HandleMovement(float time)
    {
        if (frozen)
        {
            return;
        }
        transform.position += Vector3.right * direction * walkingSpeed * time;
    }
}
