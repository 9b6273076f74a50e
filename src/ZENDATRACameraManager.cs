/*
 * Persistent camera controller that wraps the Camera and ProCamera2D on its own object across
 * scene changes. On unload it clears targets and parks everything at resetPosition. On load it
 * reruns Start, which gathers the cameras and applies the scene's orthographic size. After
 * OnPlayerStart it waits two frames, then follows the main character. Each frame outside scene
 * changes it caches the camera's x and padded horizontal edges. OnValidatee and
 * NotifySceneFullyLoaded form a handshake that delays copying the camera size into the scene
 * manager until the scene is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using AdvancedInspector;
using Com.LuisPedroFonseca.ProCamera2D;

[AdvancedInspector.AdvancedInspectorAttribute(ShowScript = false)]
public class ZENDATRACameraManager : MoreMountains.Tools.PersistentSingleton<ZENDATRACameraManager>
{
	[Inspect] public bool parallaxEnabled = true;
	[Inspect] public Vector2 mainCharacterOffset;
	[Inspect] public Vector3 resetPosition;
	
	/// <summary>
	/// World units added beyond each side of the visible width in the cached left and right bounds.
	/// </summary>
	[Inspect(InspectorLevel.Debug)] public float cameraBoundsPadding;
	
	[Expandable(Expandable=false)]
	[ReadOnly]
	[Inspect(InspectorLevel.Debug)] public Camera cachedCamera;
	
	[Inspect(InspectorLevel.Debug)]
	[Expandable(Expandable=false)]
	[ReadOnly]
	public ProCamera2D cachedProCamera;
	
	[Inspect] public ProCamera2DZoomToFitTargets cachedProCameraZoomToFitTargets;

	[Inspect(InspectorLevel.Debug)] public float cachedCameraX;
	[Inspect(InspectorLevel.Debug)] public float cachedCameraXBoundLeft;
	[Inspect(InspectorLevel.Debug)] public float cachedCameraXBoundRight;

	/// <summary>
	/// Set by LockOnMainCharacter and cleared on scene unload; overrideLockOnPlayer, also cleared
	/// on unload, makes OnPlayerStart skip the lock.
	/// </summary>
	[HideInInspector] public bool hasLockedOnPlayer;
	[HideInInspector] public bool overrideLockOnPlayer;
	protected Transform currentTarget;

	/// <summary>
	/// Handshake state for OnValidatee: sceneLoaded is set by NotifySceneFullyLoaded, and
	/// pendingValidate records a validate request made before that.
	/// </summary>
	private bool sceneLoaded = false;
	private bool pendingValidate = false;

	protected virtual void Start ()
	{
		SceneStart();
	}

	public virtual void OnSceneUnloading(SceneChangeInfo newSceneInfo)
	{
		ZENDATRALog.Log("ZENDATRACameraManager: resetting character on unload");

		sceneLoaded = false;
		pendingValidate = false;

		cachedProCamera.RemoveAllCameraTargets();
		cachedProCamera.Reset();
		// Both the ProCamera2D and this transform are moved to resetPosition so neither keeps the
		// old scene's placement.
		cachedProCamera.MoveCameraInstantlyToPosition(resetPosition); //Reset the ProCamera2D position
		cachedProCameraZoomToFitTargets.enabled = false;
		transform.position = resetPosition; //Reset the ZENDATRACameraManager to a neutral position (may be positioned over a prefab)
		
		hasLockedOnPlayer = false;
		overrideLockOnPlayer = false;
	}

	public virtual void MoveCameraInstantlyToPosition(Vector3 pos)
	{
		cachedProCamera.MoveCameraInstantlyToPosition(pos);
		transform.position = pos;
	}

	public virtual void OnNewSceneLoaded(SceneChangeInfo newSceneInfo)
	{
		// Reuses the Start path, so each new scene re-gathers the cameras and re-applies the ortho
		// size.
		Start();
	}

	protected virtual void SceneStart()
	{
		MaybeGatherCameras ();

		// Stops here because ApplySceneOrthoSize writes to cachedCamera.
		if (cachedCamera == null) {
			ZENDATRALog.Error (this.GetType ().ToString () + ": Can't setup camera on scene start. No reference could be found.");
			return;
		}

		ApplySceneOrthoSize();
	}

    public virtual void ApplySceneOrthoSize()
    {
        // Without an ZENDATRAGameManager in the scene the fallback orthographic size is 3.
        if(ZENDATRAUtils.ExistsInSceneOrError<ZENDATRAGameManager>())
        {
            cachedCamera.orthographicSize = ZENDATRASceneManager.Instance.CameraSceneOrthoSize;            
        }
        else
        {
            cachedCamera.orthographicSize = 3f;
        }
	}

	public virtual void MaybeGatherCameras()
	{
		ZENDATRALog.Log("MaybeGatherCameras");

		// GatherCameras overwrites both references, so it only runs when at least one is missing.
		if (cachedCamera == null || cachedProCamera == null) {
			GatherCameras ();	
		}
	}

	public virtual void GatherCameras(){
		
		ZENDATRALog.Log("GatherCameras");

		cachedCamera = GetComponent<Camera>();
		if (cachedCamera == null)
		{
			ZENDATRALog.Warning("Can't cache camera on " + this.GetType().ToString() + " awake.");
		}

		cachedProCamera = GetComponent<ProCamera2D>();
		if (cachedProCamera == null)
		{
			ZENDATRALog.Warning("Can't cache ProCamera on " + this.GetType().ToString() + " awake.");
		}
	}

	protected virtual void Update()
	{
		// Skips caching in edit mode and while a scene change is in progress.
		if(!Application.isPlaying || ZENDATRAGameManager.Instance.isChangingScene)
			return;

		UpdateCachedCameraData();
	}

	protected virtual void UpdateCachedCameraData()
	{
		cachedCameraX = cachedCamera.transform.position.x;
		// Half the visible width is orthographicSize times aspect. Example: size 3, aspect 16/9,
		// camera x 10, padding 1 gives right 16.33 and left 3.67.
		cachedCameraXBoundRight = cachedCameraX + (cachedCamera.orthographicSize * cachedCamera.aspect)+cameraBoundsPadding;
		cachedCameraXBoundLeft = cachedCameraX - (cachedCamera.orthographicSize * cachedCamera.aspect)-cameraBoundsPadding;
	}

	public virtual void LockOnMainCharacter(Transform newTarget)
	{
		// Clearing the targets first leaves the character as the only target; the offset sums the
		// manager's offset and the current scene's offset.
		cachedProCamera.RemoveAllCameraTargets();
		var finalOffset = mainCharacterOffset + ZENDATRASceneManager.Instance.cameraSceneOffset;
		cachedProCamera.AddCameraTarget(newTarget, 1, 1, 0, finalOffset);
		cachedProCamera.Reset(true, false);
		
		// Refreshes the bounds at once so they match the snapped camera without waiting for the
		// next Update.
		UpdateCachedCameraData();
		
		//Notify the crowd systems that the camera has been moved so they don't jump around weirdly
		foreach(var layer in AgeManager.Instance.rootLayers)
		{
			// Null entries in rootLayers are skipped.
			if(layer == null) continue;
            foreach(var crowdSystem in layer.GetComponentsInChildren<CrowdSystem>())
			{
				crowdSystem.NotifyCameraSnapped();
			}
		}

		hasLockedOnPlayer = true;
	}

	//The properties of the camera only exist once we've loaded the scene but we want to initialize it earlier so the player has something to lockon to when it spawns
	//So onValidate (called on scene load) is never called or immediately turned into nothing if it is
	//So we do it manually. 
	//This is a hack... but it seems to mostly work.
	public void OnValidatee()
	{
		ZENDATRALog.Log(this.GetType().ToString() + " wants to Validate");

		// The first call before the scene is loaded only marks the request as pending, and repeat
		// calls while pending do nothing. Once sceneLoaded is true, it gathers the cameras, copies
		// the ortho size into the scene manager and clears the pending flag.
		if (!sceneLoaded && !pendingValidate)
		{
			ZENDATRALog.Log(this.GetType().ToString() + " Validate is pending");
			pendingValidate = true;
			return;
		} 
		else if (!sceneLoaded && pendingValidate) 
		{
			ZENDATRALog.Log(this.GetType().ToString() + " is pending Validate but the scene hasn't been fully loaded yet");
			return;
		} else {
			ZENDATRALog.Log(this.GetType().ToString() + " is finally Validating");
		}

		MaybeGatherCameras();
		UpdateCamera();
		
		pendingValidate = false;
	}

	public virtual void NotifySceneFullyLoaded()
	{
		ZENDATRALog.Log(this.GetType().ToString() + " has been notified the scene has been fully loaded");
		sceneLoaded = true;
		// Replays a validate request that arrived before loading finished.
		if (pendingValidate)
		{
			OnValidatee();
		}
	}

	public virtual void NotifySceneAboutToBeUnloaded()
	{
		ZENDATRALog.Log(this.GetType().ToString() + " has been notified the scene has been fully loaded");
		// Clears sceneLoaded so OnValidatee defers again until the next NotifySceneFullyLoaded.
		sceneLoaded = false;
	}

	public virtual void OnPlayerStart(MainCharacter mainCharacter)
	{
		if(overrideLockOnPlayer)
			return;

		StartCoroutine("RepositionCameraCo");
	}

	public virtual IEnumerator RepositionCameraCo()
	{
		// Waits two frames before reading the MainCharacter singleton and locking onto it.
		yield return null;
		yield return null;

		LockOnMainCharacter(MoreMountains.Tools.Singleton<MainCharacter>.Instance.transform);
	}

	public virtual void UpdateCamera()
	{
		if(!cachedCamera)
			return;

		if(!ZENDATRAUtils.ExistsInSceneOrError<ZENDATRASceneManager>())
			return;
		
		// Copies the camera's size into the scene manager, the opposite direction of
		// ApplySceneOrthoSize.
		ZENDATRASceneManager.Instance.CameraSceneOrthoSize = cachedCamera.orthographicSize;
	}

	[Inspect]
	public virtual void CopyCameraSettingsToSceneManager()
	{
		UpdateCamera();
	}

	/// <summary>
	/// Clears the cached references so the next MaybeGatherCameras fetches them again, and resets
	/// the validate handshake.
	/// </summary>
	public virtual void Reset()
	{
		cachedCamera = null;
		cachedProCamera = null;
		sceneLoaded = false;
		pendingValidate = false;
	}
}
