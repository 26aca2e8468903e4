/// <summary>
/// プレイヤー設定UI
/// </summary>
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX
{
	public class PlayerEntryUI : UIPartController
	{
		/// <summary>
		/// When assigned, the screen is treated as the stage editor and model animations go to this
		/// object. When null, they go to WorldUIManager instead.
		/// </summary>
		[SerializeField]
		private EditPlayerEntry editPlayerEntry;

		// 名前スプライトデータ
		[SerializeField, NamedArray(typeof(LANGUAGE))]
		private Sprite[] bubName;
		/// <summary>
		/// Each of the four name arrays holds one sprite per LANGUAGE value. SetNameSprite picks
		/// the array by the model assigned to a slot: PL_1 uses bubName, PL_2 bobName, PL_3 pebName
		/// and PL_4 pabName.
		/// </summary>
		[SerializeField, NamedArray(typeof(LANGUAGE))]
		private Sprite[] bobName;
		[SerializeField, NamedArray(typeof(LANGUAGE))]
		private Sprite[] pebName;
		[SerializeField, NamedArray(typeof(LANGUAGE))]
		private Sprite[] pabName;

		// 名前画像の配列
		[SerializeField, NamedArray(typeof(PLAYER_CTRL))]
		private Image[] nameImg=null;


		// プレイヤー変える時の演出アニメーション
		[SerializeField]private Animation[] cursorAnimL = null;
		/// <summary>
		/// Both cursor animation arrays are indexed by player slot. Their lengths are checked
		/// before Play, so a shorter array just skips the animation for higher slots.
		/// </summary>
		[SerializeField]private Animation[] cursorAnimR = null;

		// プレイヤー毎のステータス
		[SerializeField]
		private PlayerEntryDispStatus[] dispPlayerStatus;

		// スキルレベル画像の配列
		[SerializeField]
		private Sprite[] skillLvSprites = null;

		/// <summary>
		/// Set when the first pad confirms the start. While it is true, Update stops handling input
		/// in START_WAIT and DispOff does nothing. Init clears it, as does PL_1 cancelling out of
		/// the screen.
		/// </summary>
		bool isDecide=false;


		// マップエディタ動いてるか
		bool IsStageEditor()
		{
			// Editor mode is decided only by whether editPlayerEntry was assigned.
			return (editPlayerEntry != null);
		}

		// 名前Sprite変化
		void SetNameSprite(PLAYER_CTRL pl,PLAYER_CTRL name)
		{
			// Out-of-range slot or model values are ignored rather than used as array indices.
			if (pl >= PLAYER_CTRL.NUM || name >= PLAYER_CTRL.NUM)
				return;

			// name is a model id expressed as a PLAYER_CTRL. It picks the sprite set, and the
			// current language picks the sprite within it.
			switch (name)
			{
				case PLAYER_CTRL.PL_1:
					nameImg[(int)pl].sprite = bubName[(int)GlobalData.Instance.GetLanguage()];
					break;

				case PLAYER_CTRL.PL_2:
					nameImg[(int)pl].sprite = bobName[(int)GlobalData.Instance.GetLanguage()];
					break;

				case PLAYER_CTRL.PL_3:
					nameImg[(int)pl].sprite = pebName[(int)GlobalData.Instance.GetLanguage()];
					break;

				case PLAYER_CTRL.PL_4:
					nameImg[(int)pl].sprite = pabName[(int)GlobalData.Instance.GetLanguage()];
					break;
			}
		}

		//---------------------------------------------------
		/// プレイヤーステータスカーソル右（送り）

		public void CharaCursorR(PLAYER_CTRL pl)
		{
			// Plays the slot's right-swap animation, then refreshes the name for the model now
			// assigned to that slot.
			if (cursorAnimR.Length > (int)pl)
			{
				cursorAnimR[(int)pl].Play();
			}

			// Called after the model has already been changed, so GetPlayerModel returns the new
			// model. The voice id comes from the integer Random.Range(0, 8), which yields 0 to 7
			// and is cast straight to VOICE_ID.
			SetNameSprite(pl, GlobalData.Instance.GetPlayerModel(pl));

			// キャラごとにランダムなボイスを再生する
			AudioManager.Instance.PlayVoice((VOICE_ID)(UnityEngine.Random.Range(0, 8)), GlobalData.Instance.GetPlayerModel(pl));
		}

		//---------------------------------------------------
		/// プレイヤーステータスカーソル左 (戻し)

		public void CharaCursorL(PLAYER_CTRL pl)
		{
			// Mirror of CharaCursorR using the left-swap animations.
			if (cursorAnimL.Length > (int)pl)
			{
				cursorAnimL[(int)pl].Play();
			}

			SetNameSprite(pl,GlobalData.Instance.GetPlayerModel(pl));

			// キャラごとにランダムなボイスを再生する
			AudioManager.Instance.PlayVoice((VOICE_ID)(UnityEngine.Random.Range(0, 8)), GlobalData.Instance.GetPlayerModel(pl));
		}

		// 終了待ち
		// true:終了
		public bool IsDecide()
		{
			// Polled by the owner to know that the entry screen has finished with a confirmed
			// start.
			return isDecide;
		}


		// 初期化
		public override void Init()
		{
			// In editor mode, the editor entry scene is initialised before any slot state is set.
			if (IsStageEditor())
			{
				editPlayerEntry.InitializeEntry();
			}

			isDecide = false;

			// Entry flags are reset first so the per-slot loop below starts every player as not
			// joined.
			GlobalData.Instance.InitPlayerEntry();
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
			{
				dispPlayerStatus[(int)pl].Init();

				// Passing se as false resets every slot to the pre-entry model without playing
				// join or cancel sounds.
				SetPlayerEntry(pl, false, false);
				SetNameSprite(pl, GlobalData.Instance.GetPlayerModel(pl));
				// Slot 0's level badge is turned off here. The loop below starts at LONG_SHOT and
				// only sets icons whose index it reaches.
				dispPlayerStatus[(int)pl].skillIcons[0].lv.enabled = false;

				// スキル一覧表示設定
				for (SKILL_KIND skillKind = SKILL_KIND.LONG_SHOT; skillKind < SKILL_KIND.NUM; skillKind++)
				{
					// Kinds beyond the icon array's length are skipped, so the array can be
					// shorter than SKILL_KIND.NUM.
					if (dispPlayerStatus[(int)pl].skillIcons.Length > (int)skillKind)
					{
						int lv=GlobalData.Instance.GetSkillLevel(skillKind);
						// Held skills show their small icon and level badge. Missing skills hide
						// both images.
						if (lv > 0)
						{
							var info=GlobalData.Instance.GetSkillInfo(skillKind);
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].icon.sprite = info.iconS;
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].icon.enabled = true;
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].lv.enabled = true;
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].lv.sprite = skillLvSprites[lv];
						}
						else
						{
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].icon.enabled = false;
							dispPlayerStatus[(int)pl].skillIcons[(int)skillKind].lv.enabled = false;
						}
					}
				}
			}

			// Init ends with the OK prompt closed.
			OkClose();

			// 初期モデル再生
			if (editPlayerEntry)
			{
				// Re-activates the editor entry object, which DispOff deactivates.
				editPlayerEntry.gameObject.SetActive(true);
			}
		}

		// 毎フレームイベント
		private void Update()
		{
	
			// アニメーションを更新
			AnimatorStateUpdate();

			// 設定UIチェック
			if (!Singleton<SettingUIManager>.Instance.IsHide(SettingUIManager.UI_KIND.BUTTON_SETTING_MENU))
			{
				// While the button settings menu is showing, entry input is ignored entirely.
				return;
			}

			// 移動中
			if (!IsIdle() && !IsIdleOk())
			{
				// Input proceeds only if either this panel or its OK animation is idle. While both
				// are still animating, the frame is skipped.
				return;
			}
			if (IsHide())
			{
				return;
			}

			// STARTボタン設定メニューを許可
			InputManager.Instance.SetIsButtonSettingMenu(true,true);

			// 決定使用OK中
			if (IsStartWait() && !isDecide)
			{
				// The OK prompt shows only while every joined player is in START_WAIT and no start
				// has been confirmed yet. In any other case it is closed each frame.
				OkOpen();
			}
			else
			{
				OkClose();
			}

			// 決定使用OK中
			if (IsStartWait() && isDecide)
			{
				// After the start is confirmed, all further input is ignored.
				return;
			}

			// 1P操作プレイヤー以外チェック
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_2; pl < PLAYER_CTRL.NUM; pl++)
			{
				// If a controller is assigned to slot 2, 3 or 4 this frame, the key configuration
				// is refreshed and the rest of the frame is skipped.
				if (InputManager.Instance.SetPlayerController(pl))
				{
					GlobalData.Instance.UpdateButtonKeyConfig();
					return;
				}
			}

			// 1p優先
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_4; pl >= PLAYER_CTRL.PL_1; pl--)
			{
				// Slots are handled from PL_4 down to PL_1, so PL_1's input is applied last in
				// each frame.
				switch(dispPlayerStatus[(int)pl].step)
				{
					case PlayerEntryDispStatus.STEP.ENTRY:
						// エントリー時
						// A際にエントリー
						if (InputManager.Instance.IsPadTriggerKey(InputManager.KeyID.ENTER, pl))
						{
							// A slot joins on ENTER through IsPadTriggerKey, or on X, Y, R1, L1,
							// R2 or L2 through IsNpadTriggerKey. Each branch joins the slot and
							// opens skill selection the same way.
							SetPlayerEntry(pl,true);

							// キャラ設定開始
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.X, pl))
						{ 
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.Y, pl))
						{
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, pl))
						{
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, pl))
						{
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R2, pl))
						{
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L2, pl))
						{
							SetPlayerEntry(pl, true); 
							dispPlayerStatus[(int)pl].StartSelSkill();
						}
						else if (InputManager.Instance.IsPadTriggerKey(InputManager.KeyID.CANCEL, pl)
							&& pl == PLAYER_CTRL.PL_1)
						{
							// Only PL_1 can leave the screen, using cancel while not yet joined.
							// The game mode decides which menu is returned to: the editor menu,
							// the challenge title or the world map.
							DispOffPlayerModelAll();
							AudioManager.Instance.PlaySE(UI_SE.RETURN);

							// エントリーシーン離脱
							isDecide = false;
							if (GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
							{
								Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
							}
							else if (GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE)
							{
								Singleton<WorldUIManager>.Instance.SetMode(WorldUIManager.UI_MODE.CHALLENGE_TITLE);
							}
							else
							{
								Singleton<WorldUIManager>.Instance.SetMode(WorldUIManager.UI_MODE.MAP);
							}
						}
						break;

					// The cursor is switched on every frame the slot is in SKILL_SEL.
					case PlayerEntryDispStatus.STEP.SKILL_SEL:
						// スキル増減チェック

						// カーソルON
						dispPlayerStatus[(int)pl].skillCursor.gameObject.SetActive(true);

						// 参加中
						if (GlobalData.Instance.GetPlayerEntry(pl))
						{
							// スキル選択終了してなければリターン
							if (!dispPlayerStatus[(int)pl].IsSelSkill())
							{
								// Input waits until the skill panel has finished opening.
								break;
							}

							// A skill can be confirmed only if it is held (level above zero) or
							// NONE is chosen. Confirming an unheld skill does nothing.
							if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, pl))
							{
								// 実行ボタン押された時

								// スキル使うときのみ表示
								if (GlobalData.Instance.GetSkillLevel(GlobalData.Instance.GetSkillKind(pl)) > 0 || GlobalData.Instance.GetSkillKind(pl)==SKILL_KIND.NONE)
								{
									// スタート待機
									dispPlayerStatus[(int)pl].DecideSkill();
									// The cursor is hidden once the slot moves to START_WAIT.
									dispPlayerStatus[(int)pl].skillCursor.gameObject.SetActive(false);

									// 実行演出AP（カメラよってる）
									if (IsStageEditor())
									{
										editPlayerEntry.AnimateEntry(pl, EditPlayerEntry.ENTRY_ANIMATION.ENTRY3);
									}
									else
									{
										Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(pl, SceneWorld.ENTRY_ANIMATION.ENTRY3);
									}

									// SE116 is the same sound SetPlayerEntry plays on joining.
									AudioManager.Instance.PlaySysSE("SE116");
									AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_ENTRY_SKILL, GlobalData.Instance.GetPlayerModel(pl));
								}
							}
							else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, pl))
							{
								// エントリー取り消し
								dispPlayerStatus[(int)pl].Close();
								// Cancel undoes the entry: Close resets step to ENTRY, and
								// SetPlayerEntry clears the flag and plays the cancel sound.
								dispPlayerStatus[(int)pl].skillCursor.gameObject.SetActive(false);
								SetPlayerEntry(pl, false);
							}
							else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, pl))
							{
								// 右に送り
								SKILL_KIND kind = GlobalData.Instance.GetSkillKind(pl);
								// Right steps to the next kind. Going past the last kind wraps to
								// NONE.
								kind++;

								if (kind >= SKILL_KIND.NUM)
								{
									kind = SKILL_KIND.NONE;
								}

								GlobalData.Instance.SetSkillKind(pl, kind);
								if (kind == SKILL_KIND.NONE)
								{
									AudioManager.Instance.PlaySysSE("SE119");
								}
								else
								{
									AudioManager.Instance.PlaySysSE("SE118");
								}
							}
							else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, pl))
							{
								// 左に送り
								SKILL_KIND kind = GlobalData.Instance.GetSkillKind(pl);
								// Left steps back. Going below NONE wraps to DASH.
								kind--;

								if (kind < SKILL_KIND.NONE)
								{
									kind = SKILL_KIND.DASH;
								}

								GlobalData.Instance.SetSkillKind(pl, kind);
								if (kind == SKILL_KIND.NONE)
								{
									AudioManager.Instance.PlaySysSE("SE119");
								}
								else
								{
									AudioManager.Instance.PlaySysSE("SE118");
								}
							}
							else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, pl))
							{
								// 上にに送り
								SKILL_KIND kind = GlobalData.Instance.GetSkillKind(pl);
								// Up adds three kinds and wraps by subtracting NUM. For example,
								// kind NUM-1 becomes NUM+2, then 2.
								kind += 3;

								if (kind >= SKILL_KIND.NUM)
								{
									kind -= SKILL_KIND.NUM;
								}

								GlobalData.Instance.SetSkillKind(pl, kind);
								if (kind == SKILL_KIND.NONE)
								{
									AudioManager.Instance.PlaySysSE("SE119");
								}
								else
								{
									AudioManager.Instance.PlaySysSE("SE118");
								}
							}
							else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, pl))
							{
								// 下に送り
								SKILL_KIND kind = GlobalData.Instance.GetSkillKind(pl);
								// Down subtracts three kinds and wraps by adding NUM when the
								// result falls below NONE.
								kind -= 3;

								if (kind < SKILL_KIND.NONE)
								{
									kind += (int)SKILL_KIND.NUM;
								}

								GlobalData.Instance.SetSkillKind(pl, kind);
								if (kind == SKILL_KIND.NONE)
								{
									AudioManager.Instance.PlaySysSE("SE119");
								}
								else
								{
									AudioManager.Instance.PlaySysSE("SE118");
								}
							}
							// Runs every idle frame for a joined player, whether or not a key was
							// pressed, so the display and cursor always follow the stored kind.
							SetSkillDisp(pl);
						}
						else
						{
							// 参加してないなら終了
							dispPlayerStatus[(int)pl].Close();
						}
						break;

					case PlayerEntryDispStatus.STEP.START_WAIT:
						// 終了待ち

						// 出ルーチンは実行後も入ってくるのでここから
						if (dispPlayerStatus[(int)pl].IsOk())
						{
							// Returns the slot to SKILL_SEL and hides its model with the exit
							// animation.
							if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, pl))
							{
								// 一つ前に戻る
								dispPlayerStatus[(int)pl].StartSelSkill();

								// モデル退出演出AP
								if (IsStageEditor())
								{
									editPlayerEntry.AnimateEntry(pl, EditPlayerEntry.ENTRY_ANIMATION.HIDE);
								}
								else
								{
									Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(pl, SceneWorld.ENTRY_ANIMATION.HIDE);
								}

								AudioManager.Instance.PlaySysSE("SE119");

							}
							// L1：左
							else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, pl))
							{
								// 前のモデルを入り演出込みで変更
								if (IsStageEditor())
								{
									// L1 switches to the previous model with the ENTRY3 animation.
									// CharaCursorL then updates the name to match.
									editPlayerEntry.SubChangeEntryPlayerModel(pl, EditPlayerEntry.ENTRY_ANIMATION.ENTRY3);
								}
								else
								{
									Singleton<WorldUIManager>.Instance.SubChangeEntryPlayerModel(pl, SceneWorld.ENTRY_ANIMATION.ENTRY3);
								}
								// Must follow the model change, because CharaCursorL reads the
								// slot's new model for the name and voice.
								CharaCursorL(pl);
							}
							// R1：右
							else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, pl))
							{
								// 次のモデルを入り演出込みで変更
								if (IsStageEditor())
								{
									editPlayerEntry.AddChangeEntryPlayerModel(pl, EditPlayerEntry.ENTRY_ANIMATION.ENTRY3);
								}
								else
								{
									Singleton<WorldUIManager>.Instance.AddChangeEntryPlayerModel(pl, SceneWorld.ENTRY_ANIMATION.ENTRY3);
								}
								CharaCursorR(pl);
							}
							// 決定
							else if (IsStartWait() && InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
							{
								// The start is confirmed only by pad 1, and only while every
								// joined player is waiting. SetGlobalData copies WorldUIManager's
								// area id into GlobalData before the screen hides.
								AudioManager.Instance.PlaySE(UI_SE.DECIDE);

								SetGlobalData();

								// 終了フラグ
								isDecide = true;

								OkClose();

								// 全プレイヤーのモデルを退場
								if (Singleton<Mother>.Instance.CurrentSceneName() == SceneName.GetSceneName(SceneName.SceneID.SceneStageEditMode)
									&& GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR)
								{
									Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.HIDE);
								}
								else
								{
									Singleton<WorldUIManager>.Instance.SetMode(WorldUIManager.UI_MODE.HIDE);
								}

								// プレイヤーのモデル演出オフ
								for (PLAYER_CTRL i = PLAYER_CTRL.PL_1; i < PLAYER_CTRL.NUM; i++)
								{
									if (IsStageEditor())
									{
										editPlayerEntry.AnimateEntry(i, EditPlayerEntry.ENTRY_ANIMATION.HIDE);
									}
									else
									{
										Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(i, SceneWorld.ENTRY_ANIMATION.HIDE);
									}
								}

								// STARTボタン設定メニューを禁止
								InputManager.Instance.SetIsButtonSettingMenu(false,true);
							}
						}
						break;
				}
			}
		}

		// グローバルデータ設定
		void SetGlobalData()
		{
			// エリアIDコピー
			GlobalData.Instance.SetAreaID(Singleton<WorldUIManager>.Instance.GetAreaID());
		}

		// プレイヤーのモデル全てのエントリー演出オフ

		void DispOffPlayerModelAll()
		{
			// In the editor, TerminateEntry is called once. Otherwise every slot's world model
			// gets the HIDE animation.
			if (IsStageEditor())
			{
				// マップエディタのエントリードア演出
				editPlayerEntry.TerminateEntry();
			}
			else
			{
				for (PLAYER_CTRL i = PLAYER_CTRL.PL_1; i < PLAYER_CTRL.NUM; i++)
				{
					// プレイヤーのモデル演出
					Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(i, SceneWorld.ENTRY_ANIMATION.HIDE);
				}
			}
		}

		// 破棄
		private void OnDestroy()
		{
			// Lets the editor entry scene shut down when this UI is destroyed.
			if (IsStageEditor())
			{
				editPlayerEntry.TerminateEntry();
			}
		}

		// 終了処理
		public void DispOff()
		{
			// Does nothing after a confirmed start, leaving the models and state for the next
			// scene.
			if (isDecide)
				return;

			// プレイヤーのモデル演出
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_4; pl >= PLAYER_CTRL.PL_1; pl--)
			{
				// Per-slot resetting only happens in editor mode. There, each slot is pushed back
				// through skill selection, hidden, closed and marked not joined, and the OK prompt
				// and all models are shut each pass.
				if (IsStageEditor())
				{
					// 一つ前に戻る
					dispPlayerStatus[(int)pl].StartSelSkill();

					// モデル演出
					editPlayerEntry.AnimateEntry(pl, EditPlayerEntry.ENTRY_ANIMATION.HIDE);
					dispPlayerStatus[(int)pl].Close();
					dispPlayerStatus[(int)pl].skillCursor.gameObject.SetActive(false);
					SetPlayerEntry(pl, false);

					// OK画像オフ                
					OkClose();
					DispOffPlayerModelAll();
				}
			}

			// モデルを外す
			if (editPlayerEntry)
			{
				// Deactivated here and re-activated by Init.
				editPlayerEntry.gameObject.SetActive(false);
			}
		}


		// プレイヤー参加設定
		void SetPlayerEntry(PLAYER_CTRL pl,bool tf,bool se = true)
		{
			// The global entry flag is written first, so the sounds and the SetSkillDisp call
			// below see the new state.
			GlobalData.Instance.SetPlayerEntry(pl, tf);
			if (tf)
			{
				// 参加
				if (se)
				{
					// Join sound and voice play only when se is true. Init passes false.
					AudioManager.Instance.PlaySysSE("SE116");
					AudioManager.Instance.PlayVoice(VOICE_ID.PLAYER_ENTRY_JOIN, GlobalData.Instance.GetPlayerModel(pl));
				}

				// エントリー中モデル
				if (IsStageEditor())
				{
					editPlayerEntry.AnimateEntry(pl, EditPlayerEntry.ENTRY_ANIMATION.ENTRY2);
				}
				else
				{
					Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(pl, SceneWorld.ENTRY_ANIMATION.ENTRY2);
				}
			}
			else
			{
				// 離脱
				if (se)
				{
					// Leaving plays the cancel sound and puts the model back to its pre-entry
					// ENTRY1 animation.
					AudioManager.Instance.PlaySE(UI_SE.CANCEL);
				}

				// エントリー前モデル
				if (IsStageEditor())
				{
					editPlayerEntry.AnimateEntry(pl, EditPlayerEntry.ENTRY_ANIMATION.ENTRY1);
				}
				else
				{
					Singleton<WorldUIManager>.Instance.SetEntryPlayerAnim(pl, SceneWorld.ENTRY_ANIMATION.ENTRY1);
				}
			}

			// UI
			dispPlayerStatus[(int)pl].SetEntry(tf);
			// The panel opens or closes to match tf, then the skill display is refreshed for the
			// slot's current kind.
			SetSkillDisp(pl);
		}

		// スキル一覧表示全員
		void SetSkillDispAll()
		{
			// Refreshes every slot in order from PL_1.
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
			{
				SetSkillDisp(pl);
			}
		}

		// スキル設定表示
		void SetSkillDisp(PLAYER_CTRL pl)
		{
			// スキル未取得なら空白
			if (GlobalData.Instance.GetSkillLevel(GlobalData.Instance.GetSkillKind(pl)) <= 0
				&& GlobalData.Instance.GetSkillKind(pl)!=SKILL_KIND.NONE)
			{
				// ハテナがあるINFO取得
				var info = GlobalData.Instance.GetSkillInfo(SKILL_KIND.NUM);
				// An unheld, non-NONE kind is shown using the info stored under SKILL_KIND.NUM,
				// marked in the code as the question-mark entry, instead of the real skill's info.
				dispPlayerStatus[(int)pl].SetSkillStatus(info);
			}
			else
			{
				// スキル情報から表示
				var info = GlobalData.Instance.GetSkillInfo(pl);
				// Held skills and NONE are shown using the player's own skill info.
				dispPlayerStatus[(int)pl].SetSkillStatus(info);
			}

			// x,yポジションはスキルから
			SetSkillCursor(pl, GlobalData.Instance.GetSkillKind(pl));
		}

		// スキルカーソル位置設定
		void SetSkillCursor(PLAYER_CTRL pl, SKILL_KIND kind)
		{
			// スキルの種類によってカーソル位置変更
			foreach (var skill in dispPlayerStatus[(int)pl].skillIcons)
			{
				// Every icon whose kind matches moves the cursor, so the last match wins. If
				// nothing matches, the cursor stays where it was.
				if (skill.kind == kind)
				{
					// Uses the icon's world position, so the cursor needs no layout-specific
					// offset.
					dispPlayerStatus[(int)pl].skillCursor.position = skill.icon.GetComponent<RectTransform>().position;
				}
			}
		}

		//---------------------------------------------------
		/// 開始ボタン待ち

		// 待ち終了チェック
		// trueで終了
		bool IsStartWait()
		{
			// Waiting never counts as finished while PL_1 has not joined.
			if (GlobalData.Instance.GetPlayerEntry(PLAYER_CTRL.PL_1) == false)
			{
				// メインプレイヤー
				return false;
			}

			// Every joined slot must be in START_WAIT. For example, if PL_1 and PL_3 have joined
			// and PL_3 is still in SKILL_SEL, this returns false.
			for (PLAYER_CTRL pl = PLAYER_CTRL.PL_1; pl < PLAYER_CTRL.NUM; pl++)
			{
				if (GlobalData.Instance.GetPlayerEntry(pl) == true
					&& dispPlayerStatus[(int)pl].step != PlayerEntryDispStatus.STEP.START_WAIT)
				{
					return false;
				}
			}

			// Reached when PL_1 has joined and no joined slot is outside START_WAIT.
			return true;
		}

		// OKボタン表示
		public void OkOpen()
		{
			// アクティブ化するとき
			gameObject.SetActive(true);

			// アニメーションを開始
			if (!animator)
			{
				// Same lazy animator lookup as PlayerEntryInfoUI, but applied to this screen's own
				// OK prompt.
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			animator.SetBool("OkOpen", true);
			animator.SetBool("OkClose", false);
		}

		// OKボタン終了
		public void OkClose()
		{
			// アニメーションを開始
			if (!animator)
			{
				animator = GetComponent<Animator>();
			}
			if (!animator)
				return;
			animator.enabled = true;
			animator.SetBool("OkClose", true);
			animator.SetBool("OkOpen", false);
		}

		// ボタン待機中か
		public bool IsIdleOk()
		{
			// True only when this screen is open, active and its animator is in UIOkIdle. Update
			// uses this to let input through while the prompt is idle.
			if (isOpened)
			{
				if (this.gameObject.activeSelf && animator)
				{
					return animator.GetCurrentAnimatorStateInfo(0).IsName("UIOkIdle");
				}
			}
			return false;
		}
	}
}
