/*
 * Small HUD attached to an editor enemy that mirrors its direction arrow and is moved by anchored
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
    public class EditEnemyHUD : MonoBehaviour
    {
        [SerializeField] private Image dirImage = null;
        private RectTransform rectTrans;

        private void Awake()
        {
            // Cached once, so SetPos must not be called before Awake.
            rectTrans = this.GetComponent<RectTransform>();
        }

        public void SetDir(bool isLeft)
        {
            if (dirImage)
            {
                // Mirroring uses a negative x scale: left gives (-1, 1, 1) and right restores (1,
                // 1, 1).
                dirImage.rectTransform.localScale = isLeft ? new Vector3(-1f, 1f, 1f)
                    : new Vector3(1f, 1f, 1f);
            }
        }

        public void SetPos(float x , float y)
        {
            // The Vector2 widens to a Vector3 with z 0, so any anchored z offset is reset on each
            // move.
            rectTrans.anchoredPosition3D = new Vector2(x, y);
        }

        public void SetPos(Vector2 pos)
        {
            rectTrans.anchoredPosition3D = pos;
        }
    }
}
