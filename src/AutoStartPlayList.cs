/*
 * Starts playlist music when the component starts, passing null as the playlist.
 */
using UnityEngine;
using AudioToolKit;

public class AutoStartPlayList : MonoBehaviour 
{
	void Start()
    {
        AudioController.PlayMusicPlaylist(null);
    }
}
