/*
 * A singleton that switches the world map's UI panels between display modes and forwards
 * entry-screen model changes to the scene. SetMode records the mode, raises a change flag and
 * opens or closes each panel through Open and Close, which skip missing references. Update then
 * polls IsSetModeWait each frame; once every panel has reached the Idle or Hide state the mode
 * expects, it resets all panels to idle and clears the flag. Callers read the player entry result
 * from GetResultPlayerEntry after the entry panel hides.
 */
using UnityEngine;

namespace LORNEREX
{
	[ExecuteInEditMode]
	public class WorldUIManager : Singleton< WorldUIManager >
	{
		public enum UI_KIND
		{
			NONE,

			AREA_INFO,
			AREA_STATS,
			CTRL_INFO,
			CTRL_INFO_SUB,
			PLAYER_ENTRY,

			NUM,
		};

		public enum UI_MODE
		{
			HIDE,

			MAP,
			CHALLENGE_TITLE,
			ENTRY,
			SETTING,

			ALL,

			NUM
		};

		public enum RESULT
		{
			NONE,
			DECIDE,
			CANSEL,
			NUM
		}


		/// <summary>
		/// Set by the scene through SetSceneWorldInstance; the entry forwarding methods do nothing
		/// until it is set.
		/// </summary>
		private SceneWorld sceneWorld = null;


		/// <summary>
		/// The current mode; UIModeChange stays true from SetMode until Update sees every panel
		/// settled.
		/// </summary>
		private UI_MODE UIMode = UI_MODE.HIDE;
		private bool UIModeChange = false;


		[SerializeField]
		AreaInfoUI areaInfoUI = null;

		[SerializeField]
		AreaStatsUI areaStatsUI = null;

		[SerializeField]
		UIPartController ctrlInfoUI = null;

		[SerializeField]
		UIPartController ctrlInfoSubUI = null;

		[SerializeField]
		PlayerEntryUI playerEntryUI = null;
		
		[SerializeField]
		CongratulationUI congratuationUINormal = null;
		[SerializeField]
		CongratulationUI congratuationUIHard = null;


		public void SetSceneWorldInstance (SceneWorld instance)
		{
			sceneWorld = instance;
		}


		public void SetEntryPlayerAnim(PLAYER_CTRL pl, SceneWorld.ENTRY_ANIMATION anim)
		{
			if (sceneWorld)
			{
				sceneWorld.AnimateEntry(pl, anim);
			}
		}

		public void ChangeEntryPlayerModel(PLAYER_CTRL pl, PLAYER_CTRL mdl, SceneWorld.ENTRY_ANIMATION anim)
		{
			if (sceneWorld)
			{
				sceneWorld.ChangeEntryPlayerModel (pl, mdl, anim);
			}
		}

		public void AddChangeEntryPlayerModel(PLAYER_CTRL pl, SceneWorld.ENTRY_ANIMATION anim)
		{
			if (sceneWorld)
			{
				sceneWorld.AddChangeEntryPlayerModel (pl, anim);
			}
		}

		public void SubChangeEntryPlayerModel(PLAYER_CTRL pl, SceneWorld.ENTRY_ANIMATION anim)
		{
			if (sceneWorld)
			{
				sceneWorld.SubChangeEntryPlayerModel (pl, anim);
			}
		}

		public UI_MODE GetUIMode()
		{
			return UIMode;
		}

		public int GetAreaID()
		{
			return AreaID;
		}

		public void SetActivePlayerEntryUI( bool tf )
		{
			playerEntryUI.gameObject.SetActive(tf);
		}

        public void CongratuationUIOpen( bool isHard )
        {
			if( isHard == true )
            {
				// The panel's object is activated before Open, so the panel runs even if it was
				// left inactive.
				congratuationUIHard.gameObject.SetActive( true );
				congratuationUIHard.Open();
			}
			else
             {
				congratuationUINormal.gameObject.SetActive( true );
				congratuationUINormal.Open();
			}

		}

