// Stand-in for the Corgi Engine's CorgiController (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>Moves its transform by Speed each frame (after the abilities set it); no gravity or collisions.</summary>
    public class CorgiController : MonoBehaviour
    {
        public CorgiControllerParameters Parameters = new CorgiControllerParameters();
        [NonSerialized] public CorgiControllerState State = new CorgiControllerState();
        /// <summary>Above 1 divides the movement, between 0 and 1 smooths it; 0 is none.</summary>
        public float Friction;

        protected Vector2 _speed;
        protected float _fallSlowFactor;

        public Vector2 Speed
        {
            get { return _speed; }
        }

        /// <summary>The feet: the transform's pivot.</summary>
        public Vector2 BottomPosition
        {
            get { return transform.position; }
        }

        public virtual void SetHorizontalForce(float x)
        {
            _speed.x = x;
        }

        /// <summary>Kept for a fall; this stand-in has no gravity, so it only records the factor.</summary>
        public virtual void SlowFall(float factor)
        {
            _fallSlowFactor = factor;
        }

        protected virtual void LateUpdate()
        {
            transform.position += (Vector3)(_speed * Time.deltaTime);
        }
    }

    [Serializable]
    public class CorgiControllerParameters
    {
        public float SpeedAccelerationOnGround = 20f;
        public float SpeedAccelerationInAir = 5f;
        public float SpeedFactor = 1f;
    }

    /// <summary>Set by the host: grounded by default.</summary>
    public class CorgiControllerState
    {
        public bool IsGrounded = true;
        public bool JustGotGrounded;
    }
}
