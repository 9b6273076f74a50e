// Stand-in for the Corgi Engine's Character (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>Runs the CharacterAbility components on its object each frame: input (players only), process, animator.</summary>
    public class Character : MonoBehaviour
    {
        public enum CharacterTypes { Player, AI }
        public enum FacingDirections { Left, Right }

        public CharacterTypes CharacterType = CharacterTypes.AI;
        public bool IsFacingRight = true;
        // Not copied by Instantiate: each copy gets its own state machines.
        [NonSerialized] public MMStateMachine<CharacterStates.MovementStates> MovementState = new MMStateMachine<CharacterStates.MovementStates>();
        [NonSerialized] public MMStateMachine<CharacterStates.CharacterConditions> ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>();
        /// <summary>Animator parameter names the abilities registered; only these get updated.</summary>
        public List<string> _animatorParameters = new List<string>();
        public Animator _animator;

        protected InputManager _linkedInputManager;

        /// <summary>The InputManager on this object, else (for a player) the scene's one.</summary>
        public InputManager LinkedInputManager
        {
            get
            {
                if (_linkedInputManager == null)
                {
                    _linkedInputManager = GetComponent<InputManager>();
                    if (_linkedInputManager == null && CharacterType == CharacterTypes.Player)
                    {
                        _linkedInputManager = FindObjectOfType<InputManager>();
                    }
                }
                return _linkedInputManager;
            }
        }

        protected virtual void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
        }

        protected virtual void Update()
        {
            List<CharacterAbility> abilities = new List<CharacterAbility>();
            foreach (CharacterAbility ability in GetComponents<CharacterAbility>())
            {
                if (ability.enabled && ability.AbilityInitialized)
                {
                    abilities.Add(ability);
                }
            }
            if (CharacterType == CharacterTypes.Player)
            {
                abilities.ForEach(a => a.EarlyProcessAbility());
            }
            abilities.ForEach(a => a.ProcessAbility());
            if (_animator != null)
            {
                abilities.ForEach(a => a.UpdateAnimator());
            }
        }

        /// <summary>Mirrors the character's model (the object holding its Animator) on x and turns it the other way.</summary>
        public virtual void Flip()
        {
            Transform model = _animator != null ? _animator.transform : transform;
            Vector3 scale = model.localScale;
            model.localScale = new Vector3(-scale.x, scale.y, scale.z);
            IsFacingRight = !IsFacingRight;
        }

        public virtual void Face(FacingDirections facingDirection)
        {
            if ((facingDirection == FacingDirections.Right) != IsFacingRight)
            {
                Flip();
            }
        }
    }
}
