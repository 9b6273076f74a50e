// Stand-in for the Corgi Engine's LevelManager (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class LevelManager : MonoBehaviour
    {
        protected static LevelManager _instance;

        public float IntroFadeDuration = 1f;
        public Bounds LevelBounds;
        public List<CheckPoint> Checkpoints;
        public CheckPoint CurrentCheckPoint;

        protected List<Character> _players = new List<Character>();
        protected CameraController _cameraController;
        protected int _savedPoints;
        protected DateTime _started;

        /// <summary>The scene's player Characters, looked for again while none is known (the player may come after this manager).</summary>
        public List<Character> Players
        {
            get
            {
                _players.RemoveAll(p => p == null);
                if (_players.Count == 0)
                {
                    foreach (Character character in FindObjectsOfType<Character>())
                    {
                        if (character.CharacterType == Character.CharacterTypes.Player)
                        {
                            _players.Add(character);
                        }
                    }
                }
                return _players;
            }
        }

        protected virtual void Awake()
        {
            _instance = this;
        }

        public virtual void Start()
        {
            _cameraController = FindObjectOfType<CameraController>();
            _savedPoints = 0;
            _started = DateTime.UtcNow;
        }
    }
}