		public bool IsCongratuationUIOpen( bool isHard )
        {
			if( isHard == true )
				return congratuationUIHard.IsOpen();
			else
				return congratuationUINormal.IsOpen();
		}



		void Update ()
		{
			// The idle reset runs once per mode change, and only after IsSetModeWait reports that
			// no panel is still moving.
			if (UIModeChange
				 && !IsSetModeWait())
			{
				ResetIdleAll ();

				UIModeChange = false;
			}


		}
		
		
		public void Init(Transform parent)
		{
			transform.SetParent(parent, true);
			GetComponent<RectTransform>().offsetMin = Vector2.zero;
			GetComponent<RectTransform>().offsetMax = Vector2.zero;
			transform.localScale = Vector3.one;

			// Area data is applied before SetMode so the panels are initialised when they are
			// later opened; starting in HIDE closes everything.
			SetAreaInfo(GlobalData.Instance.GetAreaID());

			SetMode (UI_MODE.HIDE);
		}


		/// <summary>
		/// The default area until Init applies the one from GlobalData.
		/// </summary>
		int AreaID = 1;


		//================================================================================
		// 表示切り替え
		//================================================================================
		public bool IsSetModeWait()
		{
			// Returns true while any panel has not reached the state the current mode expects.
			// SETTING has no case, so it never waits and the flag clears on the next Update.
			switch (UIMode)
			{
				case UI_MODE.HIDE:
				{
					// Loops start at NONE, which every per-kind method treats as a no-op that
					// reports hidden and idle.
					for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
					{
						if (!IsHide(i))
						{
							return true;
						}
					}
					break;
				}
				case UI_MODE.MAP:
				{
					// MAP expects the four map panels idle and the entry panel hidden.
					if (!IsIdle(UI_KIND.AREA_INFO)
					    || !IsIdle(UI_KIND.AREA_STATS)
					    || !IsIdle(UI_KIND.CTRL_INFO)
						|| !IsIdle(UI_KIND.CTRL_INFO_SUB)
						|| !IsHide(UI_KIND.PLAYER_ENTRY))
					{
						return true;
					}
					break;
				}
				case UI_MODE.CHALLENGE_TITLE:
				{
					// CHALLENGE_TITLE expects only the control info panel idle and everything else
					// hidden.
					if (!IsHide(UI_KIND.AREA_INFO)
					    || !IsHide(UI_KIND.AREA_STATS)
					    || !IsIdle(UI_KIND.CTRL_INFO)
						|| !IsHide(UI_KIND.CTRL_INFO_SUB)
					    || !IsHide(UI_KIND.PLAYER_ENTRY))
					{
						return true;
					}
					break;
				}
				case UI_MODE.ENTRY:
				{
					// ENTRY expects control info and player entry idle and the rest hidden.
					if (!IsHide(UI_KIND.AREA_INFO)
						|| !IsHide(UI_KIND.AREA_STATS)
					    || !IsIdle(UI_KIND.CTRL_INFO)
					    || !IsHide(UI_KIND.CTRL_INFO_SUB)
					    || !IsIdle(UI_KIND.PLAYER_ENTRY))
					{
						return true;
					}
					break;
				}
				case UI_MODE.ALL:
				{
					for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
					{
						if (!IsIdle(i))
						{
							return true;
						}
					}
					break;
				}
			}

			return false;
		}


