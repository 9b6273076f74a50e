// Stand-in for the WaterFX water effect, for running the game's scripts without Unity.
using UnityEngine;

public class WaterFX : MonoBehaviour
{
    public Camera m_targetCamera;
}
