/*
 * Runs one player character as a per-frame state machine: entering from the area start, normal
 * play, being held inside a bubble, the drop-out and restart after a hit, death, and the
 * stage-clear and area-clear sequences. Start subscribes UpdateProc to the update stream, and
 * UpdateProc switches on the state field; in ACT, probes refresh the contact flags, then ActSkill,
 * Move and Shot run in that order. Outside callers change the state through SetStart,
 * SetStageClearWait, SetAreaClear and SetResurrection, and the hit and bubble interfaces lead into
 * Dead, HitBubbleShot, Released and Breaked. Init has to run first, because it sets the controller
 * index and rents the model, and UpdateProc returns early until a model exists.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LORNEREX
{
public class PlayerObject : MonoBehaviour, IHitAttack, IHitAttackEnemy, IReleasedBubble, IHitItem, IBreakBubble
{

	/// <summary>
	/// Init replaces this value. Its integer value indexes playerNameSprites and gives the small z
	/// offset used for the name cursor and the shot spawn height.
	/// </summary>
	[SerializeField] private PLAYER_CTRL plCtrl = new PLAYER_CTRL();
	private Vector3 startPos;
	private bool isLeft;
	private float speedX;
	private float speedY;
	[SerializeField]
	private GameObject[] modelPrefabs;
	[SerializeField] private Transform modelObjTransform;
	/// <summary>
	/// SetDeadWait copies this into deadTimer at every InitAct, so each fresh start of play opens a
	/// one-second window in which IsInvisible reports true.
	/// </summary>
	private float deadWait = 1.0f;
	/// <summary>
	/// Init indexes this array with (int)plCtrl, so it needs an entry for every controller value in
	/// use.
	/// </summary>
	[SerializeField] private Sprite[] playerNameSprites = new Sprite[4];
	/// <summary>
	/// Model scale, kept in [0.5, 1] by AddMdlScale and SubMdlScale. Init sets it to 0 on the first
	/// stage so that the START state grows the model in.
	/// </summary>
	private float mdlScale = 1.0f;

	PlayerModelController modelCtrl;

	[SerializeField] private CharaParam param;
	[SerializeField] private float shotWait;
	private float shotTimer;

	private float deadTimer;
	[SerializeField] private Transform coll2dTransform;
	[SerializeField] private GameObject hitCollObj;
	[SerializeField] private GameObject pushBubbleCollObj;
	[SerializeField] private GameObject bubbleHitObj;
	/// <summary>
	/// One filter is shared by every probe (IsGround, IsGroundBubble, IsCeil, and the push and wall
	/// casts). Each probe must set its own layer mask and normal range before it casts, or it
	/// inherits the previous probe's settings.
	/// </summary>
	ContactFilter2D filter2d = new ContactFilter2D ();
	[SerializeField] BoxCollider2D blockColl2d;
	[SerializeField] private Rigidbody2D rb;
    [SerializeField] private Transform spikes;
    [SerializeField] private GameObject headSpike;
    [SerializeField] private GameObject backSpike;
    [SerializeField] private GameObject footSpike;
	/// <summary>
	/// These are preallocated result buffers, and a cast fills at most their length. The floor
	/// buffer holds four hits so that several bubbles under the feet can all be hopped or spiked in
	/// one frame. The other probes only need to know whether anything was hit.
	/// </summary>
	RaycastHit2D[] hitFloorResults = new RaycastHit2D[4];
	RaycastHit2D[] hitCeilResults = new RaycastHit2D[1];
	RaycastHit2D[] hitPushResults = new RaycastHit2D[1];
	RaycastHit2D[] hitWallResults = new RaycastHit2D[1];

	/// <summary>
	/// HitBubbleShot sets this together with isCapturedBubble, and Released and Breaked clear both,
	/// so it is non-null exactly while the player is held.
	/// </summary>
	private BubbleBase CapturedBubble = null;

	[SerializeField] GameObject playerNameCursor;
	[SerializeField] SpriteRenderer playerNameSpriteRenderor;
	private bool isGround = false;
	private bool isGroundBubble = false;
	private bool isGroundBubbleSpike = false;

	private bool isCeil = false;
	private bool isVJump = false;
	private bool isLJump = false;
	private bool isRJump = false;
	/// <summary>
	/// This persists across frames so that Move stays in the bubble-bounce branch until the hop's
	/// downward speed reaches the hop's launch speed.
	/// </summary>
	public bool isBubbleJumpLow = false;
	private bool isDash = false;
	private bool isCrouch = false;
	private bool isInvisible = false;
	private bool isCapturedBubble = false;
	/// <summary>
	/// After a hit that lands while IsInvisible is true, Dead ignores further hits for this many
	/// seconds.
	/// </summary>
	const float hitWaitTime = 0.5f;
	private float hitWaitTimer = 0.0f;
	/// <summary>
	/// Remaining duration of an active skill. While it is above zero, ActSkill does not read the
	/// skill key; it keeps the skill running instead.
	/// </summary>
	private float skillTImer = 0.0f;
	private bool isInvicibleMode;
	private bool isDead;
	private bool isClearWait;

	/// <summary>
	/// Normal flow is IDLE, then START (via SetStart), then BUBBLE_BREAK_WAIT, then ACT. After a
	/// hit the path is RESTART_INIT, RESTART_DROP, RESTART and back to BUBBLE_BREAK_WAIT, or else
	/// DEAD_INIT and DEAD. Clearing goes through STAGE_CLEAR_WAIT to STAGE_CLEAR_WAIT_ROTATE, or
	/// through AREA_CLEAR_INIT and AREA_CLEAR_DROP to AREA_CLEAR.
	/// </summary>
	enum STATE
	{
		IDLE = 0,
		START,
		BUBBLE_BREAK_WAIT,
		ACT,
		RESTART_INIT,
		RESTART_DROP,
		RESTART,
		STAGE_CLEAR_WAIT,
		STAGE_CLEAR_WAIT_ROTATE,
		AREA_CLEAR_INIT,
		AREA_CLEAR_DROP,
		AREA_CLEAR,
		DEAD_INIT,
        DEAD,
        NUM,
	}
	private STATE state = STATE.IDLE;
	/// <summary>
	/// One-shot guard, so the entry work of IDLE and STAGE_CLEAR_WAIT runs only on the first frame
	/// of each. SetStageClearWait and SetAreaClear clear it to re-arm the guard.
	/// </summary>
	private bool isIdle;
	private Vector3 stageCenter;
	/// <summary>
	/// fromMove holds the position where the clear move starts. tMove holds the seconds elapsed in
	/// it, and it also drives the orbit angle.
	/// </summary>
	private Vector3 fromMove;
	private float tMove;
	/// <summary>
	/// Grows from 0 to 1 during RESTART and is applied as the whole transform scale.
	/// </summary>
	private float restartScale;
	/// <summary>
	/// These hold the previous frame's wall contacts, so WallHitSECall plays its sound only on the
	/// frame a contact begins.
	/// </summary>
	private bool isWallLeft;
	private bool isWallRight;
	/// <summary>
	/// This is the crouch blend time, and Move also reuses it as the per-frame lerp factor for air
	/// steering while falling.
	/// </summary>
	const float crouchWait = 0.1f;
	private float crouchTimer;
	/// <summary>
	/// The collider scale that UpdateCrouchColi blends toward during a slow crouch change.
	/// </summary>
	private Vector3 targetScale = Vector3.one;
	/// <summary>
	/// Set when a hit spawns a rescue bubble around the player. It decides whether leaving that
	/// bubble through Released costs a life.
	/// </summary>
	private bool isResque;
	const float resqueVoiceWait = 2.0f;
	private float resqueVoiceWaitTimer;
	private float resqueTime = 5.0f;
	
	public PLAYER_CTRL GetPlayerCtrl()
	{
		return plCtrl;
	}

	public float GetShotWait()
	{
		return shotWait;
	}

	private void SetDeadWait()
	{
		deadTimer = deadWait;
	}
	
	/// <summary>
	/// Counts deadTimer down. While it is running and isInvicibleMode is off, the restitution
	/// motion is set every frame, and it is switched off on the frame the timer crosses zero. The
	/// timer is not decremented after that, so it stays slightly negative. For example, at 0.016 s
	/// per frame, 1.0 becomes about -0.008 after 63 frames, and from then on the method returns
	/// false.
	/// </summary>
	private bool UpdateDeadTimer()
	{
		
		if (deadTimer > 0.0f)
		{
			deadTimer -= Time.deltaTime;
			if (!IsInvisibleMode())
			{
				if (deadTimer <= 0.0f)
				{
					if (modelCtrl)
					{
						modelCtrl.SetMotionState_Restitution(false);
					}
					
				}
				else if (modelCtrl)
				{
					modelCtrl.SetMotionState_Restitution(true);
				}
			}
		}
		return (deadTimer >= 0.0f);
	}

	private bool IsInvisible()
	{
		// True for any of three sources: the mode toggled from outside, the dash or area-clear
		// flag, or the post-start window from deadTimer.
		return (isInvicibleMode || isInvisible || deadTimer > 0.0f);
	}
	public bool IsCapturedBubble()
	{
		return isCapturedBubble;
	}
	public float GetSkillTimer()
	{
		return skillTImer;
	}
	
	public void SetInvicibleMode(bool tf)
	{
		isInvicibleMode = tf;
		if (modelCtrl)
		{
			modelCtrl.SetMotionState_Immortal(tf);
		}
	}
	public bool IsInvisibleMode()
	{
		return isInvicibleMode;
	}
	public bool IsDead()
	{
		return isDead;
	}
	/// <summary>
	/// True only when isClearWait is set and the state is one of the two stage-clear states. The
	/// area-clear states do not count here.
	/// </summary>
	public bool IsClearWait()
	{
		if (isClearWait)
		{
			if (IsStageClearWait() || state == STATE.STAGE_CLEAR_WAIT_ROTATE || state == STATE.STAGE_CLEAR_WAIT)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsStageClearWait()
	{
		if (isClearWait)
		{
			if ( state == STATE.STAGE_CLEAR_WAIT_ROTATE || state == STATE.STAGE_CLEAR_WAIT)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Callers outside the listed idle and clear states are ignored, so calling this during play or
	/// restart has no effect.
	/// </summary>
	public void SetStart()
	{
		if ((state == STATE.IDLE )|| (state == STATE.STAGE_CLEAR_WAIT)|| (state == STATE.STAGE_CLEAR_WAIT_ROTATE) || (state == STATE.AREA_CLEAR) || (state == STATE.AREA_CLEAR_DROP))
		{
			state = STATE.START;
			isClearWait = false;
		}
	}
	
	/// <summary>
	/// Returns true when nothing more is needed (the player is dead or already waiting) or when it
	/// switched to STAGE_CLEAR_WAIT. A held player is released first and false is returned, so a
	/// later call can switch once the player is back in ACT.
	/// </summary>
	public bool SetStageClearWait()
	{
		

		if (IsDead() || IsStageClearWait())
		{
			return true;
		}
		if (state == STATE.ACT || state == STATE.AREA_CLEAR)
		{
			if (!isCapturedBubble)
			{
				isIdle = false;


				// The target is one unit further along z than the next stage centre.
				stageCenter = StageManager.Instance.GetNextCenterPos() + new Vector3(0, 0, 1);
				state = STATE.STAGE_CLEAR_WAIT;
				isClearWait = true;
				return true;
			}
			else
			{
				Released();
			}
		}
		return false;
	}

	/// <summary>
	/// Makes the body kinematic and zeroes both the physics velocity and the speeds that Move would
	/// otherwise reapply.
	/// </summary>
	public void FreezRb()
	{
		if (rb)
		{
			rb.isKinematic = true;
			rb.velocity = Vector2.zero;
		}
		speedX = 0;
		speedY = 0;
	}

	/// <summary>
	/// Only ACT can enter the area-clear sequence. Being dead or in a stage-clear wait returns true
	/// without any change.
	/// </summary>
	public bool SetAreaClear()
	{
		if (IsDead() || IsClearWait())
		{
			return true;
		}
		if (state == STATE.ACT)
		{
			isIdle = false;
			state = STATE.AREA_CLEAR_INIT;
			isClearWait = true;
			return true;
		}
		
		return false;
	}
	public bool IsAreaClear()
	{
		return (state == STATE.AREA_CLEAR || state == STATE.AREA_CLEAR_DROP || state == STATE.AREA_CLEAR_INIT);
	}
	/// <summary>
	/// True for states in which the player is settled: playing, dead, or waiting out a stage clear.
	/// </summary>
	public bool IsReady()
	{
		return (state == STATE.ACT || state == STATE.DEAD ||  state == STATE.STAGE_CLEAR_WAIT || state == STATE.STAGE_CLEAR_WAIT_ROTATE);
	}
	public bool IsAct()
	{
		return (state == STATE.ACT );
	}

    public void Init(Vector3 areaStartPos, Vector3 _startPos,  PLAYER_CTRL pl, bool _isLeft, bool isFirstStage)
	{
		startPos = _startPos;
		plCtrl = pl;

		// Physics stays off until InitAct turns it on when play begins.
		if (rb)
		{
			rb.simulated = false;
		}
		// Only the first stage places the player at the area start and shrinks the model to zero.
		// Later stages keep the current position and state.
		if (isFirstStage)
		{
			transform.localPosition = areaStartPos;
			state = STATE.IDLE;
			isIdle = false;
            mdlScale = 0.0f;
		}
		if (playerNameCursor)
		{
			var pos = playerNameCursor.transform.localPosition;
			// Each controller pushes its cursor back by 0.01 per index; for example, index 2 gets
			// +0.02. This keeps overlapping cursors at distinct depths.
			pos = new Vector3(pos.x, pos.y, pos.z + (int)plCtrl *0.01f);

			playerNameCursor.transform.localPosition = pos;
		}
		if (playerNameSpriteRenderor)
		{
			playerNameSpriteRenderor.sprite = playerNameSprites[(int)plCtrl];
			playerNameSpriteRenderor.enabled = true;
		}
		isLeft = _isLeft;
		param.ResetSpeedRate();
		InitActFlag();

		ResetSkillAct ();
		
		gameObject.SetActive(true);
		if (footSpike)
		{
			footSpike.SetActive(false);
		}

		// The model is rented once and reused by every later Init. OnDestroy returns it.
		if (modelCtrl == false)
		{
			modelCtrl = ModelManager.Instance.RentPlayer(GlobalData.Instance.GetPlayerModel(plCtrl), GlobalData.Instance.GetSkillKind(plCtrl)) as PlayerModelController;
		}
		if (modelCtrl)
		{
			modelCtrl.transform.parent = modelObjTransform;
			modelCtrl.transform.localPosition = Vector3.zero;
            // Applies mdlScale, which is 0 on the first stage, so the model starts hidden until
            // START grows it.
            modelCtrl.transform.localScale = Vector3.one * mdlScale;

        }
        if (playerNameCursor)
		{
			playerNameCursor.SetActive(GlobalData.Instance.saveData.param.playerCursor);
		}
	}

	/// <summary>
	/// Resets every movement and capture flag to a grounded, free, standing player with no speed
	/// and no skill time.
	/// </summary>
	void InitActFlag()
	{
		isGround = true;
		isGroundBubble = false;
		isGroundBubbleSpike = false;
		isCeil = false;
		isVJump = false;
		isLJump = false;
		isRJump = false;
		isBubbleJumpLow = false;
		isDash = false;
		isCrouch = false;
		isCapturedBubble = false;
		isResque = false;
		pushBubbleCollObj.SetActive(true);
		bubbleHitObj.SetActive(true);
		isDead = false;
		skillTImer = 0;
		speedX = 0;
		speedY = 0;
	}

	/// <summary>
	/// Hides the name display and hands the rented model back.
	/// </summary>
	void OnDestroy()
	{
		if (playerNameCursor)
		{
			playerNameCursor.SetActive(false);
		}
		if (playerNameSpriteRenderor)
		{
			playerNameSpriteRenderor.enabled = false;
		}
		if (modelCtrl)
		{
			modelCtrl.Return();
		}
	}

	// Use this for initialization
	void Start()
	{
		// AddTo ties the subscription to this GameObject, so UpdateProc stops when the object is
		// destroyed.
		this.UpdateAsObservable()
			.Subscribe(_ =>
				{
					UpdateProc();
				}
			)
			.AddTo(this.gameObject);
	}
	/// <summary>
	/// Grows the model by 1 per second. The 0.5 floor means a scale of 0 jumps to 0.5 on the first
	/// call and reaches 1 about half a second later, which is when the method returns true.
	/// </summary>
	bool AddMdlScale()
	{
		mdlScale += 1 * Time.deltaTime;
		if (mdlScale >= 1)
		{
			mdlScale = 1;
		}
		if (mdlScale < 0.5f)
		{
			mdlScale = 0.5f;
		}
		modelCtrl.transform.localScale = Vector3.one * mdlScale;
		return mdlScale >= 1.0f;
	}
	/// <summary>
	/// Shrinks the model by 1 per second down to the 0.5 floor, and returns true once that floor is
	/// reached.
	/// </summary>
	bool SubMdlScale()
	{
		mdlScale -= 1 * Time.deltaTime;
		if (mdlScale >= 1)
		{
			mdlScale = 1;
		}
		if (mdlScale < 0.5f)
		{
			mdlScale = 0.5f;
		}
		modelCtrl.transform.localScale = Vector3.one * mdlScale;
		return mdlScale <= 0.5f;
	}


	/// <summary>
	/// Starts or resumes play: turns on the body, hit and bubble colliders and the spikes, resets
	/// flags, motion and skill, opens the dead-wait window, and enables dynamic physics with zero
	/// velocity.
	/// </summary>
	void InitAct ()
	{
		coll2dTransform.gameObject.SetActive(true);
		hitCollObj.SetActive(true); 
		bubbleHitObj.SetActive(true);
		pushBubbleCollObj.SetActive(false);
        spikes.gameObject.SetActive(true);

		InitActFlag();
		InitMotionParam();
		ResetSkillAct();
		isInvisible = false;
		SetDeadWait();
		if (rb)
		{
			rb.simulated = true;
			rb.velocity = Vector2.zero;
			rb.isKinematic = false;
		}
		if (playerNameCursor)
		{
			playerNameCursor.SetActive(GlobalData.Instance.saveData.param.playerCursor);
		}
	}
	void UpdateProc()
	{
		// Every state below uses modelCtrl, so nothing runs until Init has rented a model.
		if (modelCtrl == false || this == null)
		{
			return;
		}
		switch (state)
		{
			// On the first idle frame, plays the transport motion, stops physics and hides the
			// body collider. Later frames do nothing until SetStart.
			case STATE.IDLE:
			{
				if (isIdle == false)
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TRANSPORT);

					if (rb)
					{
						rb.simulated = false;
						rb.isKinematic = true;
					}
					coll2dTransform.gameObject.SetActive(false);
					isIdle = true;
				}
				break;
			}
			// On the first frame it records the start point. Each frame the model shrinks, the
			// move waits while a motion is pending, and then the player lerps with smoothstep over
			// one second to the stage centre, plus an orbit offset for controllers above 0.
			case STATE.STAGE_CLEAR_WAIT:
			{

				if (isIdle == false)
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TRANSPORT);

					if (rb)
					{
						rb.simulated = false;
						rb.velocity = Vector2.zero;
						rb.isKinematic = true;
					}
					isIdle = true;
					fromMove = transform.localPosition;
					tMove = 0;
				}
				SubMdlScale();

				if (modelCtrl.IsMotionWait())
				{
					break;
				}
				tMove += Time.deltaTime;
				var to = stageCenter;

				if (GlobalData.Instance.GetPlayerNum() > 1 &&(int)plCtrl > 0)
				{
					// Spreads controllers 1 through n-1 evenly around the centre and spins them at
					// 3 rad/s. With three players, controller 1 starts at π and controller 2 at
					// 2π. The radius swings 5 ± 1.5 for more than two players, or 5 ± 0.75
					// otherwise.
					float rad = (float)(int)plCtrl * Mathf.PI * 2.0f / (GlobalData.Instance.GetPlayerNum()-1) + tMove * 3.0f;
					float length = 5.0f + Mathf.Cos(tMove * 5.6f) * (GlobalData.Instance.GetPlayerNum() > 2 ? 1.5f : 0.75f);
					to += new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0) * length;
				}
				// The orbit uses the unclamped time, but the lerp factor is clamped to 1, so the
				// final frame lands exactly on the orbit point.
				tMove = Mathf.Min(tMove, 1.0f);
				transform.localPosition = Vector3.Lerp(fromMove, to, Mathf.SmoothStep(0.0f, 1.0f, tMove));
				if (tMove >= 1.0f)
				{
					state = STATE.STAGE_CLEAR_WAIT_ROTATE;
				}
				break;
			}
			// tMove keeps rising from about 1, so the orbit continues smoothly from where the move
			// ended. Controller 0, or a lone player, stays where it arrived.
			case STATE.STAGE_CLEAR_WAIT_ROTATE:
			{
				tMove += Time.deltaTime;
				if (GlobalData.Instance.GetPlayerNum() > 1 && (int)plCtrl > 0)
				{
					float rad = (float)(int)plCtrl * Mathf.PI * 2.0f / (GlobalData.Instance.GetPlayerNum() - 1) + tMove * 3.0f;
					float length = 5.0f + Mathf.Cos(tMove * 5.6f)*(GlobalData.Instance.GetPlayerNum() >2 ?1.5f : 0.75f);
					transform.localPosition = stageCenter + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0) * length;
				}


				break;
			}
			// Walks toward startPos at twice walk speed while the model grows. It arrives once the
			// scale is 1 and the distance is within √2 of one frame's step; for example, a step of
			// 0.1 snaps at a distance under about 0.141.
			case STATE.START:
			{
				if (modelCtrl.IsMotionWait() )
				{
					break;
				}
				float speed = param.GetWalkSpeed() * 2 * Time.deltaTime;
				transform.localPosition += (startPos-transform.localPosition).normalized * speed;
				if (AddMdlScale() && (transform.localPosition - startPos).sqrMagnitude <= (speed*speed* 2))
				{
					transform.localPosition = startPos;

					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
					// Stage 0 skips the join voice.
					if (StageManager.Instance.GetStageNo() != 0)
					{
						AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_ENTRY_JOIN, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
					}

					EffectManager.Instance.Play(EffectManager.EFFECT_ID._108_BUBBLEN_APPEAR, transform.position, EffectManager.PLAY_ID.PLAY_ID_1);

					state = STATE.BUBBLE_BREAK_WAIT;
				}
				break;
			}
			// Holds until the appear motion finishes, then starts play.
			case STATE.BUBBLE_BREAK_WAIT:
				
				if (modelCtrl.IsMotionWait())
				{
					break;
				}
				InitAct();
				state = STATE.ACT;
				break;

			case STATE.ACT:
				{
                    // While the stage is not ready, the whole play step is skipped, including the
                    // shot, dead and hit timers.
                    if(!StageManager.Instance.IsStageReady())
                    {
                        return;
                    }
					AttackTimerCount();
					
					UpdateDeadTimer();
					if (hitWaitTimer > 0.0f)
					{
						hitWaitTimer -= Time.deltaTime;
					}

					if (playerNameCursor)
					{
						playerNameCursor.SetActive(GlobalData.Instance.saveData.param.playerCursor);
					}

					// The probes run before ActSkill and Move so that both act on this frame's
					// contacts. ActSkill runs before Move so that a dash started this frame
					// already changes the movement.
					if (!isCapturedBubble)
					{
						pushBubbleCollObj.SetActive(true);
						isGround = IsGround();
						isGroundBubble = IsGroundBubble();
						isCeil = IsCeil();
						
						ActSkill();
						Act();
					}
					else
					{
						// While held, the player stays pinned to the origin of the bubble's
						// captured transform, which it was parented to in HitBubbleShot.
						transform.localPosition = Vector3.zero;
						transform.localScale = Vector3.one;
						transform.localRotation = Quaternion.identity;
						// The help voice plays at once, because ResqueBubbleCreate zeroes the
						// timer, and then repeats every 2 seconds.
						if (isResque)
						{
							resqueVoiceWaitTimer -= Time.deltaTime;
							if (resqueVoiceWaitTimer <= 0)
							{
								AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_HELP, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
								resqueVoiceWaitTimer = resqueVoiceWait;
							}
						}
					}
					break;
				}
			// Turns off every collider so the player falls through the stage, and pops it upward
			// at the low bubble-jump speed.
			case STATE.RESTART_INIT:
				{

					coll2dTransform.gameObject.SetActive(false);
					hitCollObj.SetActive(false);
					bubbleHitObj.SetActive(false);
					pushBubbleCollObj.SetActive(false);
                    spikes.gameObject.SetActive(false);

                    if (rb)
					{
						rb.simulated = true;
						speedY = param.GetBubbleJumpLowSpeedY();
						rb.velocity = new Vector2(0, speedY);
					}
					if (playerNameCursor)
					{
						playerNameCursor.SetActive(false);
					}
					state = STATE.RESTART_DROP;
					break;
				}
			// Applies gravity by hand. While the player is still rising it moves back in z and
			// grows by 1% per frame up to 1.2; for example, starting from 1, it hits the cap after
			// about 19 frames.
			case STATE.RESTART_DROP:
				{
					speedY -= param.GetJumpGravity() * Time.deltaTime;
					rb.velocity = new Vector2(0,speedY);
					
					if (speedY > 0)
					{
						var scaleZ =  transform.localScale.z;
						scaleZ *= 1.01f;
						if (scaleZ > 0.2f+1.0f)
						{
							scaleZ = 0.2f+1.0f;
						}
						var posZ = transform.localPosition.z - param.GetWalkSpeed() * Time.deltaTime;
						transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, posZ);
						transform.localScale = Vector3.one * scaleZ;
					}
					if (modelCtrl.IsMotionWait())
					{
						break;
					}

					// Once the player is 2 units below the stage bottom, it is flattened back to z
					// 0, shrunk to 0 and handed to RESTART.
					if (transform.position.y < StageManager.Instance.GetStageBottom() - 2.0f)
					{
						coll2dTransform.gameObject.SetActive(false);
						hitCollObj.SetActive(false);
						bubbleHitObj.SetActive(false);
						pushBubbleCollObj.SetActive(false);
                        spikes.gameObject.SetActive(false);

                        if (rb)
						{
							rb.velocity = Vector2.zero;
						}
						modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.TRANSPORT_DEATH);

						transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,0);
						restartScale = 0.0f;
						transform.localScale = Vector3.one * restartScale;
						state = STATE.RESTART;
					}
					break;
				}
			// Grows back at 1 per second. After reaching full size and once the motion is free, it
			// teleports to startPos and appears.
			case STATE.RESTART:
				{
					restartScale += 1 * Time.deltaTime;
					if (restartScale > 1.0f)
					{

						restartScale = 1.0f;

						if (modelCtrl.IsMotionWait() == false)
						{
							transform.localPosition = startPos;
							modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);

							AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_ENTRY_JOIN, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
							state = STATE.BUBBLE_BREAK_WAIT;
						}
					}
					transform.localScale = Vector3.one * restartScale;
					break;
				}
			// Keeps only the body collider, so the player can land but cannot be hit or push
			// bubbles. isInvisible also widens the ground mask in IsGround.
			case STATE.AREA_CLEAR_INIT:
				{
					
					coll2dTransform.gameObject.SetActive(true);
					hitCollObj.SetActive(false);
					bubbleHitObj.SetActive(false);
					pushBubbleCollObj.SetActive(false);
                    spikes.gameObject.SetActive(false);

                    isInvisible = true;
					state = STATE.AREA_CLEAR_DROP;
					break;
				}
			// Falls under manual gravity until IsGround reports a landing, then plays the joy
			// motion facing front and waits in AREA_CLEAR.
			case STATE.AREA_CLEAR_DROP:
			{
				speedY -= param.GetJumpGravity() * Time.deltaTime;
				rb.velocity = new Vector2(0,speedY);
				SetMotionParam();
				
				if (IsGround())
				{
					AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_CLEAR, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JOY);
					modelCtrl.SetMotionState_Face(ModelController.FACE.FRONT);
					state = STATE.AREA_CLEAR;
				}
				break;
			}
			// Waits for the death motion to play out before removing colliders.
			case STATE.DEAD_INIT:
			{
				if (modelCtrl.IsMotionWait())
				{
					break;
				}
				coll2dTransform.gameObject.SetActive(false);
				hitCollObj.SetActive(false);
				bubbleHitObj.SetActive(false);
				pushBubbleCollObj.SetActive(false);
                spikes.gameObject.SetActive(false);

                if (rb)
                {
                    rb.simulated = true;
                    rb.velocity = Vector2.zero;
                }

                state = STATE.DEAD;
				break;
			}
			// isDead is raised only after the motion finishes, which is what SetResurrection and
			// Resurrection test. The body is held still on ground and sinks at a fixed speed in
			// the air.
			case STATE.DEAD:
			{
				if (!modelCtrl.IsMotionWait())
				{
					if (isDead == false)
					{
						isDead = true;
					}
				}
				if (rb)
				{
					rb.velocity = IsGround() ? Vector2.zero : new Vector2(0,-param.GetJumpGravity());
				}

				break;
			}
			// Stays here until SetStart moves the player on.
			case STATE.AREA_CLEAR:
			{
				break;
			}
		}
		return;
	}

	/// <summary>
	/// Acts only on a dead player. isForce skips paying a life. It starts directly in RESTART_DROP
	/// with a fresh upward pop and a full-size model, bypassing RESTART_INIT.
	/// </summary>
	public bool SetResurrection(bool isForce = false)
	{
		if (isDead)
		{
			if (isForce || PlayerManager.Instance.SubLife())
			{

				coll2dTransform.gameObject.SetActive(false);
				hitCollObj.SetActive(false);
                spikes.gameObject.SetActive(false);

                if (rb)
				{
					rb.simulated = true;
					speedY = param.GetBubbleJumpLowSpeedY();
					rb.velocity = new Vector2(0, speedY);
				}
				mdlScale = 1.0f;
				modelCtrl.transform.localScale = Vector3.one*mdlScale;
				state = STATE.RESTART_DROP;
				isDead = false;

				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Movement is applied before shooting, so ShotCreate uses the facing set this frame.
	/// </summary>
	void Act()
	{
		Move();
		Shot();
	}

	void FixedUpdate()
	{
        if(state != STATE.ACT)
        {
            return;
        }
        if (!StageManager.Instance.IsGameState())
        {
            return;
        }
        if (rb)
		{
			// Only during play in game state is the body position passed through AdjustStagePos
			// each physics step.
			rb.position = StageManager.Instance.AdjustStagePos(rb.position);
		}
	}

	/// <summary>
	/// While the skill timer runs, DASH is reasserted each frame and ResetSkillAct runs when the
	/// timer expires. Otherwise the skill trigger starts STOP_WIND or DASH for one charge. The
	/// other skill kinds read the same trigger in Shot.
	/// </summary>
	void ActSkill ()
    {
        var kind = GlobalData.Instance.GetSkillKind(plCtrl);
        if (skillTImer >0)
		{
			skillTImer -= Time.deltaTime;
			if (skillTImer > 0)
			{
				switch (kind)
				{
				case SKILL_KIND.DASH:
					SetDash(true);
					break;
				}
			}
			else
			{
				ResetSkillAct();
			}
		}
		else
		{
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.SKILL, plCtrl))
			{
				switch (kind)
				{
				case SKILL_KIND.STOP_WIND:
					// When SubSkillNum reports no charge, only the "SE500" sound plays.
					if (PlayerManager.Instance.SubSkillNum(plCtrl))
                    {
                        AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_SKILL_WIND, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
                        EffectManager.Instance.Play(EffectManager.EFFECT_ID._036_SKILL_WIND, EffectManager.PLAY_ID.PLAY_ID_1, transform.position, Vector3.zero, Vector3.one);
						StageManager.Instance.SetWindStop(plCtrl , true);
						skillTImer = GlobalData.Instance.GetSkillInfo(plCtrl).time;
					}
					else
					{
						AudioManager.Instance.PlaySE("SE500", transform.position.x);
					}
					break;
				case SKILL_KIND.DASH:
					if (PlayerManager.Instance.SubSkillNum(plCtrl))
                    {
                        AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_SKILL_DASH, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
                        skillTImer = GlobalData.Instance.GetSkillInfo(plCtrl).time;
                        SetDash(true);
					}
					else
					{
						AudioManager.Instance.PlaySE("SE500", transform.position.x);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Always clears this controller's wind stop and speed rate, and ends a dash only if one is
	/// active.
	/// </summary>
	void ResetSkillAct ()
	{
		param.speedUpRate = 1;
		if (isDash)
		{
			SetDash(false);
		}
		StageManager.Instance.SetWindStop(plCtrl, false);
		skillTImer = 0;
	}
	/// <summary>
	/// Entering dash sets isInvisible, disables pushing and applies the skill's size as the speed
	/// rate. Leaving dash restores all three and re-enables the hit collider. Repeated calls with
	/// the same value do nothing.
	/// </summary>
	void SetDash(bool tf)
	{
		if (tf)
		{
			if (isDash == false)
			{
				isDash = true;
				isInvisible = true;
				pushBubbleCollObj.SetActive(false);
				param.speedUpRate = GlobalData.Instance.GetSkillInfo(plCtrl).size;

				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DASH);
			}
		}
		else
		{
			if (isDash)
			{
				isDash = false;
				isInvisible = false;
				hitCollObj.SetActive(true);
				pushBubbleCollObj.SetActive(true);
				param.speedUpRate = 1;

				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
			}
		}
	}

	/// <summary>
	/// Checks for contacts whose normals point roughly up (45 to 135 degrees) on the masked layers.
	/// blockOnly drops layer 20, and IsInvisible adds layer 29. A touch counts only when the player
	/// is not jumping or is not rising faster than 0.1, so the frames just after take-off do not
	/// count as a landing.
	/// </summary>
	bool IsGround(bool blockOnly = false)
	{
		if (rb)
		{
			if (IsInvisible())
			{
				filter2d.layerMask = blockOnly?(1 << 29| 1 << 30):(1 << 29| 1 << 30 | 1 << 20);
			}
			else
			{
				filter2d.layerMask = blockOnly ? (1 << 30) : (1 << 30 | 1 << 20);
			}
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = true;
			filter2d.SetNormalAngle(45,135);
			var ret = rb.IsTouching(filter2d);
			return (rb.velocity.y <= 0.1f || IsJump() == false) && ret;
		}
		return false;
	}

	/// <summary>
	/// Casts 0.1 down onto layer 11. With DOWN held, it offers a spike to each bubble hit; then it
	/// hops every hit body that is not this player's own. It returns true if any such body was hit,
	/// and isGroundBubbleSpike is reset on every call.
	/// </summary>
	bool IsGroundBubble()
	{
		bool ret = false;
		isGroundBubbleSpike = false;
		if (rb)
		{
			filter2d.layerMask = (1 << 11);
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = true;
			filter2d.SetNormalAngle(45, 135);
			int hitCnt = rb.Cast(Vector2.down, filter2d, hitFloorResults, 0.1f);
			if (hitCnt > 0)
			{
				if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, plCtrl))
				{
					for (var i = 0; i < hitCnt; i++)
					{
						if (hitFloorResults[i].rigidbody)
						{
							var hitBubble = hitFloorResults[i].rigidbody.gameObject.GetComponent<IHitBubblePlayer>();
							if (hitBubble != null)
							{
								if (hitBubble.Spike(hitFloorResults[i].rigidbody.transform.position - transform.position))
								{
									isGroundBubbleSpike = true;
								}
							}
						}
					}
				}
				for (var i = 0; i < hitCnt; i++)
				{
					if (hitFloorResults[i].rigidbody && hitFloorResults[i].rigidbody != rb)
					{
						var hitBubble = hitFloorResults[i].rigidbody.gameObject.GetComponent<IHitBubblePlayer>();
						if (hitBubble != null)
						{
							hitBubble.Hop();
						}
						ret = true;
					}
				}
				return ret;
			}
		}
		return ret;
	}
	/// <summary>
	/// Casts 0.1 upward for surfaces whose normals face down (240 to 300 degrees). IsInvisible adds
	/// layer 29 to the mask.
	/// </summary>
	bool IsCeil()
	{
		if (rb)
		{
			if (IsInvisible())
			{
				filter2d.layerMask = (1 << 29 | 1 << 31);
			}
			else
			{
				filter2d.layerMask = (1 << 31);
			}
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = true;
			filter2d.SetNormalAngle(240, 300);
			int hitCnt = rb.Cast(Vector2.up, filter2d, hitCeilResults, 0.1f);
			return hitCnt > 0;
		}
		return false;
	}

	/// <summary>
	/// Tests only the facing side and mirrors the result into the pushing motion state.
	/// </summary>
	bool IsPush()
	{
		if (isLeft)
		{
			if (IsPushLeft())
			{
				modelCtrl.SetMotionState_Pushing(true);
				return true;
			}
		}
		else
		{
			if (IsPushRight())
			{
				modelCtrl.SetMotionState_Pushing(true);
				return true;
			}
		}
		modelCtrl.SetMotionState_Pushing(false);
		return false;
	}
	/// <summary>
	/// Casts one unit right for surfaces facing left (normals from 135 to 225 degrees) on layers 11
	/// and 13.
	/// </summary>
	bool IsPushRight()
	{
		if (rb)
		{
			filter2d.layerMask = (1 << 11 | 1 << 13);
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = true;
			filter2d.minNormalAngle = 135;
			filter2d.maxNormalAngle = 225;
			int hitCnt = rb.Cast(Vector2.right, filter2d, hitPushResults, 1);
			if (hitCnt > 0)
			{
				return true;
			}
			return hitCnt > 0;
		}
		return false;
	}
	bool IsPushLeft()
	{
		if (rb)
		{
			filter2d.layerMask = (1 << 11 | 1 << 13);
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = false;
			filter2d.useNormalAngle = true;
			filter2d.minNormalAngle = -45;
			filter2d.maxNormalAngle = 45;
			int hitCnt = rb.Cast(Vector2.left, filter2d, hitPushResults, 1);
			if (hitCnt > 0)
			{
				return true;
			}
			return hitCnt > 0;
		}
		return false;
	}
	/// <summary>
	/// Plays "SE146" only on the frame a wall contact begins on either side, then stores this
	/// frame's contacts.
	/// </summary>
	void WallHitSECall()
	{
		var wallLeft = IsWallLeft();
		var wallRight = IsWallRight();
		if ( (wallLeft && isWallLeft != wallLeft) ||
			(wallRight &&isWallRight != wallRight))
		{
			AudioManager.Instance.PlaySE("SE146", transform.position.x);
		}
		isWallLeft = wallLeft;
		isWallRight = wallRight;
	}
	
	/// <summary>
	/// Casts half a unit right for normals from 95 to 265 degrees. IsInvisible adds layer 29.
	/// </summary>
	bool IsWallRight()
	{
		if (rb)
		{
			if (IsInvisible())
			{
				filter2d.layerMask = (1 << 29 | 1 << 30);
			}
			else
			{
				filter2d.layerMask = (1 << 30);
			}
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = true;
			filter2d.minNormalAngle = 95;
			filter2d.maxNormalAngle = 265;
			int hitCnt = rb.Cast(Vector2.right, filter2d, hitWallResults, 0.5f);
			if (hitCnt > 0)
			{
				return true;
			}
			return hitCnt > 0;
		}
		return false;
	}
	bool IsWallLeft()
	{
		if (rb)
		{
			if (IsInvisible())
			{
				filter2d.layerMask = (1 << 29 | 1 << 30);
			}
			else
			{
				filter2d.layerMask = (1 << 30);
			}
			filter2d.useLayerMask = true;
			filter2d.useNormalAngle = false;
			filter2d.useNormalAngle = true;
			filter2d.minNormalAngle = -85;
			filter2d.maxNormalAngle = 85;
			int hitCnt = rb.Cast(Vector2.left, filter2d, hitWallResults, 0.5f);
			if (hitCnt > 0)
			{
				return true;
			}
			return hitCnt > 0;
		}
		return false;
	}

	bool IsJump()
	{
		return isVJump || isLJump || isRJump;
	}
	/// <summary>
	/// True when airborne without a jump flag, for example after walking off an edge.
	/// </summary>
	bool IsFall()
	{
		return (IsJump() == false && isGround == false);
	}
	/// <summary>
	/// Reapplies the current facing to the spikes and the model.
	/// </summary>
	void SetLeft()
	{
		SetLeft(isLeft);
	}
	/// <summary>
	/// Returns true only when the facing actually changed. Move uses that to cancel a dash on
	/// turning.
	/// </summary>
	bool SetLeft(bool tf)
	{
		var ret = isLeft != tf;
		isLeft = tf;
		if (spikes)
		{
			spikes.localRotation = Quaternion.Euler(0, tf ? 180 : 0, 0);
		}
		modelCtrl.SetMotionState_Face(isLeft?ModelController.FACE.LEFT: ModelController.FACE.RIGHT);
		return ret;
	}

	/// <summary>
	/// fast snaps the collider to half or full height at once. Otherwise the collider blends toward
	/// that height over crouchWait seconds in UpdateCrouchColi.
	/// </summary>
	void SetCrouch (bool tf, bool fast)
	{
		isCrouch = tf;
		modelCtrl.SetMotionState_Squat(tf);
		if (fast)
		{
			coll2dTransform.localScale = tf ? new Vector3(1, 0.5f, 1) : Vector3.one;
			crouchTimer = 0;
		}
		else
		{
			targetScale = tf ? new Vector3(1, 0.5f, 1) : Vector3.one;
			crouchTimer = crouchWait;
		}
	}

	/// <summary>
	/// Each frame blends the current scale toward the target by p = 1 - timer/crouchWait. With a
	/// wait of 0.1 and 0.02 s frames, p is 0.2 and then 0.4 on an already-blended scale, and it
	/// reaches 1 exactly when the timer hits 0.
	/// </summary>
	void UpdateCrouchColi ()
	{
		if (crouchTimer > 0)
		{
			crouchTimer -= Time.deltaTime;
			if (crouchTimer < 0)
			{
				crouchTimer = 0;
			}
			var p = 1 - crouchTimer / crouchWait;
			coll2dTransform.localScale = coll2dTransform.localScale * (1 - p) + targetScale * p;
		}
	}

	/// <summary>
	/// The branches run in this order: ceiling crouch handling, then the bubble bounce, grounded or
	/// dashing, or falling, and then jump air control. The resulting speeds are written to the body
	/// once at the end.
	/// </summary>
	void Move ()
	{
		UpdateCrouchColi();
		// With the floor and the ceiling both touching, the player is forced into an instant
		// crouch.
		if (isGround && isCeil)
		{
			SetCrouch(true,true);
		}
		else if (isCrouch && isCeil ==false)
		{
			// The player stands up when airborne or when DOWN is released. The ceiling is
			// re-probed, and if it still blocks on the ground the crouch is restored at once.
			if (isGround== false || InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, plCtrl)==false)
			{

				SetCrouch(false,false);
				isCeil = IsCeil();

				if (isGround && isCeil)
				{
					SetCrouch(true,true);
				}
			}
		}
		// The bubble bounce applies when not dashing and not under a ceiling, and either the
		// player stands on a bubble while not rising or a low hop is in progress. Holding JUMP
		// gives a full jump. Otherwise the player auto-hops low unless a spike was accepted.
		if (isDash == false && isCeil == false && ((isGroundBubble && speedY <= 0) || isBubbleJumpLow ))
		{
			// The jump flags are cleared only on the first bubble contact, not during an ongoing
			// low hop.
			if (isBubbleJumpLow == false)
			{
				isVJump = false;
				isRJump = false;
				isLJump = false;
			}

			speedX = 0;

			

			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.JUMP, plCtrl))
			{
				isBubbleJumpLow = false;
				speedY = param.GetJumpSpeedY(1.0f);
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JUMP);

				if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl) ||
					InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, plCtrl))
				{
					SetLeft(false);
					isRJump = true;
				}
				else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl) ||
						 InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, plCtrl))
				{
					SetLeft(true);
					isLJump = true;
				}
				else
				{
					SetLeft();
					isVJump = true;
				}
			}
			else
			{
				if (isGroundBubble && isGroundBubbleSpike == false)
				{
					isBubbleJumpLow = true;
					speedY = param.GetBubbleJumpLowSpeedY();
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JUMP_BUBBLE);

					if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl) ||
						InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, plCtrl))
					{
						SetLeft(false);
						isRJump = true;
					}
					else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl) ||
							 InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, plCtrl))
					{
						SetLeft(true);
						isLJump = true;
					}
					else
					{
						SetLeft();
						isVJump = true;
					}
				}
			}
		}
		else if ((isGround && speedY <= 0) || isDash)
		{
			isVJump = false;
			isRJump = false;
			isLJump = false;
			isBubbleJumpLow = false;
			speedY = 0;

			if (isCeil == false && InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.JUMP, plCtrl))
			{
				SetCrouch(false,false);
				SetDash (false);
				speedY = param.GetJumpSpeedY(1.0f);
				modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.JUMP);

				if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl) ||
					InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, plCtrl))
				{
					SetLeft(false);
					isRJump = true;
				}
				else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl) ||
						 InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, plCtrl))
				{
					SetLeft(true);
					isLJump = true;
				}
				else
				{
					SetLeft();
					isVJump = true;
				}
			}
			else
			{
				if (isGround && speedY <= 0 && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, plCtrl))
				{
					SetCrouch(true,true);
				}
				// On the frame a direction is first pressed, the player only turns and stays
				// still. Walking starts on the following held frames, at crouch speed while
				// crouched.
				if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.RIGHT, plCtrl))
				{
					if (SetLeft(false))
					{
						SetDash(false);
					}
					speedX = 0f;
				}
				else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl))
				{
					if (SetLeft(false))
					{
						SetDash(false);
					}
					speedX = (isCrouch) ? param.GetCrouchWalkSpeed() : param.GetWalkSpeed();
				}
				else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.LEFT, plCtrl))
				{
					if (SetLeft(true))
					{
						SetDash(false);
					}
					speedX = 0f;
				}
				else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl))
				{
					if (SetLeft(true))
					{
						SetDash(false);
					}
					speedX = (isCrouch) ? -param.GetCrouchWalkSpeed() : -param.GetWalkSpeed();
				}
				else
				{
					speedX = 0f;
				}
				// A dash overrides input: the player runs forward at walk speed with no vertical
				// speed and stands up.
				if (isDash)
				{
					SetCrouch(false,false);
					SetLeft();
					speedX = (isLeft) ? -param.GetWalkSpeed() : param.GetWalkSpeed();
					speedY = 0;
				}
			}
		}
		else if (IsFall ())
		{
			isBubbleJumpLow = false;

			speedY -= param.GetJumpGravity() * Time.deltaTime;
			var lim = param.GetJumpSpeedY(1.0f);
			if (speedY < -lim)
			{
				speedY = -lim;
			}

			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl))
			{
				if (SetLeft(false))
				{
					SetDash(false);
				}
				speedX = Mathf.Lerp(speedX, param.GetFallWalkSpeed(), crouchWait);
			}
			else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl))
			{
				if (SetLeft(true))
				{
					SetDash(false);
				}
				speedX = Mathf.Lerp(speedX, -param.GetFallWalkSpeed(), crouchWait);
			}
			else
			{
				speedX = 0f;
			}
			if (isDash)
			{
				SetCrouch(false,false);
				SetLeft();
				speedX = (isLeft) ? -param.GetWalkSpeed() : param.GetWalkSpeed();
				speedY = 0;
			}
		}
		// Air control. Pressing the side opposite the current jump flags switches the flags and
		// zeroes speedX for that frame; the full jump speedX applies from the next frame.
		if (IsJump())
		{
			if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, plCtrl))
			{
				if (SetLeft(false))
				{
					SetDash(false);
				}
				if (isRJump )
				{
					speedX = param.GetJumpSpeedX();
				}
				else
				{
					isRJump = true;
					isLJump = false;
					speedX = 0;

				}
			}
			else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, plCtrl))
			{
				if (SetLeft(true))
				{
					SetDash(false);
				}
				if (isLJump)
				{
					speedX = -param.GetJumpSpeedX();
				}
				else
				{
					isRJump = false;
					isLJump = true;
					speedX = 0;

				}
			}
			else
			{
				SetLeft();
				speedX = 0f;
			}
			// Hitting a ceiling cancels upward speed and plays "SE145" once, because speedY is
			// then no longer above 0.
			if (isCeil)
			{
				if (speedY > 0)
				{
					speedY = 0;
					AudioManager.Instance.PlaySE("SE145", transform.position.x);
				}
			}
			else if (isBubbleJumpLow == false && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.JUMP, plCtrl) == false && speedY > 0)
			{
				speedY -= param.GetJumpGravity() * Time.deltaTime*2;
			}

			speedY -= param.GetJumpGravity() * Time.deltaTime;
			var lim = param.GetJumpSpeedY(1.0f);
			if (speedY <= -lim)
			{
				speedY = -lim;
			}
			// The low hop ends once the player falls as fast as it launched, and normal falling
			// and landing rules take over.
			if (isBubbleJumpLow && speedY <= -param.GetBubbleJumpLowSpeedY())
			{
				isBubbleJumpLow = false;
			}
			
			if (isDash)
			{
				SetCrouch(false,false);
				SetLeft();
				speedX = (isLeft) ? -param.GetWalkSpeed() : param.GetWalkSpeed();
				speedY = 0;
			}
		}
		// Move ends by writing its speeds to the body and then the motion parameters, so the
		// animation state matches this frame's movement.
		rb.velocity = new Vector2(speedX,speedY);
		SetMotionParam();
	} 

	/// <summary>
	/// No shot is fired during the cooldown or while crouched. The shot trigger fires a normal
	/// bubble, and the skill trigger handles the three shot-type skills, each costing one charge.
	/// </summary>
	void Shot ()
	{
		if (IsShotWait())
		{
			return;
		}
        if (isCrouch)
        {
            return;
        }
        if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.SHOT, plCtrl))
		{

			ShotCreate(BUBBLE_KIND.NORMAL, BULLET_KIND.BUBBLE, false);

		}
		else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.SKILL, plCtrl))
		{
            switch (GlobalData.Instance.GetSkillKind(plCtrl))
            {
                case SKILL_KIND.LONG_SHOT:
                    if (PlayerManager.Instance.SubSkillNum(plCtrl))
                    {
                        AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_SKILL_LONG, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
                        ShotCreate(BUBBLE_KIND.NORMAL, BULLET_KIND.LONG, false, GlobalData.Instance.GetSkillInfo(plCtrl).size);
                    }
                    else
                    {
                        AudioManager.Instance.PlaySE("SE500", transform.position.x);
                    }
                    break;
                case SKILL_KIND.THUNDER:
                    if (PlayerManager.Instance.SubSkillNum(plCtrl))
                    {
                        AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_SKILL_THUNDER, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
                        ShotCreate(BUBBLE_KIND.THUNDER, BULLET_KIND.THUNDER, false);
                    }
                    else
                    {
                        AudioManager.Instance.PlaySE("SE500", transform.position.x);
                    }
                    break;
                case SKILL_KIND.BOMB:
                    {
                        if (PlayerManager.Instance.SubSkillNum(plCtrl))
                        {
                            AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_SKILL_BOMB, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
                            ShotCreate(BUBBLE_KIND.BOMB, BULLET_KIND.BOMB, false);
                        }
                        else
                        {
                            AudioManager.Instance.PlaySE("SE500", transform.position.x);
                        }
                        break;
                    }
            }
        }
    }

	/// <summary>
	/// When the pool returns no shot, nothing happens and no cooldown starts. The shot spawns 1.5
	/// units up plus 0.01 per controller index (1.53 for index 3), travels in the facing direction,
	/// and restarts the cooldown.
	/// </summary>
	void ShotCreate (BUBBLE_KIND kind, BULLET_KIND shotKind, bool isPierces = false,float range = 1.0f)
    {
		var shot = PlayerShotManager.Instance.ShotCreate();
		if (shot)
		{
			float posZ = (int)plCtrl * 0.01f;
			SetLeft();
			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ATTACK1);
			shot.Init(kind, hitCollObj, transform.position + Vector3.up * (1.5f+ posZ), isLeft ? Vector2.left : Vector2.right, shotKind);
			shot.SetRangeRate(range);
			shot.SetPierceS(isPierces);
			SetShotWait();
		}
	}
	
	/// <summary>
	/// Hits count only in ACT. While IsInvisible is true, a hit only plays its effect and sound, at
	/// most once every 0.5 seconds. Otherwise the skill is reset and physics stops; the last living
	/// player pays a life or dies, while with others alive the player is sealed in a rescue bubble.
	/// </summary>
	void Dead(DEATH_KIND deathKind)
	{
		if (state != STATE.ACT)
		{
			return;
		}
		if (IsInvisible())
		{
			if (hitWaitTimer > 0)
			{
				return;
			}
			hitWaitTimer = hitWaitTime;
			switch (deathKind)
			{
				case DEATH_KIND.NORMAL:
				default:
				{
			        EffectManager.Instance.Play(EffectManager.EFFECT_ID._010_HIT, EffectManager.PLAY_ID.PLAY_ID_1, transform.position + Vector3.up * 2, Vector3.zero, Vector3.one);
					AudioManager.Instance.PlaySE("SE31", transform.position.x);
					break;
				}
				case DEATH_KIND.THUNDER:
				{
                    EffectManager.Instance.Play(EffectManager.EFFECT_ID._004_THUNDER_DAMAGE, EffectManager.PLAY_ID.PLAY_ID_1, transform.position + Vector3.up * 2, Vector3.zero, Vector3.one);
					AudioManager.Instance.PlaySE("SE157", transform.position.x);
					break;
				}
			}
			
			return;
		}
		ResetSkillAct();
		
		var resqued = false;
		// With one or fewer players alive, no rescue bubble is made, and the outcome depends only
		// on SubLife.
		if (PlayerManager.Instance.GetPlayerLiveNum() <= 1)
		{
			if (PlayerManager.Instance.SubLife())
			{
				state = STATE.RESTART_INIT;
			}
			else
			{
				state = STATE.DEAD_INIT;
			}
		}
		else
		{
			ResqueBubbleCreate();
			resqued = true;
		}
		AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_DAMAGE, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
		
		
		switch (deathKind)
		{
			case DEATH_KIND.NORMAL:
			default:
			{
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._010_HIT, EffectManager.PLAY_ID.PLAY_ID_1,  transform.position + Vector3.up, Vector3.zero,Vector3.one);
				AudioManager.Instance.PlaySE("SE31", transform.position.x);
				// A rescued player skips the death motion, because HitBubbleShot already set the
				// wrapped motion.
				if (resqued == false)
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
				}
				break;
			}
			case DEATH_KIND.THUNDER:
			{
				EffectManager.Instance.Play(EffectManager.EFFECT_ID._004_THUNDER_DAMAGE, EffectManager.PLAY_ID.PLAY_ID_1,  transform.position + Vector3.up, Vector3.zero,Vector3.one);
				if (resqued == false)
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.SHOCK);
				}
				break;
			}
		}
		if (rb)
		{
			rb.velocity = Vector2.zero;
			rb.simulated = false;
		}

	}

	/// <summary>
	/// Returns true for a living player without changing anything. For a dead player it restarts
	/// only if a life can be paid.
	/// </summary>
	public bool Resurrection()
	{
		if (isDead)
		{


			if (PlayerManager.Instance.SubLife())
			{
				state = STATE.RESTART_INIT;
				return true;
			}
			return false;
		}
		return true;
	}

	
	/// <summary>
	/// Creates a normal bubble at the player and captures the player in it through HitBubbleShot.
	/// isResque is set only if a bubble was created. resqueTime is passed as the bubble's fourth
	/// Init argument.
	/// </summary>
	void ResqueBubbleCreate ()
    {
        var kind = BUBBLE_KIND.NORMAL;
		BubbleBase bub = BubbleManager.Instance.BubbleCreate(kind);
		if (bub)
		{
			bub.Init(transform.position, false, true, resqueTime, EXTEND_KIND.E_0);
			HitBubbleShot(bub, transform.position);
			// This comes after HitBubbleShot, which fixes the bubble, so the rescue bubble ends up
			// unfixed.
			bub.SetFixed(false);
			
			isResque = true;
			resqueVoiceWaitTimer = 0;
			
		}
		
	}

	void SetShotWait()
	{
		shotTimer = GetShotWait();
	}
	bool IsShotWait()
	{
		return shotTimer>0;
	}
	/// <summary>
	/// Counts the cooldown down and clamps it at zero. IsShotWait then compares against zero.
	/// </summary>
	void AttackTimerCount()
	{
		shotTimer -= Time.deltaTime;
		if (shotTimer < 0)
		{
			shotTimer = 0;
		}
	}

	/// <summary>
	/// Resets the model to a standing, still, grounded pose when play starts.
	/// </summary>
	void InitMotionParam ()
	{
		modelCtrl.SetMotionState_VelocityX(0);
		modelCtrl.SetMotionState_VelocityY(0);
		modelCtrl.SetMotionState_Ground(true);
		modelCtrl.SetMotionState_Squat(false);
	}

	void SetMotionParam ()
	{
		modelCtrl.SetMotionState_VelocityX(speedX);
		modelCtrl.SetMotionState_VelocityY(speedY);
		modelCtrl.SetMotionState_Ground(isGround);
		modelCtrl.SetMotionState_Squat(isCrouch);
	}
	
	/// <summary>
	/// Pushes a touched bubble along the dominant axis of the offset between the two bodies. For
	/// example, an offset of (+2, +1) gives RIGHT. Equal axes fall to the vertical test, and
	/// identical positions give NONE.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D col)
	{
		if (col.rigidbody)
		{
			var hitBubble = col.rigidbody.gameObject.GetComponent<IHitBubblePlayer>();
			if (hitBubble != null)
			{
				var dir = DIR.NONE;
				if (Mathf.Abs(col.rigidbody.transform.position.x - transform.position.x) 
					> Mathf.Abs(col.rigidbody.transform.position.y - transform.position.y))
				{
					if (col.rigidbody.transform.position.x > transform.position.x)
					{
						dir = DIR.RIGHT;
					}
					else if (col.rigidbody.transform.position.x < transform.position.x)
					{
						dir = DIR.LEFT;
					}
				}
				else
				{
					if (col.rigidbody.transform.position.y > transform.position.y)
					{
						dir = DIR.UP;
					}
					else if (col.rigidbody.transform.position.y < transform.position.y)
					{
						dir = DIR.DOWN;
					}

				}
				hitBubble.Push(dir);
			}
		}
	}
	/// <summary>
	/// Ignored while IsInvisible is true, during area clear, or when already held. Capture stops
	/// physics, snaps the bubble onto the player, parents the player under the bubble's captured
	/// transform and fixes the bubble. A hit point left of the player gives RIGHT.
	/// </summary>
	public void HitBubbleShot(BubbleBase bubble, Vector3 point)
	{
		if (IsInvisible())
        {
            return;
        }
		if (IsAreaClear())
		{
			return;
		}
		if (isCapturedBubble)
		{
			return;
		}
		var pBase = bubble.GetComponent<ICapturedBubble>();
		if (bubble && pBase != null)
		{
			if (rb)
			{
				rb.simulated = false;
			}
			CapturedBubble = bubble;
			CapturedBubble.transform.position = transform.position;
			CapturedBubble.SetBaseScale(1);
			isCapturedBubble = true;
			transform.parent = CapturedBubble.GetCapturedTransform();
			transform.localPosition = Vector3.zero;

			modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.WRAPPED);
			
			var capDir = point.x < transform.position.x ? DIR.RIGHT : DIR.LEFT;
			pBase.Captured(gameObject,capDir);
			bubble.SetFixed(true);
		}
	}

	public void HitEnemyAttack(Vector2 dir, DEATH_KIND deathKind)
	{
		if (isCapturedBubble)
		{
			return;
		}
		if (IsAreaClear())
		{
			return;
		}
		Dead(deathKind);
	}

	public void HitDamageFloor()
	{
		if (isCapturedBubble)
		{
			return;
		}
		if (IsAreaClear())
		{
			return;
		}
		Dead(DEATH_KIND.NORMAL);
	}

	/// <summary>
	/// Reparents the player back under PlayerManager (only while active in the hierarchy), flattens
	/// z, restores scale and breaks the bubble. Leaving a rescue bubble this way costs a life and
	/// leads to restart, or to death without one; a normal capture just resumes physics.
	/// </summary>
	public void Released()
	{
		if (isCapturedBubble)
		{
			if (transform.parent != PlayerManager.Instance.transform && this.gameObject.activeInHierarchy )
			{
				transform.parent = PlayerManager.Instance.transform;
			}
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
			transform.localScale = Vector3.one;
			isCapturedBubble = false;
			CapturedBubble.BreakBubble(Vector2.zero);
			CapturedBubble = null;
			if (isResque)
			{

				if (PlayerManager.Instance.SubLife())
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
					state = STATE.RESTART_INIT;
				}
				else
				{
					modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.DEATH);
					state = STATE.DEAD_INIT;
				}
			}
			else if(rb)
			{
				rb.simulated = true;
			}
		}
	}

	/// <summary>
	/// A rescue bubble broken against a wall is treated as a release and costs a life. Any other
	/// break frees the player with a new InitAct, which opens a fresh dead-wait window, plays the
	/// escape motion and the voice.
	/// </summary>
	public void Breaked(Vector2 dir, int cnt, bool isWall)
	{
		if (isCapturedBubble)
		{
            if (isWall && isResque)
            {
                Released();
            }
            else
            {
                if (transform.parent != PlayerManager.Instance.transform && this.gameObject.activeInHierarchy)
                {
                    transform.parent = PlayerManager.Instance.transform;
                }
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                transform.localScale = Vector3.one;
                isCapturedBubble = false;
                CapturedBubble.BreakBubble(dir, true);
                CapturedBubble = null;
                InitAct();
                modelCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.ESCAPE);

                AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_ESCAPE, transform.position.x, GlobalData.Instance.GetPlayerModel(plCtrl));
            }
		}
	}

	public bool IsBreakBubbleLeft()
	{
		return isLeft;
	}

	/// <summary>
	/// Adds the energy to this controller's skill gauge and the score to the area score; the food
	/// kind is not read.
	/// </summary>
	public void GetFood (FOOD_KIND kind, int score, float energy)
    {
        PlayerManager.Instance.AddSkillEnergy(plCtrl, energy);
		StageManager.Instance.AddAreaScore(Mathf.FloorToInt((float)score));
	}



	public PLAYER_CTRL GetPlayer ()
    {
		return plCtrl;
	}
}

}
