// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI): the text and its
// style as plain state; rich-text tags are kept as written, nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1 }

    /// <summary>Not abstract here, so a scene built in code can add it where a field names it.</summary>
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] FontStyles m_fontStyle;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