		/// <summary>
		/// Panels only start their open or close animations here; the waiting and the idle reset
		/// happen in Update.
		/// </summary>
		public void SetMode (UI_MODE mode)
		{
			UIMode = mode;

			UIModeChange = true;

			switch (UIMode)
			{
				case UI_MODE.HIDE:
				{
					// The null-conditional lets HIDE run when no settings manager exists; ENTRY
					// checks IsExist first, while MAP and SETTING call Instance directly.
					SettingUIManager.Instance?.CloseAllUI ();

					CloseAllUI ();
					break;
				}
				case UI_MODE.MAP:
				{
					Open(UI_KIND.AREA_INFO);
					Open(UI_KIND.AREA_STATS);
					Open(UI_KIND.CTRL_INFO);
					Open(UI_KIND.CTRL_INFO_SUB);
					
					Close(UI_KIND.PLAYER_ENTRY);

					SettingUIManager.Instance.CloseAllUI ();
					break;
				}
				case UI_MODE.CHALLENGE_TITLE:
				{
					Close(UI_KIND.AREA_INFO);
					Close(UI_KIND.AREA_STATS);
					Open(UI_KIND.CTRL_INFO);
					Close(UI_KIND.CTRL_INFO_SUB);
					
					Close(UI_KIND.PLAYER_ENTRY);

					break;
				}
				case UI_MODE.ENTRY:
				{
					Close(UI_KIND.AREA_INFO);
					Close(UI_KIND.AREA_STATS);
					Open(UI_KIND.CTRL_INFO);
					Close(UI_KIND.CTRL_INFO_SUB);
					
					Open(UI_KIND.PLAYER_ENTRY);

					if (SettingUIManager.IsExist())
					{
						SettingUIManager.Instance.CloseAllUI ();
					}

					break;
				}
				case UI_MODE.SETTING:
				{
					CloseAllUI ();

					// World panels are closed, and the settings manager takes over the display in
					// its SETTING mode, opened from the map.
					SettingUIManager.Instance.SetMode (SettingUIManager.UI_MODE.SETTING, SettingUIManager.OPEN_SCENE.MAP);

					break;
				}
				case UI_MODE.ALL:
				{
					OpenAllUI ();
					break;
				}
			}
		}


		public bool IsIdle (UI_KIND kind)
		{
			switch (kind)
			{
				case UI_KIND.AREA_INFO:
				{
					return (areaInfoUI && areaInfoUI.IsIdle());
				}
				case UI_KIND.AREA_STATS:
				{
					// A missing or inactive stats panel counts as idle, so MAP and ALL do not wait
					// on it; Open likewise skips it when it is inactive.
					return (areaStatsUI == null || areaStatsUI.gameObject.activeSelf == false || (areaStatsUI && areaStatsUI.IsIdle() ) ) ;
				}
				case UI_KIND.CTRL_INFO:
				{
					return (ctrlInfoUI && ctrlInfoUI.IsIdle());
				}
				case UI_KIND.CTRL_INFO_SUB:
				{
					return (ctrlInfoSubUI && ctrlInfoSubUI.IsIdle());
				}
				case UI_KIND.PLAYER_ENTRY:
				{
					return (playerEntryUI && playerEntryUI.IsIdle());
				}
			}

			return true;
		}


		public bool IsHide (UI_KIND kind)
		{
			switch (kind)
			{
				case UI_KIND.AREA_INFO:
				{
					// A missing panel reference counts as hidden, so a wait for hidden panels
					// cannot stall on it.
					return (!areaInfoUI || areaInfoUI.IsHide());
				}
				case UI_KIND.AREA_STATS:
				{
					return (!areaStatsUI || areaStatsUI.IsHide());
				}
				case UI_KIND.CTRL_INFO:
				{
					return (!ctrlInfoUI || ctrlInfoUI.IsHide());
				}
				case UI_KIND.CTRL_INFO_SUB:
				{
					return (!ctrlInfoSubUI || ctrlInfoSubUI.IsHide());
				}
				case UI_KIND.PLAYER_ENTRY:
				{
					return (!playerEntryUI || playerEntryUI.IsHide());
				}
			}

			return true;
		}

