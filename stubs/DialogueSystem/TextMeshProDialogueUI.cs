// Stand-in for the Dialogue System's TextMesh Pro dialogue UI and response button (PixelCrushers.DialogueSystem.TextMeshPro), for running the game's scripts without Unity.
namespace PixelCrushers.DialogueSystem.TextMeshPro
{
    /// <summary>Works as the Unity UI dialogue UI; its response template holds a TextMeshProResponseButton.</summary>
    public class TextMeshProDialogueUI : UnityUIDialogueUI
    {
    }

    public class TextMeshProResponseButton : UnityUIResponseButton
    {
    }
}
