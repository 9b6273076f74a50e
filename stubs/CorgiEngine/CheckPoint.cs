// Stand-in for the Corgi Engine's CheckPoint (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CheckPoint : MonoBehaviour
    {
    }
}
