/*
 * Shows a floating chain-count number and hides it again once its score animation stops.
 * SetChainNum ignores calls while the number is already showing and counts of 0 or less, then
 * positions, fills and animates the text. Update deactivates the object as soon as no animation is
 * playing.
 */
using UnityEngine;

namespace LORNEREX {
    public class BubbleChainNum : MonoBehaviour {
        [SerializeField] private TMPro.TextMeshPro text = null;
        [SerializeField] private Animation scoreAnim = null;

        public bool IsPlaying() {
            return gameObject.activeSelf && scoreAnim && scoreAnim.isPlaying;
        }

        void Init() {
            if ( scoreAnim ) {
                scoreAnim.Stop();
            }
        }

        void Update() {
            if ( scoreAnim == null || !scoreAnim.isPlaying ) {
                gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Example: num 3 places the number 3 units above pos. The "Last" clip plays only when num
        /// is above 1 and isLast is set.
        /// </summary>
        public void SetChainNum(int num, Vector3 pos,bool isLast) {
            if ( IsPlaying() ) {
                return;
            }
            if ( num <= 0 ) {
                return;
            }
            Init();
            gameObject.SetActive( true );
            transform.position = pos + Vector3.up * num * 1f;
            TMPNonAllocUtil.SetCharNonAlloc( text, num, false, 2, null );
            if ( scoreAnim ) {
                scoreAnim.Play( num > 1 && isLast ? "BubbleHitScoreLast" : "BubbleHitScore" );
            }
        }

        private void OnDestroy() {
            if ( scoreAnim ) {
                scoreAnim.Stop();
            }
        }
    }
}
