/*
 * Keeps a pooled crowd member near the main character by wrapping it horizontally. Once it drifts
 * past the camera's half-width on one side of the character, it is moved to the view edge on the
 * other side. Start waits until a MainCharacter exists, caches it and the main camera, and only
 * then lets Update run the check.
 */
using System.Collections;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class PoolableCrowdElement : PoolableObject
{
    protected int exitDirection;
    protected Transform cachedMainCharacterTransform;
    protected Camera cachedCamera;
    protected CrowdRandomizer cachedCrowdRandomizer;
    /// <summary>
    /// Stays false until Start has cached the character and camera, so Update never reads unset
    /// references.
    /// </summary>
    protected bool recyclingAllowed;
    protected float __deltaX, __maxVisibleDistX;

    protected virtual IEnumerator Start()
    {
        while (!ZENDATRAUtils.ExistsInScene<MainCharacter>())
        {
            yield return null;
        }

        cachedMainCharacterTransform = Singleton<MainCharacter>.Instance.transform;
        cachedCamera = Camera.main;
        cachedCrowdRandomizer = GetComponent<CrowdRandomizer>();
        recyclingAllowed = true;
    }

    /// <summary>
    /// Puts the element back at the edge of the view on the preferredDir side of the main character.
    /// </summary>
    public virtual void Recycle(int preferredDir)
    {
        // A hair inside the recycle distance, so float rounding cannot send it straight back.
        float edgeDistX = cachedCamera.orthographicSize * cachedCamera.aspect * 0.999f;
        Vector3 position = transform.position;
        position.x = cachedMainCharacterTransform.position.x + preferredDir * edgeDistX;
        transform.position = position;
    }

    private void Update()
    {
        if (!recyclingAllowed) return;

        if (ShouldRecycle(out exitDirection))
        {
            // Negated so that an element leaving on the right (exitDirection 1) reappears at the
            // left edge.
            Recycle(-exitDirection);
        }
    }

    protected virtual bool ShouldRecycle(out int exitDir)
    {
        __deltaX = transform.position.x - cachedMainCharacterTransform.position.x;
        // Half the orthographic view width: size 5 at a 16:9 aspect gives about 8.89 units.
        __maxVisibleDistX = cachedCamera.orthographicSize * cachedCamera.aspect;
        if (__deltaX > __maxVisibleDistX)
        {
            exitDir = 1;
            return true;
        }
        if (__deltaX < -__maxVisibleDistX)
        {
            exitDir = -1;
            return true;
        }

        exitDir = 0;
        return false;
    }
}