		public void ResetIdle (UI_KIND kind)
		{
			switch (kind)
			{
				case UI_KIND.AREA_INFO:
				{
					if (areaInfoUI)
					{
						areaInfoUI.ResetIdle ();
					}
					break;
				}
				case UI_KIND.AREA_STATS:
				{
					if (areaStatsUI)
					{
						areaStatsUI.ResetIdle ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO:
				{
					if (ctrlInfoUI)
					{
						ctrlInfoUI.ResetIdle ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO_SUB:
				{
					if (ctrlInfoSubUI)
					{
						ctrlInfoSubUI.ResetIdle ();
					}
					break;
				}
				case UI_KIND.PLAYER_ENTRY:
				{
					if (playerEntryUI)
					{
						playerEntryUI.ResetIdle ();
					}
					break;
				}
			}
		}

		public void ResetIdleAll ()
		{
			// Each panel is told to reset its idle state once a mode change settles.
			for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
			{
				ResetIdle (i);
			}
		}


		public void Open (UI_KIND kind)
		{
			switch (kind)
			{
				case UI_KIND.AREA_INFO:
				{
					if (areaInfoUI)
					{
						areaInfoUI.Open ();
					}
					break;
				}
				case UI_KIND.AREA_STATS:
				{
					if (areaStatsUI && areaStatsUI.gameObject.activeSelf)
					{
						areaStatsUI.Open ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO:
				{
					if (ctrlInfoUI)
					{
						ctrlInfoUI.Open ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO_SUB:
				{
					if (ctrlInfoSubUI)
					{
						ctrlInfoSubUI.Open ();
					}
					break;
				}
				case UI_KIND.PLAYER_ENTRY:
				{
					if (playerEntryUI)
					{
						playerEntryUI.Open ();
					}
					break;
				}
			}
		}

		public void OpenAllUI ()
		{
			for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
			{
				Open (i);
			}
		}
		
		public void Close (UI_KIND kind)
		{
			switch (kind)
			{
				case UI_KIND.AREA_INFO:
				{
					if (areaInfoUI)
					{
						areaInfoUI.Close ();
					}
					break;
				}
				case UI_KIND.AREA_STATS:
				{
					if (areaStatsUI)
					{
						areaStatsUI.Close ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO:
				{
					if (ctrlInfoUI)
					{
						ctrlInfoUI.Close ();
					}
					break;
				}
				case UI_KIND.CTRL_INFO_SUB:
				{
					if (ctrlInfoSubUI)
					{
						ctrlInfoSubUI.Close ();
					}
					break;
				}
				case UI_KIND.PLAYER_ENTRY:
				{
					if (playerEntryUI)
					{
						playerEntryUI.Close ();
					}
					break;
				}
			}
		}

		public void CloseAllUI ()
		{
			for (UI_KIND i = UI_KIND.NONE; i < UI_KIND.NUM; i++)
			{
				Close (i);
			}
		}


		public void SetAreaInfo(int areaID)
		{
			AreaID = areaID;

			if (areaInfoUI)
			{
				areaInfoUI.Init (AreaID);
			}

			if (areaStatsUI)
			{
				// Areas 11 and 12 shrink the stats panel to zero scale and skip its Init. The
				// panel stays active, so it is still opened and waited on as in any other area.
				if( AreaID == 11
					|| AreaID == 12 )
				{
					areaStatsUI.transform.localScale = Vector3.zero;
				}
				else
				{
					areaStatsUI.transform.localScale = Vector3.one;
					areaStatsUI.Init(AreaID);
				}
			}
		}
		

		public bool IsDecidePlayerEntry()
		{
			return playerEntryUI.IsDecide();
		}

		//================================================================================
		// 出撃時の操作 取得
		//================================================================================
		public RESULT GetResultPlayerEntry()
		{
			// While the entry panel is still visible the result is NONE; once it is hidden, the
			// panel's decide flag picks DECIDE or CANSEL.
			if (IsHide (UI_KIND.PLAYER_ENTRY))
			{
				if (!playerEntryUI.IsDecide())
				{
					//主人公選択->モード選択
					return RESULT.CANSEL;
				}
				else
				{
					//出撃
					return RESULT.DECIDE;
				}
			}

			return RESULT.NONE;
		}
	}
}
