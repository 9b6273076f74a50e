/// <summary>
/// A named main character speed and the walk animation rate that goes with it.
/// </summary>
[System.Serializable]
public class MovementSpeedInfo
{
    public string name;
    public float movementSpeed;
    public float animationMultiplier = 1f;
}
