/*
 * Hides the response menu by making every instantiated response button non-interactable and
 * starting a fade coroutine on each button except the one last passed to RecordClickedButton. The
 * chosen reply stays visible while the others fade out over responseFadeDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PixelCrushers.DialogueSystem;

/// <summary>
/// This class overrides the normal Unity UI Dialogue UI to fade out
/// unused response buttons. It also disables the response buttons
/// once they've been clicked.
/// </summary>
public class FadeResponseDialogueUI : UnityUIDialogueUI
{
    protected GameObject clickedButtonGO = null;
    public float responseFadeDuration = 1f;

    public void RecordClickedButton(GameObject buttonGO)
    {
        clickedButtonGO = buttonGO;
    }

    public override void HideResponses()
    {
        dialogue.responseMenu.subtitleReminder.Hide();
        foreach (var buttonGO in dialogue.responseMenu.instantiatedButtons)
        {
            var button = buttonGO.GetComponent<Button>();
            if (button != null) button.interactable = false;
            if (buttonGO != clickedButtonGO)
            {
                StartCoroutine(FadeCanvasGroup(buttonGO.GetComponent<CanvasGroup>()));
            }
        }
    }

    protected IEnumerator FadeCanvasGroup(CanvasGroup canvasGroup)
    {
        if (canvasGroup == null) yield break;
        if (responseFadeDuration > 0f) 
        {
            float elapsed = 0f;
            while (elapsed < responseFadeDuration)
            {
                canvasGroup.gameObject.SetActive(true);
                // Min never raises alpha; with a duration of 1 and 0.25 s elapsed, alpha is capped
                // at 0.75.
                canvasGroup.alpha = Mathf.Min(canvasGroup.alpha, 1f - elapsed/responseFadeDuration);
                yield return null;
                elapsed += Time.deltaTime;
            }
        }
        // Also reached when the duration is zero or less, so the button vanishes at once.
        canvasGroup.alpha = 0f;
    }

}
