/*
 * Click handler for TextMeshPro response buttons that records its own button in the
 * TMProFadeDialogueUI, so that button is spared from the fade, then forwards the click to
 * TextMeshProResponseButton.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using PixelCrushers.DialogueSystem.TextMeshPro;

[RequireComponent(typeof(TextMeshProResponseButton))]
public class RecordClickedButtonInTMProFadeDialogueUI : MonoBehaviour
{
    [Tooltip("Assign the TMPro Fade Dialogue UI. If unassigned, this script will try to find it at runtime.")]
    public TMProFadeDialogueUI dialogueUI;

    public void OnClick()
    {
        if (dialogueUI == null) dialogueUI = FindObjectOfType<TMProFadeDialogueUI>();
        if (dialogueUI != null) dialogueUI.RecordClickedButton(gameObject);
        GetComponent<TextMeshProResponseButton>().OnClick();
    }
}
