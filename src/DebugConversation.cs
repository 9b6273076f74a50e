using UnityEngine;
using PixelCrushers.DialogueSystem;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

/// <summary>
/// Allows the player to instantly trigger the attached ConversationTrigger by pressing SPACE, as long as one is not already active.
/// </summary>
public class DebugConversation : MonoBehaviour
{
    /// <summary>
    /// A reference to the conversation to play and control.
    /// </summary>
    public GameObject usedNPC;

    /// <summary>
    /// A cached reference to the conversationTrigger to ensure we can trigger the conversation.
    /// </summary>
    protected ConversationTrigger _conversationTrigger;

    /// <summary>
    /// A cached reference to our player to ensure we actually have one.
    /// </summary>
    protected GameObject _player;

    /// <summary>
    /// If a conversation is not active, then listen for the space key input.
    /// When the space key is pressed, activate the conversation trigger as though the player had triggered it.
    /// </summary>
    protected virtual void Update() {
        // Space is read each frame with no other key check.
        if(Input.GetKeyDown(KeyCode.Space)) {
            MaybeStartConversation();
        }
    }

    /// <summary>
    /// Cancels if the conversation is active. Otherwise, emulates a triggering of the assigned conversation's trigger.
    /// </summary>
    public virtual void MaybeStartConversation() {
        // Ignored while a conversation is running, so a second press cannot start another on top.
        if(DialogueManager.IsConversationActive) {
            return;
        }

        if(_conversationTrigger == null) {
            // Looked up once and cached; usedNPC must hold a ConversationTrigger.
            _conversationTrigger = usedNPC.GetComponent<ConversationTrigger>();
        }

        // A disabled trigger is respected, so this only starts conversations the game would allow.
        if(!_conversationTrigger.enabled) {
            return;
        }

        if(_player == null) {
            _player = Singleton<MainCharacter>.Instance.gameObject;
        }

        // The main character is set as actor so the conversation runs as if the player had used
        // the trigger.
        _conversationTrigger.actor = _player.transform;
        _conversationTrigger.OnUse();
    }
}
