using UnityEngine;

/// <summary>
/// Something the main character can use; it is switched off while in use (sitting on it, driving
/// it).
/// </summary>
public class Interactable : MonoBehaviour
{
    [SerializeField]
    protected bool isInteractive = true;

    public virtual bool IsInteractive
    {
        get { return isInteractive; }
        set { isInteractive = value; }
    }
}
