// Stand-in for DOTween's animation component (DG.Tweening), for running the game's scripts without Unity.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A tween that animates nothing; it records being played again.</summary>
    public class Tween
    {
        public int RestartCount { get; private set; }
        public bool IncludedDelay { get; private set; }
        private bool playing;

        public void Restart(bool includeDelay = true)
        {
            RestartCount++;
            IncludedDelay = includeDelay;
            playing = true;
        }

        public bool IsPlaying()
        {
            return playing;
        }
    }

    public class DOTweenAnimation : MonoBehaviour
    {
        public Tween tween;

        /// <summary>Each component, a copy's too, makes its own tween.</summary>
        protected virtual void Awake()
        {
            tween = new Tween();
        }
    }
}
