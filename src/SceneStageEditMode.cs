using UnityEngine;

namespace LORNEREX
{
	/// <summary>
	/// ステージエディットシーン
	/// Builds the user stage editor from the share_stage_editor bundle, then leaves for the title
	/// or for a test play of the edited stage; the stage scene comes back here after the test play.
	/// </summary>
	public class SceneStageEditMode : SceneInterface
	{
		private const string BundleName = "share_stage_editor";

		private enum STATE
		{
			NONE = 0,
			EDIT,               // 編集中
			ENTRY,              // テストプレイの参加画面
			LEAVE,              // シーン終了中

			NUM,
		};
		private STATE state = STATE.NONE;

		private StageEditModeUIManager EditUI { get { return Singleton<StageEditModeUIManager>.Instance; } }

		void Start()
		{
			// Each manager is created only when none exists yet. Both exist before either is
			// initialised, since closing the entry panel in the UI's Init reaches the editor.
			StageEditModeManager editManager = Singleton<StageEditModeManager>.Instance;
			if ( editManager == null )
			{
				editManager = Create<StageEditModeManager>( "prefabs/StageEditModeManager.prefab" );
			}
			StageEditModeUIManager editUI = EditUI;
			if ( editUI == null )
			{
				editUI = Create<StageEditModeUIManager>( "prefabs/StageEditModeUI.prefab" );
			}

			// Without the editor there is nothing to do here, so go back to the title.
			if ( editManager == null || editUI == null )
			{
				Leave( SceneName.SceneID.SceneTitle );
				return;
			}

			// A table that is not found stays null, and the UI's getters then return null.
			editUI.Init( transform,
				FindAsset<EditImageDataTbl>( "Data/EditImageDataTbl.asset" ),
				FindAsset<EditBlockDataTbl>( "Data/EditBlockDataTbl.asset" ),
				FindAsset<EditEnemyDataTbl>( "Data/EditEnemyDataTbl.asset" ),
				FindAsset<EditWindDataTbl>( "Data/EditWindDataTbl.asset" ),
				FindAsset<EditSaveDataTbl>( "Data/EditSaveDataTbl.asset" ) );
			editManager.Init();
			state = STATE.EDIT;
		}

		private T FindAsset<T>( string path ) where T : Object
		{
			return ResourceManager.Instance.FindAsset<T>( BundleName, path, false );
		}

		private T Create<T>( string path ) where T : Component
		{
			GameObject prefab = FindAsset<GameObject>( path );
			if ( prefab == null )
			{
				return null;
			}
			return Instantiate( prefab, transform ).GetComponent<T>();
		}

		void Update()
		{
			StageEditModeUIManager editUI = EditUI;
			switch ( state )
			{
				case STATE.EDIT:
					if ( editUI.IsReturnTitle() )
					{
						Leave( SceneName.SceneID.SceneTitle );
					}
					else
					if ( editUI.GetUIMode() == StageEditModeUIManager.UI_MODE.PLAY )
					{
						state = STATE.ENTRY;
					}
					break;
				case STATE.ENTRY:
					UpdateEntry( editUI );
					break;
				default:
					break;
			}
		}

		private void UpdateEntry( StageEditModeUIManager editUI )
		{
			// The menu handed the edited stage to GlobalData before it opened the entry panel, so
			// the stage scene plays it and comes back here when it ends.
			StageEditModeUIManager.RESULT result = editUI.GetResultPlayerEntry();
			if ( result == StageEditModeUIManager.RESULT.DECIDE && GlobalData.Instance.GetPlayerEntry( PLAYER_CTRL.PL_1 ) )
			{
				Leave( SceneName.SceneID.SceneStage );
			}
			else
			if ( result != StageEditModeUIManager.RESULT.NONE )
			{
				// A cancelled entry panel has already gone back to the menu itself.
				if ( result == StageEditModeUIManager.RESULT.DECIDE )
				{
					editUI.SetMode( StageEditModeUIManager.UI_MODE.MENU );
				}
				state = STATE.EDIT;
			}
		}

		private void Leave( SceneName.SceneID next )
		{
			state = STATE.LEAVE;
			// The models lent to the editor hang under its markers, so they go back to their pools
			// before the scene is unloaded with the markers.
			ModelManager.Instance.ReturnAll();
			Terminate( next );
		}
	}
}
