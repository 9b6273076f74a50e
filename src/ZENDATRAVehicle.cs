using UnityEngine;
using MoreMountains.CorgiEngine;

/// <summary>
/// A vehicle the main character enters: it is parented to driverTransform and faces driverFacing.
/// </summary>
public class ZENDATRAVehicle : MonoBehaviour
{
    public Transform driverTransform;
    public Character.FacingDirections driverFacing = Character.FacingDirections.Right;

    public virtual Character.FacingDirections GetDriverFacing()
    {
        return driverFacing;
    }
}
