/*
 * Fills a TextMeshPro text from the game's translation table and swaps in a per-language font and
 * material. Start reads the current language from GlobalData and calls SetText. Later calls change
 * the text ID or language, and each reapplies the font and, when textUpdate is on, the translated
 * string. Each method that touches the TMP_Text component fetches it on demand, so they work even
 * when called before Start.
 */
using UnityEngine;

namespace LORNEREX
{
    [RequireComponent(typeof(TMPro.TMP_Text))]
    public class TranslationTMP : MonoBehaviour
    {
        private TMPro.TMP_Text targetText;

        /// <summary>
        /// Serialized for the inspector, but overwritten in Start when GlobalData exists.
        /// </summary>
        [SerializeField]
        private LANGUAGE lang;

        [SerializeField]
        int translationTextID = 0;

        /// <summary>
        /// Indexed by the LANGUAGE value, with 15 slots to match the bound checked in
        /// SetText(LANGUAGE). A slot is used only when both its font and its material are set.
        /// </summary>
        [SerializeField, NamedArrayAttribute(typeof(LANGUAGE))]
        TMPro.TMP_FontAsset[] tmpFont = new TMPro.TMP_FontAsset[15];

        [SerializeField, NamedArrayAttribute(typeof(LANGUAGE))]
        Material[] tmpFontMat = new Material[15];

        /// <summary>
        /// When false, a language change only swaps the font and leaves the text content as it was,
        /// for example as set by SetText(string).
        /// </summary>
        [SerializeField]
        bool textUpdate = true;

        int cnt = 0;

        /// <summary>
        /// Refreshes the text only when the ID actually changes, so repeat calls with the same ID
        /// do nothing.
        /// </summary>
        public void SetTextID(int id)
        {
            if (translationTextID != id)
            {
                translationTextID = id;
                SetText(lang);
            }
        }
        /// <summary>
        /// The alignment is applied even when the ID is unchanged and the text is not refreshed.
        /// </summary>
        public void SetTextID(int id, TMPro.TextAlignmentOptions alignment)
        {
            if (translationTextID != id)
            {
                translationTextID = id;
                SetText(lang);
            }
            SetAlignment(alignment);
        }

        void Start()
        {
            if (GlobalData.Instance)
            {
                lang = GlobalData.Instance.GetLanguage();
            }

            SetText();
        }

        [ExecuteInEditMode]
        public void SetText()
        {
            SetText(lang);
        }

        public void SetText(TMPro.TextAlignmentOptions alignment)
        {
            SetText(lang);
            SetAlignment(alignment);
        }

        /// <summary>
        /// Writes the string directly, bypassing the translation table and the font swap.
        /// </summary>
        public void SetText(string str)
        {
            if (targetText == null)
            {
                targetText = GetComponent<TMPro.TMP_Text>();
                if (targetText == null)
                {
                    return;
                }
            }

            targetText.SetText(str);
        }

        [ExecuteInEditMode]
        public void SetFont(LANGUAGE language)
        {
            if (targetText == null)
            {
                targetText = GetComponent<TMPro.TMP_Text>();
                if (targetText == null)
                {
                    return;
                }
            }

            // Both the font and its material must be present for the slot; otherwise the text
            // keeps its current font and material. The slot index comes from the lang field, which
            // SetText(LANGUAGE) assigns just before calling this.
            if ((int)lang < tmpFont.Length && tmpFont[(int)lang] != null && (int)lang < tmpFontMat.Length && tmpFontMat[(int)lang] != null)
            {
                targetText.font = tmpFont[(int)lang];
                targetText.fontMaterial = tmpFontMat[(int)lang];
            }
        }

        /// <summary>
        /// If the ID changed, SetTextID has already refreshed the text with the stored language,
        /// and SetText(language) then refreshes it again with the given one.
        /// </summary>
        public void SetText(int id, LANGUAGE language)
        {
            SetTextID(id);
            SetText(language);
        }

        [ExecuteInEditMode]
        public void SetText(LANGUAGE language)
        {
            if (targetText == null)
            {
                targetText = GetComponent<TMPro.TMP_Text>();
                if (targetText == null)
                {
                    return;
                }
            }

            if ((int)language >= 15)
            {
                lang = LANGUAGE.JPN;
            }
            lang = language;

            SetFont(lang);

            // Without GlobalData, or with textUpdate off, only the font changes.
            if (GlobalData.Instance && textUpdate)
            {
                targetText.SetText(GlobalData.Instance.GetTransTxt(translationTextID));
            }
        }

        public void SetAlignment(TMPro.TextAlignmentOptions alignment)
        {
            if (targetText == null)
            {
                targetText = GetComponent<TMPro.TMP_Text>();
                if (targetText == null)
                {
                    return;
                }
            }

            targetText.alignment = alignment;
        }
    }
}
