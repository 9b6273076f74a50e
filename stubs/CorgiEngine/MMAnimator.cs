// Stand-in for the Corgi Engine's MMAnimator helpers (MoreMountains.Tools), for running the game's scripts without Unity.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>Sets an animator parameter only when its name was registered in the given list.</summary>
    public static class MMAnimator
    {
        public static void UpdateAnimatorFloat(Animator animator, string parameterName, float value, List<string> parameterList)
        {
            if (parameterList.Contains(parameterName))
            {
                animator.SetFloat(parameterName, value);
            }
        }

        public static void UpdateAnimatorBool(Animator animator, string parameterName, bool value, List<string> parameterList)
        {
            if (parameterList.Contains(parameterName))
            {
                animator.SetBool(parameterName, value);
            }
        }
    }
}
