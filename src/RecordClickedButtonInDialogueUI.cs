/*
 * Click handler that records its own button in the FadeResponseDialogueUI, then forwards the click
 * to UnityUIResponseButton.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class RecordClickedButtonInDialogueUI : MonoBehaviour
{
    [Tooltip("Assign the Fade Response Dialogue UI. If unassigned, this script will try to find it at runtime.")]
    public FadeResponseDialogueUI dialogueUI;

    public void OnClick()
    {
        // Found once; later clicks reuse this reference.
        if (dialogueUI == null) dialogueUI = FindObjectOfType<FadeResponseDialogueUI>();
        if (dialogueUI != null) dialogueUI.RecordClickedButton(gameObject);
        GetComponent<UnityUIResponseButton>().OnClick();
    }
}
