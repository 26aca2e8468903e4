using UnityEngine;

namespace LORNEREX{
	/// <summary>
	/// シーン別のUI情報を管理するクラスです
	/// </summary>
	[ExecuteInEditMode]
    public class StageUIManager : Singleton<StageUIManager> {

		/// <summary> ステージのUI種別 </summary>
		public enum UI_KIND {
			/// <summary>
			/// NONE is never opened or closed by the all-UI loops.
			/// </summary>
			NONE = 0,

			STAGE_PARAM,
			AREA_START,
			AREA_RESULT,
			ITEM_GET,
			EXTEND_GET,
			PAUSE,
			CONTINUE,
			GAMEOVER,
			STAGE_RESULT,
			EDITOR_PAUSE,

			/// <summary>
			/// NUM marks the count and ends the loops in OpenAllUI and CloseAllUI. New kinds must
			/// go above it, and each one needs a case in IsIdle, IsHide, Open and Close.
			/// </summary>
			NUM,
		}

		[SerializeField] private StageParamUI		stageParam;
		[SerializeField] public AreaStartUI			areaStart;      //エリアスタートUI
		[SerializeField] public AreaResultUI		areaResult;		//エリアリザルトUI
        [SerializeField] public ItemGetUI			itemGet;		//アイテム取得UI
		[SerializeField] public ExtendGetUI			extendGet;		//エクステンド取得UI
        [SerializeField] public StageResultUI		stageResult;	//ステージリザルトUI
		[SerializeField] public UIPartController[]	bossNameUI;     //ボス名前UI
		[SerializeField] public UIPartController	bossStartUI;    //ボススタートUI

		/// <summary> ポーズUI </summary>
		[SerializeField] public PauseUI		pauseUI;
		/// <summary> コンティニューUI </summary>
		[SerializeField] public ContinueUI	continueUI;
		/// <summary> ゲームオーバーUI </summary>
		[SerializeField] public UIPartController		gameoverUI;
		/// <summary> エディットポーズUI </summary>
		[SerializeField] public StageEditorPauseUI		editorPauseUI;


		/// <summary> ボス名前描画開始 </summary>
		/// <param name="kind"> ボス種別</param>
		public void BossNameStart(BOSS_KIND kind) {
			// The boss kind is used directly as the array index. Kinds with no entry in bossNameUI
			// are skipped, so the array order must match BOSS_KIND.
			if( bossNameUI.Length <= (int)kind ) { return; }
			bossNameUI[(int)kind].Open();
		}

		/// <summary> ボス名前を開いているか判定 </summary>
		/// <param name="kind"> 判定tするボス種別 </param>
		/// <returns> 開いているかどうか </returns>
		public bool IsBossNameOpen(BOSS_KIND kind) {
			// A boss kind with no entry reports false, so a wait on it does not end through this
			// check.
			if( bossNameUI.Length <= (int)kind ) { return false; }
			return bossNameUI[(int)kind].IsIdle();
		}

		/// <summary> ボススタート描画開始 </summary>
		public void BossStartStart() {
			bossStartUI.Open();
		}

		/// <summary> ボススタートを開いているか </summary>
		/// <returns>開いているかどうか</returns>
		public bool IsBossStartOpen() {
			return bossStartUI.IsIdle();
		}
		
		/// <summary> ポーズUIにスクリーンショット分をセット </summary>
		/// <param name="renderTex">背景に入れるRenderTexture</param>
		public void SetPauseBackImage(RenderTexture renderTex) {
		}

