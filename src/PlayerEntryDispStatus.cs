/// <summary>
/// プレイヤーエントリー画面でのプレイヤー毎の表示ステータス
/// </summary>
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	/// <summary>
	/// Tracks one player slot's place in the entry flow and drives that slot's display.
	/// StartSelSkill moves step to SKILL_SEL, DecideSkill moves it to START_WAIT, and Init or Close
	/// put it back to ENTRY. Every panel animation is handed to skillInfoObj.
	/// </summary>
	[System.Serializable]
	public class PlayerEntryDispStatus : MonoBehaviour
	{
		// 各画像データ
		[SerializeField] private Color[] skillNamePlateColors = null;
		/// <summary>
		/// Indexed directly by skill level in SetSkillStatus. It is only read when the level is
		/// above zero, so index 0 is never used here.
		/// </summary>
		[SerializeField] private Sprite[] skillLvSprites = null;
		[SerializeField] public Image skillIcon;            // アイコンのImage
		[SerializeField] public Image skillLv;              // レベルのImage
		[SerializeField] public TextMeshProUGUI skillNum;   // 回数
		[SerializeField] public Image skillNameImg;         // 名前のImage	
		[SerializeField] public TranslationTMP skillText;  // 説明のText
		[SerializeField] public Image entrySkillIcon;       // エントリー下アイコンのImage
		[SerializeField] public Image skillNamePlate;       // 名前の背景
		/// <summary>
		/// Receives every open and close call made by this class. IsSelSkill and IsOk report that
		/// object's animator state.
		/// </summary>
		[SerializeField] public PlayerEntryInfoUI skillInfoObj; // 説明専用の親画像

		// 説明画面に表示させるスキルアイコン配列
		[System.Serializable]
		public class DispSkillStatus
		{
			[SerializeField] public Image icon;
			[SerializeField] public Image lv;
			/// <summary>
			/// Matched against a player's chosen kind by PlayerEntryUI.SetSkillCursor to find which
			/// icon the cursor should sit on.
			/// </summary>
			[SerializeField] public SKILL_KIND kind;
		};

		// スキルの一覧
		[SerializeField] public DispSkillStatus[] skillIcons=null;

		// スキルカーソル
		[SerializeField] public RectTransform skillCursor;


		public enum STEP : int
		{
			ENTRY = 0,	// エントリー中
			SKILL_SEL,	// スキル選択
			START_WAIT,	// スタート待機
			/// <summary>
			/// NUM equals the count of the three real steps.
			/// </summary>
			NUM = 3,
		}

		/// <summary>
		/// Public so PlayerEntryUI.Update can switch on it each frame to pick which input handling
		/// applies to this slot.
		/// </summary>
		public STEP step = STEP.ENTRY;


		/// <summary>
		/// Init and Close both reset step, hide the cursor and show the entry icon again. They
		/// differ only in calling SetHide rather than Close on the info panel.
		/// </summary>
		public void Init()
		{
			step = STEP.ENTRY;
			skillInfoObj.SetHide();
			skillCursor.gameObject.SetActive(false);
			entrySkillIcon.enabled = true;
		}

		public void Close()
		{
			step = STEP.ENTRY;
			skillInfoObj.Close();
			skillCursor.gameObject.SetActive(false);
			entrySkillIcon.enabled = true;
		}

		/// <summary>
		/// Fills every display element from one PlayerSkillInfo, but the level and required count
		/// come from GlobalData by info.kind. The name plate colour is indexed by (int)info.kind,
		/// so skillNamePlateColors needs an entry for every kind passed in, including any
		/// placeholder info.
		/// </summary>
		public void SetSkillStatus(PlayerSkillInfo info)
		{
			// アイコン設定
			skillIcon.sprite = info.iconL;

			// スキルレベル
			{
				int lv = GlobalData.Instance.GetSkillLevel(info.kind);
				// A level of zero or less means the skill is not held, so the level badge is
				// hidden instead of indexing skillLvSprites.
				if (lv > 0)
				{
					skillLv.sprite = skillLvSprites[lv];
					skillLv.enabled = true;
				}
				else
				{
					skillLv.enabled = false;
				}
			}

			// 必要スキル数
			skillNum.SetText(GlobalData.Instance.GetSkillNumMax(info.kind).ToString());

			// 名前
			skillNameImg.sprite = info.GetNameImg();
			// Shows the name image only when GetNameImg returned a sprite.
			skillNameImg.enabled = null != skillNameImg.sprite;

			// 説明
			skillText.SetText(info.skillTextID,GlobalData.Instance.GetLanguage());

			// 名前背景
			skillNamePlate.color = skillNamePlateColors[(int)info.kind];

			// エントリーアイコン
			entrySkillIcon.sprite = info.iconS;
		}

		// エントリー表示
		public void SetEntry(bool tf )
		{
			// tf chooses whether the whole info panel animates open or closed.
			if (tf)
			{
				skillInfoObj.Open();
			}
			else
			{
				skillInfoObj.Close();
			}

			// Both sub-panels are closed whatever tf is, so a fresh entry always starts without
			// the skill or OK panel showing until StartSelSkill opens one.
			skillInfoObj.SkillSelClose(); ;
			skillInfoObj.OkClose(); ;
		}

		// スキル選択開始
		public void StartSelSkill()
		{
			// Opens the skill panel and closes the OK panel. This is also how START_WAIT returns
			// to skill selection on cancel.
			step = STEP.SKILL_SEL;
			skillInfoObj.SkillSelOpen();
			skillInfoObj.OkClose();
		}

		// スキル選択終了したか
		public bool IsSelSkill()
		{
			// True only once the skill panel's animator has reached its idle state. Until then
			// PlayerEntryUI ignores this slot's skill input.
			return skillInfoObj.IsIdleSkillSel();
		}

		// スタート待機開始
		public void DecideSkill()
		{
			// Called once the skill is confirmed. The step change is what
			// PlayerEntryUI.IsStartWait checks for every entered player.
			step = STEP.START_WAIT;
			skillInfoObj.OkOpen();
		}

		// スタート待機終了したか
		public bool IsOk()
		{
			// True only when the OK panel has settled in its idle animation. START_WAIT input is
			// ignored until then.
			return skillInfoObj.IsIdleOk();
		}
	}
}
