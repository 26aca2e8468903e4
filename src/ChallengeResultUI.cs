/*
 * Runs the result screen for a challenge run. It reads a shared static stats object and counts up
 * the floor reached, the remaining bonus and the extend bonus. An Animator on the same object
 * drives open, close, clear, failed and online states, and callers poll the Is* methods to learn
 * which state layer 0 is in. InitItem resets the counters and fills every widget. After that,
 * UpdateItem1, UpdateItem2 and UpdateItem3 each advance one step per call and return true once
 * their target is reached, and UpdateItem4 reveals the new-record mark. Once RecieveSkip(true) is
 * called, Update watches for ENTER on pad 1. After that key is seen, the next call to any count-up
 * method jumps straight to its final value.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace LORNEREX
{
	public class ChallengeResultUI : MonoBehaviour
	{
		/// <summary>
		/// Static, so one stats object is shared by every instance. This class only reads it, so it
		/// must be filled before InitItem runs.
		/// </summary>
		public static ChallengeStats _stats = new ChallengeStats();
		/// <summary>
		/// Moved upward by UpdateItem1 as the floor count rises. InitItem puts it back at the
		/// floor-1 position.
		/// </summary>
		[SerializeField] private GameObject _upObject;
		/// <summary>
		/// Objects for player slot PL_1. The root follows isPlayer[0]. Of the four model objects
		/// and six skill objects, at most one of each group is active, because each compares
		/// against a distinct value.
		/// </summary>
		[SerializeField] private GameObject _bubObject;
		[SerializeField] private GameObject _bubBubObject;
		[SerializeField] private GameObject _bubBobObject;
		[SerializeField] private GameObject _bubPebObject;
		[SerializeField] private GameObject _bubPabObject;
		[SerializeField] private GameObject _bubSkillNoneObject;
		[SerializeField] private GameObject _bubSkillDashObject;
		[SerializeField] private GameObject _bubSkillLongObject;
		[SerializeField] private GameObject _bubSkillBombObject;
		[SerializeField] private GameObject _bubSkillStopObject;
		[SerializeField] private GameObject _bubSkillThunderObject;
		/// <summary>
		/// Same layout as the group above, for slot PL_2 and isPlayer[1].
		/// </summary>
		[SerializeField] private GameObject _bobObject;
		[SerializeField] private GameObject _bobBubObject;
		[SerializeField] private GameObject _bobBobObject;
		[SerializeField] private GameObject _bobPebObject;
		[SerializeField] private GameObject _bobPabObject;
		[SerializeField] private GameObject _bobSkillNoneObject;
		[SerializeField] private GameObject _bobSkillDashObject;
		[SerializeField] private GameObject _bobSkillLongObject;
		[SerializeField] private GameObject _bobSkillBombObject;
		[SerializeField] private GameObject _bobSkillStopObject;
		[SerializeField] private GameObject _bobSkillThunderObject;
		/// <summary>
		/// Same layout, for slot PL_3 and isPlayer[2].
		/// </summary>
		[SerializeField] private GameObject _pebObject;
		[SerializeField] private GameObject _pebBubObject;
		[SerializeField] private GameObject _pebBobObject;
		[SerializeField] private GameObject _pebPebObject;
		[SerializeField] private GameObject _pebPabObject;
		[SerializeField] private GameObject _pebSkillNoneObject;
		[SerializeField] private GameObject _pebSkillDashObject;
		[SerializeField] private GameObject _pebSkillLongObject;
		[SerializeField] private GameObject _pebSkillBombObject;
		[SerializeField] private GameObject _pebSkillStopObject;
		[SerializeField] private GameObject _pebSkillThunderObject;
		/// <summary>
		/// Same layout, for slot PL_4 and isPlayer[3].
		/// </summary>
		[SerializeField] private GameObject _pabObject;
		[SerializeField] private GameObject _pabBubObject;
		[SerializeField] private GameObject _pabBobObject;
		[SerializeField] private GameObject _pabPebObject;
		[SerializeField] private GameObject _pabPabObject;
		[SerializeField] private GameObject _pabSkillNoneObject;
		[SerializeField] private GameObject _pabSkillDashObject;
		[SerializeField] private GameObject _pabSkillLongObject;
		[SerializeField] private GameObject _pabSkillBombObject;
		[SerializeField] private GameObject _pabSkillStopObject;
		[SerializeField] private GameObject _pabSkillThunderObject;
		/// <summary>
		/// Shown in opposite states from isMulti, so exactly one of the two is active when both are
		/// assigned.
		/// </summary>
		[SerializeField] private GameObject _singleObject;
		[SerializeField] private GameObject _multiObject;
		[SerializeField] private TextMeshProUGUI _stageNumText;
		[SerializeField] private TextMeshProUGUI _timeNumText;
		[SerializeField] private TextMeshProUGUI _scoreNumText;
		[SerializeField] private GameObject _scoreNewObject;
		[SerializeField] private TextMeshProUGUI _remainNumText;
		[SerializeField] private TextMeshProUGUI _remainScoreText;
		[SerializeField] private TextMeshProUGUI _extendScoreText;
		/// <summary>
		/// The six extend objects follow isExtend[0] to isExtend[5] in this order.
		/// </summary>
		[SerializeField] private GameObject _extendE1Object;
		[SerializeField] private GameObject _extendX1Object;
		[SerializeField] private GameObject _extendT1Object;
		[SerializeField] private GameObject _extendE2Object;
		[SerializeField] private GameObject _extendN1Object;
		[SerializeField] private GameObject _extendD1Object;
		[SerializeField] private TextMeshProUGUI _todayNumText;
		[SerializeField] private TextMeshProUGUI _youNumText;
		private Animator _animator;
		/// <summary>
		/// _recieveSkip gates input polling in Update. _skip latches true once ENTER is seen and
		/// stays set until RecieveSkip is called again.
		/// </summary>
		private bool _recieveSkip;
		private bool _skip;
		/// <summary>
		/// Running total shown in the score text, rebuilt from its parts at each step. _floor
		/// starts at 1 to match the gauge's start position.
		/// </summary>
		private int _score;
		private int _floor = 1;
		private int _remainScore;
		private int _extendScore;

		public void Activate(bool b)
		{
			gameObject.SetActive(b);
		}

		private void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Zeroing offsetMin and offsetMax makes the rect's edges sit on its anchors, so with
		/// stretch anchors it fills the new parent. Scale is reset because SetParent keeps the
		/// world transform by default, which can leave a non-one local scale.
		/// </summary>
		public void Init(Transform parent)
		{
			transform.SetParent(parent);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Clears skip input so that Open alone never arms skipping; RecieveSkip(true) must follow.
		/// </summary>
		public void Open()
		{
			_recieveSkip = false;
			SetTrigger("Open");
		}

		public void Close()
		{
			SetTrigger("Close");
		}

		public void Clear()
		{
			SetTrigger("Clear");
		}

		public void Failed()
		{
			SetTrigger("Failed");
		}

		public void ClearIdle()
		{
			SetTrigger("ClearIdle");
		}

		public void FailedIdle()
		{
			SetTrigger("FailedIdle");
		}

		public void Online()
		{
			SetTrigger("Online");
		}

		/// <summary>
		/// Without an Animator component, triggers are silently ignored.
		/// </summary>
		private void SetTrigger(string s)
		{
			if (_animator == null)
			{
				return;
			}
			_animator.SetTrigger(s);
		}

		public bool IsOpenIdle()
		{
			return IsAnim("OpenIdle");
		}

		public bool IsResultOpen()
		{
			return IsAnim("ResultOpen");
		}

		public bool IsScoreIdle()
		{
			return IsAnim("ScoreIdle");
		}

		public bool IsOnlineIdle()
		{
			return IsAnim("OnlineIdle");
		}

		public bool IsHide()
		{
			return IsAnim("Hide");
		}

		/// <summary>
		/// Checks only the current state of layer 0. During a transition Unity still reports the
		/// source state, so a new state matches only after the transition ends. Returns false when
		/// there is no Animator.
		/// </summary>
		private bool IsAnim(string s)
		{
			if (_animator == null)
			{
				return false;
			}
			return _animator.GetCurrentAnimatorStateInfo(0).IsName(s);
		}

		/// <summary>
		/// Also clears _skip, so each call starts from a fresh not-skipped state.
		/// </summary>
		public void RecieveSkip(bool b)
		{
			_recieveSkip = b;
			_skip = false;
		}

		public bool IsSkip()
		{
			return _skip;
		}

		/// <summary>
		/// Input is read only from pad 1. The sound plays once, because _skip stays true afterwards
		/// and blocks the check.
		/// </summary>
		public void Update()
		{
			if (_recieveSkip && !_skip && InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
			{
				AudioManager.Instance.PlaySE(UI_SE.CHALLENGE_DECIDE);
				_skip = true;
			}
		}

		public void InitItem()
		{
			// Clamps the time to 86399 seconds, so TimeSpan prints as hh:mm:ss with no day part.
			// For example, an endTime of 90000.7 is cast to 90000, clamped to 86399 and shown as
			// 23:59:59.
			TimeSpan t = new TimeSpan(0, 0, Mathf.Min((int)_stats.endTime, 86399));
			_floor = 1;
			if (_upObject)
			{
				// Same position that the UpdateItem1 formula gives for floor 1.
				_upObject.transform.localPosition = new Vector3(147f, -282f, 0f);
			}
			// The score starts at the base value. Both bonuses start at 0 and are counted up
			// later.
			_score = _stats.baseScore;
			_remainScore = 0;
			_extendScore = 0;
			// Each slot root follows its isPlayer entry, while the model and skill children always
			// follow GlobalData, whether or not the slot is shown.
			if (_bubObject)
			{
				_bubObject.SetActive(_stats.isPlayer[0]);
			}
			if (_bubBubObject)
			{
				_bubBubObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_1) == PLAYER_CTRL.PL_1);
			}
			if (_bubBobObject)
			{
				_bubBobObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_1) == PLAYER_CTRL.PL_2);
			}
			if (_bubPebObject)
			{
				_bubPebObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_1) == PLAYER_CTRL.PL_3);
			}
			if (_bubPabObject)
			{
				_bubPabObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_1) == PLAYER_CTRL.PL_4);
			}
			if (_bubSkillNoneObject)
			{
				_bubSkillNoneObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.NONE);
			}
			if (_bubSkillDashObject)
			{
				_bubSkillDashObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.DASH);
			}
			if (_bubSkillLongObject)
			{
				_bubSkillLongObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.LONG_SHOT);
			}
			if (_bubSkillBombObject)
			{
				_bubSkillBombObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.BOMB);
			}
			if (_bubSkillStopObject)
			{
				_bubSkillStopObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.STOP_WIND);
			}
			if (_bubSkillThunderObject)
			{
				_bubSkillThunderObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_1) == SKILL_KIND.THUNDER);
			}
			if (_bobObject)
			{
				_bobObject.SetActive(_stats.isPlayer[1]);
			}
			if (_bobBubObject)
			{
				_bobBubObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_2) == PLAYER_CTRL.PL_1);
			}
			if (_bobBobObject)
			{
				_bobBobObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_2) == PLAYER_CTRL.PL_2);
			}
			if (_bobPebObject)
			{
				_bobPebObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_2) == PLAYER_CTRL.PL_3);
			}
			if (_bobPabObject)
			{
				_bobPabObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_2) == PLAYER_CTRL.PL_4);
			}
			if (_bobSkillNoneObject)
			{
				_bobSkillNoneObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.NONE);
			}
			if (_bobSkillDashObject)
			{
				_bobSkillDashObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.DASH);
			}
			if (_bobSkillLongObject)
			{
				_bobSkillLongObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.LONG_SHOT);
			}
			if (_bobSkillBombObject)
			{
				_bobSkillBombObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.BOMB);
			}
			if (_bobSkillStopObject)
			{
				_bobSkillStopObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.STOP_WIND);
			}
			if (_bobSkillThunderObject)
			{
				_bobSkillThunderObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_2) == SKILL_KIND.THUNDER);
			}
			if (_pebObject)
			{
				_pebObject.SetActive(_stats.isPlayer[2]);
			}
			if (_pebBubObject)
			{
				_pebBubObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_3) == PLAYER_CTRL.PL_1);
			}
			if (_pebBobObject)
			{
				_pebBobObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_3) == PLAYER_CTRL.PL_2);
			}
			if (_pebPebObject)
			{
				_pebPebObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_3) == PLAYER_CTRL.PL_3);
			}
			if (_pebPabObject)
			{
				_pebPabObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_3) == PLAYER_CTRL.PL_4);
			}
			if (_pebSkillNoneObject)
			{
				_pebSkillNoneObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.NONE);
			}
			if (_pebSkillDashObject)
			{
				_pebSkillDashObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.DASH);
			}
			if (_pebSkillLongObject)
			{
				_pebSkillLongObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.LONG_SHOT);
			}
			if (_pebSkillBombObject)
			{
				_pebSkillBombObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.BOMB);
			}
			if (_pebSkillStopObject)
			{
				_pebSkillStopObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.STOP_WIND);
			}
			if (_pebSkillThunderObject)
			{
				_pebSkillThunderObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_3) == SKILL_KIND.THUNDER);
			}
			if (_pabObject)
			{
				_pabObject.SetActive(_stats.isPlayer[3]);
			}
			if (_pabBubObject)
			{
				_pabBubObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_4) == PLAYER_CTRL.PL_1);
			}
			if (_pabBobObject)
			{
				_pabBobObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_4) == PLAYER_CTRL.PL_2);
			}
			if (_pabPebObject)
			{
				_pabPebObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_4) == PLAYER_CTRL.PL_3);
			}
			if (_pabPabObject)
			{
				_pabPabObject.SetActive(GlobalData.Instance.GetPlayerModel(PLAYER_CTRL.PL_4) == PLAYER_CTRL.PL_4);
			}
			if (_pabSkillNoneObject)
			{
				_pabSkillNoneObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.NONE);
			}
			if (_pabSkillDashObject)
			{
				_pabSkillDashObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.DASH);
			}
			if (_pabSkillLongObject)
			{
				_pabSkillLongObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.LONG_SHOT);
			}
			if (_pabSkillBombObject)
			{
				_pabSkillBombObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.BOMB);
			}
			if (_pabSkillStopObject)
			{
				_pabSkillStopObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.STOP_WIND);
			}
			if (_pabSkillThunderObject)
			{
				_pabSkillThunderObject.SetActive(GlobalData.Instance.GetSkillKind(PLAYER_CTRL.PL_4) == SKILL_KIND.THUNDER);
			}
			// Picks the single or multi panel from the stats.
			if (_singleObject)
			{
				_singleObject.SetActive(!_stats.isMulti);
			}
			if (_multiObject)
			{
				_multiObject.SetActive(_stats.isMulti);
			}
			if (_stageNumText)
			{
				// The floor number is joined to translation entry 214 from GlobalData.
				_stageNumText.text = _floor + GlobalData.Instance.GetTransTxt(214);
			}
			if (_timeNumText)
			{
				_timeNumText.text = t.ToString();
			}
			if (_scoreNumText)
			{
				_scoreNumText.text = _score.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_scoreNewObject)
			{
				// Hidden here and only revealed by UpdateItem4, after the count-up has finished.
				_scoreNewObject.SetActive(false);
			}
			if (_remainNumText)
			{
				// Plain ToString, so unlike the score texts this value has no culture-specific
				// grouping.
				_remainNumText.text = _stats.remainNum.ToString();
			}
			if (_remainScoreText)
			{
				_remainScoreText.text = _remainScore.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_extendScoreText)
			{
				_extendScoreText.text = _extendScore.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_extendE1Object)
			{
				_extendE1Object.SetActive(_stats.isExtend[0]);
			}
			if (_extendX1Object)
			{
				_extendX1Object.SetActive(_stats.isExtend[1]);
			}
			if (_extendT1Object)
			{
				_extendT1Object.SetActive(_stats.isExtend[2]);
			}
			if (_extendE2Object)
			{
				_extendE2Object.SetActive(_stats.isExtend[3]);
			}
			if (_extendN1Object)
			{
				_extendN1Object.SetActive(_stats.isExtend[4]);
			}
			if (_extendD1Object)
			{
				_extendD1Object.SetActive(_stats.isExtend[5]);
			}
			if (_todayNumText)
			{
				_todayNumText.text = _stats.hiScore.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_youNumText)
			{
				// The ranking ratio is turned into a whole percent, truncated and never below 1.
				// For example, 0.257 gives 25, and 0.004 gives 0, which is raised to 1.
				_youNumText.text = Mathf.Max((int)(RankingManager.Instance.GetRatio() * 100f), 1).ToString();
			}
		}

		/// <summary>
		/// Adds one floor per call, or jumps to floorNum when skipping. The call that reaches the
		/// target still returns false; the next one returns true. If floorNum is 1 or less, it
		/// returns true at once and leaves the gauge where it is.
		/// </summary>
		public bool UpdateItem1()
		{
			if (_floor >= _stats.floorNum)
			{
				return true;
			}
			if (!_skip)
			{
				_floor++;
			}
			else
			{
				_floor = _stats.floorNum;
			}
			float num = 520f;
			if (_upObject)
			{
				// The gauge moves 520 units over 99 floor steps. Floor 1 sits at -282, floor 50 at
				// about -24.6, and floor 100 at 238. Higher floors keep moving past 238.
				_upObject.transform.localPosition = new Vector3(147f, -282f + num * (float)(_floor - 1) / 99f, 0f);
			}
			if (_stageNumText)
			{
				_stageNumText.text = _floor + GlobalData.Instance.GetTransTxt(214);
			}
			return false;
		}

		/// <summary>
		/// The step is remainBonus / 30, but at least 1, and the total is clamped at the bonus, so
		/// the count takes about 30 calls. For example, a bonus of 1000 steps by 33: after 30 calls
		/// it is 990, and the 31st call clamps it to 1000. A bonus of 0 or less returns true
		/// immediately.
		/// </summary>
		public bool UpdateItem2()
		{
			if (_remainScore >= _stats.remainBonus)
			{
				return true;
			}
			if (!_skip)
			{
				_remainScore = Mathf.Min(_remainScore + Mathf.Max(_stats.remainBonus / 30, 1), _stats.remainBonus);
			}
			else
			{
				_remainScore = _stats.remainBonus;
			}
			// The total is rebuilt from baseScore rather than added to, so repeated calls never
			// double count. The extend part is left out here; it is added in UpdateItem3.
			_score = _stats.baseScore + _remainScore;
			if (_scoreNumText)
			{
				_scoreNumText.text = _score.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_remainScoreText)
			{
				_remainScoreText.text = _remainScore.ToString("N0", GlobalData.Instance.GetCulture());
			}
			return false;
		}

		/// <summary>
		/// Same stepping as UpdateItem2, applied to extendBonus. A bonus of 0 or less finishes at
		/// once.
		/// </summary>
		public bool UpdateItem3()
		{
			if (_extendScore >= _stats.extendBonus)
			{
				return true;
			}
			if (!_skip)
			{
				_extendScore = Mathf.Min(_extendScore + Mathf.Max(_stats.extendBonus / 30, 1), _stats.extendBonus);
			}
			else
			{
				_extendScore = _stats.extendBonus;
			}
			// Includes _remainScore, so this step expects UpdateItem2 to have finished already.
			// Otherwise the shown total lacks the rest of the remain bonus.
			_score = _stats.baseScore + _remainScore + _extendScore;
			if (_scoreNumText)
			{
				_scoreNumText.text = _score.ToString("N0", GlobalData.Instance.GetCulture());
			}
			if (_extendScoreText)
			{
				_extendScoreText.text = _extendScore.ToString("N0", GlobalData.Instance.GetCulture());
			}
			return false;
		}

		/// <summary>
		/// A single call with no count-up that shows or hides the new-record mark from
		/// totalScoreNew.
		/// </summary>
		public void UpdateItem4()
		{
			if (_scoreNewObject)
			{
				_scoreNewObject.SetActive(_stats.totalScoreNew);
			}
		}
	}
}
