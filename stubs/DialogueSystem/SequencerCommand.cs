// Stand-in for the Dialogue System's SequencerCommand (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using System.Globalization;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>Base of the commands DialogueManager.PlaySequence adds; a command runs in its Start and ends with Stop().</summary>
    public class SequencerCommand : MonoBehaviour
    {
        protected string[] parameters = new string[0];

        internal void SetParameters(string[] parameters)
        {
            this.parameters = parameters;
        }

        protected string GetParameter(int i, string defaultValue = null)
        {
            return i < parameters.Length ? parameters[i] : defaultValue;
        }

        protected float GetParameterAsFloat(int i, float defaultValue = 0f)
        {
            return float.TryParse(GetParameter(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        protected void Stop()
        {
            Destroy(this);
        }
    }
}
