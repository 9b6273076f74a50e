/*
 * Moves the dialogue UI to a point offset from a character. At conversation start it uses the
 * actor passed in; only when repositionEveryLine is set does it also follow each NPC speaker and
 * the current actor at the response menu.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class RepositionDialogueUICanvas : MonoBehaviour
{
    public bool repositionEveryLine = false;
    /// <summary>
    /// The default lifts the UI 4 units, so an actor at (2, 0, 5) gives (2, 4, 5).
    /// </summary>
    public Vector3 offsetFromCharacterOrigin = new Vector3(0f, 4f, 0f);

    private void OnConversationStart(Transform actor)
    {
        DialogueManager.DisplaySettings.dialogueUI.transform.position = actor.position + offsetFromCharacterOrigin;
    }

    private void OnConversationLine(Subtitle subtitle)
    {
        if (repositionEveryLine && subtitle.speakerInfo.IsNPC)
        {
            DialogueManager.DisplaySettings.dialogueUI.transform.position = subtitle.speakerInfo.transform.position + offsetFromCharacterOrigin;
        }
    }

    private void OnConversationResponseMenu(Response[] responses)
    {
        if (repositionEveryLine)
        {
            DialogueManager.DisplaySettings.dialogueUI.transform.position = DialogueManager.CurrentActor.position + offsetFromCharacterOrigin;
        }
    }

}
