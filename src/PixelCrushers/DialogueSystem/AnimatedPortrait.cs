using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// This script is attached to an actor's animated portrait and holds the
    /// animator controller that runs it.
    /// </summary>
    [AddComponentMenu("Dialogue System/UI/Unity UI/Dialogue/Animated Portrait")]
    public class AnimatedPortrait : MonoBehaviour
    {

        /// <summary>
        /// This component has no behavior of its own; it only stores the controller.
        /// </summary>
        [Tooltip("Animator controller that runs this actor's animated portrait. It should animate an Image component, not a SpriteRenderer.")]
        public RuntimeAnimatorController animatorController;

    }
}