		/// <summary> コンティニューUIにスクリーンショット分をセット </summary>
		/// <param name="renderTex">背景に入れるRenderTexture</param>
		public void SetContinueBackImage(RenderTexture renderTex) {
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="parent">親のTransform</param>
		public void Init(Transform parent) {
			// The world position is kept while reparenting. The offsets and scale are then reset
			// so the panel stretches to fill the parent, whatever scale it picked up from its old
			// position.
			transform.SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;

			//各UIをセットアップ
			if(stageParam){ stageParam.Init(); }

			// The pause UI starts at full size and the extend parts start hidden, before any Open
			// call.
			SetPauseUIScale(1.0f);
			DispExtend(false);
		}


		/// <summary>
		/// UIは開く処理が終了したかを判定
		/// </summary>
		/// <param name="kind">判定対象のUI種別</param>
		/// <returns> 開く処理が終了しているか</returns>
		public bool IsIdle(UI_KIND kind) {
			switch( kind ) {
			case UI_KIND.STAGE_PARAM:	return stageParam && stageParam.IsIdle();
			// Area start reports readiness through IsOpen rather than IsIdle. A missing reference
			// returns false, so a caller waiting on this never proceeds.
			case UI_KIND.AREA_START:	return areaStart && areaStart.IsOpen();
			case UI_KIND.AREA_RESULT:	return areaResult && areaResult.IsIdle();
			case UI_KIND.ITEM_GET:		return itemGet && itemGet.IsIdle();
			case UI_KIND.EXTEND_GET:	return extendGet && extendGet.IsIdle();
			case UI_KIND.PAUSE:			return pauseUI && pauseUI.IsIdle();
			case UI_KIND.CONTINUE:		return continueUI && continueUI.IsIdle();
			case UI_KIND.GAMEOVER:		return gameoverUI && gameoverUI.IsIdle();
			case UI_KIND.STAGE_RESULT:	return stageResult && stageResult.IsIdle();
			case UI_KIND.EDITOR_PAUSE:	return editorPauseUI && editorPauseUI.IsIdle();
			}

			// NONE, NUM and any kind without a case count as idle, so a wait on them ends at once.
			return true;
		}

		/// <summary>
		/// UIが閉じきったかを判定
		/// </summary>
		/// <param name="kind">判定対象のUI種別</param>
		/// <returns> 閉じきったか</returns>
		public bool IsHide(UI_KIND kind) {
			// UIs that are not assigned count as hidden for the stage param, area result, item,
			// extend and stage result kinds. For pause, game-over, continue and editor pause, the
			// reference must be assigned for the result to be true. AREA_START has no case here
			// and always reports true.
			switch( kind ) {
			case UI_KIND.STAGE_PARAM:	return !stageParam || stageParam.IsHide();
			case UI_KIND.AREA_RESULT:	return !areaResult || areaResult.IsHide();
			case UI_KIND.ITEM_GET:		return !itemGet	|| itemGet.IsHide();
			case UI_KIND.EXTEND_GET:	return !extendGet || extendGet.IsHide();
			case UI_KIND.PAUSE:			return pauseUI && pauseUI.IsHide();
			case UI_KIND.GAMEOVER:		return gameoverUI && gameoverUI.IsHide();
			case UI_KIND.CONTINUE:		return continueUI && continueUI.IsHide();
			case UI_KIND.STAGE_RESULT:	return !stageResult || stageResult.IsHide();
			case UI_KIND.EDITOR_PAUSE:	return editorPauseUI && editorPauseUI.IsHide();
			}

			return true;
		}

		/// <summary>
		/// UIを開く
		/// </summary>
		/// <param name="kind">開くUI種別</param>
		public void Open(UI_KIND kind) {
			switch( kind ) {
			case UI_KIND.STAGE_PARAM: if(stageParam) { stageParam.Open();     return; } break;
			case UI_KIND.AREA_START:  if(areaStart)  { areaStart.Open();      return; } break;
			case UI_KIND.AREA_RESULT: if(areaResult) { areaResult.Open();     return; } break;
			case UI_KIND.ITEM_GET:    if(itemGet)    { itemGet.Open();        return; } break;
			case UI_KIND.EXTEND_GET:  if(extendGet)  { extendGet.Open();		return; } break;
			// The scale is reset before opening, so a size set earlier with SetPauseUIScale does
			// not carry over into the next pause.
			case UI_KIND.PAUSE:       SetPauseUIScale(1.0f);
									  // Init runs before each Open, so the menu is rebuilt every
									  // time it is shown.
									  if(pauseUI) { pauseUI.Init(); pauseUI.Open(); return;  } break;
			case UI_KIND.CONTINUE:    if(continueUI) { continueUI.Init(); continueUI.Open(); return; } break;
			case UI_KIND.GAMEOVER:    if(gameoverUI) { gameoverUI.Init(); gameoverUI.Open();   return; } break;
			case UI_KIND.STAGE_RESULT:if(stageResult){ stageResult.Open();    return; } break;
			// As with pause, the editor pause menu returns to full size and is initialised every
			// time it is opened.
			case UI_KIND.EDITOR_PAUSE :SetEditorPauseUIScale(1.0f);
									  if(editorPauseUI) { editorPauseUI.Init(); editorPauseUI.Open();   } break;
			}
		}

		/// <summary>
		/// カーソルを押したときの処理
		/// </summary>
		/// <param name="kind"> ポーズに置き換えるボタン種別 </param>
		public void SetSelectPauseCursor(PauseUI.BUTTON_KIND kind) {
			// Only the highlighted button changes. The decided button is read separately through
			// GetDecideButtonPause.
			if( pauseUI    ) { pauseUI.SetSelButton(kind); }
		}
		/// <summary>
		/// カーソルを押したときの処理
		/// </summary>
		/// <param name="kind"> エディットポーズに置き換えるボタン種別 </param>
		public void SetSelectEditorPauseCursor(StageEditorPauseUI.BUTTON_KIND kind) {
			if( editorPauseUI    ) { editorPauseUI.SetSelButton(kind); }
		}

		/// <summary>
		/// 全てのUIを開く
		/// </summary>
		public void OpenAllUI() {
			// Every kind from NONE+1 up to but not including NUM is visited, so the UI_KIND values
			// must stay contiguous. With NONE = 0 and NUM = 11, kinds 1 to 10 are opened. That
			// includes the pause, continue, game-over and editor-pause menus.
			for(UI_KIND kind = UI_KIND.NONE+1; kind < UI_KIND.NUM; ++ kind ) {
				Open((UI_KIND)kind);
			}
		}

		/// <summary>
		/// UIを閉じる
		/// </summary>
		/// <param name="kind">閉じるUI種別</param>
		public void Close(UI_KIND kind) {
			// AREA_START has no case, so Close and CloseAllUI leave the area start UI as it is.
			switch( kind ) {
			case UI_KIND.STAGE_PARAM:	if(stageParam)  { stageParam.Close();	 } break;
			case UI_KIND.AREA_RESULT:	if(areaResult)  { areaResult.Close();    } break;
			case UI_KIND.ITEM_GET:		if(itemGet)		{ itemGet.Close();       } break;
			case UI_KIND.EXTEND_GET:	if(extendGet)	{ extendGet.Close();     } break;
			case UI_KIND.PAUSE:			if(pauseUI)		{ pauseUI.Close();       } break;
			case UI_KIND.CONTINUE:		if(continueUI)	{ continueUI.Close();    } break;
			case UI_KIND.GAMEOVER:		if(gameoverUI)	{ gameoverUI.Close();    } break;
			case UI_KIND.STAGE_RESULT:	if(stageResult)	{ stageResult.Close();   } break;
			case UI_KIND.EDITOR_PAUSE:	if(editorPauseUI) { editorPauseUI.Close(); } break;
			}
		}

		/// <summary> 現在登録しているUIをすべて閉じる </summary>
		public void CloseAllUI() {
			for(UI_KIND kind = UI_KIND.NONE+1; kind < UI_KIND.NUM; ++ kind ) {
				Close((UI_KIND)kind);
			}
		}

		/// <summary> ポーズUIで決定された際に決定したボタンを取得 </summary>
		/// <returns> 決定したボタンのボタン種別 </returns>
		public PauseUI.BUTTON_KIND		GetDecideButtonPause() {
			// This reads the pause UI directly, so pauseUI must be assigned before calling.
			return pauseUI.GetDecideButton();
		}

		/// <summary> エディットポーズUIで決定された際に決定したボタンを取得 </summary>
		/// <returns> 決定したボタンのボタン種別 </returns>
		public StageEditorPauseUI.BUTTON_KIND		GetDecideButtonEditorPause() {
			// This reads the editor pause UI directly, so editorPauseUI must be assigned.
			return editorPauseUI.GetDecideButton();
		}

		/// <summary> エディットポーズUIの項目を選択できるかを設定 </summary>
		public void SetEnableeButtonEditorPause(StageEditorPauseUI.BUTTON_KIND kind, bool tf) {
			// The button state is set on editorPauseUI directly, so it must be assigned.
			editorPauseUI.SetEnableeButton(kind, tf);
		}

		/// <summary> ポーズUIの大きさを設定 </summary>
		public void SetPauseUIScale(float scale) {
			// The same value is applied on all three axes, so the menu scales uniformly. A value
			// of 1 is full size.
			if(pauseUI) { pauseUI.transform.localScale = new Vector3(scale, scale, scale); }
		}

		/// <summary> エディットポーズUIの大きさを設定 </summary>
		public void SetEditorPauseUIScale(float scale) {
			if(editorPauseUI) { editorPauseUI.transform.localScale = new Vector3(scale, scale, scale); }
		}

		/// <summary> コンティニューUIでコンティニューボタンか終了ボタンが決定された際に返す種別です </summary>
		public ContinueUI.BUTTON_KIND GetDecideButtonContinue() { return continueUI.GetDecideButton(); }
		/// <summary> コンティニューUIでの通常ボタンと隠しボタンの切り替え設定 </summary>
		/// <param name="tf"> 隠しボタンかどうか </param>
		public void SetEnableInvisibleContinue(bool tf) {
			// The continue UI is used without a check, so continueUI must be assigned.
			continueUI.SetEnableInvisible(tf);
		}
		/// <summary> 　残機数設定 </summary>
		/// <param name="num">残機数</param>
		public void		SetLife(int num)				{ if(stageParam) { stageParam.SetLife(num); } }
		/// <summary> 　スコア設定 </summary>
		/// <param name="score">スコア</param>
		public void		SetScore(int score)				{ if(stageParam) { stageParam.SetScore(score); } }
		/// <summary> 　残り時間設定 </summary>
		/// <param name="time">残り時間</param>
		public void		SetTime(float time)				{ if(stageParam) { stageParam.SetTime(time); } }
		/// <summary> 　ステージ番号設定 </summary>
		/// <param name="tf"> 描画するかどうか </param>
		/// <param name="no"> 表示する番号 </param>
		public void		SetStageNo(bool tf, int no)		{ if(stageParam) { stageParam.SetDispStageNo(tf, no); } }

		//エクステンドパーツの処理
		/// <summary> エクステンド取得で取得したエクステンドの設定を初期化 </summary>
		public void InitExtendGet()						{ if(stageParam) { stageParam.InitExtendGet(); } }
		/// <summary> エクステンド取得の取得状況を設定 </summary>
		/// <param name="tf">取得したかどうか</param>
		/// <param name="anim">アニメーションを再生するか</param>
		public void SetExtend(EXTEND_KIND kind, bool tf, bool anim = true)	{ if(stageParam) { stageParam.SetExtend(kind, tf, anim); } }
		/// <summary> エクステンドパーツが非表示になっているか判定 </summary>
		/// <returns>非表示になったか</returns>
		public bool IsHideExtend() { return !stageParam || stageParam.IsHideExtend(); }
		/// <summary> エクステンドパーツを表示するかどうか </summary>
		/// <param name="tf"> 表示する時はtrue </param>
		public void DispExtend(bool tf) {
			// Without a stage param UI, showing or hiding the extend parts does nothing, and
			// IsHideExtend reports them as hidden.
			if(stageParam) {
				if(tf) {
					stageParam.OpenExtend();
				}else{
					stageParam.CloseExtend();
				}
			}
		}

		//スキルパラメータパーツの処理
		/// <summary> スキルパラメータを初期化 </summary>
		public void InitSkillParam()				{ if(stageParam) { stageParam.InitSkillParam(); } }
		/// <summary> スキル担当プレイヤー設定 </summary>
		/// <param name="pl"> スキルを使えるプレイヤー情報 </param>
		public void SetSkillActive(PLAYER_CTRL pl)	{ if(stageParam) { stageParam.SetPlayerInfoActive(pl); } }
		/// <summary> スキルのストック数を設定 </summary>
		/// <param name="pl"> ストック数を設定するプレイヤー情報 </param>
		public void SetSkillNum(PLAYER_CTRL pl)		{ if(stageParam) { stageParam.SetSkillNum(pl); } }
		/// <summary> スキルのエナジー量を設定 </summary>
		/// <param name="pl"> エナジー量を設定するプレイヤー情報 </param>
		public void SetSkillEnergy(PLAYER_CTRL pl)	{ if(stageParam) { stageParam.SetSkillEnergy(pl); } }
		/// <summary> プレイヤーの死亡状態を設定 </summary>
		/// <param name="pl"> 設定するプレイヤー情報 </param>
		public void SetDeath(PLAYER_CTRL pl)		{ if(stageParam) { stageParam.SetDeath(pl); } }

	}
}
