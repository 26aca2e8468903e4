/*
 * Owns the additively loaded world scene and stages its backdrop, cameras and block layout across
 * the game. LoadScene caches references from the World_Root and Game objects and hides both.
 * RunScene shows them and plays the entry camera animation. StartStage and EndStage lay out and
 * remove each stage's blocks, while SleepScene, TerminateArea and CleanUp hide the scene again,
 * and UnloadScene drops the references. The callback-based entry points set
 * InputManager.disableSoftReset and clear it inside their completion callback, and only when a
 * callback was given. Camera moves are Animator triggers whose names are built from area and stage
 * numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace LORNEREX
{
	public class WorldManager : MonoBehaviour
	{
		/// <summary>
		/// Menu plays the menu reset animation and Normal the stage animation. Challenge plays
		/// neither and keeps the room and dynamic lights hidden.
		/// </summary>
		public enum TrasitionType : int
		{
			Menu = 0,
			Normal,
			Challenge
		}

		// シーンが読み込まれているか
		private bool _sceneLoaded = false;

		// Worldルート
		private GameObject _bg = null;
		/// <summary>
		/// These are found by name under the world root and stay null when absent. Uses in this
		/// class check for null first.
		/// </summary>
		private GameObject _room;
		private GameObject _dlights;
		private GameObject _dust;
		private Arcade _arcade;

		// Gameルート
		private GameObject _game = null;

		// カメラ
		private BGCamera _bgCamera = null;
		private GameCamera _gameCamera = null;

		// キャビネットアニメーター
		private Animator _animator = null;

		// Game配置中のブロック
		private List<ModelController> _rentBlock = null;

		// ・エリアデータ
		private List<GameObject> _combinedBlocksList = null;

		/// <summary>
		/// Set by InitializeArea and cleared by CleanUp. When it is null, the stage sound falls
		/// back to SE130 and RunScene is skipped.
		/// </summary>
		private AreaData _areaData = null;

		/// <summary>
		/// Indexes _combinedBlocksList and feeds the stage animation name. Stage 0 means the start
		/// of the area.
		/// </summary>
		private int _stageNo = 0;
		private StageData _stageData = null;

		// Extend演出管理
		private ExtendCutin	_extendCutin = null;


		//--------------------
		// 参照

		private static WorldManager _instance = null;
		/// <summary>
		/// Holds the first WorldManager to wake.
		/// </summary>
		public static WorldManager Instance
		{
			get { return _instance; }
		}


		//--------------------
		// 関数

		private void Awake()
		{
			// Unity's bool test on an Object is false for a destroyed object, so a destroyed
			// former instance is replaced. Any later live copy destroys itself.
			if ( ! _instance )
			{
				_instance = this;
			}
			else
			{
				GameObject.Destroy( gameObject );
			}
		}

		/// <summary>
		/// Instantiates the cut-in from the share_other prefab when it carries an ExtendCutin.
		/// Otherwise _extendCutin stays null. The work is done before the first yield.
		/// </summary>
		public IEnumerator Initialize()
		{
			// 演出ロード
			var prefb = ResourceManager.Instance.FindAsset<GameObject>( "share_other", "extendCutin.prefab" );
			if ( prefb )
			{
				var franchise = prefb.GetComponent<ExtendCutin>();
				if ( franchise )
				{
					_extendCutin = Instantiate( franchise, transform );
				}
			}
			
			yield break;
		}

		/// <summary>
		/// Prefers the game camera, then the background camera, and returns zero when neither is
		/// loaded.
		/// </summary>
		public Vector3 GetGameCameraPosition()
		{
			// ゲームカメラから取得
			if ( _gameCamera )
			{
				return _gameCamera.transform.position;
			}
			else
			// 背景カメラから取得
			if ( _bgCamera )
			{
				return _bgCamera.transform.position;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Returns 0 when there is no game camera.
		/// </summary>
		public float GetGameCameraWidth()
		{
			if ( _gameCamera )
			{
				return _gameCamera.GetCameraWidth();
			}

			return 0.0f;
		}

		public bool IsSceneLoaded()
		{
			return _sceneLoaded;
		}


		/// <summary>
		/// Unity's non-async LoadScene completes on the next frame, which is why one frame is
		/// yielded before searching for the roots. A second call while loaded does nothing.
		/// </summary>
		public IEnumerator LoadScene()
		{
			// ロード済みでない
			if ( ! _sceneLoaded )
			{
				// シーンをロードする
				SceneManager.LoadScene( "world_scene", LoadSceneMode.Additive );

				// １つ待つ
				yield return null;

				// Worldルートを取得する
				_bg = GameObject.Find( "World_Root" );
				// If World_Root is missing, every world reference stays null and later methods
				// skip them, yet _sceneLoaded still becomes true.
				if ( _bg != null )
				{
					_room		= _bg.FindRecursively( "room" );					
					_dlights	= _bg.FindRecursively( "DynamicLights" );					
					_dust		= _bg.FindRecursively( "Dust" );
					if ( _dust )
					{
						// Dust starts hidden, and only the Menu transition in RunScene turns it
						// on.
						_dust.SetActive( false );
					}
					GameObject arcade = _bg.FindRecursively( "arcade" );	
					if ( arcade != null )
					{
						_arcade = arcade.GetComponent<Arcade>();
					}

					// 背景カメラを取得する
					_bgCamera = _bg.GetComponentInChildren<BGCamera>();

					// アニメーターを取得する
					_animator = _bg.GetComponent<Animator>();

					// 非表示状態でスタート
					_bg.SetActive( false );
				}

				// Gameルートを取得する
				_game = GameObject.Find( "Game" );
				if ( _game != null )
				{
					// ゲームカメラを取得する
					_gameCamera = _game.GetComponentInChildren<GameCamera>();

					// 非表示状態でスタート
					_game.SetActive( false );
				}

				// ロード完了
				_sceneLoaded = true;
			}

			yield break;
		}

		/// <summary>
		/// Waits for the async unload to finish before clearing the cached references.
		/// _extendCutin, the block lists and the stage data are not cleared here.
		/// </summary>
		public IEnumerator UnloadScene()
		{
			// ロード済み
			if ( _sceneLoaded )
			{
				// シーンを削除する
				AsyncOperation opUnload = SceneManager.UnloadSceneAsync( "world_scene" );

				while ( ! opUnload.isDone )
				{
					yield return null;
				}

				// シーン内の参照を削除する
				_bg = null;
				_room = null;
				_dlights = null;
				_dust = null;
				_arcade = null;
				_game = null;
				_bgCamera = null;
				_gameCamera = null;
				_animator = null;

				// アンロード完了
				_sceneLoaded = false;
			}
		}

		public void GameForceActivate( bool b )
		{
			if ( _game )
			{
				_game.SetActive( b );
			}
		}

		/// <summary>
		/// Makes the world visible and plays the entry animation for the transition type. Unlike
		/// the callback entry points, it clears disableSoftReset itself once the fade-in ends.
		/// </summary>
		public IEnumerator RunScene( TrasitionType tt, bool isHard, UnityAction callbackElmemex = null )
		{
			InputManager.Instance.disableSoftReset = true;

			if ( _bgCamera )
			{
				// The camera root is re-enabled here because StartStageSub turns it off after
				// blurring.
				GameObject bgCameraRoot = _bgCamera.transform.parent.gameObject;
				if ( bgCameraRoot )
				{
					bgCameraRoot.gameObject.SetActive( true );
				}
				_bgCamera.ResetTransition();
			}
			if ( _room != null )
			{
				// The room and dynamic lights show for Menu and Normal and are hidden for
				// Challenge.
				_room.SetActive( ( tt != TrasitionType.Challenge ) );
			}
			if ( _dlights != null )
			{
				_dlights.SetActive( ( tt != TrasitionType.Challenge ) );
			}

			if ( _bg )
			{
				_bg.SetActive( true );

				// ステージゴッチは筐体はゴッチの筐体、それ以外は残機のアーケード
				if ( tt != TrasitionType.Challenge && Arcade() != null )
				{
					if ( isHard )
					{
						// ハードの場合のみマテリアルを変更する
						WorldManager.Instance.Arcade().ChangeMaterial( true );
						// AnimateNotWait only fires the trigger, so RunScene carries on without
						// waiting for the arcade animation.
						if ( ! GlobalData.Instance.saveData.param.isChallengeOpen )
						{
							// 報酬画面ではゲーム機の収納を表示する為の初期状態アニメを再生させる
							WorldManager.Instance.AnimateNotWait( "arcade_idle_first_challenge" );
						}
						else
						{
							// ハード開始時にアイドルアニメにする
							WorldManager.Instance.AnimateNotWait( "arcade_idle" );
						}
					}
					else
					{
						// ノーマルの場合はマテリアルの変更なし
						WorldManager.Instance.Arcade().ChangeMaterial( false );
						// Only the normal, non-hard path calls callbackElmemex, and it is called
						// before the camera animation rather than after it.
						if ( callbackElmemex != null )
						{
							// ゲーム機の登場を待たずに遷移を開始
							callbackElmemex();
						}
					}
				}
			}
			if ( _game )
			{
				_game.SetActive( true );
			}

			// For Menu, AnimateMenu(-1, -1) resolves to the menu_reset trigger. Normal uses
			// AnimateStage, and Challenge skips the camera animation entirely.
			if ( tt == TrasitionType.Menu )
			{
				if ( _dust != null)
				{
					_dust.SetActive( true );
				}
				// タイトル画面からの遷移
				yield return AnimateMenu( -1, -1 );
			}
			else
			if ( tt != TrasitionType.Challenge )
			{
				// ゲームモードからの遷移
				yield return AnimateStage();
			}

			if ( _bgCamera != null )
			{
				// One extra frame passes between the animation end and the fade-in.
				yield return null;

				yield return _bgCamera.FI();
			}

			InputManager.Instance.disableSoftReset = false;
		}

		/// <summary>
		/// The fade-out runs first, so the dust and both roots are hidden only after the screen has
		/// faded.
		/// </summary>
		public IEnumerator SleepScene()
		{
			InputManager.Instance.disableSoftReset = true;

			if ( _bgCamera != null )
			{
				yield return _bgCamera.FO();
			}

			if ( _dust != null)
			{
				_dust.SetActive( false );
			}

			if ( _bg )
			{
				_bg.SetActive( false );
			}
			if ( _game )
			{
				_game.SetActive( false );
			}

			InputManager.Instance.disableSoftReset = false;
		}

		/// <summary>
		/// Resets all per-area state and destroys the combined block objects. Rented blocks are
		/// returned in EndStageSub; here the list reference is only dropped.
		/// </summary>
		public void CleanUp()
		{
			// 演出削除
			_extendCutin.Disappear( true );
			
			if ( _gameCamera )
			{
				_gameCamera.Idle();
			}

			if ( _dust != null)
			{
				_dust.SetActive( false );
			}
			if ( _bg )
			{
				_bg.SetActive( false );
			}
			if ( _game )
			{
				_game.SetActive( false );
			}

			// This is the same stop-then-terminate order that EndStageSub uses.
			FlowManager.Instance.Stop();
			FlowManager.Instance.Terminate();

			_rentBlock = null;		// 配置ブロック管理リストを削除する

			if ( _combinedBlocksList != null )
			{
				foreach ( GameObject go in _combinedBlocksList )
				{
					Destroy( go );		// 登録初期化
				}
				_combinedBlocksList = null;
			}

			_areaData = null;
			_stageNo = 0;
			_stageData = null;
		}

		/// <summary>
		/// CalcPool fills the given list with pre-combined block objects and then runs the
		/// delegate.
		/// </summary>
		public void InitializeArea( AreaData areaData, UnityAction callback )
		{
			InputManager.Instance.disableSoftReset = true;

			_areaData = areaData;

			_combinedBlocksList = new List<GameObject>();

			StartCoroutine( ModelManager.Instance.CalcPool( _areaData, _combinedBlocksList, delegate ()
			{
				// An empty list is turned into null, so StartStageSub will build the combined
				// blocks itself through CombineBlocks.
				if ( _combinedBlocksList.Count <= 0 )
				{
					_combinedBlocksList = null;
				}
				// With area data, the world scene is run before the callback. Without it, the
				// callback fires at once.
				if ( _areaData != null )
				{
					StartCoroutine( InitializeAreaSub( delegate ()
					{
						if ( callback != null )
						{
							InputManager.Instance.disableSoftReset = false;
							callback();
						}
					} ) );
				}
				else
				if ( callback != null )
				{
					InputManager.Instance.disableSoftReset = false;
					callback();
				}
			} ) );
		}

		/// <summary>
		/// CHALLENGE and EDITOR modes both use the Challenge transition, while every other mode
		/// uses Normal. The hard flag comes from GlobalData.
		/// </summary>
		private IEnumerator InitializeAreaSub( UnityAction callback )
		{
			// シーンを再生する
			yield return RunScene( ( GlobalData.Instance != null && ( GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE || GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR ) ) ? TrasitionType.Challenge : TrasitionType.Normal, GlobalData.Instance.IsHardMode() );

			callback();
		}

		public void TerminateArea( UnityAction callback )
		{
			InputManager.Instance.disableSoftReset = true;

			StartCoroutine( TerminateAreaSub( delegate ()
			{
				if ( callback != null )
				{
					InputManager.Instance.disableSoftReset = false;
					callback();
				}
			} ) );
		}

		/// <summary>
		/// BGM stops before the fade-out starts.
		/// </summary>
		private IEnumerator TerminateAreaSub( UnityAction callback )
		{
			// BGMを停止する
			AudioManager.Instance.StopBGM();

			// シーンを停止する
			yield return SleepScene();

			callback();
		}

		/// <summary>
		/// Activates the Game root before setup and stores the stage number and data that
		/// StartStageSub and AnimateStage read.
		/// </summary>
		public void StartStage( bool isContinue, int stageNo, StageData stageData, UnityAction callback )
		{
			InputManager.Instance.disableSoftReset = true;

			GameForceActivate(true);

			_stageNo = stageNo;
			_stageData = stageData;

			StartCoroutine( StartStageSub( isContinue, delegate ()
			{
				if ( callback != null )
				{
					InputManager.Instance.disableSoftReset = false;
					callback();
				}
			} ) );
		}

		private IEnumerator StartStageSub( bool isContinue, UnityAction callback )
		{
			// Uses the same rule as InitializeAreaSub: CHALLENGE or EDITOR mode counts as
			// challenge.
			bool isChallenge = ( GlobalData.Instance != null && ( GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE || GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR ) ) ? true : false;

			if ( _gameCamera != null )
			{
				// The second argument is true for every stage after the first.
				_gameCamera.TransformStage( _stageData, _stageNo > 0 );
			}

			if ( _bgCamera != null )
			{
				if( ! isChallenge && ! isContinue )
				{
					// Challengeではない場合はカメラのアニメーションを待つ
					// コンティニューではない場合はカメラのアニメーションを待つ
					yield return AnimateStage();
				}

				// After the blur, the background camera root, room and lights are hidden.
				// EndStageSub and RunScene show them again.
				yield return _bgCamera.BlurStart( isChallenge,  _stageNo, _stageData );

				// 背景ルートを非表示にしてドラムやフェンスを削除する
				GameObject bgCameraRoot = _bgCamera.transform.parent.gameObject;
				if ( bgCameraRoot )
				{
					bgCameraRoot.gameObject.SetActive( false );
				}

				// 部屋を非表示にする
				if ( _room != null )
				{
					_room.SetActive( false );
				}
				if ( _dlights != null )
				{
					_dlights.SetActive( false );
				}
			}

			if ( _stageData != null )
			{
				ModelController drunk = null;  // 酔っ払い
				// The boss is rented only on the area's first stage, when not continuing and not
				// in challenge mode. It is centred on the grid, so a 10 by 20 stage puts it at (5,
				// 10).
				if( _areaData != null && _stageNo == 0 && ! isContinue && ! isChallenge )
				{
					// チャレンジではない場合はSceneGameの処理を使用する為、以下の処理は無効
					// コンティニューかエリアの初めのみ動く酔っ払い
					drunk = ModelManager.Instance.RentBoss( BOSS_KIND.BOSS_005, GlobalData.Instance && GlobalData.Instance.IsHardMode() );
					drunk.transform.localPosition = new Vector3( _stageData.GetXNum() * 0.5f, _stageData.GetYNum() * 0.5f, 0.0f );
					drunk.transform.localEulerAngles = Vector3.zero;
					drunk.transform.localScale = Vector3.one;
					// トリガを送る
					drunk.SetMotionTrigger( ModelController.MOTION_TRIGGER.AREA_START );
					// 1ループ分アニメーションを待つ（※アニメーションの時間は手打ち）
					yield return new WaitForSeconds( 3.85f );
				}

				// ブロックを取得する
				FlowManager.Instance.Setup( _stageData );
				// １フレーム待つ
				yield return null;

				// フローを開始する
				FlowManager.Instance.Run();

				// ゲーム開始時に混雑ブロックを配置する
				if( _combinedBlocksList == null )
				{
					// 混雑ブロックを事前に配置していない場合は配置する
					GameObject combine = ModelManager.Instance.CombineBlocks( _stageData );
					if ( combine != null )
					{
						_combinedBlocksList = new List<GameObject>();
						_combinedBlocksList.Add( combine );
						// １フレーム待つ(アクティブにしなくても即時実行なら2フレーム待つ必要はなかった)
						yield return null;
					}
				}

				// ステージ移行の音を決定する
				var se = "SE130";
				if ( _areaData != null )
				{
					// Areas 2 and 7 share SE255, 3 and 8 share SE256, 4 and 9 share SE257, 5 and
					// 10 share SE258, and area 13 uses n_se_16. Any other area keeps SE130.
					var seArea =
						_areaData.areaID == 2 || _areaData.areaID == 7 ? "SE255" :
						_areaData.areaID == 3 || _areaData.areaID == 8 ? "SE256" :
						_areaData.areaID == 4 || _areaData.areaID == 9 ? "SE257" :
						_areaData.areaID == 5 || _areaData.areaID == 10 ? "SE258" :
						_areaData.areaID == 13 ? "n_se_16" : "SE130";		// SE割り当てをここで行う

					se = seArea;
				}

				// ステージ移行音を鳴らす
				AudioManager.Instance.PlaySE( se );

				if ( _combinedBlocksList != null )
				{
					// The combined object for this stage sits at index _stageNo, so the list must
					// hold more entries than the stage number.
					if ( _combinedBlocksList.Count > _stageNo )
					{
						_combinedBlocksList[ _stageNo ].SetActive( true );

						ModelController[] mcs = _combinedBlocksList[ _stageNo ].GetComponentsInChildren<ModelController>();
						foreach ( ModelController mc in mcs )
						{
							// ブロックの配置前に色を確定しておく
							mc.SetKind_Hard( GlobalData.Instance && GlobalData.Instance.IsHardMode() );
						}

						// 配置アニメーション
						float raito = 0.0f;
						float t = 0.0f;
						float duration = 1.0f;
						// t advances at 1.5 times real time, so the entry takes about 0.67 s.
						const float BoomOfset = 0.75f;   // 増加量が高くなり過ぎないように抑える
						while ( t < duration )
						{
							// 上から下方向に表示する時間がIN/OUTで同じになるようにしておく
							t = Mathf.Min( t + Time.deltaTime * 1.5f, duration );
							// 最終値に向けて減衰して振動するような計算
							raito = ( t != duration ) ? ( t + ( t * Mathf.Sin( t * Mathf.PI ) ) * BoomOfset ) : duration;
							// raito is t + t*sin(pi*t)*0.75 and overshoots before settling. t=0.5
							// gives 0.875, t=0.75 gives about 1.15, and at t=1 it is forced to
							// exactly 1. In normal play, and on stage 0, the object grows from
							// scale 0 at x = XNum/2 toward the origin. In other challenge stages
							// it drops at full scale from y = YNum to 0.
							if ( ! isChallenge || _stageNo == 0 )
							{
								// 通常 ※ステージ開始時に登場
								var cx = ( _stageData.GetXNum() * 0.5f ) * ( 1.0f - raito );
								var cy = 0.0f;
								_combinedBlocksList[ _stageNo ].transform.localPosition = new Vector3( cx, cy, 0.0f );
								_combinedBlocksList[ _stageNo ].transform.localScale = new Vector3( raito, raito, raito );
							}
							else
							{
								// チャレンジ ※コンテニューやチャレンジ画面からの再プレイ時に登場
								var cx = 0.0f;
								var cy = ( _stageData.GetYNum() ) * ( 1.0f - raito );
								_combinedBlocksList[ _stageNo ].transform.localPosition = new Vector3( cx, cy, 0.0f );
								_combinedBlocksList[ _stageNo ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
							yield return null;
						}
					}
				}

				// A fresh list is made for each stage. EndStageSub plays the disappear motion on
				// these blocks and returns them.
				_rentBlock = new List<ModelController>();

				BlockData bd = new BlockData( false );
				// The grid is walked row by row from the bottom, each row left to right.
				for ( int y = 0; y < _stageData.GetYNum(); y ++ )
				{
					// 下から順番に
					for ( int x = 0; x < _stageData.GetXNum(); x ++ )
					{
						// 左から順番に
						if ( _stageData.GetBlockData( ref bd, x, y ) )
						{
							if ( bd.IsDecoModel() )
							{
								// ブロック配置情報
								string modelFileName = bd.GetDecoModelFileName();
								ModelController mc = ModelManager.Instance.RentBlock( modelFileName );
								// Combinable blocks are returned at once because the combined
								// object already shows them. Only the others are placed and
								// tracked.
								if ( ! mc.IsCombinable() )
								{
									mc.SetKind_Hard( GlobalData.Instance && GlobalData.Instance.IsHardMode() );
									mc.transform.localPosition = new Vector3( x, y, 0.0f );
									// 色を決定する
									mc.SetKind_Stage( _stageData, _stageNo );

									// トリガを送る
									mc.SetMotionTrigger( ModelController.MOTION_TRIGGER.APPEAR );

									_rentBlock.Add( mc );
								}
								else
								{
									// 混雑ブロックとして配置済みなので返す
									mc.Return();
								}
							}

							if ( bd.IsDisp() )
							{
								// ブロック配置情報
								string modelFileName = bd.GetModelFileName();
								ModelController mc = ModelManager.Instance.RentBlock( modelFileName );
								if ( ! mc.IsCombinable() )
								{
									mc.SetKind_Hard( GlobalData.Instance && GlobalData.Instance.IsHardMode() );
									// The main block model sits one row above its cell, while the
									// decoration model sits at the cell itself.
									mc.transform.localPosition = new Vector3( x, y + 1, 0.0f );

									// トリガを送る
									mc.SetMotionTrigger( ModelController.MOTION_TRIGGER.APPEAR );

									_rentBlock.Add( mc );
								}
								else
								{
									// 混雑ブロックとして配置済みなので返す
									mc.Return();
								}
							}
						}
					}
				}

				// The boss is returned half a second after the blocks receive their appear
				// trigger.
				if ( drunk != null )
				{
					yield return new WaitForSeconds( 0.5f );
					drunk.Return();
				}
			}

			callback();
		}

		public void EndStage( UnityAction callback )
		{
			InputManager.Instance.disableSoftReset = true;

			StartCoroutine( EndStageSub( delegate ()
			{
				if ( callback != null )
				{
					InputManager.Instance.disableSoftReset = false;
					callback();
				}
			} ) );
		}

		private IEnumerator EndStageSub( UnityAction callback )
		{
			bool isChallenge = ( GlobalData.Instance != null && ( GlobalData.Instance.GetGameMode() == GAME_MODE.CHALLENGE || GlobalData.Instance.GetGameMode() == GAME_MODE.EDITOR ) ) ? true : false;

			// 操作を効かなくする
			// モデルへ操作できないトリガを送る
			if ( _gameCamera )
			{
				_gameCamera.Idle();
			}
			if ( _stageData != null )
			{
				// The flow stops before the blocks are told to disappear.
				FlowManager.Instance.Stop();	// フローを終了する
				FlowManager.Instance.Terminate();

				if ( _rentBlock != null )
				{
					foreach ( ModelController mc in _rentBlock )
					{
						// 消滅アニメーションを実行する
						mc.SetMotionTrigger( ModelController.MOTION_TRIGGER.DISAPPEAR );
					}
					// ブロックの消滅時間分
					yield return new WaitForSeconds( 0.2f );
					// Blocks are returned only after the 0.2 s wait, so their disappear motion can
					// play.
					foreach ( ModelController mc in _rentBlock )
					{
						mc.Return();	// コンテナに戻す
					}

					_rentBlock = null;	// 配置初期化
				}

				if ( _combinedBlocksList != null )
				{
					if ( _combinedBlocksList.Count > _stageNo )
					{
						// 配置アニメーション
						float raito = 0.0f;
						float t = 0.0f;
						float duration = 1.0f;
						while ( t < duration )
						{
							// 上から下方向に表示する時間がIN/OUTで同じになるようにしておく
							t = Mathf.Min( t + Time.deltaTime * 2.5f, duration );
							raito = 1.0f - ( t * t );
							// Unlike the entry, stage 0 in challenge mode also takes the vertical
							// path. There the object slides down to y = -YNum.
							if ( ! isChallenge )
							{
								// 通常
								var cx = ( _stageData.GetXNum() * 0.5f ) * ( 1.0f - raito );
								var cy = 0.0f;
								_combinedBlocksList[ _stageNo ].transform.localPosition = new Vector3( cx, cy, 0.0f );
								_combinedBlocksList[ _stageNo ].transform.localScale = new Vector3( raito, raito, raito );
							}
							else
							{
								// チャレンジ
								var cx = 0.0f;
								var cy = - ( _stageData.GetYNum() ) * ( 1.0f - raito );
								_combinedBlocksList[ _stageNo ].transform.localPosition = new Vector3( cx, cy, 0.0f );
								_combinedBlocksList[ _stageNo ].transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
							}
							yield return null;
						}

						// The object stays in the list after it is hidden. CleanUp destroys it.
						_combinedBlocksList[ _stageNo ].SetActive( false );
					}
				}
			}

			if ( _bgCamera != null )
			{
				// 背景ルートを表示する
				GameObject bgCameraRoot = _bgCamera.transform.parent.gameObject;
				if ( bgCameraRoot )
				{
					bgCameraRoot.gameObject.SetActive( true );
				}
				if ( _room != null )
				{
					// Room and lights come back for normal play only, matching RunScene.
					_room.SetActive( ! isChallenge );
				}
				if ( _dlights != null )
				{
					_dlights.SetActive( ! isChallenge );
				}

				yield return _bgCamera.BlurEnd();
			}

			callback();
		}

		/// <summary>
		/// from 2 and to 5 gives menu_02to05, to 3 alone gives menu_to03, and a negative to gives
		/// menu_reset.
		/// </summary>
		public IEnumerator AnimateMenu( int from, int to, UnityAction<float> callback = null )
		{
			string animeName = "menu_";

			if ( from >= 0 && to >= 0 )
			{
				// 指定位置に移動
				animeName += string.Format( "{0:00}", from ) + "to" + string.Format( "{0:00}", to );
			}
			else
			if ( to >= 0 )
			{
				// 指定位置に移動
				animeName += "to" + string.Format( "{0:00}", to );
			}
			else
			{
				// 指定位置をセットする
				animeName += "reset";
			}

			yield return Animate( animeName, 0, callback );
		}

		public IEnumerator AnimateOriginal( bool in_, UnityAction<float> callback = null )
		{
			string animeName = in_ ? "menu_in_org" : "menu_out_org";

			yield return Animate( animeName, 0, callback );
		}

		/// <summary>
		/// Areas 1 to 5 map to themselves and areas 6 to 10 map to areas 1 to 5; any other area
		/// uses 1. Area 8 at stage 2 gives game_03_02to03, and at stage 0 it gives game_03_reset.
		/// </summary>
		private IEnumerator AnimateStage( UnityAction<float> callback = null )
		{
			int stagePos = 1;
			if ( GlobalData.Instance )
			{
				// 2面
				int areaId = GlobalData.Instance.GetAreaID();
				if ( areaId >= 1 && areaId <= 5 )
				{
					stagePos = areaId;
				}
				else
				if ( areaId >= 6 && areaId <= 10 )
				{
					stagePos = areaId - 5;
				}
			}

			string animeName = "game_" + string.Format( "{0:00}", stagePos ) + "_";

			if ( _stageNo > 0 )
			{
				// ステージ内
				animeName += string.Format( "{0:00}", _stageNo ) + "to" + string.Format( "{0:00}", ( _stageNo + 1 ) );
			}
			else
			{
				// ステージ開始
				animeName += "reset";
			}

			yield return Animate( animeName, 0, callback );
		}

		/// <summary>
		/// Without an animator this returns at once and waits for nothing.
		/// </summary>
		public IEnumerator Animate( string s, int layer, UnityAction<float> callback = null )
		{
			if ( _animator == null )
			{
				yield break;
			}

			_animator.SetTrigger( s );
			
			yield return WaitAnimate( layer, callback );
		}

		private IEnumerator WaitAnimate( int layer, UnityAction<float> callback )
		{
			// One frame lets the Animator take the trigger, so the state read below is the new
			// one.
			yield return null; // トリガを読み込みきるまで１フレーム待つ

			while ( true )
			{
				// The callback gets progress clamped to 1, and the loop ends once normalizedTime
				// reaches 1.
				float t = _animator.GetCurrentAnimatorStateInfo( layer ).normalizedTime;
				
				if ( callback != null )
				{
					callback( Mathf.Min( t, 1.0f ) );
				}

				if ( t >= 1.0f )
				{
					break;
				}
				
				yield return null;
			}
		}

		public void AnimateNotWait( string s )
		{
			if ( _animator == null )
			{
				return;
			}

			_animator.SetTrigger( s );
		}

		/// <summary>
		/// These accessors return the cached references, which are null before LoadScene and after
		/// UnloadScene.
		/// </summary>
		public BGCamera BGCamera()
		{
			return _bgCamera;
		}

		public GameCamera GameCamera()
		{
			return _gameCamera;
		}

		public GameObject Dust()
		{
			return _dust;
		}

		public Arcade Arcade()
		{
			return _arcade;
		}

		public ExtendCutin ExtendCutin()
		{
			return _extendCutin;
		}
	}
}
