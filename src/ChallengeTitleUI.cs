/*
 * Challenge-mode title menu panel. Update acts only while the animator is in its Idle state and
 * the button-setting menu is hidden; it reads pad 1 to move a two-row cursor, to cycle a stage
 * number from 1 up to the played-floor count (clamped to 0–100), and to close on enter or cancel.
 * Callers run Init to parent it and Open to reset it and start the Open animation, then poll
 * IsIdle or IsHide and read IsDecide, GetCursor and GetStageNum. UpdateItem redraws the cursor,
 * the stage number and a high-score line that alternates between single and multi.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace LORNEREX
{
	/// <summary>
	///  チャレンジモードタイトルUIクラス
	/// </summary>
	public class ChallengeTitleUI : MonoBehaviour
	{
		[SerializeField]
		GameObject _cursorImage;
		[SerializeField]
		TextMeshProUGUI _stageText;
		[SerializeField]
		Image _stageTri1Image;
		[SerializeField]
		Image _stageTri2Image;
		[SerializeField]
		TextMeshProUGUI _stageNumText;
		[SerializeField]
		TextMeshProUGUI _hiScoreText;

		Animator _animator;

		/// <summary>
		/// The sign picks the score shown: it counts up through 0–2.25 for single, then jumps to
		/// -2.25 and counts back up to 0 for multi.
		/// </summary>
		float _toggleScoreTime;

		/// <summary>
		/// Row 0 is the upper row and row 1 the stage row; left and right change _stageNum only on
		/// row 1.
		/// </summary>
		int _cursor;
		/// <summary>
		/// Open does not reset this, so the chosen stage carries over between openings.
		/// </summary>
		int _stageNum = 1;
		bool _decide;

		/// <summary>
		///  カーソル取得
		/// </summary>
		public int GetCursor()
		{
			return _cursor;
		}

		/// <summary>
		///  ステージ番号取得
		/// </summary>
		public int GetStageNum()
		{
			return _stageNum;
		}

		/// <summary>
		///  決定取得
		/// </summary>
		public bool IsDecide()
		{
			return _decide;
		}

		/// <summary>
		///  アクティブ設定
		/// </summary>
		public void Activate(bool b)
		{
			gameObject.SetActive(b);
		}


		/// <summary>
		///  初期化
		/// </summary>
		void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		/// <summary>
		///  初期化
		/// </summary>
		public void Init(Transform parent)
		{
			// Zeroing both offsets makes the rect fill its anchors inside the new parent; scale is
			// reset because keeping the world position can leave a non-unit local scale.
			GetComponent<RectTransform>().SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			GetComponent<RectTransform>().localScale = Vector3.one;
		}

		/// <summary>
		/// オープン
		/// </summary>
		public void Open()
		{
			_toggleScoreTime = 0f;
			_decide = false;
			UpdateItem();

			// With no played floor the stage row is drawn in blue-grey, and Update blocks cursor
			// and stage moves.
			if (GlobalData.Instance.GetChallengePlayedFloor() > 0)
			{
				_stageText.color = Color.white;
				_stageTri1Image.color = Color.white;
				_stageTri2Image.color = Color.white;
				_stageNumText.color = Color.white;
			}
			else
			{
				_stageText.color = new Color(0.431f, 0.549f, 0.863f);
				_stageTri1Image.color = new Color(0.431f, 0.549f, 0.863f);
				_stageTri2Image.color = new Color(0.431f, 0.549f, 0.863f);
				_stageNumText.color = new Color(0.431f, 0.549f, 0.863f);
			}

			SetTrigger("Open");
		}

		/// <summary>
		/// クローズ
		/// </summary>
		public void Close()
		{
			SetTrigger("Close");
		}

		/// <summary>
		/// アイドル
		/// </summary>
		public void Idle()
		{
			SetTrigger("Idle");
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			SetTrigger("Hide");
		}

		/// <summary>
		/// トリガ設定
		/// </summary>
		void SetTrigger(string s)
		{
			// Without an Animator, triggers are dropped and IsAnim returns false, so Update never
			// handles input.
			if (_animator == null)
			{
				return;
			}
			_animator.SetTrigger(s);
		}

		/// <summary>
		/// アイドル判定
		/// </summary>
		public bool IsIdle()
		{
			return IsAnim("Idle");
		}

		/// <summary>
		/// 非表示判定
		/// </summary>
		public bool IsHide()
		{
			return IsAnim("Hide");
		}

		/// <summary>
		/// アニメ判定
		/// </summary>
		bool IsAnim(string s)
		{
			if (_animator == null)
			{
				return false;
			}
			return _animator.GetCurrentAnimatorStateInfo(0).IsName(s);
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
			if (!IsIdle())
			{
				return;
			}

			if (!SettingUIManager.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
			{
				return;
			}

			int stageNum = Mathf.Clamp(GlobalData.Instance.GetChallengePlayedFloor(), 0, 100);
			bool changed = false;
			// 選択
			if (stageNum > 0
				&& (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)
					|| InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)))
			{
				AudioManager.Instance.PlaySE(UI_SE.CHALLENGE_CURSOR1);
				// With two rows, up and down both just toggle between 0 and 1.
				_cursor = (_cursor + 1) % 2;
				changed = true;
			}
			// カーソル移動
			else if (stageNum > 0 && _cursor == 1 && InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.CHALLENGE_CURSOR2);
				_stageNum++;
				// Wraps forward, e.g. 3 played floors: at 3, right gives 1.
				if (_stageNum > stageNum)
				{
					_stageNum = 1;
				}
				changed = true;
			}
			else if (stageNum > 0 && _cursor == 1 && InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.CHALLENGE_CURSOR2);
				_stageNum--;
				// Wraps back, e.g. 3 played floors: at 1, left gives 3.
				if (_stageNum <= 0)
				{
					_stageNum = stageNum;
				}
				changed = true;
			}
			// 決定
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false))
			{
				AudioManager.Instance.PlaySE(UI_SE.CHALLENGE_DECIDE);
				Close();
				// Set alongside Close, so the caller can tell a decision from a cancel, which
				// leaves this false.
				_decide = true;
			}
			// キャンセル
			else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1, false))
			{
				AudioManager.Instance.PlaySE(UI_SE.RETURN);
				Close();
			}

			// 時間更新
			bool isSinglePlay = _toggleScoreTime >= 0;
			// Example: 2.2 plus a 0.1 frame gives 2.3, which passes 2.25 and becomes -2.25; the
			// sign flip then forces a redraw.
			_toggleScoreTime += Time.deltaTime;
			if (_toggleScoreTime > 2.25f)
			{
				_toggleScoreTime = -2.25f;
			}
			// 周期ごとに変更
			if (isSinglePlay != (_toggleScoreTime >= 0))
			{
				changed = true;
			}

			// 変更があったら更新
			if (changed)
			{
				UpdateItem();
			}
		}

		/// <summary>
		/// アイテムの更新
		/// </summary>
		void UpdateItem()
		{
			if (_cursorImage != null)
			{
				// The cursor sits at y 30 beside row 0 or at y -30 beside row 1.
				_cursorImage.transform.localPosition = new Vector3(-140, _cursor == 0 ? 30 : -30, 0);
			}

			if (_stageNumText != null)
			{
				_stageNumText.text = _stageNum.ToString();
			}

			if (_hiScoreText != null)
			{
				// A negative timer passes true as GetHIScore's second argument, matching the multi
				// label.
				_hiScoreText.text = (_toggleScoreTime >= 0 ? "SINGLE-SCORE    " : "MULTI-SCORE    ")
					+ GlobalData.Instance.GetHIScore(13, _toggleScoreTime < 0);
			}
		}
	}
}
