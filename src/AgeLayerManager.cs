using UnityEngine;

/// <summary>
/// Sits on an era's root object: which age the layer shows, its ambient light and ambience sound,
/// and the parallax of its children. AgeManager forces the parallax of the hidden layer each
/// frame, so it is in place when shown.
/// </summary>
public class AgeLayerManager : MonoBehaviour
{
    public Ages age;
    public Color ambientColor = Color.white;
    public string ambienceSoundName;
    public float ambienceVolume = 1f;

    /// <summary>
    /// How much of the camera's travel the direct children follow: 0 stays in place, 1 moves with
    /// the camera.
    /// </summary>
    [Header("Parallax")]
    public float parallaxFactor;

    protected bool parallaxInitialized;
    protected Transform parallaxCamera;
    protected Vector3 lastCameraPosition;

    /// <summary>
    /// Records, once, where the camera starts; the children follow its travel from there.
    /// </summary>
    public virtual void MaybeInitializeParallax()
    {
        if (parallaxInitialized || Camera.main == null)
        {
            return;
        }
        parallaxCamera = Camera.main.transform;
        lastCameraPosition = parallaxCamera.position;
        parallaxInitialized = true;
    }

    protected virtual void LateUpdate()
    {
        ForceParallaxLateUpdate();
    }

    /// <summary>
    /// Moves each direct child by the camera's travel since the last update times parallaxFactor.
    /// </summary>
    public virtual void ForceParallaxLateUpdate()
    {
        if (!parallaxInitialized)
        {
            return;
        }
        Vector3 travel = parallaxCamera.position - lastCameraPosition;
        lastCameraPosition = parallaxCamera.position;
        travel.z = 0f;
        foreach (Transform child in transform)
        {
            child.position += travel * parallaxFactor;
        }
    }
}
