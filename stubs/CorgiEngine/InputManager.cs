// Stand-in for the Corgi Engine's InputManager (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>The host sets PrimaryMovement (x: -1 left .. 1 right).</summary>
    public class InputManager : MonoBehaviour
    {
        public Vector2 PrimaryMovement;
    }
}
