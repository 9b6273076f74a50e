// Stand-in for the Dialogue System's DialogueManager and its small conversation runner (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    [Serializable]
    public class DisplaySettings
    {
        [Serializable]
        public class InputSettings
        {
            /// <summary>
            /// Nothing in this stub reads this value, so a response menu waits until a button is
            /// clicked; the Dialogue System times out a response menu after this many seconds when
            /// the value is above zero.
            /// </summary>
            public float responseTimeout;
        }

        [Serializable]
        public class LocalizationSettings
        {
            public LocalizedTextTable localizedText = new LocalizedTextTable();
        }

        public UnityUIDialogueUI dialogueUI;
        public InputSettings inputSettings = new InputSettings();
        public LocalizationSettings localizationSettings = new LocalizationSettings();
    }

    /// <summary>Key-to-text tables per language code; reads use DialogueManager.Language.</summary>
    public class LocalizedTextTable
    {
        private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The text for key in the current language; empty when it has none.</summary>
        public string this[string key]
        {
            get
            {
                return languages.TryGetValue(DialogueManager.Language, out var texts) && texts.TryGetValue(key, out var text) ? text : string.Empty;
            }
        }

        public void Add(string language, string key, string text)
        {
            if (!languages.TryGetValue(language, out var texts)) languages[language] = texts = new Dictionary<string, string>();
            texts[key] = text;
        }
    }

    public static class DialogueDebug
    {
        public const string Prefix = "Dialogue System";
        /// <summary>Whether info messages are logged.</summary>
        public static bool LogInfo;
    }

    /// <summary>
    /// The scene's dialogue manager (the host adds it). It runs one conversation at a time: a line
    /// stays up until the host calls Continue(); a line with responses waits for a response button.
    /// </summary>
    public class DialogueManager : MonoBehaviour
    {
        private static DialogueManager instance;

        public DisplaySettings displaySettings = new DisplaySettings();
        public List<Conversation> conversations = new List<Conversation>();

        private bool conversationActive;
        private Transform actor, conversant;
        private List<DialogueLine> lines;
        private int lineIndex;
        private bool awaitingResponse;

        public static DialogueManager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<DialogueManager>();
                return instance;
            }
        }

        public static DisplaySettings DisplaySettings { get { return Instance != null ? Instance.displaySettings : null; } }
        public static bool IsConversationActive { get { return Instance != null && Instance.conversationActive; } }
        public static Transform CurrentActor { get { return IsConversationActive ? Instance.actor : null; } }
        public static Transform CurrentConversant { get { return IsConversationActive ? Instance.conversant : null; } }
        public static string Language { get; private set; } = string.Empty;

        static DialogueManager()
        {
            EngineHost.Resetting += () => Language = string.Empty;
        }

        protected virtual void Awake()
        {
            instance = this;
        }

        public static void SetLanguage(string language)
        {
            Language = language;
        }

        public static void AddConversation(Conversation conversation)
        {
            Instance.conversations.Add(conversation);
        }

        public static void StartConversation(string title, Transform actor, Transform conversant)
        {
            var dm = Instance;
            var conversation = dm.conversations.Find(c => c.title == title);
            if (conversation == null || dm.conversationActive)
            {
                Debug.LogWarning(string.Format("{0}: Can't start conversation '{1}'", DialogueDebug.Prefix, title));
                return;
            }
            dm.conversationActive = true;
            dm.actor = actor;
            dm.conversant = conversant;
            dm.Send("OnConversationStart", actor);
            dm.ShowLines(conversation.lines);
        }

        /// <summary>Moves past the current line, unless it waits for a response.</summary>
        public static void Continue()
        {
            var dm = Instance;
            if (!IsConversationActive || dm.awaitingResponse) return;
            dm.lineIndex++;
            dm.ShowLine();
        }

        internal void ChooseResponse(Response response)
        {
            if (!conversationActive || !awaitingResponse) return;
            awaitingResponse = false;
            ShowLines(response.lines);
        }

        private void ShowLines(List<DialogueLine> newLines)
        {
            lines = newLines;
            lineIndex = 0;
            ShowLine();
        }

        private void ShowLine()
        {
            if (lineIndex >= lines.Count)
            {
                EndConversation();
                return;
            }
            var line = lines[lineIndex];
            var speaker = line.byActor ? actor : conversant;
            var listener = line.byActor ? conversant : actor;
            var subtitle = new Subtitle
            {
                speakerInfo = new CharacterInfo(speaker, !line.byActor),
                listenerInfo = new CharacterInfo(listener, line.byActor),
                text = line.text,
                sequence = line.sequence
            };
            Send("OnConversationLine", subtitle);
            displaySettings.dialogueUI.ShowSubtitle(subtitle);
            if (!string.IsNullOrEmpty(line.sequence)) PlaySequence(line.sequence);
            if (line.responses.Count > 0)
            {
                awaitingResponse = true;
                var responses = line.responses.ToArray();
                Send("OnConversationResponseMenu", responses);
                displaySettings.dialogueUI.ShowResponses(subtitle, responses);
            }
        }

        private void EndConversation()
        {
            conversationActive = false;
            awaitingResponse = false;
            displaySettings.dialogueUI.Close();
            Send("OnConversationEnd", actor);
        }

        /// <summary>Sends a message to this object and both participants, once per object.</summary>
        private void Send(string message, object argument)
        {
            var targets = new List<GameObject> { gameObject };
            foreach (var t in new[] { actor, conversant })
            {
                if (t != null && !targets.Contains(t.gameObject)) targets.Add(t.gameObject);
            }
            foreach (var target in targets)
            {
                target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Runs a sequence such as "SetTimeout(5); Other(a, b)": each command is the component
        /// SequencerCommand{Name}, added to the dialogue manager's object with its parameters.
        /// </summary>
        public static void PlaySequence(string sequence)
        {
            var baseAssembly = typeof(SequencerCommand).Assembly;
            foreach (var command in sequence.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var open = command.IndexOf('(');
                var name = (open < 0 ? command : command.Substring(0, open)).Trim();
                if (name.Length == 0) continue;
                var args = open < 0 ? string.Empty : command.Substring(open + 1).Trim().TrimEnd(')');
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == baseAssembly || a.GetReferencedAssemblies().Any(r => r.FullName == baseAssembly.FullName))
                    .SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.Name == "SequencerCommand" + name && t.IsSubclassOf(typeof(SequencerCommand)));
                if (type == null)
                {
                    Debug.LogWarning(string.Format("{0}: Sequencer: Can't find command {1}", DialogueDebug.Prefix, name));
                    continue;
                }
                var component = (SequencerCommand)Instance.gameObject.AddComponent(type);
                component.SetParameters(args.Trim().Length == 0 ? new string[0] : args.Split(',').Select(a => a.Trim()).ToArray());
            }
        }
    }
}
