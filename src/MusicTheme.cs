/// <summary>
/// A scene's music: a present track and an alternate-era track that play together in their own
/// categories and are crossfaded on age changes, or one present track only.
/// </summary>
[System.Serializable]
public class MusicTheme
{
    public string key;
    public string musicPresent;
    public string musicAlternate;
    public float volumePresent = 1f;
    public float volumeAlternate = 1f;
    public float initialDelay;
    public bool isSingleTrackTheme;
}
