using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;

/// <summary>
/// Counts down from countdownDuration, showing a fill image and a whole-second number.
/// </summary>
public class CountdownTimer : MonoBehaviour
{
    // The total duration of the countdown timer.
    public float countdownDuration;

    // How much remaining time there is on the timer.
    public float remainingTime;

    // The image that grows and shrinks to give a sense of progress.
    public Image sweepingImage;

    // The text of the number that counts down.
    public TMPro.TextMeshProUGUI counterTextHolder;

    /// <summary> Sets the countdown time to the given amount, resets the timer to full. </summary>
    /// <param name='amount'> The amount to set the countdown to </param>
    public virtual void BeginCountdown(float amount = 0) {
        // Zero or negative keeps the previous countdownDuration and only restarts the countdown.
        if (amount > 0) {
            countdownDuration = amount;
        }

        remainingTime = countdownDuration;
        UpdateCountdownAspect();
    }

    protected virtual void Update() {
        // The last tick can take remainingTime below zero; updates then stop.
        if(remainingTime > 0) {
            remainingTime -= Time.deltaTime;
            UpdateCountdownAspect();
        }
    }

    /// <summary>
    /// Updates the linear interpolation value for the image, as well as the counter text.
    /// </summary>
    public virtual void UpdateCountdownAspect() {
        // Fill rises from 0 at full time to 1 at zero; example: duration 10 and 2.5 left give
        // 0.75. Values past the ends are clamped.
        sweepingImage.fillAmount = Mathf.InverseLerp(countdownDuration, 0f, remainingTime);
        // Ceiling keeps the number showing until a second fully ends: 2.1 shows 3, 0.2 shows 1.
        counterTextHolder.text = Mathf.CeilToInt(remainingTime).ToString();
    }
}
