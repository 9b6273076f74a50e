using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

/// <summary>
/// Fades the GUIManager's full-screen fader.
/// </summary>
public class ScreenFadingManager : Singleton<ScreenFadingManager>
{
    protected Coroutine fadeCoroutine;

    /// <summary>
    /// Fades the fader to clear over duration seconds, in real time when unscaled.
    /// </summary>
    public virtual void FadeIn(float duration, bool unscaled)
    {
        Image fader = Singleton<GUIManager>.Instance.Fader.GetComponent<Image>();
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(FadeAlphaCo(fader, 0f, duration, unscaled));
    }

    protected virtual IEnumerator FadeAlphaCo(Image fader, float targetAlpha, float duration, bool unscaled)
    {
        Color color = fader.color;
        float startAlpha = color.a;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            color.a = Mathf.Lerp(startAlpha, targetAlpha, elapsed / duration);
            fader.color = color;
            yield return null;
            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        }
        color.a = targetAlpha;
        fader.color = color;
        fadeCoroutine = null;
    }
}
