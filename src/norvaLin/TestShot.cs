/*
 * Pooled projectile that grows while flying and turns into its TestBubble when it stops. Start
 * creates the bubble once, as a sibling under the same parent, and hides both objects. Shot
 * launches from the player with a growth rate chosen so full size is reached once range is
 * covered. ShotEnd or HitPlayer hides the shot and shows the bubble where it stopped; HitPlayer
 * also captures the player it touched.
 */
using UnityEngine;

namespace norvaLin
{
    public class TestShot : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D rb;
        [SerializeField] private TestBubble bubblePrefab;
        private TestBubble bubble;
        private TestPlayer shotPlayer;
        private const float startScale = 0.1f;
        /// <summary>
        /// Current uniform scale. Shot resets it to startScale before any growth.
        /// </summary>
        private float scale = 0.5f;
        /// <summary>
        /// Growth per sixtieth of a second; Shot recomputes it for each launch.
        /// </summary>
        public float addScale = 1 / 60f;

        public bool IsActiveShot()
        {
            if (gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }

        public bool IsActiveBubble()
        {
            if (bubble)
            {
                if (bubble.gameObject.activeSelf)
                {
                    return true;
                }
            }

            return false;
        }

        // Start is called before the first frame update
        void Start()
        {
            rb.velocity = Vector2.zero;
            gameObject.SetActive(false);

            if (!bubble)
            {
                bubble = Instantiate(bubblePrefab);
            }
            bubble.transform.parent = transform.parent;
            bubble.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Multiplying by 60 * deltaTime keeps growth per second the same at any frame rate.
            // Reaching 1 ends the shot.
            scale += addScale * 60.0f * Time.deltaTime;
            gameObject.transform.localScale = Vector3.one * scale;
            if (scale >= 1.0f)
            {
                ShotEnd();
            }
        }

        public void Shot(TestPlayer pl, bool isLeft, float speed, float range)
        {
            shotPlayer = pl;
            gameObject.transform.position = pl.gameObject.transform.position;
            gameObject.SetActive(true);
            rb.velocity = (isLeft ? Vector2.left : Vector2.right) * speed;

            scale = startScale;
            // Example with speed 10 and range 5: each sixtieth of a second covers about 0.167
            // units, so range takes 30 ticks and addScale = 0.9 / 30 = 0.03. Scale reaches 1 after
            // 0.5 seconds, once 5 units are travelled.
            addScale = (1.0f - scale) / (range/(speed/60.0f));
            gameObject.transform.localScale = Vector3.one * scale;
        }

        public void ShotEnd()
        {
            scale = startScale;
            gameObject.SetActive(false);
            rb.velocity = Vector3.zero;
            // The bubble appears at the shot's final position.
            bubble.gameObject.SetActive(true);
            bubble.transform.position = transform.position;
        }

        public void HitPlayer(GameObject obj)
        {
            gameObject.SetActive(false);
            bubble.gameObject.SetActive(true);
            bubble.transform.position = transform.position;
            TestPlayer pl = obj.GetComponent<TestPlayer>();
            if (pl)
            {
                bubble.Captured(pl);
            }
        }

        private void OnCollisionStay2D(Collision2D col)
        {
            // A layer 9 body other than the firing player is captured into the bubble. shotPlayer
            // is set by Shot.
            if ((col.gameObject.layer == 9 && col.gameObject != shotPlayer.gameObject)) {
                HitPlayer(col.gameObject);
                return;
            }

            // Layer 12 stops the shot and leaves a bubble there.
            if (col.gameObject.layer == 12) {
                ShotEnd();
                return;
            }

        }
    }
}
