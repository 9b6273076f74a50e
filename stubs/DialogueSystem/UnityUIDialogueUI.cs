// Stand-in for the Dialogue System's Unity UI dialogue UI and response buttons (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>A subtitle panel; it keeps the subtitle it shows (null when hidden).</summary>
    [Serializable]
    public class UnityUISubtitleControls
    {
        public Subtitle currentSubtitle;

        public void Show(Subtitle subtitle)
        {
            currentSubtitle = subtitle;
        }

        public void Hide()
        {
            currentSubtitle = null;
        }
    }

    [Serializable]
    public class UnityUIResponseMenuControls
    {
        public UnityUISubtitleControls subtitleReminder = new UnityUISubtitleControls();
        /// <summary>Copied once per response, beside itself; its object holds the Button and CanvasGroup.</summary>
        public UnityUIResponseButton buttonTemplate;
        public List<GameObject> instantiatedButtons = new List<GameObject>();

        public void DestroyInstantiatedButtons()
        {
            foreach (var buttonGO in instantiatedButtons)
            {
                UnityEngine.Object.Destroy(buttonGO);
            }
            instantiatedButtons.Clear();
        }
    }

    [Serializable]
    public class UnityUIDialogueControls
    {
        public UnityUISubtitleControls npcSubtitle = new UnityUISubtitleControls();
        public UnityUISubtitleControls pcSubtitle = new UnityUISubtitleControls();
        public UnityUIResponseMenuControls responseMenu = new UnityUIResponseMenuControls();
    }

    public class UnityUIDialogueUI : MonoBehaviour
    {
        public UnityUIDialogueControls dialogue = new UnityUIDialogueControls();

        public virtual void ShowSubtitle(Subtitle subtitle)
        {
            (subtitle.speakerInfo.IsNPC ? dialogue.npcSubtitle : dialogue.pcSubtitle).Show(subtitle);
            (subtitle.speakerInfo.IsNPC ? dialogue.pcSubtitle : dialogue.npcSubtitle).Hide();
        }

        public virtual void ShowResponses(Subtitle subtitle, Response[] responses)
        {
            var menu = dialogue.responseMenu;
            menu.DestroyInstantiatedButtons();
            menu.subtitleReminder.Show(subtitle);
            foreach (var response in responses)
            {
                var button = Instantiate(menu.buttonTemplate);
                button.transform.SetParent(menu.buttonTemplate.transform.parent, false);
                button.gameObject.SetActive(true);
                button.response = response;
                button.target = this;
                menu.instantiatedButtons.Add(button.gameObject);
            }
        }

        public virtual void HideResponses()
        {
            dialogue.responseMenu.subtitleReminder.Hide();
            dialogue.responseMenu.DestroyInstantiatedButtons();
        }

        /// <summary>A response button was clicked: hides the responses and goes on with that response.</summary>
        public virtual void OnClick(Response response)
        {
            HideResponses();
            DialogueManager.Instance.ChooseResponse(response);
        }

        /// <summary>At conversation end: hides the subtitles; response buttons stay for the next menu to clear.</summary>
        public virtual void Close()
        {
            dialogue.npcSubtitle.Hide();
            dialogue.pcSubtitle.Hide();
            dialogue.responseMenu.subtitleReminder.Hide();
        }
    }

    public class UnityUIResponseButton : MonoBehaviour
    {
        public Response response;
        public UnityUIDialogueUI target;

        public virtual void OnClick()
        {
            target.OnClick(response);
        }
    }
}
