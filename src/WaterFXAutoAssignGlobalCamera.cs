/*
 * Runs in edit mode and play mode to point a sibling WaterFX at the camera held by
 * ZENDATRACameraManager. The WaterFX is disabled as soon as it is found, then re-enabled three
 * frames after each OnEnable, once its target camera has been set.
 */
using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;

[ExecuteInEditMode]
public class WaterFXAutoAssignGlobalCamera : MonoBehaviour
{
    protected WaterFX cachedWaterFX;
    protected bool initialized;

    private void Awake()
    {
        MaybeInitialize();
    }

    protected virtual void OnEnable()
    {
        MaybeInitialize();
        // Runs on every enable, so re-enabling the component reassigns the camera.
        StartCoroutine("StartCo");
    }

    protected virtual void MaybeInitialize()
    {
        cachedWaterFX = GetComponent<WaterFX>();
        if (cachedWaterFX)
        {
            cachedWaterFX.enabled = false;
            initialized = true;
        }
        else initialized = false;
    }

    protected virtual IEnumerator StartCo()
    {
        // Three frames are waited so ZENDATRACameraManager has its camera cached before it is read.
        yield return null;
        yield return null;
        yield return null;
        cachedWaterFX.m_targetCamera = ZENDATRACameraManager.Instance.cachedCamera;
        cachedWaterFX.enabled = true;
    }
}
