// Stand-in for the Corgi Engine's PoolableObject (MoreMountains.Tools), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class PoolableObject : MonoBehaviour
    {
    }
}
