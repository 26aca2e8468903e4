/*
 * A pooled projectile: Init places and aims the shot, attaches a bullet model taken from a parent
 * model or rented from ModelManager, and sets a constant velocity that covers range in lifeTime
 * seconds. Start subscribes UpdateProc to every frame. UpdateProc counts the lifetime, keeps the
 * hit collider on while the shot lives and calls ShotEnd once time runs out. It then waits for the
 * model's motion to settle before Destroy returns the model and deactivates the object. Setters
 * such as SetPierceS must follow Init, because Init clears those values.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
    public class ShotBase : MonoBehaviour
    {
        [SerializeField]
        protected Rigidbody2D rb;
        [SerializeField]
        ContactFilter2D filter2d;

        [SerializeField]
        protected Collider2D coll2d;

        [SerializeField]
        private float range = 8f;

        [SerializeField]
        protected float startScale = 0.5f;
        [SerializeField]
        protected float endScale = 1f;
        [SerializeField]
        protected float radius = 1f;

        [SerializeField]
        protected Transform bulletParent = null;
        protected BulletModelController bulletCtrl = null;
        protected BULLET_KIND modelKind = BULLET_KIND.NUM;

        [SerializeField]
        protected float lifeTime = 0.5f;
        protected float lifeTimer;
        
        /// <summary>
        /// Unit direction set by Init; SetRange and SetRangeRate scale it, so before the first Init
        /// they give zero speed.
        /// </summary>
        protected Vector2 moveDir;
        /// <summary>
        /// Velocity in units per second; its sign on each axis also picks which surfaces IsHitBlock
        /// tests.
        /// </summary>
        public Vector2 moveSpeed;

        protected GameObject Shooter;

        protected bool isBubble;
        /// <summary>
        /// True from ShotEnd until the next Init; while it is set, UpdateProc only waits to call
        /// Destroy and the lifetime no longer counts.
        /// </summary>
        protected bool isEnd;
        protected bool isPierceS = false;

        /// <summary>
        /// Shared hit buffer for the four surface casts; only the returned count is read, so any
        /// contact shows as a count above zero.
        /// </summary>
        RaycastHit2D[] wallHits = new RaycastHit2D[8];
        /// <summary>
        /// Reused by every surface test; each test rewrites the mask and normal range before
        /// casting, so the tests can run in any order.
        /// </summary>
        ContactFilter2D wallContactFilter = new ContactFilter2D();
        /// <summary>
        /// Changes the speed only when set before Init, since Init derives moveSpeed from lifeTime;
        /// the end check in UpdateProc always reads the current value.
        /// </summary>
        public void SetLifeTIme(float time)
        {
            lifeTime = time;
        }

        /// <summary>
        /// Init resets this flag to false, so call this after Init.
        /// </summary>
        public void SetPierceS(bool tf)
        {
            isPierceS = tf;
        }


        /// <summary>
        /// Swaps in the model for kind. Any attached model is returned first, then one is taken
        /// from parentModel when given, or rented from ModelManager otherwise. Either way the model
        /// sits under bulletParent with zero local rotation and position and unit scale.
        /// </summary>
        public void CreateBulletModel(BULLET_KIND kind, ModelController parentModel)
        {
            if(bulletCtrl)
            {
                bulletCtrl.Return();
                bulletCtrl = null;
            }

            modelKind = kind;

            if (!bulletCtrl)
            {
                // 親からもらう場合は管理元で生成するのでこちらでは生成しない
                if(parentModel)
                {
                    // If TakeBullet yields nothing, or something that is not a
                    // BulletModelController, the cast gives null and the shot runs without a
                    // model.
                    bulletCtrl = parentModel.TakeBullet() as BulletModelController;

                    if (bulletCtrl)
                    {
                        bulletCtrl.transform.parent = bulletParent;
                        bulletCtrl.transform.localEulerAngles = Vector3.zero;
                        // The shot moves onto the model's current world position before the
                        // model's local position is zeroed, so the shot starts where the parent's
                        // model was; swapping these steps would lose that position.
                        this.transform.position = bulletCtrl.transform.position;
                        bulletCtrl.transform.localPosition = Vector3.zero;
                        bulletCtrl.transform.localScale = Vector3.one;
                    }
                    SetModelLocalPos(Vector3.zero);

                    return;
                }

                // ENEMY_BOM rents the ENEMY_BOTOL model, while modelKind still records ENEMY_BOM.
                bulletCtrl = ModelManager.Instance.RentBullet( (kind==BULLET_KIND.ENEMY_BOM) ? BULLET_KIND.ENEMY_BOTOL : kind ) as BulletModelController;
           
               if (bulletCtrl)
                {
                    bulletCtrl.transform.parent = bulletParent;
                    bulletCtrl.transform.localEulerAngles = Vector3.zero;
                    bulletCtrl.transform.localPosition = Vector3.zero;
                    bulletCtrl.transform.localScale = Vector3.one;
                }

                SetModelLocalPos(Vector3.zero);
            }

        }

        /// <summary>
        /// Resets the shot for reuse and activates it. moveSpeed example: range 8 and lifeTime 0.5
        /// give 16 units per second along the normalized shotDir. lifeTime must be non-zero, as the
        /// speed divides by it.
        /// </summary>
        public virtual void Init(GameObject shooter ,Vector3 pos, Vector2 shotDir, BULLET_KIND kind, ModelController parentModel)
        {

            // The collider stays off until the next UpdateProc with time left turns it on.
            if( coll2d )
            {
                coll2d.gameObject.SetActive(false);
            }

            // ヒットフラグをクリア
            isBubble = false;


            Shooter = shooter;

            transform.position = pos;
            if (parentModel == null)
            {
                // Points the shot along shotDir, then turns it 90 degrees about Y, one way for x
                // >= 0 and the other for negative x; with a parent model the rotation stays
                // identity.
                transform.localRotation = Quaternion.LookRotation(new Vector3(shotDir.x, shotDir.y)) * Quaternion.Euler(0, (shotDir.x >= 0) ? -90 : 90, 0);
            }
            else
            {
                transform.localRotation = Quaternion.identity;
            }
            gameObject.SetActive(true);

            lifeTimer = 0f;


            isPierceS = false;
            // 親にもらう場合は親がモデルを管理する
            if (kind!=BULLET_KIND.NUM)
            {
                // Kind NUM skips model creation and leaves any current bulletCtrl in place.
                CreateBulletModel(kind, parentModel);
            }
            if (bulletCtrl)
            {
                if (parentModel == null)
                {
                    // The appear motion plays only for models this shot rented; the face is RIGHT
                    // only for positive x, so a shot with x of 0 faces LEFT.
                    bulletCtrl.SetMotionTriggerWithFace(ModelController.MOTION_TRIGGER.APPEAR, (shotDir.x > 0f) ? ModelController.FACE.RIGHT:ModelController.FACE.LEFT, true);
                }

            }

            moveDir = shotDir.normalized;
            // A zero shotDir normalizes to zero, which gives a shot that never moves.
            moveSpeed = moveDir * Mathf.Abs(range / lifeTime);
            isEnd = false;
            rb.simulated = true;
        }


        public void SetModelLocalPos(Vector3 pos)
        {
            if (bulletCtrl != null)
            {
                bulletCtrl.transform.localPosition = pos;
            }
        }

        /// <summary>
        /// Only recomputes the speed from the given range and time; the lifeTime field is
        /// untouched, so the shot still ends after lifeTime. Example: range 4 and time 0.5 give 8
        /// units per second.
        /// </summary>
        public void SetRange(float _range,float _lifeTime)
        {
            //レインジ、時間設定しなおし
            moveSpeed = moveDir * Mathf.Abs(_range / _lifeTime);
        }

        /// <summary>
        /// Scales the speed from Init: range 8, rate 0.5 and lifeTime 0.5 give 8 units per second
        /// instead of 16.
        /// </summary>
        public void SetRangeRate(float rate)
        {
            //レインジ、時間設定しなおし
            moveSpeed = moveDir * Mathf.Abs(range *rate/ lifeTime);
        }

        /// <summary>
        /// The isEnd check lets the body run at most once per Init; the collider goes off at once,
        /// while the model stays until UpdateProc sees its motion finish.
        /// </summary>
        protected virtual void ShotEnd()
        {
            if (isEnd == true)
            {
                return;
            }
            if (coll2d)
            {
                coll2d.gameObject.SetActive(false);
            }

            isEnd = true;
        }

        protected bool IsHitBlock()
        {
            // Moving right uses IsWallLeft, which casts right; moving left uses IsWallRight, which
            // casts left; up and down use IsCeil and IsGround. An axis with zero speed is not
            // tested, and without a collider every test is false.
            if (moveSpeed.x > 0 && IsWallLeft() ||
                moveSpeed.x < 0 && IsWallRight() ||
                moveSpeed.y > 0 && IsCeil() ||
                moveSpeed.y < 0 && IsGround() )
                return true;
    
            return false;
        }



        //右に壁があるか
        bool IsWallRight()
        {
            if (coll2d)
            {
                wallContactFilter.useLayerMask = true;
                wallContactFilter.layerMask = (1 << 29) | (1 << 30);
                wallContactFilter.useNormalAngle = true;
                // Normal angles are degrees from the +x axis, so -30 to 30 accepts right-facing
                // surfaces, met when casting left up to 0.5 units.
                wallContactFilter.minNormalAngle = -30.0f;
                wallContactFilter.maxNormalAngle = 30.0f;

                if (coll2d.Cast(Vector2.left, wallContactFilter, wallHits, 0.5f) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        //左に壁があるか
        bool IsWallLeft()
        {
            if (coll2d)
            {
                wallContactFilter.useLayerMask = true;
                wallContactFilter.layerMask = (1 << 29) | (1 << 30);
                wallContactFilter.useNormalAngle = true;
                // 150 to 210 accepts left-facing surfaces, met when casting right up to 0.5 units.
                wallContactFilter.minNormalAngle = 150.0f;
                wallContactFilter.maxNormalAngle = 210.0f;

                if (coll2d.Cast(Vector2.right, wallContactFilter, wallHits, 0.5f) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        //真下に地面があるか
        bool IsGround()
        {
            if (coll2d)
            {

                wallContactFilter.useLayerMask = true;
                wallContactFilter.layerMask = (1 << 29) | (1 << 30);
                wallContactFilter.useLayerMask = true;
                wallContactFilter.useNormalAngle = true;
                // 60 to 120 accepts upward-facing surfaces; the cast distance is 0, so only
                // contacts already touching the collider count.
                wallContactFilter.SetNormalAngle(60.0f, 120.0f);

                if (coll2d.Cast(Vector2.down, wallContactFilter, wallHits, 0f) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        //真上に天井があるか
        bool IsCeil()
        {
            if (coll2d)
            {
                wallContactFilter.useLayerMask = true;
                wallContactFilter.layerMask = (1 << 29) | (1 << 31);
                wallContactFilter.useNormalAngle = true;
                // 240 to 300 accepts downward-facing surfaces, again with zero cast distance.
                wallContactFilter.minNormalAngle = 240.0f;
                wallContactFilter.maxNormalAngle = 300.0f;

                if (coll2d.Cast(Vector2.up, wallContactFilter, wallHits, 0f) > 0)
                {
                    return true;
                }
            }


            return false;
        }


        /// <summary>
        /// Returns the angle between the two directions in radians, from 0 to π; both are
        /// normalized first, so their lengths do not matter.
        /// </summary>
        float GetAngle(Vector2 v1, Vector2 v2)
        {
            v1.Normalize();
            v2.Normalize();
            return Mathf.Acos(Vector2.Dot(v1, v2));
        }



        /// <summary>
        /// Returns the model to its pool and deactivates the object rather than destroying it, so
        /// Init can bring the same object back.
        /// </summary>
        public virtual void Destroy()
        {
            if(bulletCtrl!=null)
            {
                bulletCtrl.Return();
                bulletCtrl = null;
            }

            rb.simulated = false;
            // Once inactive, the object gets no Update, so UpdateProc stops until Init activates
            // it again.
            gameObject.SetActive(false);

            if (coll2d)
            {
                coll2d.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // Start runs once per object, so the per-frame subscription is made once and lasts
            // through deactivation; AddTo ends it when the GameObject is destroyed.
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    UpdateProc();
                }).AddTo(this.gameObject);

        }


        protected virtual void UpdateProc()
        {

            // Unity's overloaded equality reports a destroyed component as null, so a frame
            // arriving after destruction does nothing.
            if(this == null )
            {
                return;
            }
            if (isEnd)
            {
                // After ShotEnd the shot waits only while the model reports a motion wait whose
                // trigger is not IDLE; with no model it is destroyed on the next frame.
                if( bulletCtrl == null || bulletCtrl.GetMotionWaitTrigger()== ModelController.MOTION_TRIGGER.IDLE || bulletCtrl.IsMotionWait() == false)
                {
                    Destroy();
                }
                return;
            }
            lifeTimer += Time.deltaTime;
            // Example: with lifeTime 0.5 at 60 frames per second, the shot ends on about the 30th
            // frame.
            if( lifeTimer >= lifeTime)
            {
                ShotEnd();
                return;
            }

            if (coll2d)
            {
                // Turned on each frame the shot is alive, which undoes the switch-off done by
                // Init.
                coll2d.gameObject.SetActive(true);
            }
        }
    }
}
