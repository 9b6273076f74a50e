// Stand-in for the Dialogue System's ConversationTrigger (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class ConversationTrigger : MonoBehaviour
    {
        public string conversation;
        /// <summary>Unset: the object that used the trigger.</summary>
        public Transform actor;
        /// <summary>Unset: this trigger's own transform.</summary>
        public Transform conversant;

        /// <summary>Starts the conversation when this trigger is enabled. One method with a default, so a message finds one receiver.</summary>
        public void OnUse(Transform interactor = null)
        {
            if (!enabled) return;
            DialogueManager.StartConversation(conversation, actor != null ? actor : interactor, conversant != null ? conversant : transform);
        }
    }
}
