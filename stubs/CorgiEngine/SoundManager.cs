// Stand-in for the Corgi Engine's SoundManager (MoreMountains.CorgiEngine), for running the game's scripts without Unity.
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>No sound comes out: each sound is an AudioSource on a temporary object, and the clips played are kept in order.</summary>
    public class SoundManager : Singleton<SoundManager>
    {
        public List<AudioClip> PlayedClips = new List<AudioClip>();
        public List<AudioSource> LoopingSounds = new List<AudioSource>();

        /// <summary>A one-shot's object goes after the clip's length; a looping one stays until StopLoopingSound.</summary>
        public virtual AudioSource PlaySound(AudioClip sfx, Vector3 location, bool loop = false)
        {
            GameObject host = new GameObject("TempAudio");
            host.transform.position = location;
            AudioSource audioSource = host.AddComponent<AudioSource>();
            audioSource.clip = sfx;
            audioSource.loop = loop;
            audioSource.Play();
            PlayedClips.Add(sfx);
            if (loop)
            {
                LoopingSounds.Add(audioSource);
            }
            else
            {
                Destroy(host, sfx.length);
            }
            return audioSource;
        }

        public virtual void StopLoopingSound(AudioSource source)
        {
            LoopingSounds.Remove(source);
            source.Stop();
            Destroy(source.gameObject);
        }
    }
}
