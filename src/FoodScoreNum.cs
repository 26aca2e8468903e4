/*
 * Shows a food's score as TextMeshPro text with a legacy Animation; FoodObject waits on IsPlaying
 * before clearing the item.
 */
using LORNEREX;
using TMPro;
using UnityEngine;

namespace LORNEREX
{
    public class FoodScoreNum : MonoBehaviour
    {
        [SerializeField]
        TextMeshPro text;
        [SerializeField]
        RectTransform rectTran;

        [SerializeField]
        Animation scoreAnim;

        public Vector3 moveTarget = new Vector3(0f, 3f, -4f);
        public float moveTime = 3f;

        public bool IsPlaying()
        {
            // Reports false when the object is inactive or has no animation, so a missing
            // animation never blocks the caller.
            return gameObject.activeSelf && scoreAnim && scoreAnim.isPlaying;
        }

        void Init()
        {
            if (scoreAnim)
            {
                scoreAnim.Stop();
            }
        }

        public void SetScoreNum(int num)
        {
            // Stopping first lets the animation restart from the beginning when a pooled item
            // shows a new score.
            Init();
            gameObject.SetActive(true);
            TMPNonAllocUtil.SetCharNonAlloc(text, num);
            if (scoreAnim)
            {
                scoreAnim.Play();
            }
        }

        void OnDestroy()
        {
            if (scoreAnim)
            {
                scoreAnim.Stop();
            }
        }
    }

}
