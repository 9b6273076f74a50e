/*
 * Serializable data holder for a vehicle's name, top speed, acceleration and braking rates,
 * looping idle and moving sound names, and enter and exit animation names.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

[System.Serializable]
public class VehicleData
{
    public string vehicleName;
    public float speedMaximum;
    public float acceleration;
    public float brakesAcceleration;
    public string soundLoopingIdle;
    public string soundLoopingMoving;

    public string vehicleEnterAnimation;
    public string vehicleExitAnimation;
}
