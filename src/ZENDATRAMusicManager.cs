/*
 * Drives the game's music as two parallel tracks, a "present" one and an "alternate" one, and
 * routes each through its own audio category. It crossfades the volumes of the two categories when
 * the age changes. PlayAppropriateMusic looks up the theme that the scene manager names in
 * GlobalGameSettings, falling back to the "none" theme. PlayMusicTheme starts whichever tracks are
 * not yet playing and then calls NotifyAgeChanged, which sets each category's volume to 1 or 0 for
 * the current age through FadeCategoryTo. After a scene loads, a one-second coroutine sets
 * startLevelAgeChangeGraceTimePassed; until then, age changes switch the volumes instantly instead
 * of fading over four seconds, and unloading a scene clears the flag again. The ambience sounds of
 * age layers are started and faded out separately from the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedInspector;
using MoreMountains.Tools;
using AudioToolKit;
using MoreMountains.CorgiEngine;

public class ZENDATRAMusicManager : PersistentSingleton<ZENDATRAMusicManager>
{
    #region PROPERTIES

    /// <summary>
    /// Each of these sounds is stopped, fading out over onNewSceneFadeOutSoundsFadeOutDuration
    /// seconds, every time OnNewSceneLoaded runs.
    /// </summary>
    public List<string> onNewSceneFadeOutSoundNames;
    public float onNewSceneFadeOutSoundsFadeOutDuration;
    /// <summary>
    /// Fade-out time passed to AudioController.Stop when HandleAmbienceAgeSwitch silences the other
    /// age layer's ambience.
    /// </summary>
    public float onAgeChangeAmbienceFadeOutDuration;
    
    [HideInInspector] 
    public MusicTheme currentMusicTheme;
    [HideInInspector] 
    public bool startLevelAgeChangeGraceTimePassed;

    #endregion

    #region STANDARD METHODS

    protected override void Awake()
    {
        
        base.Awake();
        ZENDATRALog.Log("AWAKENING MusicManager");

    }

    protected virtual void Start()
    {
        ZENDATRALog.Log("AWAKENING MusicManager on Start");
        
    }

    #endregion

    #region CUSTOM METHODS

    /// <summary>
    /// Overwrites currentMusicTheme even when the lookup fails, so after a failed lookup the field
    /// is null.
    /// </summary>
    public virtual void PlayAppropriateMusic()
    {
        
        ZENDATRALog.Warning("MusicManager Playing appropriate music... current theme is: {0}", currentMusicTheme?.key);
        currentMusicTheme = GetAppropriateMusicTheme();
        ZENDATRALog.Warning("MusicManager ...and now is: {0}", currentMusicTheme?.key);
        if (currentMusicTheme != null)
            PlayMusicTheme(currentMusicTheme);
        else
            ZENDATRALog.Error("Can't find appropriate music for playing");
    }

    /// <summary>
    /// Returns the first theme whose key equals the scene's musicThemeName, or else the theme keyed
    /// musicThemeNameNone. It returns null only when both lookups fail. Example: if the scene names
    /// "Forest" and no theme has that key, the method logs a warning and returns the "none" theme.
    /// </summary>
    public virtual MusicTheme GetAppropriateMusicTheme()
    {
        var _themeName = ZENDATRASceneManager.Instance.musicThemeName;
        var _theme = GlobalGameSettings.Instance.musicThemes.Find(s => s.key == _themeName);
        if (_theme == null)
        {
            ZENDATRALog.Warning("Theme {0} can't be found, using {1}", _themeName, GlobalGameSettings.Instance.musicThemeNameNone);
            _themeName = GlobalGameSettings.Instance.musicThemeNameNone;
            _theme = GlobalGameSettings.Instance.musicThemes.Find(s => s.key == _themeName);
            if (_theme == null)
            {
                ZENDATRALog.Error("Theme {0} not found! Check your GlobalSettings sintax!", _themeName);
                return null;
            }
        }

        ZENDATRALog.Warning("Appropriate music theme is {0}", _theme?.key);
        return _theme;
    }

    

    #region AGES HANDLING

    /// <summary>
    /// A single-track theme always ends with present at 1 and alternate at 0, set instantly
    /// whatever the age. Otherwise, present goes to 1 and alternate to 0 when
    /// AgeManager.IsPresent(age), and the reverse otherwise; the fade time is 0 before the grace
    /// flag is set and 4 seconds after it.
    /// </summary>
    public virtual void NotifyAgeChanged(Ages age)
    {
        
        var present = GlobalGameSettings.Instance.musicPresentCategoryName;
        var alternate = GlobalGameSettings.Instance.musicAlternateCategoryName;

        // If it's a single track theme...we "skip" the need for crossfading and we play the presen because the player in the editor has been probably started here
        if(currentMusicTheme.isSingleTrackTheme)
        {
            ZENDATRALog.Warning("Enforcing category volumes to play single track theme in the present category");
            FadeCategoryTo(present, 1f, 0f);
            FadeCategoryTo(alternate, 0f, 0f);
            return;
        }
        
        // Special case - it's the first time we change it...
        if(!startLevelAgeChangeGraceTimePassed)
        {
            // A fade time of 0 makes FadeCategoryTo set the volume at once, so a level starts on
            // the right track without an audible crossfade.
            if(AgeManager.IsPresent(age))
            {
                ZENDATRALog.Warning("Sudden Changing MusicAlternate to MusicPresent");
                FadeCategoryTo(present, 1f, 0f);
                FadeCategoryTo(alternate, 0f, 0f);
            }
            else
            {
                ZENDATRALog.Warning("Sudden Changing MusicPresent MusicAlternate");
                FadeCategoryTo(present, 0f, 0f);
                FadeCategoryTo(alternate, 1f, 0f);
            }
        }
        // Normal crossfading
        else
        {
            // Each call runs its own coroutine, so the two categories move in opposite directions
            // at the same time over 4 seconds.
            if(AgeManager.IsPresent(age))
            {
                ZENDATRALog.Warning("Fading MusicAlternate to MusicPresent");
                FadeCategoryTo(present, 1f, 4f);
                FadeCategoryTo(alternate, 0f, 4f);
            }
            else
            {
                ZENDATRALog.Warning("Fading MusicPresent to MusicAlternate");
                FadeCategoryTo(present, 0f, 4f);
                FadeCategoryTo(alternate, 1f, 4f);
            }
        }
    }

    /// <summary>
    /// Resolves the name with the same key match used elsewhere; if nothing matches, it only logs
    /// and leaves the current music untouched.
    /// </summary>
    public virtual void PlayMusicTheme(string musicThemeName)
    {
        var theme = GlobalGameSettings.Instance.musicThemes.Find(s => s.key == musicThemeName);
        if (theme != null)
            PlayMusicTheme(theme);
        else
            ZENDATRALog.Error("Can't find music theme {0}", musicThemeName);
    }

    /// <summary>
    /// A two-track theme counts as playing only if both of its tracks are playing; if either one
    /// stopped, PlayMusicTheme goes on and restarts the missing track.
    /// </summary>
    public virtual bool IsMusicThemePlaying(MusicTheme theme)
    {
        if(theme.isSingleTrackTheme)
            return AudioController.IsPlaying(theme.musicPresent);
        return AudioController.IsPlaying(theme.musicPresent) && AudioController.IsPlaying(theme.musicAlternate);
    }
    
    #endregion

    

    /// <summary>
    /// Cleared here so that the first age notification in the next scene switches volumes
    /// instantly.
    /// </summary>
    public virtual void OnSceneUnloading(SceneChangeInfo newSceneInfo)
    {
        startLevelAgeChangeGraceTimePassed = false;
    }

    /// <summary>
    /// Stopping and then starting the coroutine by name restarts its one-second wait, so on
    /// back-to-back loads the flag is set one second after the latest one.
    /// </summary>
    public virtual void OnNewSceneLoaded(SceneChangeInfo newSceneInfo)
    {
        foreach(string soundName in onNewSceneFadeOutSoundNames)
        {
            AudioController.Stop(soundName, onNewSceneFadeOutSoundsFadeOutDuration);
        }
        
        StopCoroutine("OnNewSceneLoadedCo");
        StartCoroutine("OnNewSceneLoadedCo");
    }
    protected virtual IEnumerator OnNewSceneLoadedCo()
    {
        yield return new WaitForSeconds(1f);
        
        ZENDATRALog.Warning("Music Manager will now accept crossfading, current age is:{0}, theme:{1}", AgeManager.Age, currentMusicTheme != null ? currentMusicTheme.key : "NULL");
        startLevelAgeChangeGraceTimePassed = true;
        
        yield break;
    }

    
    
    
    /// <summary>
    /// Stops every playing object in the category whose audioID differs, so a track that is already
    /// playing under audioID keeps going without restarting.
    /// </summary>
    public static void StopAllInCategoryButOne (string audioCategory, string audioID) {
        var soundsToKill = AudioController.GetPlayingAudioObjectsInCategory(audioCategory, false);
        foreach(var ao in soundsToKill)
        {
            if(ao.audioID != audioID)
            {
                ao.Stop();
            }
        }
    }


    #region MUSIC THEMES HANDLING

    /// <summary>
    /// Returns early only when the same theme key is current and its tracks are all playing. An
    /// empty present name stops the whole present category; otherwise the present track starts only
    /// if it is not already playing. The alternate category is stopped when the theme has no
    /// alternate track or is single-track. The theme is then stored and NotifyAgeChanged sets the
    /// final category volumes for the current age.
    /// </summary>
    public virtual void PlayMusicTheme(MusicTheme theme)
    {
        var present = GlobalGameSettings.Instance.musicPresentCategoryName;
        var alternate = GlobalGameSettings.Instance.musicAlternateCategoryName;
        
        if(currentMusicTheme != null && currentMusicTheme.key == theme.key && IsMusicThemePlaying(theme))
        {
            ZENDATRALog.Warning("Already playing theme:{0}", theme.key);
            return;
        }
        ZENDATRALog.Warning("Playing music theme:{0}", theme.key);
        // NB: a "None" theme has no current or next sounds
        if(string.IsNullOrEmpty(theme.musicPresent))
        {
            ZENDATRALog.Warning("PlayMusicTheme: Stopping Category:{0}", present);
            AudioController.StopCategory(present, 0f);
        }
        else
        {
            if(!AudioController.IsPlaying(theme.musicPresent))
            {
                ZENDATRALog.Warning("PlayMusicTheme: Playing Present:{0}, volume:{1}, initialDelay:{2}", theme.musicPresent, theme.volumePresent, theme.initialDelay);
                // Raised to 1 before playing, because an earlier crossfade may have left this
                // category at 0; NotifyAgeChanged at the end then sets the value for the age.
                AudioController.SetCategoryVolume(present, 1f);
                StopAllInCategoryButOne(present, theme.musicPresent);
                AudioController.Play(theme.musicPresent, theme.volumePresent, theme.initialDelay, 0f);
                
                if(theme.isSingleTrackTheme)
                {
                    ZENDATRALog.Warning("PlayMusicTheme: Single track! Stopping alternate and restoring the volume of both categories");
                }
            }
        }
        
        // NB: a "None" theme has no current or next sounds
        if(string.IsNullOrEmpty(theme.musicAlternate) || theme.isSingleTrackTheme)
        {
            ZENDATRALog.Warning("PlayMusicTheme: Stopping Category:{0}", alternate);
            AudioController.StopCategory(alternate, 0f);
            // Volume is put back to 1 after stopping, so a fade that ended at 0 does not carry
            // over; NotifyAgeChanged below still sets the final value.
            AudioController.SetCategoryVolume(alternate, 1f);
        }
        else
        {
            if(!AudioController.IsPlaying(theme.musicAlternate))
            {
                ZENDATRALog.Warning("PlayMusicTheme: Playing Alternate:{0}, volume:{1}, initialDelay:{2}", theme.musicAlternate, theme.volumeAlternate, theme.initialDelay);
                StopAllInCategoryButOne(alternate, theme.musicAlternate);
                AudioController.Play(theme.musicAlternate, theme.volumeAlternate, theme.initialDelay, 0f);
            }
        }
        
        // Stored before NotifyAgeChanged because that method reads isSingleTrackTheme from
        // currentMusicTheme.
        currentMusicTheme = theme;

        NotifyAgeChanged(AgeManager.Age);
    }
    
    #endregion

    
    
    #region AMBIENCE HANDLING

    /// <summary>
    /// Does nothing outside play mode, when the layer has no ambience name, when that sound is
    /// already playing, or when the name is the literal "None".
    /// </summary>
    public virtual void MaybePlayAmbienceSound(AgeLayerManager ageLayerManager)
    {
        if(!Application.isPlaying)
            return;
        if(!string.IsNullOrEmpty(ageLayerManager.ambienceSoundName))
        {
            if(!AudioController.IsPlaying(ageLayerManager.ambienceSoundName))
            {
                if(!string.IsNullOrEmpty(ageLayerManager.ambienceSoundName) && ageLayerManager.ambienceSoundName != "None")
                    AudioController.Play(ageLayerManager.ambienceSoundName, ageLayerManager.ambienceVolume, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// Starts the current layer's ambience and fades out the other layer's, except when both use
    /// the same sound name, so a shared ambience plays on without a gap. With no current layer,
    /// only the other layer's ambience is faded out.
    /// </summary>
    public virtual void HandleAmbienceAgeSwitch(AgeLayerManager currentAgeLayerManager, AgeLayerManager otherAgeLayerManager)
    {
        if(currentAgeLayerManager)
        {
            MaybePlayAmbienceSound(currentAgeLayerManager);
            if(otherAgeLayerManager && !string.IsNullOrEmpty(otherAgeLayerManager.ambienceSoundName) && currentAgeLayerManager.ambienceSoundName != otherAgeLayerManager.ambienceSoundName)
            {
                AudioController.Stop(otherAgeLayerManager.ambienceSoundName, onAgeChangeAmbienceFadeOutDuration);
            }
        }
        else
        {
            if(otherAgeLayerManager && !string.IsNullOrEmpty(otherAgeLayerManager.ambienceSoundName))
            {
                AudioController.Stop(otherAgeLayerManager.ambienceSoundName, onAgeChangeAmbienceFadeOutDuration);
            }
        }
        
    }

    #endregion

    #region CROSSFADE


    /// <summary>
    /// Any name other than the present category goes to the alternate fader, which uses the
    /// alternate category name from settings rather than categoryName. Example:
    /// FadeCategoryTo("Foo", 0f, 2f) fades the alternate category.
    /// </summary>
    public virtual void FadeCategoryTo(string categoryName, float targetVolume, float fadeTime)
    {
        
        string present = GlobalGameSettings.Instance.musicPresentCategoryName;
        string alternate = GlobalGameSettings.Instance.musicAlternateCategoryName;
        
        if(categoryName == present)
        {
            FadePresentTo(new CategoryFadeInfo(present, targetVolume, fadeTime));
        }
        else
        {
            FadeAlternateTo(new CategoryFadeInfo(alternate, targetVolume, fadeTime));
        }        
    }
    
    /// <summary>
    /// The running fade is stopped first, so a new request, even an instant one, overrides a fade
    /// in progress instead of fighting it. The coroutine names differ per category, so this never
    /// stops the other category's fade.
    /// </summary>
    public virtual void FadePresentTo(CategoryFadeInfo cfi)
    {
        StopCoroutine("FadePresentToCo");
        
        if(cfi.fadeTime <= 0f)
        {
            AudioController.SetCategoryVolume(cfi.categoryName, cfi.targetVolume);
        }
        else
        {
            StartCoroutine("FadePresentToCo", cfi);
        }
    }

    public virtual void FadeAlternateTo(CategoryFadeInfo cfi)
    {
        StopCoroutine("FadeAlternateToCo");
        
        if(cfi.fadeTime <= 0f)
        {
            AudioController.SetCategoryVolume(cfi.categoryName, cfi.targetVolume);
        }
        else
        {
            StartCoroutine("FadeAlternateToCo", cfi);
        }
    }

    /// <summary>
    /// Bundles the three fade arguments into one object, because StartCoroutine by name passes a
    /// single parameter.
    /// </summary>
    [Serializable]
    public class CategoryFadeInfo
    {
        public string categoryName;
        public float targetVolume;
        public float fadeTime;

        public CategoryFadeInfo()
        {
            categoryName = string.Empty;
            targetVolume = 0f;
            fadeTime = 0f;
        }

        public CategoryFadeInfo(CategoryFadeInfo cfi)
        {
            categoryName = cfi.categoryName;
            targetVolume = cfi.targetVolume;
            fadeTime = cfi.fadeTime;
        }

        public CategoryFadeInfo(string categoryName, float targetVolume, float fadeTime)
        {
            this.categoryName = categoryName;
            this.targetVolume = targetVolume;
            this.fadeTime = fadeTime;
        }
    }

    /// <summary>
    /// Moves the volume linearly from its clamped current value to the clamped target at (target −
    /// start) / fadeTime per second, stepping by Time.deltaTime each frame. Example: going from 1
    /// to 0 over 4 s gives a rate of −0.25 per second, about −0.0042 per frame at 60 fps, and ends
    /// after roughly 240 frames. It is only started with fadeTime above 0, so the division is
    /// defined.
    /// </summary>
    public virtual IEnumerator FadeAlternateToCo(CategoryFadeInfo cfi)
    {
        AudioCategory _audioCategory = AudioController.GetCategory(cfi.categoryName);
        float _startingVolume = Mathf.Clamp01(_audioCategory.Volume); 
        float _targetVolume = Mathf.Clamp01(cfi.targetVolume); 
        float _fadeRatePerSecond = (_targetVolume - _startingVolume) / cfi.fadeTime;
        float _currentVolume = _startingVolume;

        ZENDATRALog.Warning("Fading Alternate {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);

        // Leaves before any volume write when the start and target are already equal.
        if(_startingVolume == _targetVolume)
        {
            ZENDATRALog.Warning("Fading Alternate not needed: same volumes! {0}", _startingVolume);
            yield break;
        }
        
        if(_fadeRatePerSecond > 0f)
        {
            while(_currentVolume < _targetVolume)
            {
                // Min caps the volume at 1; the last step may still pass the target, and the
                // assignment after the loop puts it back.
                _currentVolume = Mathf.Min(_currentVolume + _fadeRatePerSecond * Time.deltaTime, 1f); 
                _audioCategory.Volume = _currentVolume;
                yield return null;
            }
            ZENDATRALog.Warning("Fading Alternate UP COMPLETE {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);
        }
        else
        {
            while(_currentVolume > _targetVolume)
            {
                _currentVolume = Mathf.Max(_currentVolume + _fadeRatePerSecond * Time.deltaTime, 0f); 
                _audioCategory.Volume = _currentVolume;
                yield return null;
            }
            ZENDATRALog.Warning("Fading Alternate DOWN COMPLETE {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);
        }

        // Snaps the volume to the exact target, since the loop's final step usually lands past it.
        _audioCategory.Volume = _targetVolume;
        yield break;
    }
    
    /// <summary>
    /// Works the same as FadeAlternateToCo but runs under its own coroutine name, so the present
    /// and alternate fades can run at the same time and be stopped separately.
    /// </summary>
    public virtual IEnumerator FadePresentToCo(CategoryFadeInfo cfi)
    {
        AudioCategory _audioCategory = AudioController.GetCategory(cfi.categoryName);
        float _startingVolume = Mathf.Clamp01(_audioCategory.Volume); 
        float _targetVolume = Mathf.Clamp01(cfi.targetVolume); 
        float _fadeRatePerSecond = (_targetVolume - _startingVolume) / cfi.fadeTime;
        float _currentVolume = _startingVolume;

        ZENDATRALog.Warning("Fading Present {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);

        if(_startingVolume == _targetVolume)
        {
            ZENDATRALog.Warning("Fading Present not needed: same volumes! {0}", _startingVolume);
            yield break;
        }
        
        if(_fadeRatePerSecond > 0f)
        {
            while(_currentVolume < _targetVolume)
            {
                _currentVolume = Mathf.Min(_currentVolume + _fadeRatePerSecond * Time.deltaTime, 1f); 
                _audioCategory.Volume = _currentVolume;
                yield return null;
            }
            ZENDATRALog.Warning("Fading Present UP COMPLETE {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);
        }
        else
        {
            while(_currentVolume > _targetVolume)
            {
                _currentVolume = Mathf.Max(_currentVolume + _fadeRatePerSecond * Time.deltaTime, 0f); 
                _audioCategory.Volume = _currentVolume;
                yield return null;
            }
            ZENDATRALog.Warning("Fading Present DOWN COMPLETE {0}, from {1} to {2} in {3} seconds", cfi.categoryName, _startingVolume, _targetVolume, cfi.fadeTime);
        }

        _audioCategory.Volume = _targetVolume;
        yield break;
    }

    #endregion

    #endregion
}
