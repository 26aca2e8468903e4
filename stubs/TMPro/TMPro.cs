// Stand-in for TextMesh Pro (TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset, TextAlignmentOptions): the
// text components hold their text, colour (from Graphic), alignment, font and font material. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center = 0x202,
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_Text : MaskableGraphic
    {
        private string textValue = "";

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? ""; }
        }

        public TextAlignmentOptions alignment { get; set; }

        public TMP_FontAsset font { get; set; }

        public virtual Material fontMaterial { get; set; }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
