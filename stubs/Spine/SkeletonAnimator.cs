// Stand-in for Spine's SkeletonAnimator (Spine.Unity), for running the game's scripts without Unity.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimator : MonoBehaviour
    {
    }
}
