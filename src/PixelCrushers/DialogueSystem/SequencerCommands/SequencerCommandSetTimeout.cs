using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
    /// <summary>
    /// Sequencer Command: SetTimeout(seconds)
    /// 
    /// Sets the response timeout time. Whenever the dialogue UI shows player responses as buttons,
    /// this timeout applies unless the DisplaySettings conversation settings override this value.
    /// </summary>
    public class SequencerCommandSetTimeout : SequencerCommand
    {

        public void Start()
        {
            // A missing or unparsable parameter gives 0.
            var seconds = GetParameterAsFloat(0, 0);
            if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: SetTimeout({1})", new System.Object[] { DialogueDebug.Prefix, seconds }));
            // Without display or input settings, the value is logged but not applied.
            if ((DialogueManager.DisplaySettings != null) && (DialogueManager.DisplaySettings.inputSettings != null))
            {
                DialogueManager.DisplaySettings.inputSettings.responseTimeout = seconds;
            }
            // Stop is called at once, so the command takes no time in the sequence.
            Stop();
        }
    }
}
