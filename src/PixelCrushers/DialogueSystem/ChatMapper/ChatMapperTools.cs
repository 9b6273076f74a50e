using System.IO;
using System.Text;
using UnityEngine;
using System.Xml.Serialization;

namespace PixelCrushers.DialogueSystem.ChatMapper
{
    /// <summary>
    /// Chat Mapper tools. Currently, these are simple tools for loading and
    /// saving Chat Mapper XML dialogue project files.
    /// </summary>
    public static class ChatMapperTools
    {

        /// <summary>
        /// Loads a Chat Mapper XML project from a text asset.
        /// </summary>
        /// <returns>The Chat Mapper project.</returns>
        /// <param name="xmlFile">The text asset containing the Chat Mapper XML.</param>
        public static ChatMapperProject Load(TextAsset xmlFile)
        {
            var xmlSerializer = new XmlSerializer(typeof(ChatMapperProject));
            // Deserialize throws InvalidOperationException when the XML is malformed or does not
            // match ChatMapperProject.
            return xmlSerializer.Deserialize(new StringReader(xmlFile.text)) as ChatMapperProject;
        }

        /// <summary>
        /// Loads a Chat Mapper XML project file.
        /// </summary>
        /// <returns>The Chat Mapper project.</returns>
        /// <param name="filename">The path of the XML file.</param>
        public static ChatMapperProject Load(string filename)
        {
            var xmlSerializer = new XmlSerializer(typeof(ChatMapperProject));
            // A relative filename is resolved against the process's current working directory.
            using (var reader = new StreamReader(filename))
                return xmlSerializer.Deserialize(reader) as ChatMapperProject;
        }


        /// <summary>
        /// Saves a Chat Mapper project file.
        /// </summary>
        /// <param name="chatMapperProject">Chat mapper project.</param>
        /// <param name="filename">The path of the file to write.</param>
        public static void Save(ChatMapperProject chatMapperProject, string filename)
        {
            var xmlSerializer = new XmlSerializer(typeof(ChatMapperProject));
            // Passing false overwrites any existing file. Encoding.Unicode writes UTF-16
            // little-endian with a byte-order mark.
            StreamWriter xw = new StreamWriter(filename, false, System.Text.Encoding.Unicode);
            xmlSerializer.Serialize(xw, chatMapperProject);
            xw.Close();
        }
    }
}
