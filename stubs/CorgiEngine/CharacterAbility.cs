// Stand-in for the Corgi Engine's CharacterAbility (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using System;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Base of the abilities a Character runs each frame. HandleInput, ProcessAbility and UpdateAnimator
    /// are hooks that do nothing here; each ability fills in its own.
    /// </summary>
    public class CharacterAbility : MonoBehaviour
    {
        public AudioClip AbilityStartSfx;
        public AudioClip AbilityInProgressSfx;
        public AudioClip AbilityStopSfx;
        public bool AbilityPermitted = true;

        protected Character _character;
        protected CorgiController _controller;
        protected InputManager _inputManager;
        protected Animator _animator;
        protected MMStateMachine<CharacterStates.MovementStates> _movement;
        protected MMStateMachine<CharacterStates.CharacterConditions> _condition;
        /// <summary>The looping in-progress sound while it plays.</summary>
        protected AudioSource _abilityInProgressSfx;
        protected bool _abilityStopSfxPlayed;

        /// <summary>Set once Start has cached the character's parts; a copy made by Instantiate starts over.</summary>
        [field: NonSerialized] public bool AbilityInitialized { get; protected set; }

        public virtual string HelpBoxText()
        {
            return "";
        }

        protected virtual void Start()
        {
            Initialization();
        }

        protected virtual void Initialization()
        {
            _character = GetComponent<Character>();
            _controller = GetComponent<CorgiController>();
            _inputManager = _character.LinkedInputManager;
            _animator = _character._animator;
            _movement = _character.MovementState;
            _condition = _character.ConditionState;
            InitializeAnimatorParameters();
            AbilityInitialized = true;
        }

        public virtual void PermitAbility(bool abilityPermitted)
        {
            AbilityPermitted = abilityPermitted;
        }

        /// <summary>The Character's input pass; it skips the ability when no InputManager is linked.</summary>
        public virtual void EarlyProcessAbility()
        {
            if (_inputManager != null)
            {
                HandleInput();
            }
        }

        protected virtual void HandleInput()
        {
        }

        public virtual void ProcessAbility()
        {
        }

        protected virtual void InitializeAnimatorParameters()
        {
        }

        public virtual void UpdateAnimator()
        {
        }

        protected virtual void RegisterAnimatorParameter(string parameterName, AnimatorControllerParameterType parameterType)
        {
            if (!_character._animatorParameters.Contains(parameterName))
            {
                _character._animatorParameters.Add(parameterName);
            }
        }

        public virtual void PlayAbilityStartSfx()
        {
            _abilityStopSfxPlayed = false;
            if (AbilityStartSfx != null)
            {
                SoundManager.Instance.PlaySound(AbilityStartSfx, transform.position);
            }
        }

        /// <summary>Starts the looping in-progress sound unless it already plays.</summary>
        public virtual void PlayAbilityUsedSfx()
        {
            if (AbilityInProgressSfx != null && _abilityInProgressSfx == null)
            {
                _abilityInProgressSfx = SoundManager.Instance.PlaySound(AbilityInProgressSfx, transform.position, true);
            }
        }

        public virtual void StopAbilityUsedSfx()
        {
            if (_abilityInProgressSfx != null)
            {
                SoundManager.Instance.StopLoopingSound(_abilityInProgressSfx);
                _abilityInProgressSfx = null;
            }
        }

        /// <summary>Plays the stop sound once until the next start sound.</summary>
        public virtual void PlayAbilityStopSfx()
        {
            if (AbilityStopSfx != null && !_abilityStopSfxPlayed)
            {
                SoundManager.Instance.PlaySound(AbilityStopSfx, transform.position);
            }
            _abilityStopSfxPlayed = true;
        }
    }
}
