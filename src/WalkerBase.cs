/*
 * Base for simple walkers that move a visual child and face left or right by mirroring it. Facing
 * is held in three places: the facingDirection enum, the integer direction whose sign Flip
 * inverts, and the aspect's local scale, which Flip multiplies by flipScale. Face and the
 * Direction setter flip only when the requested facing differs. Update passes the frame time to
 * movement and animator hooks that are empty here.
 */
using System;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Random = UnityEngine.Random;

public class WalkerBase : MonoBehaviour
{
    [Header("Setup")]
    public Animator animator;
    public GameObject aspect;

    public Vector3 flipScale = new Vector3(-1, 1, 1);

    [Header("Walker Properties")]
    public FacingDirections initialFacingDirection;
    public float baseWalkingSpeed;

    [HideInInspector, SerializeField]
    public float walkingSpeed;

    [HideInInspector, SerializeField]
    public FacingDirections facingDirection;

    [SerializeField]
    protected int direction;

    protected Vector3 initialAspectLocalScale;

    protected virtual void Awake()
    {
        // aspect must be assigned in the inspector before Awake runs.
        initialAspectLocalScale = aspect.transform.localScale;
    }

    public FacingDirections Direction
    {
        get { return facingDirection; }
        set
        {
            if (value != facingDirection) Flip();
        }
    }

    

    public enum FacingDirections
    {
        Right,
        Left
    }

    public virtual void Face(FacingDirections facingDir)
    {
        if (facingDirection == facingDir) return;
        Flip();
    }

    public virtual void Flip()
    {
        facingDirection = FacingDirections.Left == facingDirection ? FacingDirections.Right : FacingDirections.Left;
        direction *= -1;
        // This multiplies rather than assigns, so with the default (-1, 1, 1) two flips restore
        // the original scale.
        aspect.transform.localScale = Vector3.Scale(aspect.transform.localScale, flipScale);
    }

    protected virtual void Update()
    {
        HandleMovement(Time.deltaTime);
        HandleAnimator(Time.deltaTime);
    }

    public virtual void HandleMovement(float time)
    {
        // OVERRIDE THIS FOR MY OWN MOVEMENT ROUTINE
    }

    public virtual void HandleAnimator(float time)
    {

    }

    protected virtual void InitializeAnimatorParameters()
    {

    }

    /// <summary>
    /// Updates the animator based on the current state of the character
    /// </summary>
    public virtual void UpdateAnimator()
    {

    }
}
