// Stand-in for the Corgi Engine's PersistentSingleton (MoreMountains.Tools), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>The first instance survives scene loads; any later one destroys its GameObject.</summary>
    public class PersistentSingleton<T> : Singleton<T> where T : Component
    {
        protected override void Awake()
        {
            // Instance may already point here if it was asked for before this Awake ran.
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
