/*
 * A persistent singleton that starts the conversation on its child ConversationTrigger when shown.
 * It sets isVisible while that conversation runs and clears it in OnConversationEnd.
 */
using UnityEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;

public class FinalFatherLetter : PersistentSingleton<FinalFatherLetter> {

    [HideInInspector]
    public bool isVisible = false;

    protected ConversationTrigger conversationTrigger;

    protected override void Awake()
    {
        base.Awake();

        // Show relies on this lookup, so a ConversationTrigger must exist among the children.
        conversationTrigger = GetComponentInChildren<ConversationTrigger>();
    }

    public virtual void Show()
    {
        isVisible = true;
        conversationTrigger.OnUse();
    }

    public virtual void OnConversationEnd()
    {
        isVisible = false;
    }
}
