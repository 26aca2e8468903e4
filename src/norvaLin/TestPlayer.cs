/*
 * Player controller that reads the keyboard into a bit set and drives a Rigidbody2D by setting its
 * velocity directly. It also fires pooled TestShot objects and can be held inside a TestBubble.
 * Update samples ground contact and input, switches footSpike, and then either handles release
 * from a bubble or fires shots. FixedUpdate clamps and wraps the position, merges jump presses
 * buffered since the last physics step, runs Move, and clears the one-shot jump bits. Captured and
 * Released move the player under the bubble's transform and back, switching physics simulation off
 * and on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace norvaLin
{
    public class TestPlayer : MonoBehaviour
    {
        [SerializeField] private MeshRenderer _renderer;
        [SerializeField] private Material[] materials;
        [SerializeField] private GameObject spike;
        [SerializeField] private GameObject footSpike;
        [SerializeField] private ContactFilter2D filter2d;
        /// <summary>
        /// Parent at Start; Released restores it when leaving a bubble.
        /// </summary>
        private Transform baseParent;

        //メンバ
        [SerializeField] private int shotNum = 4;
        private List<TestShot> shotPool = new List<TestShot>();

        [SerializeField] private float ShotSpeed = 10;
        private List<TestShot> rapidShotPool = new List<TestShot>();

        [SerializeField] private float RapidShotSpeed = 30;
        [SerializeField] private float ShotRange = 5;
        private Rigidbody2D rb;

        public bool isGround = false;
        public bool isGroundBubble = false;

        public bool isVJump = false;
        public bool isLJump = false;
        public bool isRJump = false;

        /// <summary>
        /// Velocity written to the body at the end of every Move. speedY also carries the jump arc
        /// from one step to the next.
        /// </summary>
        private float speedX = 10;
        private float speedY = 1;

        /// <summary>
        /// Scales the getters below: jump time is divided by it and speeds are multiplied. A rate
        /// of 2 halves the jump duration and doubles the speeds.
        /// </summary>
        public float speedRate = 1.0f;
        public float jumpTime = 60;
        public float jumpV = 11;
        public float jumpH = 200;
        public float fallSpeedX = 1;
        public float fallSpeedY = -3;
        public float walkSpeed = 3;

        public Vector3 groundPos;

        [SerializeField] private HidMultiPlayer hidMultiPlayer;

        [SerializeField] private TestShot shotPrefab;
        private TestShot shot;
        private TestShot rapidShot;

        private bool isLeft = false;

        /// <summary>
        /// inputKeys is rebuilt from scratch each Update. pendingJumpKeys collects jump bits across
        /// frames until FixedUpdate uses them, because a GetKeyDown press lasts one frame and can
        /// fall between physics steps.
        /// </summary>
        private int inputKeys = 0;
        private int pendingJumpKeys = 0;
        /// <summary>
        /// Bit flags tested with IsKey; bit 1 &lt;&lt; 1 is not assigned. Every use casts to int,
        /// and all values fit in 32 bits.
        /// </summary>
        private enum InputKey : Int64
        {
            None        = 0,
            Enter       = 1 << 0,
            Cansel      = 1 << 2,
            Up          = 1 << 3,
            Down        = 1 << 4,
            Right       = 1 << 5,
            Left        = 1 << 6,
            VJump       = 1 << 7,
            LJump       = 1 << 8,
            RJump       = 1 << 9,
            BubbleVJump = 1 << 10,
            BubbleLJump = 1 << 11,
            BubbleRJump = 1 << 12,
            Shot        = 1 << 13,
            ShotWait    = 1 << 14,
            ShotEnd     = 1 << 15,
            RapidShot   = 1 << 16,
            ReleaseBubble = 1 << 17,   
        }
        private bool IsCapturedBubble = false;
        private TestBubble CapturedBubble = null;
        // Start is called before the first frame update
        void Start()
        {
            rb = GetComponent<Rigidbody2D>();
            baseParent = transform.parent;

            for (int i = 0; i < shotNum; i++) {
                //shot プールに追加
                TestShot g = Instantiate(shotPrefab);
                g.gameObject.SetActive(false);
                // Each shot is parented to the player's parent, not the player, so it does not
                // follow or flip with the player.
                g.transform.parent = gameObject.transform.parent;
                g.transform.position = gameObject.transform.position;
                shotPool.Add(g);
                // Both lists hold the same instances, so normal and rapid shots draw from one set
                // of shotNum objects.
                rapidShotPool.Add(g);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // The ground check runs first so that groundPos keeps the last position where the
            // player stood.
            isGround = IsGround();
            if (isGround)
            {
                groundPos = transform.position;
            }
            isGroundBubble = IsGroundBubble();

            //入力の取得
            GetInputKey();

            // While airborne and holding Up (a bubble-jump key), footSpike is hidden. In every
            // other case it is shown.
            if (IsJump() || IsFall())
            {
                if (IsBubbleJumpKey())
                {
                    if (footSpike)
                    {
                        footSpike.SetActive(false);
                    }
                } else
                {
                    if (footSpike)
                    {
                        footSpike.SetActive(true);
                    }
                }
            }
            else
            {
                if (footSpike)
                {
                    footSpike.SetActive(true);
                }
            }

            //捕獲中かどうか
            if (IsCapturedBubble)
            {
                // While held by a bubble, shooting is skipped and Return or a Space press
                // (ReleaseBubble) frees the player.
                if (IsKey(InputKey.ReleaseBubble))
                {
                    ReleasedBubble();
                }
            }
            else
            {
                RapidShot();
                Shot();
            }
        }

        void FixedUpdate()
        {
            bool move = false;
            float x = transform.localPosition.x;
            float y = transform.localPosition.y;
            // Clamps x to the range -11 to 11. Leaving the vertical range wraps y to the other
            // side and zeroes the velocity.
            if (transform.localPosition.x < -11)
            {
                x = -11;
                move = true;
            }
            else if (transform.localPosition.x > 11)
            {
                x = 11;
                move = true;
            }

            if (transform.localPosition.y < -2)
            {
                y = 14;
                if (rb)
                {
                    rb.velocity = Vector3.zero;
                }
                move = true;
            }
            else if (transform.localPosition.y >= 14)
            {
                y = -1;
                if (rb)
                {
                    rb.velocity = Vector3.zero;
                }
                move = true;
            }

            if(move)
            {
                transform.localPosition = new Vector3(x, y, transform.localPosition.z);
            }

            // Buffered presses are merged so that Move sees them, then both the buffer and the
            // jump bits are cleared. A press is therefore tried once, even if several physics
            // steps run in one frame.
            inputKeys |= pendingJumpKeys;
            Move();
            pendingJumpKeys = 0;
            inputKeys &= ~(int)(InputKey.VJump | InputKey.LJump | InputKey.RJump);
        }

        private bool IsGround()
        {
            if (!rb)
            {
                return false;
            }
            // While rising faster than 0.1 in a jump, contacts are ignored so the jump state is
            // not reset. Otherwise any contact passing filter2d counts as ground.
            return ((rb.velocity.y > 0.1f && IsJump())) ? false : rb.IsTouching(filter2d);
        }

        private bool IsGroundBubble()
        {
            if (!rb)
            {
                return false;
            }
            // Only one contact is fetched, so the result depends on whichever contact the physics
            // engine reports first, and only layer 11 counts.
            Collider2D[] hit = new Collider2D[1];
            int i = rb.GetContacts(filter2d, hit);
            if (i > 0)
            {
                if (hit.Length > 0)
                {
                    if (hit[0].gameObject.layer == 11)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsJump()
        {
            return (isVJump || isLJump || isRJump);
        }

        private bool IsBubbleJumpKey()
        {
            return (IsKey(InputKey.BubbleVJump) || IsKey(InputKey.BubbleLJump) || IsKey(InputKey.BubbleRJump));
        }
        private bool IsFall()
        {
            // Falling means not touching ground and not in any jump state.
            return (!IsGround() && !IsJump());
        }

        private void GetInputKey()
        {
            // Right wins when both horizontal directions are held. The jump direction follows
            // whichever horizontal bit was set just above.
            inputKeys = 0;

            //右
            if (Input.GetKey(KeyCode.RightArrow)
                || Input.GetKey(KeyCode.D))
            {
                inputKeys |= (int)InputKey.Right;
            }
            //左
            else if (Input.GetKey(KeyCode.LeftArrow)
                || Input.GetKey(KeyCode.A))
            {
                inputKeys |= (int)InputKey.Left;
            }

            //上
            if (Input.GetKey(KeyCode.UpArrow)
                || Input.GetKey(KeyCode.W))
            {
                if (IsKey(InputKey.Left))
                {
                    inputKeys |= (int)InputKey.BubbleLJump;
                } else if (IsKey(InputKey.Right))
                {
                    inputKeys |= (int)InputKey.BubbleRJump;
                } else
                {
                    inputKeys |= (int)InputKey.BubbleVJump;
                }
            }

            //ジャンプの入力
            if (Input.GetKeyDown(KeyCode.UpArrow)
                || Input.GetKeyDown(KeyCode.W))
            {
                if (IsKey(InputKey.Left))
                {
                    inputKeys |= (int)InputKey.LJump;
                }
                else if (IsKey(InputKey.Right))
                {
                    inputKeys |= (int)InputKey.RJump;
                }
                else
                {
                    inputKeys |= (int)InputKey.VJump;
                }
            }

            // Only jump bits are buffered. Shot and release bits stay frame-local in inputKeys.
            pendingJumpKeys |= inputKeys & (int)(InputKey.VJump | InputKey.LJump | InputKey.RJump);

            //debug
            if (Input.GetKeyDown(KeyCode.Return))
            {
                inputKeys |= (int)InputKey.RapidShot;
                inputKeys |=  (int)(InputKey.ReleaseBubble);
            }
            // At most one of Shot, ShotWait or ShotEnd is set per frame: press, hold or release of
            // Space.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                inputKeys |= (int)InputKey.Shot;
                inputKeys |= (int)InputKey.ReleaseBubble;
                return;
            }
            if (Input.GetKey(KeyCode.Space))
            {
                inputKeys |= (int)InputKey.ShotWait;
                return;
            }
            if (Input.GetKeyUp(KeyCode.Space))
            {
                inputKeys |= (int)InputKey.ShotEnd;
            }
            return;
        }

        private float GetJumpTime()
        {
            return jumpTime / speedRate;
        }

        private float GetJumpV()
        {
            return jumpV * speedRate;
        }

        private float GetWalkSpeed()
        {
            return walkSpeed * speedRate;
        }

        private float GetFallSpeedX()
        {
            return fallSpeedX * speedRate;
        }

        private float GetFallSpeedY()
        {
            return fallSpeedY * speedRate;
        }


        /// <summary>
        /// Runs in order: a bubble launch when standing on a bubble with Up held, else ground
        /// handling, else falling. After that, the active jump state advances the arc in the same
        /// step.
        /// </summary>
        private void Move()
        {
            if (!rb)
            {
                return;
            }

            IsGroundBubble();
            // Uses the isGroundBubble sampled in Update. Holding Up on a bubble restarts the jump
            // from full jump velocity each step it stays in contact.
            if (isGroundBubble && IsBubbleJumpKey())
            {
                isVJump = false;
                isRJump = false;
                isLJump = false;
                speedX = 0;
                speedY = 0;
                if (IsKey(InputKey.BubbleVJump))
                {
                    speedY = GetJumpV();
                    isVJump = true;
                }
                else if (IsKey(InputKey.BubbleRJump))
                {
                    speedY = GetJumpV();
                    isRJump = true;
                }
                else if (IsKey(InputKey.BubbleLJump))
                {
                    speedY = GetJumpV();
                    isLJump = true;
                }
            }
            else
            if (IsGround())
            {
                // On the ground all jump states and speeds reset. Jump presses take priority over
                // walking, and with no key held the player stops.
                isVJump = false;
                isRJump = false;
                isLJump = false;
                speedX = 0;
                speedY = 0;
                if (IsKey(InputKey.VJump))
                {
                    speedY = GetJumpV();
                    isVJump = true;
                }
                else if (IsKey(InputKey.RJump))
                {
                    speedY = GetJumpV();
                    isRJump = true;
                }
                else if (IsKey(InputKey.LJump))
                {
                    speedY = GetJumpV();
                    isLJump = true;
                }
                else if (IsKey(InputKey.Right))
                {
                    isLeft = false;
                    speedX = GetWalkSpeed();
                }
                else if (IsKey(InputKey.Left))
                {
                    isLeft = true;
                    speedX = -GetWalkSpeed();
                }
            }
            //落下中
            else
            if (IsFall())
            {
                speedX = 0;
                if (IsKey(InputKey.Right))
                {
                    isLeft = false;
                    speedX = GetFallSpeedX();
                }
                else if (IsKey(InputKey.Left))
                {
                    isLeft = true;
                    speedX = -(GetFallSpeedX());
                }
                // Falling uses a constant downward speed rather than accumulated acceleration.
                speedY = GetFallSpeedY();
            }

            if (isVJump)
            {
                speedX = 0;
                if (IsKey(InputKey.Right))
                {
                    isLeft = false;
                    // Air control in a vertical jump uses fallSpeedX without speedRate.
                    speedX = fallSpeedX;
                }
                else if (IsKey(InputKey.Left))
                {
                    isLeft = true;
                    speedX = -fallSpeedX;
                }
                // Worked example with the defaults jumpV 11, jumpTime 60 and rate 1: speedY starts
                // at 11 and drops about 0.367 per step. It reaches -11 after about 60 steps, when
                // it is zeroed and the jump ends. The first drop happens in the same step as the
                // launch.
                speedY -= (GetJumpV() / GetJumpTime()) * 2;

                if (speedY <= -GetJumpV())
                {
                    speedY = 0;
                    isVJump = false;
                }
            }
            else
            if (isLJump)
            {
                if (IsKey(InputKey.Right))
                {
                    isLeft = false;
                }
                else if (IsKey(InputKey.Left))
                {
                    isLeft = true;
                }
                // Horizontal speed is fixed at jumpH / jumpTime, which is 200 / 60, about 3.33
                // with the defaults. The keys only change the facing.
                speedX = -(jumpH / GetJumpTime());
                speedY -= (GetJumpV() / GetJumpTime()) * 2;

                if (speedY <= -GetJumpV())
                {
                    speedX = 0;
                    speedY = 0;
                    isLJump = false;
                }
            }
            else
             if (isRJump)
            {
                if (IsKey(InputKey.Right))
                {
                    isLeft = false;
                }
                else if (IsKey(InputKey.Left))
                {
                    isLeft = true;
                }
                speedX = jumpH / GetJumpTime();
                speedY -= (GetJumpV() / GetJumpTime()) * 2;
                if (speedY <= -GetJumpV())
                {
                    speedX = 0;
                    speedY = 0;
                    isRJump = false;
                }
            }


            // Facing left rotates 180 degrees about Y, which mirrors the player and its children.
            transform.localRotation = isLeft ? Quaternion.Euler(0, 180, 0) : Quaternion.Euler(0, 0, 0);

            // Velocity is overwritten every step, so physics only contributes collisions.
            rb.velocity = new Vector2(speedX, speedY);
        }

        private void RapidShot()
        {
            if (IsKey(InputKey.RapidShot))
            {

                // Picks the first pooled shot whose shot and bubble are both inactive; nothing
                // fires if none is free.
                rapidShot = rapidShotPool.FirstOrDefault(x => !x.IsActiveBubble() && !x.IsActiveShot());
                if (rapidShot)
                {
                    rapidShot.Shot(this, isLeft, RapidShotSpeed, ShotRange);
                }
            }
        }

        private void Shot()
        {
            //マルチプレイの場合もこちら
            if (shot && shot.IsActiveShot())
            {
                if (IsKey(InputKey.ShotEnd))
                {
                    shot.ShotEnd();
                    return;
                }
                if (IsKey(InputKey.ShotWait))
                {
                    return;
                }
            }
            else
            {
                if (IsKey(InputKey.Shot))
                {
                    // A Space press takes the first pooled shot whose bubble is inactive.
                    shot = shotPool.FirstOrDefault(x => !x.IsActiveBubble());
                    if (shot)
                    {
                        shot.Shot(this, isLeft, ShotSpeed, ShotRange);
                    }
                }
            }
        }

        private bool IsKey(InputKey input)
        {
            // True when any bit of the given flag is set in this frame's inputs.
            return ((inputKeys & (int)(Int64)input) > 0) ? true : false;
        }

        public bool Captured(TestBubble bubble)
        {
            // Returns false while already held, leaving the current bubble in place.
            if (IsCapturedBubble)
            {
                return false;
            }

            if (rb)
            {
                rb.simulated = false;
            }
            CapturedBubble = bubble;
            IsCapturedBubble = true;
            transform.parent = CapturedBubble.transform;
            // The z offset of 0.5 places the player inside the bubble; Released sets it back to 0.
            transform.localPosition = new Vector3(0, 0, 0.5f);
            return true;
        }

        private void ReleasedBubble()
        {
            Released(CapturedBubble);
        }

        public void Released(TestBubble bubble)
        {
            if (IsCapturedBubble)
            {
                IsCapturedBubble = false;
                // The parent is restored only while the player is active in the hierarchy.
                if (transform.parent != baseParent && transform.gameObject.activeInHierarchy)
                {
                    transform.parent = baseParent;
                }
                if (rb)
                {
                    rb.simulated = true;
                }
                // Breaking the bubble calls back into this method through TestBubble.Released. The
                // flag is already cleared, so that call does nothing.
                CapturedBubble.BreakBubble();
                CapturedBubble = null;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
        }
    }
}
