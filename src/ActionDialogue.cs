/// <summary>
/// Dialogue action the main character keeps as its current one; no effect of its own beyond
/// ActionBehaviour.
/// </summary>
public class ActionDialogue : ActionBehaviour
{
}
