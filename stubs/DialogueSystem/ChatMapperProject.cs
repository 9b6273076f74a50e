// Stand-in for the Dialogue System's ChatMapperProject (PixelCrushers.DialogueSystem.ChatMapper), for running the game's scripts without Unity.
using System.Xml.Serialization;

namespace PixelCrushers.DialogueSystem.ChatMapper
{
    /// <summary>The header of a Chat Mapper XML project, as attributes of its root element.</summary>
    public class ChatMapperProject
    {
        [XmlAttribute] public string Title;
        [XmlAttribute] public string Version;
        [XmlAttribute] public string Author;
        [XmlAttribute] public string EmailAddress;
        [XmlAttribute] public string Website;
        [XmlAttribute] public string ProjectUID;
    }
}
