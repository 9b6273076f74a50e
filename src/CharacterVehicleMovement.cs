using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;


// You can use AddComponentMenu to set an item's menu path and order in the Component menu
// and to choose a custom icon to appear next to your script component in the Inspector.
// The (int) argument specifies the order of the item in the component menu.
// Lowest values go first.
// If the Component menu already has an item with the specified menu path,
// then the order argument is ignored and the existing order is used.
// The order argument is also ignored if the menu path has {} braces around it.
[AddComponentMenu("Corgi Engine/Character/Abilities/Character Vehicle Movement")]
public class CharacterVehicleMovement : CharacterAbility
{
    [Header("Effects")]
    /// A particle system to instantiate when the character hits the ground
    public ParticleSystem TouchTheGroundEffect;
    /// a sound effect to play when the character lands on the ground
    public AudioClip TouchTheGroundSfx;

    /// <summary>
    /// Raw input, or a value from SetHorizontalMove, overwritten again by HandleInput each input
    /// pass.
    /// </summary>
    protected float _horizontalMovement;
    protected float _normalizedHorizontalSpeed;

    #region Speed
    [Header("Speed")]
    /// the speed of the character when walking
    public float maxSpeed = 8;
    /// the amount of acceleration, in (milli)seconds, the character needs to reach its max speed
    public float acceleration = 1;
    #endregion

    #region Flip

    #endregion

    /// <summary>
    /// Displays a  manually created help box, based on the string you've put  in argument
    /// </summary>
    /// <returns>The help box text.</returns>
    public override string HelpBoxText()
    {
        return "This component handles basic left/right movement, friction, and ground hit detection. Here you can define standard movement speed, walk speed, and what effects to use when the character hits the ground after a jump/fall.";
    }

    /// <summary>
    /// Read the inputs
    /// </summary>
    protected override void HandleInput()
    {
        _horizontalMovement = _inputManager.PrimaryMovement.x;
    }

    /// <summary>
    /// Lets code outside input drive the vehicle; HandleInput overwrites the value whenever it
    /// runs.
    /// </summary>
    public virtual void SetHorizontalMove(float value)
    {
        _horizontalMovement = value;
    }

    /// <summary>
    /// Processes Ability Logic
    /// </summary>
    public override void ProcessAbility()
    {
        base.ProcessAbility();
        HandleHorizontalMovement();
    }

