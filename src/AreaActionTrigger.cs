/*
 * Detects the main character entering or leaving the bounds of a hidden child renderer by polling
 * each frame, and broadcasts an enter or exit message to this object and its children on the frame
 * the state flips.
 */
using UnityEngine;
using MoreMountains.Tools;

public class AreaActionTrigger : MonoBehaviour
{
    protected Transform cachedPlayer;
    protected Renderer cachedRenderer;
    protected bool playerWasInside = false;
    protected bool playerIsInside = false;
    
    protected string messageOnEnter = "OnTriggerEnter";
    protected string messageOnExit = "OnTriggerExit";
	
    protected virtual void Awake()
    {
        // The renderer only defines the area and is hidden at once.
        cachedRenderer = GetComponentInChildren<Renderer>();
        cachedRenderer.enabled = false;
    }
    
	protected virtual void Update () 
    {
        if (cachedPlayer)
        {
            playerWasInside = playerIsInside;
            playerIsInside = IsInsideTrigger(cachedPlayer);
            if (!playerWasInside && playerIsInside)
            {
                BroadcastMessage(messageOnEnter, this, SendMessageOptions.DontRequireReceiver);
            }
            else if (playerWasInside && !playerIsInside)
            {
                BroadcastMessage(messageOnExit, this, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // Until a main character exists, the check is skipped and retried every frame.
            if (ZENDATRAUtils.ExistsInScene<MainCharacter>())
            {
                cachedPlayer = MainCharacter.Instance.transform;
            }
        }
	}
    
    protected virtual bool IsInsideTrigger(Transform obj)
    {
        return cachedRenderer.bounds.Contains(obj.transform.position);
    }
}
