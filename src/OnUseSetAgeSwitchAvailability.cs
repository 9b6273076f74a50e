/*
 * Action whose effect copies its inspector flag into the AgeManager singleton, which enables or
 * disables age switching.
 */
using PixelCrushers.DialogueSystem;
using MoreMountains.Tools;

public class OnUseSetAgeSwitchAvailability : ActionBehaviour
{
    public bool ageSwitchAvailability;

    protected override void DoActionEffect(UnityEngine.Object obj)
    {
        AgeManager.Instance.canSwitchAge = ageSwitchAvailability;
    }
}
