/*
 * Action whose effect hands off entirely to the ActionBehaviour base implementation, passing the
 * same object along.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class ActionPlayAnimationAndSoundWhileTalking : ActionBehaviour
{
    public bool whileNotTalking;

    protected override void DoActionEffect(UnityEngine.Object obj)
    {
        base.DoActionEffect(obj);
    }
}
