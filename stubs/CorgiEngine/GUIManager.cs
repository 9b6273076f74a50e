// Stand-in for the Corgi Engine's GUIManager (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class GUIManager : Singleton<GUIManager>
    {
        /// <summary>The on-screen movement arrows.</summary>
        public GameObject Arrows;
        /// <summary>The full-screen fade, holding an Image.</summary>
        public GameObject Fader;

        public string LevelName { get; protected set; }

        public virtual void SetLevelName(string name)
        {
            LevelName = name;
        }
    }
}
