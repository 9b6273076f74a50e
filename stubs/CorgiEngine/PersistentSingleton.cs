// Stand-in for the Corgi Engine's PersistentSingleton (MoreMountains.Tools), for running the game's scripts without Unity.
using UnityEngine;

namespace MoreMountains.Tools
{
    /// <summary>The first instance survives scene loads; any later one destroys its GameObject.</summary>
    public class PersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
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
