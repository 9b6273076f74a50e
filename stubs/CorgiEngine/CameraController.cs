// Stand-in for the Corgi Engine's CameraController (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class CameraController : MonoBehaviour
    {
    }
}
