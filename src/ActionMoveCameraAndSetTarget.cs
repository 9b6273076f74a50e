/*
 * Action behaviour subclass that declares no members, so it acts exactly as its ActionBehaviour
 * base.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

public class ActionMoveCameraAndSetTarget : ActionBehaviour
{
    
}
