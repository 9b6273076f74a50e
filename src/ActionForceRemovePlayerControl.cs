/*
 * Dialogue action whose effect freezes the player by setting CanMove to false on the MainCharacter
 * singleton.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class ActionForceRemovePlayerControl : ActionBehaviour
{
    [AdvancedInspector.Descriptor("Controllable", "")]
    [UnityEngine.Serialization.FormerlySerializedAs("controlValue")]
    public bool playerControl = true;

    /// <summary>
    /// The passed object is not used, because the effect targets the single MainCharacter instance.
    /// </summary>
    protected override void DoActionEffect(UnityEngine.Object obj)
    {
        Singleton<MainCharacter>.Instance.CanMove = false;
    }
}
