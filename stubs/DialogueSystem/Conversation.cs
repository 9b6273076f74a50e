// Stand-in for the Dialogue System's conversation data (PixelCrushers.DialogueSystem), for running the game's scripts without Unity.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>A conversation the host registers with DialogueManager.AddConversation.</summary>
    public class Conversation
    {
        public string title;
        public List<DialogueLine> lines;

        public Conversation(string title, params DialogueLine[] lines)
        {
            this.title = title;
            this.lines = new List<DialogueLine>(lines);
        }
    }

    /// <summary>One line, spoken by the actor or the conversant; with responses it opens a response menu.</summary>
    public class DialogueLine
    {
        public bool byActor;
        public string text;
        /// <summary>Sequencer commands run when the line shows, e.g. "SetTimeout(5)".</summary>
        public string sequence;
        public List<Response> responses;

        public DialogueLine(bool byActor, string text, params Response[] responses)
        {
            this.byActor = byActor;
            this.text = text;
            this.responses = new List<Response>(responses);
        }
    }

    /// <summary>A menu choice; the conversation goes on with its lines and ends after them.</summary>
    public class Response
    {
        public string text;
        public List<DialogueLine> lines;

        public Response(string text, params DialogueLine[] lines)
        {
            this.text = text;
            this.lines = new List<DialogueLine>(lines);
        }
    }

    public class CharacterInfo
    {
        public Transform transform { get; }
        /// <summary>The conversant's lines are the NPC's; the actor's are the player's.</summary>
        public bool IsNPC { get; }

        public CharacterInfo(Transform transform, bool isNPC)
        {
            this.transform = transform;
            IsNPC = isNPC;
        }
    }

    public class Subtitle
    {
        public CharacterInfo speakerInfo;
        public CharacterInfo listenerInfo;
        public string text;
        public string sequence;
    }
}
