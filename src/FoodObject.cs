/*
 * Runs one pooled food item through the IDLE, ACT, GET and CLEAR states. Init or InitBossFood
 * rents a model, sizes and places the item, and enters ACT. A trigger contact with an IHitItem
 * awards the food and moves to GET, while an expired timer moves to CLEAR. UpdateProc, driven by a
 * UniRx update stream, handles the timers and state changes, and FixedUpdate sets the falling
 * velocity. Leaving CLEAR returns the model and deactivates the object so the manager can reuse
 * it.
 */
using LORNEREX;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace LORNEREX
{
    public class FoodObject : MonoBehaviour
    {
        // 状態
        public enum STATE
        {
            IDLE = 0,
            ACT,
            GET,
            CLEAR,

            NUM,
        }

        // 落下速度
        const float fallSpeed = 6f;

        [SerializeField]
        Rigidbody2D rb;

        [SerializeField]
        Transform modelTransform;
        [SerializeField]
        GameObject hitObj;
        [SerializeField]
        GameObject hitTriggerObj;
        [SerializeField]
        FOOD_KIND kind;
        int score;
        float energy;
        [SerializeField]
        FoodScoreNum scoreNum;
        [SerializeField]
        Transform scoreTrans;

        /// <summary>
        /// These are the seconds in ACT before a regular drop fades, the seconds the score shows
        /// after pickup, and the upper limit for the fade or get motion in CLEAR.
        /// </summary>
        float actTime = 10f;
        float dispTime = 1f;
        float clearTime = 3f;

        /// <summary>
        /// Stage-clear food stays 15 seconds instead of 10.
        /// </summary>
        const float clearFoodActTime = 15f;

        /// <summary>
        /// This is the resting point for clear and boss food; boss food falls until it reaches it.
        /// </summary>
        Vector3 targetPos = Vector3.zero;

        float actTimer = 0f;
        float dispTimer = 0f;
        float clearTimer = 0f;

        protected ContactFilter2D filter2d;

        protected ModelController modelCtrl;

        bool isClearFood = false;
        bool isBossFood = false;
        /// <summary>
        /// FixedUpdate sets it to true and only Init resets it; while it is true, IsGround skips
        /// the contact test.
        /// </summary>
        bool isGround = false;
        STATE state = STATE.IDLE;

        /// <summary>
        /// Objects switched off from outside, or without a model, also count as free, which is how
        /// DestroyAllFood releases them without touching state.
        /// </summary>
        public bool IsIdle()
        {
            if (state == STATE.IDLE)
                return true;
            if (!gameObject.activeSelf)
                return true;
            if (!modelCtrl)
                return true;
            return false;
        }

        // 初期化
        public void SetIdle()
        {
            gameObject.SetActive(false);
            state = STATE.IDLE;
        }

        public FoodObject Init(FoodInfo info, Vector2 pos, bool _isClearFood)
        {
            // A busy object refuses to be reused and returns null.
            if (!IsIdle())
                return null;

            kind = info.kind;
            score = info.score;
            energy = info.energy;
            isClearFood = _isClearFood;
            isBossFood = false;
            isGround = false;

            // Small food is drawn at scale 1 and placed 1 unit below pos. Large food is drawn at
            // 1.5 and placed 1.5 units below, with its pickup trigger higher and larger.
            switch (info.size)
            {
                default:
                case FOOD_SIZE.SMALL:
                    transform.localScale = Vector3.one;
                    pos = pos + Vector2.down * 1f;

                    if (hitTriggerObj)
                    {
                        hitTriggerObj.transform.localPosition = Vector3.up * 2.5f;
                        hitTriggerObj.transform.localScale = Vector3.one * 0.75f;
                    }
                    break;
                case FOOD_SIZE.LARGE:
                    transform.localScale = Vector3.one * 1.5f;
                    pos = pos + Vector2.down * 1.5f;

                    if (hitTriggerObj)
                    {
                        hitTriggerObj.transform.localPosition = Vector3.up * 3f;
                        hitTriggerObj.transform.localScale = Vector3.one;
                    }
                    break;
            }
            gameObject.SetActive(true);
            gameObject.transform.position = pos;
            targetPos = pos;

            // Stage-clear food keeps hitObj off and is picked up through the trigger alone.
            if (hitObj)
                hitObj.SetActive(!isClearFood);

            if (hitTriggerObj)
            {
                hitTriggerObj.SetActive(true);
            }

            if (modelTransform)
            {
                // Any model still held is returned before a new one is rented, so this object
                // never holds two rented models.
                if (modelCtrl)
                {
                    modelCtrl.Return();
                    modelCtrl = null;
                }
                modelCtrl = ModelManager.Instance.RentFood(info.kind, info.size == FOOD_SIZE.LARGE ? true : false);
                modelCtrl.gameObject.transform.parent = modelTransform;
                modelCtrl.transform.localPosition = Vector3.zero;
                modelCtrl.transform.localScale = Vector3.one;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
            }

            actTimer = _isClearFood ? clearFoodActTime : actTime;

            state = STATE.ACT;
            return this;
        }

        public FoodObject InitBossFood(FoodInfo info, Vector2 pos)
        {
            if (!IsIdle())
                return null;

            kind = info.kind;
            score = info.score;
            energy = info.energy;
            isClearFood = false;
            isBossFood = true;

            // Boss food is drawn five times larger, with its rest point 9 units below pos. It
            // appears stageMaxY above that point and falls there in FixedUpdate.
            transform.localScale = Vector3.one * 5f;
            pos = pos + Vector2.down * 9f;

            if (hitTriggerObj)
            {
                hitTriggerObj.transform.localPosition = Vector3.up * 3f;
                hitTriggerObj.transform.localScale = Vector3.one * 0.9f;
            }
            gameObject.SetActive(true);
            gameObject.transform.position = isBossFood ? new Vector3(pos.x, pos.y + StageManager.Instance.stageMaxY) : (Vector3)pos;
            targetPos = pos;

            if (hitObj)
                hitObj.SetActive(false);

            if (hitTriggerObj)
            { 
                hitTriggerObj.SetActive(true);
            }

            if (modelTransform)
            {
                if (modelCtrl)
                {
                    modelCtrl.Return();
                    modelCtrl = null;
                }
                modelCtrl = ModelManager.Instance.RentFood(info.kind, true);
                modelCtrl.gameObject.transform.parent = modelTransform;
                modelCtrl.transform.localPosition = Vector3.zero;
                modelCtrl.transform.localScale = Vector3.one;
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
            }

            // actTimer is set, but it never counts down for boss food, so boss food stays until it
            // is picked up.
            actTimer = actTime;

            state = STATE.ACT;
            return this;
        }

        void Start()
        {
            // The subscription is bound to this GameObject, so it ends when the object is
            // destroyed; like Update, it only fires while the object is active.
            this.UpdateAsObservable()
            .Subscribe(_ =>
            {
                UpdateProc();
            })
            .AddTo(this.gameObject);
        }

        void UpdateProc()
        {
            // Uses Unity's overloaded equality, which is true for a destroyed object.
            if (this == null)
            {
                return;
            }
            switch (state)
            {
                case STATE.ACT:
                    // 生成モデルがなければ餌オブジェクトを削除
                    if (!modelCtrl)
                    {
                        ReturnPoolModel();
                        SetIdle();
                    }
                    // モデルが生成されているなら処理を行う
                    else if (!modelCtrl.IsMotionWait())
                    {
                        // The lifetime only counts down while the model is not busy with a motion,
                        // so the APPEAR animation does not use up time. Boss food never counts
                        // down.
                        if (!isBossFood)
                        {
                            // 経過時間減少
                            actTimer -= Time.deltaTime;
                            // 経過時間を過ぎたら
                            if (actTimer < 0f)
                            {
                                if (hitObj)
                                    hitObj.SetActive(false);
                                if (hitTriggerObj)
                                    hitTriggerObj.SetActive(false);
                                if (modelCtrl)
                                    modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DISAPPEAR);

                                // From here, CLEAR ends when the DISAPPEAR motion finishes or
                                // after clearTime, whichever comes first.
                                clearTimer = clearTime;
                                state = STATE.CLEAR;
                            }
                        }
                    }
                    // Motion parameters are refreshed only in ACT.
                    SetMotionParam();
                    break;
                case STATE.GET:
                    dispTimer -= Time.deltaTime;
                    // While the score shows, the item rises 0.05 units each frame, independent of
                    // frame time.
                    transform.position += Vector3.up * 0.05f;
                    if (dispTimer < 0f)
                    {
                        // CLEAR is entered only after dispTime has passed and the score animation
                        // has stopped.
                        if (!scoreNum.IsPlaying())
                        {
                            clearTimer = clearTime;
                            state = STATE.CLEAR;
                        }
                    }
                    break;
                case STATE.CLEAR:
                    clearTimer -= Time.deltaTime;
                    // 時間切れ、モデルなし、またはモデル再生終了したなら
                    if (clearTimer <= 0f || !modelCtrl || !modelCtrl.IsMotionWait())
                    {
                        ReturnPoolModel();
                        gameObject.SetActive(false);
                        state = STATE.IDLE;
                    }
                    break;
            }
        }

        public void FixedUpdate()
        {
            // Boss food falls at fallSpeed until its rigidbody is at or below targetPos, then
            // snaps there and stops.
            if (isBossFood)
            {
                if (rb.transform.position.y > targetPos.y)
                    rb.velocity = Vector2.down * fallSpeed;
                else
                {
                    rb.velocity = Vector2.zero;
                    rb.transform.position = targetPos;
                    isGround = true;
                }
                return;
            }

            // Stage-clear food is pinned to its spawn point on every physics step and never falls.
            if (isClearFood)
            {
                rb.transform.position = targetPos;
                rb.velocity = Vector2.zero;
                isGround = true;
                return;
            }
            
            // 獲得していないなら
            if (state == STATE.ACT)
            {
                // 落下させる
                rb.velocity = Vector2.down * fallSpeed;
            }
            else
            {
                // Outside ACT, regular food is stopped in place.
                rb.velocity = Vector2.zero;
                isGround = true;
            }
        }

        // 接地確認
        protected bool IsGround()
        {
            if (isGround)
            {
                return true;
            }
            if (rb)
            {
                // Counts contact only with layer 30 colliders whose contact normal lies between 80
                // and 100 degrees, which means surfaces facing roughly up.
                filter2d.layerMask = 1 << 30;
                filter2d.useLayerMask = true;
                filter2d.useNormalAngle = true;
                filter2d.SetNormalAngle(80f, 100f);
                if (rb.IsTouching(filter2d))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void SetMotionParam()
        {
            if (modelCtrl)
            {
                modelCtrl.SetMotionState_Ground(isClearFood || IsGround());
                // The model vibrates during the last 2.5 seconds before a timed-out fade.
                modelCtrl.SetMotionState_Vibrate(actTimer > 0f && actTimer < 2.5f);
            }
        }

        /// <summary>
        /// プールしたモデルの返却
        /// </summary>
        public void ReturnPoolModel()
        {
            if (modelCtrl)
            {
                modelCtrl.Return();
                modelCtrl = null;
            }
        }

        // 獲得した時の処理
        void SetGetState(PLAYER_CTRL pl)
        {
            // Only an item in ACT can be collected, so repeated triggers during the same pickup do
            // nothing.
            if (state != STATE.ACT)
            {
                return;
            }
            if (hitObj)
                hitObj.SetActive(false);
            if (hitTriggerObj)
                hitTriggerObj.SetActive(false);
            dispTimer = dispTime;
            if (scoreNum)
            {
                scoreNum.SetScoreNum(score);
                if (isBossFood)
                {
                    // Boss food places its score at world y = -4, while other food keeps the score
                    // at its own origin.
                    scoreTrans.position = new Vector3(scoreTrans.position.x, -4f, scoreTrans.position.z);
                }
                else
                {
                    scoreTrans.localPosition = Vector3.zero;
                }
            }
            if (modelCtrl)
            {
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.GET);
            }
            // エフェクト再生
            if (EffectManager.Instance)
            {
                EffectManager.Instance.PlaySkillTrail(transform.position, pl);

                // 獲得時のエフェクトを再生
                if(isBossFood)
                {
                    // Boss pickups also play a diamond or fruit pickup effect, depending on kind.
                    if(kind == FOOD_KIND.DIAMOND)
                        EffectManager.Instance.Play(EffectManager.EFFECT_ID._107_BOSS_DIA_GET, this.transform.position);
                    else
                        EffectManager.Instance.Play(EffectManager.EFFECT_ID._104_BOSS_FRUIT_GET, this.transform.position);


                }

            }
            state = STATE.GET;
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (state != STATE.ACT)
            {
                return;
            }

            // Only colliders with an attached rigidbody whose GameObject has an IHitItem can
            // collect food. The item receives kind, score and energy before the state changes to
            // GET.
            if (col.attachedRigidbody == null)
                return;

            IHitItem item = col.attachedRigidbody.gameObject.GetComponent<IHitItem>();
            if (item != null)
            {
                item.GetFood(kind, score, energy);
                SetGetState(item.GetPlayer());
            }
        }
    }
}
