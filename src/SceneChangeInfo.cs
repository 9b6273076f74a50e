/*
 * Serializable description of one scene transition: the target scene, the spawn object to place
 * the player at, an optional forced age and facing, and a flag with a player position and rotation
 * for save-game data.
 */
using AdvancedInspector;
using MoreMountains.Tools;
using UnityEngine;

[System.Serializable]
[Expandable(AlwaysExpanded=true)]
public class SceneChangeInfo
{
	public string destinationScene;
	
	/// <summary>
	/// FormerlySerializedAs lets values saved under the old name destinationTag load into this
	/// field.
	/// </summary>
	[UnityEngine.Serialization.FormerlySerializedAs("destinationTag")]
	[Descriptor("Dest.Obj.Name", "The actual name of the GameObject we're teleporting to. Should be a SpawnPoint")]
	public string destinationObjectName;

	public bool forceAge = false;
	/// <summary>
	/// The inspector shows destinationAge only while ForceAgeSelected returns true, meaning while
	/// forceAge is ticked; destinationFacing is gated the same way by forceFacing.
	/// </summary>
	[Inspect("ForceAgeSelected")]
	public Ages destinationAge;

	public bool forceFacing = false;

	public bool pendingSaveGameChanges = false;

	public Vector3 saveGamePlayerPosition;
	public Quaternion saveGamePlayerRotation;

    [Inspect("ForceFacingSelected")]
    public MoreMountains.CorgiEngine.Character.FacingDirections destinationFacing = MoreMountains.CorgiEngine.Character.FacingDirections.Right;

	/// <summary>
	/// Falls back to the static scene list when no ZENDATRAGameManager is in the scene, for use in the
	/// editor.
	/// </summary>
	private System.Collections.IList GetScenesNames()
	{
		if(ZENDATRAUtils.ExistsInScene<ZENDATRAGameManager>())
			return ZENDATRAGameManager.Instance.gameScenes;

		return ZENDATRAGameManager.gameScenesStatic;
	}

	private bool ForceAgeSelected()
	{
		return forceAge;
	}
        
    private bool ForceFacingSelected()
    {
		return forceFacing;
    }
}
