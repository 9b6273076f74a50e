// Stand-in for the Corgi Engine's CharacterHorizontalMovement (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>Left/right walking: the horizontal move (input or SetHorizontalMove) becomes the controller's horizontal speed.</summary>
    public class CharacterHorizontalMovement : CharacterAbility
    {
        public float MovementSpeed = 8f;
        public float WalkSpeed = 8f;

        protected float _horizontalMovement;
        protected float _normalizedHorizontalSpeed;

        protected override void HandleInput()
        {
            _horizontalMovement = _inputManager.PrimaryMovement.x;
        }

        public virtual void SetHorizontalMove(float value)
        {
            _horizontalMovement = value;
        }

        public override void ProcessAbility()
        {
            base.ProcessAbility();
            HandleHorizontalMovement();
        }

        protected virtual void HandleHorizontalMovement()
        {
            // Forbidden or not in a normal condition: the character stands still.
            if (!AbilityPermitted || _condition.CurrentState != CharacterStates.CharacterConditions.Normal)
            {
                _normalizedHorizontalSpeed = 0f;
            }
            else
            {
                // Moves within ±0.1 are a dead zone.
                _normalizedHorizontalSpeed = Mathf.Abs(_horizontalMovement) > 0.1f ? _horizontalMovement : 0f;
                if ((_normalizedHorizontalSpeed > 0f && !_character.IsFacingRight) || (_normalizedHorizontalSpeed < 0f && _character.IsFacingRight))
                {
                    _character.Flip();
                }
            }

            if (_controller.State.IsGrounded)
            {
                if (_normalizedHorizontalSpeed != 0f && _movement.CurrentState == CharacterStates.MovementStates.Idle)
                {
                    _movement.ChangeState(CharacterStates.MovementStates.Walking);
                }
                else if (_normalizedHorizontalSpeed == 0f && _movement.CurrentState == CharacterStates.MovementStates.Walking)
                {
                    _movement.ChangeState(CharacterStates.MovementStates.Idle);
                }
            }

            // The speed is set outright each frame, with no ramp-up, unlike the Corgi Engine,
            // which eases the controller toward it using the ground or air acceleration
            // parameters.
            _controller.SetHorizontalForce(_normalizedHorizontalSpeed * MovementSpeed * _controller.Parameters.SpeedFactor);
        }

        protected override void InitializeAnimatorParameters()
        {
            RegisterAnimatorParameter("Speed", AnimatorControllerParameterType.Float);
            RegisterAnimatorParameter("Walking", AnimatorControllerParameterType.Bool);
        }

        public override void UpdateAnimator()
        {
            MMAnimator.UpdateAnimatorFloat(_animator, "Speed", Mathf.Abs(_normalizedHorizontalSpeed), _character._animatorParameters);
            MMAnimator.UpdateAnimatorBool(_animator, "Walking", _movement.CurrentState == CharacterStates.MovementStates.Walking, _character._animatorParameters);
        }
    }
}
