/*
 * Swaps a UI Image's sprite for the version that matches the current language, read from
 * GlobalData in Awake, and falls back to the JPN slot.
 */
using UnityEngine;

namespace LORNEREX
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class TranslationUIImage : MonoBehaviour
    {
        private UnityEngine.UI.Image targetImage;

        private LANGUAGE lang;

        /// <summary>
        /// One sprite per LANGUAGE value, 15 slots; an empty slot makes SetImage use the JPN sprite
        /// instead.
        /// </summary>
        [SerializeField, NamedArrayAttribute(typeof(LANGUAGE))]
        public Sprite[] translationSprites = new Sprite[15];

        void Awake()
        {
            // Cached here; SetImage fetches the Image again if it is called before Awake.
            targetImage = GetComponent<UnityEngine.UI.Image>();

            if (GlobalData.Instance)
            {
                lang = GlobalData.Instance.GetLanguage();
            }

            SetImage(lang);
        }

        [ExecuteInEditMode]
        public void SetImage(LANGUAGE language)
        {
            if (targetImage == null)
            {
                targetImage = GetComponent<UnityEngine.UI.Image>();
                if (targetImage == null)
                {
                    return;
                }
            }

            // Falls back to JPN for a value of 15 or more, or for an empty slot. For example, when
            // the requested language has no sprite, the JPN sprite is shown and the stored lang
            // also becomes JPN.
            if ((int)language >= 15 || translationSprites[(int)language] == null)
            {
                lang = LANGUAGE.JPN;
            }
            else
            {
                lang = language;
            }

            targetImage.sprite = translationSprites[(int)lang];
        }
    }
}
