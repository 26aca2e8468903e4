/*
 * One slot in the editor palette. SetData stores an EditIconData, shows its sprite and clears the
 * blank state, while SetBlank shows a placeholder sprite and keeps the data. The blank state
 * decides whether GetInfoTxtID gives unlock or info text. The NEW badge follows the data's content
 * status, and the used badge is set from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
    public class EditIconObj : MonoBehaviour
    {
        [SerializeField] private Sprite blankImg;

        [SerializeField] private EditIconData editIconData;

        [SerializeField] private Image image = null;

        [SerializeField] private Image newImg = null;

        [SerializeField] private Image usedImg = null;


        /// <summary>
        /// Starts true, so a slot counts as blank until SetData receives non-null data.
        /// </summary>
        private bool isBlank = true;

        public bool IsBlank()
        {
            return isBlank;
        }

        public int GetID()
        {
            if (editIconData != null)
            {
                return editIconData.id;
            }

            return -1;
        }

        /// <summary>
        /// With data, a blank slot returns unlockTxtID and a filled one infoTxtID; with no data it
        /// returns -1.
        /// </summary>
        public int GetInfoTxtID()
        {
            if (editIconData != null)
            {
                if (this.IsBlank())
                {
                    return editIconData.unlockTxtID;
                }

                return editIconData.infoTxtID;
            }

            return -1;
        }

        public EditIconData.ICON_KIND GetKind()
        {
            if (editIconData != null)
            {
                return editIconData.iconKind;
            }

            return EditIconData.ICON_KIND.NUM;
        }

        /// <summary>
        /// Null data leaves the held data and blank state as they were but still refreshes the NEW
        /// badge from the data already held.
        /// </summary>
        public void SetData(EditIconData data)
        {
            if (data != null)
            {
                editIconData = data;

                SetImageSprite(editIconData.sprite);
            }
            SetNew();
        }

        public EditIconData GetData()
        {
            return editIconData;
        }

        private void SetImageSprite(Sprite spr)
        {
            if (image)
            {
                image.sprite = spr;
            }
            // The slot counts as filled even when the image is unassigned or the sprite is null.
            isBlank = false;
        }

        /// <summary>
        /// The held data is kept, so GetID still returns its id while GetInfoTxtID switches to the
        /// unlock text.
        /// </summary>
        public void SetBlank()
        {
            if (image)
            {
                image.sprite = blankImg;
            }
            isBlank = true;
        }

        public void SetNew()
        {
            if (newImg)
            {
                newImg.enabled = IsNew();
            }
        }

        /// <summary>
        /// True only when the status is exactly NEW; a slot without data is never new.
        /// </summary>
        public bool IsNew()
        {
            if (editIconData == null)
            {
                return false;
            }

            return (editIconData.GetContentStatus() == StageEditModeManager.CONTENT_STATUS.NEW);
        }

        public void SetUsed(bool tf)
        {
            if (usedImg)
            {
                usedImg.enabled = tf;
            }
        }
    }
}
