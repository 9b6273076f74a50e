// Stand-in for TextMesh Pro's UI text (TMPro), for running the game's scripts without Unity.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int pageCount;
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
        public int pageToDisplay = 1;
        private readonly TMP_TextInfo info = new TMP_TextInfo();

        /// <summary>Laid out on read: one page per "&lt;page&gt;" break, plus one.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var t = text ?? string.Empty;
                info.pageCount = (t.Length - t.Replace("<page>", string.Empty).Length) / "<page>".Length + 1;
                return info;
            }
        }
    }
}