    /// <summary>
    /// Handles horizontal movement.
    /// </summary>
    protected virtual void HandleHorizontalMovement()
    {
        // No movement is processed while the ability is blocked, the character is not in a normal
        // condition, or it is gripping.
        if ((!AbilityPermitted) || (_condition.CurrentState != CharacterStates.CharacterConditions.Normal) || (_movement.CurrentState == CharacterStates.MovementStates.Gripping))
        {
            return;
        }

        CheckJustGotGrounded();

        // Inputs within ±0.1 count as no input, giving a dead zone around the stick centre.
        if (_horizontalMovement > 0.1f)
        {
            _normalizedHorizontalSpeed = _horizontalMovement;

            if (!_character.IsFacingRight)
            {
                _character.Flip();
            }
        }
        else if (_horizontalMovement < -0.1f)
        {
            _normalizedHorizontalSpeed = _horizontalMovement;

            if (_character.IsFacingRight)
            {
                _character.Flip();
            }
        }
        else
        {
            _normalizedHorizontalSpeed = 0;
        }

        // we handle walking
        if (_controller.State.IsGrounded && (_normalizedHorizontalSpeed != 0))
        {
            // Only Idle or Dangling switches to Driving, so start sounds play once when driving
            // begins, not every frame.
            if ((_movement.CurrentState == CharacterStates.MovementStates.Idle)
                || (_movement.CurrentState == CharacterStates.MovementStates.Dangling)
                )
            {
                _movement.ChangeState(CharacterStates.MovementStates.Driving);
                PlayAbilityStartSfx();
                PlayAbilityUsedSfx();
            }
        }

        // we play an idle sound when the character is stopped
        if (_normalizedHorizontalSpeed == 0)
        {
            // Called every frame the vehicle is stopped; any guard against replaying lives in the
            // base ability.
            PlayAbilityStopSfx();
        }

        if (_movement.CurrentState != CharacterStates.MovementStates.Driving)
        {
            if (_abilityInProgressSfx != null)
            {
                StopAbilityUsedSfx();
            }
        }

        // Acceleration rate differs on ground and in air; it scales the lerp step below, so larger
        // values reach target speed faster.
        float objectiveSpeed = _controller.State.IsGrounded ? _controller.Parameters.SpeedAccelerationOnGround : _controller.Parameters.SpeedAccelerationInAir;
        // Example: full input 1, maxSpeed 8 and SpeedFactor 1 give a target of 8 units per second.
        float objectiveSpeedHorizontalSpeed = _normalizedHorizontalSpeed * maxSpeed * _controller.Parameters.SpeedFactor;
        // Lerp from the current speed eases toward the target; with rate 20 and a 0.02 s frame the
        // step is 0.4, covering 40% of the gap.
        float horizontalMovementForThisFrame = Mathf.Lerp(_controller.Speed.x, objectiveSpeedHorizontalSpeed, Time.deltaTime * objectiveSpeed);
        horizontalMovementForThisFrame = HandleFriction(horizontalMovementForThisFrame);

        _controller.SetHorizontalForce(horizontalMovementForThisFrame);
    }

    /// <summary>
    /// Handles the horizontal movement associated with feet hitting the ground
    /// </summary>
    protected virtual void CheckJustGotGrounded()
    {
        // if the character is colliding with something below and he's not grounded, he's landing
        if (_controller.State.JustGotGrounded)
        {
            // Stops any slow-fall factor on landing.
            _controller.SlowFall(0f);

            if (TouchTheGroundEffect != null)
            {
                Instantiate(TouchTheGroundEffect, _controller.BottomPosition, transform.rotation);
            }

            PlayTouchTheGroundSfx();
        }
    }

    /// <summary>
    /// Handles friction and wind
    /// </summary>
    /// <returns>The friction.</returns>
    /// <param name="force">Force.</param>
    protected virtual float HandleFriction(float force)
    {
        // if friction is > 1, the movement will be divided by it
        if (_controller.Friction > 1)
        {
            force = force / _controller.Friction;
        }

        // if friction is < 1, the movement will be lerped
        if ((_controller.Friction < 1) && (_controller.Friction > 0))
        {
            force = Mathf.Lerp(_controller.Speed.x, force, Time.deltaTime * _controller.Friction * 10);
        }

        return force;
    }

    /// <summary>
    /// Plays the touch the ground sfx.
    /// </summary>
    protected virtual void PlayTouchTheGroundSfx()
    {
        if (TouchTheGroundSfx != null)
        {
            SoundManager.Instance.PlaySound(TouchTheGroundSfx, transform.position);
        }
    }

    /// <summary>
    /// Adds required animator parameters to the animator parameters list if they exist
    /// </summary>
    protected override void InitializeAnimatorParameters()
    {
        // These names must match the strings used in UpdateAnimator.
        RegisterAnimatorParameter("Speed", AnimatorControllerParameterType.Float);
        RegisterAnimatorParameter("Driving", AnimatorControllerParameterType.Bool);
    }

    /// <summary>
    /// At the end of the cycle, we send our current speed to the animator
    /// </summary>
    public override void UpdateAnimator()
    {
        MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(_normalizedHorizontalSpeed), _character._animatorParameters);
        MMAnimator.UpdateAnimatorBool(_animator, "Driving", (_movement.CurrentState == CharacterStates.MovementStates.Driving), _character._animatorParameters);
    }
}
