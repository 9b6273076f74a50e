// Stand-in for the Audio Toolkit's AudioController (AudioToolKit), for running the game's scripts without Unity.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioToolKit
{
    public class AudioCategory
    {
        public string Name { get; }
        public float Volume { get; set; } = 1f;

        public AudioCategory(string name)
        {
            Name = name;
        }
    }

    /// <summary>A playing sound; no sound comes out.</summary>
    public class AudioObject
    {
        public string audioID;
        public AudioCategory category;
        public float volume;
        public float delay;
        public float startTime;

        /// <summary>Stops at once; a fade-out time is accepted but not waited for.</summary>
        public void Stop(float fadeOut = 0f)
        {
            AudioController.playing.Remove(this);
        }
    }

    /// <summary>Audio items (id to category), categories and playlists are registered by the host.</summary>
    public static class AudioController
    {
        private static readonly Dictionary<string, string> items = new Dictionary<string, string>();
        private static readonly Dictionary<string, AudioCategory> categories = new Dictionary<string, AudioCategory>();
        private static readonly List<KeyValuePair<string, List<string>>> playlists = new List<KeyValuePair<string, List<string>>>();
        internal static readonly List<AudioObject> playing = new List<AudioObject>();

        public static IReadOnlyList<AudioObject> PlayingAudioObjects { get { return playing; } }

        static AudioController()
        {
            EngineHost.Resetting += Clear;
        }

        public static void AddItem(string audioID, string categoryName)
        {
            items[audioID] = categoryName;
            GetCategory(categoryName);
        }

        public static void AddPlaylist(string playlistName, params string[] audioIDs)
        {
            playlists.Add(new KeyValuePair<string, List<string>>(playlistName, audioIDs.ToList()));
        }

        private static void Clear()
        {
            items.Clear();
            categories.Clear();
            playlists.Clear();
            playing.Clear();
        }

        /// <summary>The named category, made with volume 1 on first use.</summary>
        public static AudioCategory GetCategory(string categoryName)
        {
            if (!categories.TryGetValue(categoryName, out var category)) categories[categoryName] = category = new AudioCategory(categoryName);
            return category;
        }

        public static void SetCategoryVolume(string categoryName, float volume)
        {
            GetCategory(categoryName).Volume = volume;
        }

        public static AudioObject Play(string audioID)
        {
            return Play(audioID, 1f, 0f, 0f);
        }

        /// <summary>Null, with a warning, for an unknown item.</summary>
        public static AudioObject Play(string audioID, float volume, float delay, float startTime)
        {
            if (audioID == null || !items.TryGetValue(audioID, out var categoryName))
            {
                Debug.LogWarning(string.Format("AudioController: audio item '{0}' does not exist", audioID));
                return null;
            }
            var audioObject = new AudioObject { audioID = audioID, category = GetCategory(categoryName), volume = volume, delay = delay, startTime = startTime };
            // A played item stays in the playing list until something stops it, because no sound
            // ever ends here; in the Audio Toolkit an audio object finishes by itself when its
            // clip ends.
            playing.Add(audioObject);
            return audioObject;
        }

        public static bool IsPlaying(string audioID)
        {
            return playing.Any(a => a.audioID == audioID);
        }

        public static void Stop(string audioID, float fadeOut)
        {
            foreach (var audioObject in playing.Where(a => a.audioID == audioID).ToList()) audioObject.Stop(fadeOut);
        }

        public static void StopCategory(string categoryName, float fadeOut)
        {
            foreach (var audioObject in GetPlayingAudioObjectsInCategory(categoryName, false)) audioObject.Stop(fadeOut);
        }

        /// <summary>Nothing is ever paused here, so includePausedAudio changes nothing.</summary>
        public static AudioObject[] GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio)
        {
            return playing.Where(a => a.category.Name == categoryName).ToArray();
        }

        /// <summary>Plays the first item of the named playlist (null: the first registered one).</summary>
        public static AudioObject PlayMusicPlaylist(string playlistName)
        {
            var playlist = playlists.FirstOrDefault(p => playlistName == null || p.Key == playlistName).Value;
            if (playlist == null || playlist.Count == 0)
            {
                Debug.LogWarning(string.Format("AudioController: no playlist '{0}' to play", playlistName));
                return null;
            }
            // Only this one item plays and no next track follows, unlike the Audio Toolkit, which
            // goes on through the playlist's items as each one ends.
            return Play(playlist[0]);
        }
    }
}
