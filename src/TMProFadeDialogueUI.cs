/*
 * TextMeshPro variant of the response fade UI. On hiding responses it disables every instantiated
 * response button and fades all but the one recorded by RecordClickedButton, running one coroutine
 * per button on its CanvasGroup. Whenever an NPC line is shown, it destroys the instantiated
 * response buttons, clearing both faded and kept buttons from the previous menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.TextMeshPro;

/// <summary>
/// This class overrides the normal Unity UI Dialogue UI to fade out
/// unused response buttons. It also disables the response buttons
/// once they've been clicked.
/// </summary>
public class TMProFadeDialogueUI : TextMeshProDialogueUI
{
    protected GameObject clickedButtonGO = null;
    public float responseFadeDuration = 1f;

    public void RecordClickedButton(GameObject buttonGO)
    {
        clickedButtonGO = buttonGO;
    }

    public override void ShowSubtitle(Subtitle subtitle)
    {
        base.ShowSubtitle(subtitle);
        if (subtitle.speakerInfo.IsNPC)
        {
            dialogue.responseMenu.DestroyInstantiatedButtons();
        }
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
        if (responseFadeDuration > 0f) 
        {
            float elapsed = 0f;
            while (elapsed < responseFadeDuration)
            {
                // Checked each frame because ShowSubtitle can destroy the button mid-fade, and a
                // destroyed object compares equal to null in Unity.
                if (canvasGroup == null) yield break;
                canvasGroup.gameObject.SetActive(true);
                canvasGroup.alpha = Mathf.Min(canvasGroup.alpha, 1f - elapsed/responseFadeDuration);
                yield return null;
                elapsed += Time.deltaTime;
            }
        }
        // Guarded again since the button may be gone after the last frame.
        if (canvasGroup != null) canvasGroup.alpha = 0f;
    }

}
