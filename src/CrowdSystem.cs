using UnityEngine;

/// <summary>
/// Parent of a layer's crowd elements. When the camera snaps to the player, the elements jump with
/// it so they keep their place on screen.
/// </summary>
public class CrowdSystem : MonoBehaviour
{
    protected float lastCameraX;
    protected bool hasSeenCamera;

    protected virtual void LateUpdate()
    {
        Camera camera = ZENDATRACameraManager.Instance.cachedCamera;
        // The camera manager may not have gathered its camera yet.
        if (camera == null)
        {
            return;
        }
        lastCameraX = camera.transform.position.x;
        hasSeenCamera = true;
    }

    /// <summary>
    /// Called right after the snap, once the camera manager has cached the new camera x.
    /// </summary>
    public virtual void NotifyCameraSnapped()
    {
        float cameraX = ZENDATRACameraManager.Instance.cachedCameraX;
        if (hasSeenCamera)
        {
            Vector3 shift = new Vector3(cameraX - lastCameraX, 0f, 0f);
            foreach (PoolableCrowdElement element in GetComponentsInChildren<PoolableCrowdElement>())
            {
                element.transform.position += shift;
            }
        }
        lastCameraX = cameraX;
        hasSeenCamera = true;
    }
}
