/*
 * A bubble that drifts each physics step, either along the heading of the object found on mask at
 * its position or straight up, and that can hold one TestPlayer. Captured and Released keep the
 * bubble and player linked to each other. BreakBubble frees the player and starts a frame
 * countdown that Update runs down, showing the spike until the bubble hides itself. Trigger
 * callbacks turn the push collider off while a layer 9 or 11 body moves against the drift faster
 * than it. Touching layer 16 or leaving the view breaks the bubble.
 */
using UnityEngine;

namespace norvaLin
{
    public class TestBubble : MonoBehaviour
    {
        [SerializeField] private Rigidbody2D rb;
        [SerializeField] private float speed = 5;
        [SerializeField] private GameObject spike;
        [SerializeField] private Collider2D push;
        /// <summary>
        /// Drift velocity in units per second, kept so OnTriggerStay2D can compare other bodies
        /// against it.
        /// </summary>
        private Vector3 dir = Vector3.zero;
        /// <summary>
        /// Frames left before the bubble hides; 0 means no break is in progress.
        /// </summary>
        private int breakTimer = 0;
        private TestPlayer capturePlayer;
        public LayerMask mask;

        public void Captured(TestPlayer player)
        {
            // Ignores null and refuses a second player while one is already held.
            if (player == null || capturePlayer)
            {
                return;
            }

            capturePlayer = player;
            capturePlayer.Captured(this);
            return;
        }

        public void Released()
        {
            // TestPlayer.Released calls back into BreakBubble, which re-enters this method. That
            // loop ends because the player clears its captured flag before making the callback.
            if (capturePlayer)
            {
                capturePlayer.Released(this);
            }
            capturePlayer = null;
        }

        public void BreakBubble(bool spikeOn = true)
        {
            Released();
            // Starts the countdown only when none is running, so repeated breaks do not extend it.
            if (breakTimer <= 0)
            {
                breakTimer = 3;
            }
            if (spike && spikeOn)
            {
                spike.SetActive(true);
            }
            push.enabled = true;
        }

        void Update()
        {
            // With breakTimer at 3, the first two frames count to 2 and 1 and keep the spike
            // shown. The third frame reaches 0, hides the spike and deactivates the bubble.
            if (breakTimer > 0)
            {
                breakTimer--;
                if (breakTimer > 0)
                {
                    if (spike)
                    {
                        spike.SetActive(true);
                    }
                }
                else
                {
                    if (spike)
                    {
                        spike.SetActive(false);
                    }
                    gameObject.SetActive(false);
                    breakTimer = 0;
                }
            }
            else
            {
                if (spike)
                {
                    spike.SetActive(false);
                }
                gameObject.SetActive(true);
            }
        }

        void FixedUpdate()
        {
            // When something on mask is hit, its Z rotation sets the drift heading: 0 degrees
            // drifts right and 90 drifts up, each scaled by speed.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, new Vector3(0, 0, 1), 100, mask);
            if (hit)
            {
                float z = hit.transform.eulerAngles.z * Mathf.Deg2Rad;
                dir = new Vector3(Mathf.Cos(z), Mathf.Sin(z), 0) * speed;
                // The position is moved by hand, at one sixtieth of the per-second speed per step,
                // and the body's velocity is zeroed so physics adds no motion of its own. With
                // speed 5 that is about 0.083 units per step.
                transform.position += dir / 60;
                rb.velocity = Vector3.zero;
            } 
            else
            {
                dir = Vector3.up * speed;
                transform.position += dir / 60;
                rb.velocity = Vector3.zero;
            }

            bool isMove = false;
            float x = transform.localPosition.x;
            float y = transform.localPosition.y;
            // Clamps local x to the range -11 to 11. MovePosition then moves the body to the
            // clamped transform.
            if (transform.localPosition.x < -11)
            {
                x = -11;
                isMove = true;
            }
            else if(transform.localPosition.x > 11)
            {
                x = 11;
                isMove = true;
            }

            if (isMove)
            {        
                transform.localPosition = new Vector3(x, y, transform.localPosition.z);
                rb.MovePosition(transform.position);
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
        }

        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.gameObject.layer == 9 || col.gameObject.layer == 11)
            {
                // Example: with dir.x = 2 and a body moving at x velocity -3, the product is
                // negative and 3 > 2, so push is switched off and the body can pass through.
                if ((col.attachedRigidbody.velocity.x * dir.x < 0) && Mathf.Abs(col.attachedRigidbody.velocity.x) > Mathf.Abs(dir.x))
                {
                    push.enabled = false;
                }
            }
            if (col.gameObject.layer == 16)
            {
                BreakBubble(true);
            }
        }

        private void OnTriggerExit2D(Collider2D col)
        {
            // Restores push once a layer 9 or 11 body leaves the trigger.
            if (col.gameObject.layer == 9 || col.gameObject.layer == 11)
            {
                push.enabled = true;
            }
        }

        private void OnBecameInvisible()
        {
            // Leaving the view breaks the bubble without showing the spike.
            BreakBubble(false);
        }
    }
}
