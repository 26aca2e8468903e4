/*
 * Editor cursor widget that swaps its sprite, sets its label and moves by anchored position,
 * skipping the sprite or label when that reference is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX
{
    public class EditCursorObj : MonoBehaviour
    {
        [SerializeField] private Image image = null;
        [SerializeField] private TextMeshProUGUI text = null;
        private RectTransform rectTrans;

        private void Awake()
        {
            // The RectTransform is cached here, so SetPos only works after Awake has run.
            rectTrans = this.GetComponent<RectTransform>();
        }

        public void ChangeSprite(Sprite spr)
        {
            if (image)
            {
                image.sprite = spr;
            }
        }

        public void SetText(string str)
        {
            if (text)
            {
                text.text = str;
            }
        }

        /// <summary>
        /// Coordinates are relative to the element's anchors, not screen pixels.
        /// </summary>
        public void SetPos(float x , float y)
        {
            rectTrans.anchoredPosition = new Vector2(x, y);
        }

    }
}
