/*
 * A pooled physics bubble that drifts with the stage wind, ages toward a lifetime, can hold one
 * captured object, and pops either alone or as one link of a delayed chain. Init resets all
 * per-use state and rents a display model, and the update subscribed in Start then follows one of
 * three paths each frame: finishing an end motion, playing out a scheduled chain pop, or drifting
 * and aging. A break request goes to BubbleManager.BreakLinkStart, while SetBreakCnt is the entry
 * that schedules the delayed pop. Once scheduled, the bubble freezes, pops after breakTime, hands
 * the chain count to its captive, and deactivates through BubbleEnd. When the lifetime runs out,
 * LifeEnd and SetEnd start the disappear motion, and EndProc deactivates the object once that
 * motion finishes.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System;
using System.Collections.Generic;

namespace LORNEREX {
    public class BubbleBase : MonoBehaviour, ICapturedBubble, IHitAttackPlayer, IHitBubblePlayer {

        /// <summary>
        /// Scale multiplier for the model parent. The push and coll objects get 1.2 times this
        /// value, it widens the break range, and a value of 2 or more selects the large pop and
        /// vanish effects.
        /// </summary>
        private float baseScale = 1;

        [SerializeField] protected Rigidbody2D rb;
        protected ContactFilter2D filter2d;
        [SerializeField] private Transform bubbleParent = null;
        [SerializeField] private BubbleChainNum chainNum = null;
        private ModelController bubbleCtrl = null;
        public BUBBLE_KIND kind;
        public EXTEND_KIND exKind;

        /// <summary>
        /// Example: a scale of 2 gives the model parent 2 and push and coll 2.4. Init calls this
        /// with no argument, so every reuse starts back at scale 1.
        /// </summary>
        public void SetBaseScale(float scale = 1) {
            baseScale = scale;
            if ( bubbleParent ) {
                bubbleParent.localScale = Vector3.one * baseScale;
            }
            if ( push ) {
                push.transform.localScale = Vector3.one * (baseScale * 1.2f);
            }
            if ( coll ) {
                coll.transform.localScale = Vector3.one * (baseScale * 1.2f);
            }
        }
        public float GetBaseScale() {
            return baseScale;
        }

        private const float breakBaseTime = (0.1f); //割れるまでの動作時間
        /// <summary>
        /// Recomputed in SetBreakCnt as breakBaseTime times the link count, so each link in a chain
        /// pops 0.1 s later than the one before it.
        /// </summary>
        private float breakTime = breakBaseTime;
        /// <summary>
        /// -1 means no chain pop is scheduled. Any value of 0 or more freezes the bubble in
        /// UpdateProc and makes both SetBreakCnt and BreakBubble refuse, so a bubble joins at most
        /// one chain until Init resets it.
        /// </summary>
        private int breakLinkCnt = -1;
        private int breakChainCnt = -1;
        public int GetBreakLinkCnt() {
            return breakLinkCnt;
        }
        public int GetBreakChainCnt() {
            return breakChainCnt;
        }
        public void AddBreakChainCnt() {
            breakChainCnt++;
        }
        private Vector3 breakBasePos = Vector3.zero;
        public Vector3 GetBreakBasePos() {
            return breakBasePos;
        }
        private float breakTimer = 0;
        private const float breakRange = 1f;
        private const float breakRangeTmp = 1f;
        
        /// <summary>
        /// Squared reach between two bubbles: this bubble's scaled range plus the other's plus 1.
        /// Example: two bubbles of scale 1 give (1+1+1)^2 = 9, so they link within 3 units, and
        /// scale 2 against scale 1 gives 16, so 4 units.
        /// </summary>
        private float GetBreakRangeSqr( float otherScale ) {
            return Mathf.Pow( breakRange * GetBaseScale() + breakRangeTmp * otherScale + 1f, 2 );
        }

        private int breakMaxCnt;
        public void SetBreakMaxCnt(int cnt ) {
            breakMaxCnt = cnt;
        }
        public int GetBreakMaxCnt() {
            return breakMaxCnt;
        }

        private Vector2 breakDir = Vector2.zero;

        [SerializeField] protected BubbleAttackObj attackObj;
        public bool isBreakLeft = true;
        public bool isSpowner;
        protected const float offsetZ = -1.5f;
        private bool isFixed = false;
        public void SetFixed( bool tf ) {
            isFixed = tf;
            if ( rb ) {
                rb.isKinematic = tf;
            }
        }

        private bool isCapturedPlayer = false;
        private bool isCapturedBoss = false;

        /// <summary>
        /// Accepts a chain link only when the link count is not negative, no pop is already
        /// scheduled, the bubble is neither ending nor inactive, and pos lies within the squared
        /// break range. It returns true only when the link is accepted.
        /// </summary>
        public bool SetBreakCnt( bool isLeft, int linkCnt, int chainCnt, Vector3 pos, float scale, Vector3 basePos ) {
            if ( linkCnt < 0 ) {
                return false;
            }
            if ( breakLinkCnt >= 0 ) {
                return false;
            }
            if ( isEnd || !gameObject.activeSelf ) {
                return false;
            }
            float sqr = (transform.position - pos).sqrMagnitude;
            float breakRangeSqr = GetBreakRangeSqr( scale );
            if ( sqr > breakRangeSqr ) {
                return false;
            }
            breakLinkCnt = linkCnt;
            breakChainCnt = chainCnt;
            // Example: link 0 pops on the first update, and link 3 pops 0.3 s after being
            // scheduled.
            breakTime = breakBaseTime * linkCnt;
            breakBasePos = basePos;
            // Both contact objects are switched off at once, so a bubble waiting to pop no longer
            // pushes or collides with anything.
            push.SetActive( false );
            coll.SetActive( false );
            return true;
        }

        [SerializeField] private GameObject push;
        [SerializeField] private GameObject coll;

        public const float basicLifeTime = 10;
        public const float wrappedLifeTime = 20;
        /// <summary>
        /// Counts up from 0 during play. ReleaseAct adds fixed steps to it, and reaching lifeTime
        /// triggers LifeEnd.
        /// </summary>
        public float lifeTimer {
            get; private set;
        } = 0;
        /// <summary>
        /// Init replaces this with its _lifeTime argument, while ResetLifeTime restores only
        /// basicLifeTime.
        /// </summary>
        protected float lifeTime = basicLifeTime;
        public void ResetLifeTime() {
            lifeTime = basicLifeTime;
        }
        private const float releaseActLifeTime = 0.25f;

        private bool isUnbreakable = false;
        public void SetUnbreakable( bool tf ) {
            isUnbreakable = tf;
        }

        private const float moveWait = 0.2f;
        private float moveTimer = 0;

        private const float pushWait = 0.1f;
        private float pushTimer = 0;

        protected GameObject captureObj = null;

        public bool IsCaptured() {
            return captureObj != null;
        }

        /// <summary>
        /// GetComponent returns a component, and Unity's object-to-bool conversion turns that into
        /// true only when the captive has an EnemyObject. The isCapturedBoss flag is separate from
        /// this check.
        /// </summary>
        public bool IsCapturedEnemy() {
            if ( captureObj == null ) {
                return false;
            }
            return captureObj.GetComponent<EnemyObject>();
        }

        public bool IsCapturedBoss() {
            if ( captureObj == null ) {
                return false;
            }
            return captureObj.GetComponent<BossObject>();
        }

        /// <summary>
        /// Gives the captive the model's suspend point, with its scale reset to 1, when the model
        /// has one. Otherwise it falls back to the bubble's own transform.
        /// </summary>
        public Transform GetCapturedTransform() {
            if ( bubbleCtrl ) {
                if ( bubbleCtrl.SuspendTransform() == null ) {
                    return transform;
                }
                bubbleCtrl.SuspendTransform().localScale = Vector3.one;
                return bubbleCtrl.SuspendTransform();
            } else {
                return transform;
            }
        }
        /// <summary>
        /// Any held model is returned first, so the newly rented model always matches the current
        /// kind and exKind. The new model is parented under bubbleParent with its local position,
        /// rotation and scale reset.
        /// </summary>
        public void RentBubbleModel() {
            if ( bubbleCtrl ) {
                bubbleCtrl.Return();
                bubbleCtrl = null;
            }
            if ( !bubbleCtrl ) {
                bubbleCtrl = ModelManager.Instance.RentBubble( kind, exKind );
            }
            if ( bubbleCtrl ) {
                bubbleCtrl.transform.parent = bubbleParent;
                bubbleCtrl.transform.localEulerAngles = Vector3.zero;
                bubbleCtrl.transform.localPosition = Vector3.zero;
                bubbleCtrl.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Order matters here. exKind is set before RentBubbleModel so the rented model uses it.
        /// pushTimer starts at pushWait so the push object grows from nothing, and push starts
        /// inactive while coll starts active.
        /// </summary>
        virtual public void Init( Vector3 pos, bool isSpowner, bool isWrapped = false, float _lifeTime = 10, EXTEND_KIND _exKind = EXTEND_KIND.E_0 ) {
            transform.position = pos;
            lifeTimer = 0;
            breakLinkCnt = -1;
            breakChainCnt = -1;
            breakTimer = 0;
            moveTimer = 0;
            pushTimer = pushWait;
            isBreak = false;
            captureObj = null;
            isCapturedPlayer = false;
            isCapturedBoss = false;
            push.SetActive( false );
            coll.SetActive( true );
            gameObject.SetActive( true );
            exKind = _exKind;

            lifeTime = _lifeTime;

            isEnd = false;
            SetBaseScale();
            RentBubbleModel();
            if ( bubbleCtrl ) {
                bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.APPEAR );
            }
            if ( attackObj ) {
                attackObj.SetActive( false );
            }
            if ( chainNum ) {
                chainNum.gameObject.SetActive( false );
            }
            SetFixed( false );
            SetUnbreakable( false );
        }

        /// <summary>
        /// With isCaptureOnly set, the call does nothing unless something is captured. A non-break
        /// or wall end releases the captive, returns the model and deactivates the object right
        /// away. A real break is redirected into BreakBubble upward, which starts a chain.
        /// </summary>
        public void BubbleEnd(bool _isBreak, bool isCaptureOnly = false, bool isWall = false ) {
            if ( isCaptureOnly && captureObj == null ) {
                return;
            }

            if ( !_isBreak || isWall ) {
                Released();
                if ( bubbleCtrl ) {
                    bubbleCtrl.Return();
                    bubbleCtrl = null;
                }
                if ( attackObj ) {
                    attackObj.SetActive( false );
                }
                gameObject.SetActive( false );
            } else {
                BreakBubble( Vector2.up, true );

            }
        }

        
        /// <summary>
        /// isEnd makes this run once. Deactivation is deferred to EndProc so the disappear motion
        /// can play, and the captive is released straight away.
        /// </summary>
        private void SetEnd() {
            if ( !isEnd ) {
                if ( bubbleCtrl ) {
                    bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.DISAPPEAR );
                }

                if ( baseScale >= 2 ) {
                    EffectManager.Instance.Play( EffectManager.EFFECT_ID._064_BUBBLE_VANISH_B, EffectManager.PLAY_ID.PLAY_ID_1, transform.position );
                } else {
                    EffectManager.Instance.Play( EffectManager.EFFECT_ID._015_BUBBLE_VANISH, EffectManager.PLAY_ID.PLAY_ID_1, transform.position );
                }

                Released();
                if ( attackObj ) {
                    attackObj.SetActive( false );
                }
                isEnd = true;
            }
        }
        /// <summary>
        /// True while the model is still waiting on a disappear or crush motion, which keeps
        /// EndProc from deactivating too early.
        /// </summary>
        private bool IsEndWaitMotTrigger() {
            switch ( bubbleCtrl.GetMotionWaitTrigger() ) {
                case ModelController.MOTION_TRIGGER.DISAPPEAR:
                case ModelController.MOTION_TRIGGER.CRUSH_BUBBLE:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Runs every frame while isEnd is set. Once the end motion is no longer pending, it
        /// returns the model, deactivates the object and clears isEnd so the pooled bubble can be
        /// reused.
        /// </summary>
        private void EndProc() {
            if ( isEnd ) {
                if ( !IsEndWaitMotTrigger() ) {
                    if ( bubbleCtrl ) {
                        bubbleCtrl.Return();
                        bubbleCtrl = null;
                    }
                    if ( attackObj ) {
                        attackObj.SetActive( false );
                    }
                    gameObject.SetActive( false );
                    isEnd = false;
                }
            }
        }

        /// <summary>
        /// Returns false once a chain pop is scheduled. dir is stored as breakDir and later passed
        /// to the captive's Breaked. A wall hit or a non-break goes straight to BubbleEnd, which
        /// takes its immediate branch for those same flags, so the two methods do not loop.
        /// </summary>
        public bool BreakBubble(Vector2 dir, bool is_break = true, bool isWall = false ) {
            if ( breakLinkCnt >= 0 ) {
                return false;
            }
            if ( is_break && !isWall ) {
                breakDir = dir;
                BubbleManager.Instance.BreakLinkStart( this );
            } else {
                BubbleEnd( is_break, false, isWall );
            }
            return true;
        }

        /// <summary>
        /// Each call ages the bubble by 0.25 s. Example: with lifeTime 10, the model starts
        /// vibrating once lifeTimer reaches 7.5, which is 30 calls from a fresh bubble.
        /// </summary>
        public void ReleaseAct() {
            lifeTimer += releaseActLifeTime;
            if ( lifeTimer >= lifeTime * 0.75f ) {
                if ( bubbleCtrl ) {
                    bubbleCtrl.SetMotionState_Vibrate( true );
                }
            }
        }

        virtual protected void BreakAttack(bool isLeft ) {
        }

        private bool isEnd = false;
        private bool isBreak = false;
        /// <summary>
        /// The subscription is tied to the GameObject, so it ends when the object is destroyed, not
        /// when it is deactivated for pooling.
        /// </summary>
        private void Start() {
            this.UpdateAsObservable()
                .Subscribe( _ => {
                    UpdateProc();
                } )
                .AddTo( gameObject );
        }
        private void UpdateProc() {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // this stops updates on a destroyed bubble.
            if ( this == null ) {
                return;
            }
            if ( isEnd ) {
                EndProc();
                return;
            }
            // Chain path: the first frame past breakTime pops the bubble once, guarded by isBreak.
            // Later frames wait until the model has no motion wait and the chain number is hidden,
            // then deactivate through BubbleEnd(false).
            if ( breakLinkCnt >= 0 ) {
                breakTimer += Time.deltaTime;
                if ( breakTimer >= breakTime ) {
                    if ( !isBreak ) {
                        if ( IsCapturedEnemy() ) {
                            if ( chainNum ) {
                                // The number is placed at the chain's base position, moved 2 units
                                // along negative z, and marked as last when this link's chain
                                // count equals the chain maximum.
                                chainNum.SetChainNum( GetBreakChainCnt(), GetBreakBasePos() + Vector3.back * 2f, GetBreakChainCnt() == GetBreakMaxCnt()  );
                            }
                            AudioManager.Instance.PlaySE( "SE19", transform.position.x );
                        } else if ( IsCapturedBoss() ) {
                            AudioManager.Instance.PlaySE( "SE155", transform.position.x );
                        }

                        if ( bubbleCtrl ) {
                            bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.BREAK );
                        }

                        // エフェクト
                        if ( baseScale >= 2 ) {
                            EffectManager.Instance.Play( EffectManager.EFFECT_ID._063_BUBBLE_BREAK_B, EffectManager.PLAY_ID.PLAY_ID_1, transform.position );
                        }
                        else {
                            EffectManager.Instance.Play( EffectManager.EFFECT_ID._001_BUBBLE_BREAK, EffectManager.PLAY_ID.PLAY_ID_1, transform.position );
                        }
                        // Link 1 uses PLAY_ID_1, link 2 uses PLAY_ID_2, and any higher link uses
                        // PLAY_ID_3. Links 1 to 9 take their sound from chainSEDic, for example
                        // link 4 plays SE21_E. Links above 9 fall back to SE21_J, the same as link
                        // 9, and link 0 plays SE21_A.
                        if ( breakLinkCnt > 0 ) {
                            EffectManager.PLAY_ID playId = EffectManager.PLAY_ID.PLAY_ID_3;
                            switch ( breakLinkCnt ) {
                                case 1: playId = EffectManager.PLAY_ID.PLAY_ID_1; break;
                                case 2: playId = EffectManager.PLAY_ID.PLAY_ID_2; break;
                            }
                            EffectManager.Instance.Play( EffectManager.EFFECT_ID._027_BUBBLE_CHAIN, playId, transform.position );

                            if ( chainSEDic.ContainsKey( breakLinkCnt ) ) {
                                AudioManager.Instance.PlaySE( chainSEDic[breakLinkCnt], transform.position.x );
                            } else {
                                AudioManager.Instance.PlaySE( "SE21_J", transform.position.x );
                            }
                        } else {
                            AudioManager.Instance.PlaySE( "SE21_A", transform.position.x );
                        }

                        // The captive receives the pop direction and the chain maximum, and the
                        // stage records that maximum. captureObj is cleared so the later BubbleEnd
                        // does not also call Released on it.
                        if ( captureObj ) {
                            IReleasedBubble cap = captureObj.GetComponent<IReleasedBubble>();
                            if ( cap != null ) {
                                cap.Breaked( breakDir, breakMaxCnt, false );
                                StageManager.Instance.SetChainNumMax( breakMaxCnt );
                            }
                            captureObj = null;
                        }
                        BreakAttack( isBreakLeft );
                        isBreak = true;
                    }
                    else {
                        if ( !bubbleCtrl || ( !bubbleCtrl.IsMotionWait() && ( chainNum == null || !chainNum.gameObject.activeSelf ) ) ) {
                            BubbleEnd( false );
                        }
                    }
                }
                // Velocity is zeroed every frame while a pop is scheduled, so the bubble stays in
                // place until it ends.
                rb.velocity = Vector2.zero;
                return;
            }
            // The push object grows as pushTimer falls. Example: with 0.05 s left, its scale is 1
            // - 0.05/0.1 = 0.5, and it reaches full size at 0.
            if ( pushTimer > 0 ) {
                pushTimer -= Time.deltaTime;
                if ( pushTimer < 0 ) {
                    pushTimer = 0;
                }
                push.SetActive( true );
                push.transform.localScale = Vector3.one * (1f - pushTimer / pushWait );
            } else {
                push.SetActive( true );
                push.transform.localScale = Vector3.one;
            }
            if ( moveTimer < moveWait ) {
                moveTimer += Time.deltaTime;
            }
            
            // Aging pauses while the bubble is unbreakable or the stage is not in its game state.
            if (!isUnbreakable && StageManager.Instance.IsGameState() ) {
                lifeTimer += Time.deltaTime;
            }
            
            // The final 3 s of life trigger vibration. Example: with lifeTime 10, it starts at 7
            // s.
            if ( lifeTimer >= lifeTime ) {
                LifeEnd();
            }
            else if ( lifeTimer >= lifeTime-3 ) {
                if ( bubbleCtrl ) {
                    bubbleCtrl.SetMotionState_Vibrate( true );
                }
            }
            ActProc();
        }
        /// <summary>
        /// For the first moveWait seconds, velocity moves 10% of the way toward the wind each
        /// frame, and after that it equals the wind exactly. It is zeroed when a pop is scheduled,
        /// when the bubble is fixed or ending, or outside game state.
        /// </summary>
        virtual protected void ActProc() {
            if ( StageManager.Instance.IsGameState() ) {
                if ( breakLinkCnt < 0 && !isFixed && !isEnd ) {
                    Vector2 wind = StageManager.Instance.GetWindPower( transform.position );
                    if ( moveTimer >= moveWait ) {
                        rb.velocity = wind;
                    }
                    else {
                        rb.velocity = Vector2.Lerp( rb.velocity, wind, 0.1f );
                    }
                }
                else {
                    rb.velocity = Vector2.zero;
                }
            }
            else {
                rb.velocity = Vector2.zero;
            }
        }

        /// <summary>
        /// With no captive, or when none of five points is a block (the centre and four diagonal
        /// offsets of 0.5), the bubble simply ends and releases the captive. Otherwise the captive
        /// first gets Breaked with a chain of 0 and the true flag, and is then dropped before the
        /// end.
        /// </summary>
        virtual protected void LifeEnd() {
            if ( captureObj == null 
                || !( StageManager.Instance.IsBlock( transform.position )
                    || StageManager.Instance.IsBlock( transform.position + new Vector3( 0.5f, 0.5f ) )
                    || StageManager.Instance.IsBlock( transform.position + new Vector3( 0.5f, -0.5f ) )
                    || StageManager.Instance.IsBlock( transform.position + new Vector3( -0.5f, 0.5f ) )
                    || StageManager.Instance.IsBlock( transform.position + new Vector3( -0.5f, -0.5f ) ) ) ) {
                SetEnd();
            } else {
                if ( captureObj ) {
                    IReleasedBubble cap = captureObj.GetComponent<IReleasedBubble>();
                    if ( cap != null ) {
                        cap.Breaked( breakDir, 0, true );
                    }
                    captureObj = null;
                }
                SetEnd();
            }
        }

        /// <summary>
        /// Keeps the bubble inside the stage and sets its z to offsetZ while it holds a captive,
        /// otherwise to 0.
        /// </summary>
        public void FixedUpdate() {
            if ( StageManager.Instance.IsGameState() ) {
                transform.position = StageManager.Instance.AdjustStagePos( transform.position, true );
                float z = IsCaptured() ? offsetZ : 0;
                transform.position = new Vector3( transform.position.x, transform.position.y, z );
            }
        }
        /// <summary>
        /// Only objects on the two player block layers break the bubble, and its own captive is
        /// ignored. isBreakLeft takes the opposite of the attacker's side.
        /// </summary>
        private void OnTriggerEnter2D( Collider2D col ) {
            if ( captureObj != col.attachedRigidbody.gameObject ) {
                if ( col.gameObject.layer == (int)LAYER.BLOCK_PLAYER || col.gameObject.layer == (int)LAYER.CORNER_BLOCK_PLAYER ) {
                    IBreakBubble attack = col.attachedRigidbody.gameObject.GetComponent<IBreakBubble>();
                    if ( attack != null ) {
                        isBreakLeft = !attack.IsBreakBubbleLeft();
                    }
                    // A nearly axis-aligned push is turned diagonal. Example: (2, 0) becomes (2,
                    // ±2). A nearly vertical push gets a random x sign but always a positive y.
                    // The sign is -1 only when Random.Range(0, 100) returns 51 to 99.
                    Vector3 dir = (col.gameObject.transform.position - transform.position);
                    float mul = UnityEngine.Random.Range(0, 100) > 50 ? -1 : 1;
                    if ( Mathf.Abs(dir.y) < 0.01f ) {
                        dir = new Vector3( dir.x, mul * Mathf.Abs( dir.x ), 0 );
                    } else if ( Mathf.Abs( dir.x ) < 0.01f ) {
                        dir = new Vector3( mul * Mathf.Abs( dir.y ), Mathf.Abs( dir.y ), 0 );
                    }
                    BreakBubble( dir );
                }
            }
        }

        /// <summary>
        /// Each direction maps to the opposite-named motion, for example UP plays PUSHED_DOWN.
        /// Pushes are ignored once the bubble has popped.
        /// </summary>
        public void Push( DIR dir ) {
            if ( isBreak ) {
                return;
            }
            if ( bubbleCtrl ) {
                if ( dir == DIR.UP ) {
                    bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.PUSHED_DOWN );
                } else if ( dir == DIR.DOWN ) {
                    bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.PUSHED_UP );
                } else if ( dir == DIR.LEFT ) {
                    bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.PUSHED_RIGHT );
                } else if ( dir == DIR.RIGHT ) {
                    bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.PUSHED_LEFT );
                }
            }
        }

        public void Hop() {
            if ( bubbleCtrl ) {
                bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.JUMPED );
            }
        }

        /// <summary>
        /// Only the first capture is kept. LEFT, and any direction not listed, plays HIT_RIGHT,
        /// while RIGHT plays HIT_LEFT.
        /// </summary>
        public void Captured( GameObject obj, DIR dir, bool isPlayer, bool isBoss ) {
            if ( obj == null || captureObj ) {
                return;
            }
            captureObj = obj;
            isCapturedPlayer = isPlayer;
            isCapturedBoss = isBoss;
            switch ( dir ) {
                case DIR.LEFT:
                default: {
                        bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.HIT_RIGHT );
                        break;
                    }
                case DIR.RIGHT: {
                        bubbleCtrl.SetMotionTrigger( ModelController.MOTION_TRIGGER.HIT_LEFT );
                        break;
                    }
            }
        }

        /// <summary>
        /// The bubble is unfixed only when the captive came from a player or boss capture. Both
        /// flags are then cleared.
        /// </summary>
        public void Released() {
            if ( captureObj ) {
                IReleasedBubble cap = captureObj.GetComponent<IReleasedBubble>();
                if ( cap != null ) {
                    cap.Released();
                }
            }
            captureObj = null;
            if ( isCapturedPlayer || isCapturedBoss ) {
                SetFixed( false );
            }
            isCapturedPlayer = false;
            isCapturedBoss = false;
        }

        /// <summary>
        /// Player and bubble attacks both go through BreakBubble and ignore the hit point.
        /// </summary>
        public void HitPlayerAttack(Vector2 dir, Vector3 point,DEATH_KIND deathKind) {
            BreakBubble(dir);
        }
        public void HitBubbleAttack(BubbleAttackObj attackObj, Vector2 dir, Vector3 point) {
            BreakBubble(dir);
        }

        /// <summary>
        /// Returns whether BreakBubble accepted the break, which is false once a pop is scheduled.
        /// </summary>
        public bool Spike(Vector2 dir) {
            return BreakBubble(dir);
        }

        public void HitBubbleShot(BubbleBase bubble, Vector3 point) {
            return;
        }

        /// <summary>
        /// Chain sounds for link counts 1 to 9. Larger counts use the SE21_J fallback in
        /// UpdateProc.
        /// </summary>
        private Dictionary<int, string> chainSEDic = new Dictionary<int, string>{
            { 1, "SE21_B" },
            { 2, "SE21_C" },
            { 3, "SE21_D" },
            { 4, "SE21_E" },
            { 5, "SE21_F" },
            { 6, "SE21_G" },
            { 7, "SE21_H" },
            { 8, "SE21_I" },
            { 9, "SE21_J" },
        };
    }
}
