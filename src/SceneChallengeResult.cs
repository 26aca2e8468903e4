/*
 * Drives the challenge result screen as one coroutine started from Start. It opens the result UI,
 * counts up the first item with a shrinking tick interval, and plays the clear or failed reaction.
 * It then counts up the second and third items, shows an online panel when the ranking ratio
 * allows, waits for Enter on pad 1, closes the UI and hands off to the world scene through
 * Terminate. Skip is forced on during each count-up and forced off between them. Once a skip is
 * seen, the loops exit and the pending item updates are each called once directly.
 */
using System.Collections;
using UnityEngine;

namespace LORNEREX
{
	public class SceneChallengeResult : SceneInterface
	{
		void Start ()
		{
			StartCoroutine( Sequence() );
		}

		IEnumerator Sequence()
		{
			bool debug = false;
			
			InputManager.Instance.SetIsButtonSettingMenu( false, false );

			ChallengeResultUI crUi = GameUIManager.Instance.GetChallengeResultUI();
			crUi.Activate( true );
			crUi.InitItem();

			crUi.Open();
			while( ! crUi.IsOpenIdle() )
			{
				yield return null;
			}

			// クリアした場合はクリアの音楽
			if( ChallengeResultUI._stats.isClear )
			{
				AudioManager.Instance.PlayBGM( BGM_ID.CHALLENGE_CLEAR, false );

				// クリアの音楽に合わせて適当時定
				yield return new WaitForSeconds( 0.9f );
			}

			// SkipをForceで有効にする
			crUi.RecieveSkip( true );

			// カウントアップ※スコア
			AudioManager.Instance.PlaySE( "n_se_06" );

			float t = 0;
			while( ! crUi.UpdateItem1() )
			{
				// The delay shrinks from 0.25 s toward a 0.02 s floor: t=0 gives 0.25, t=2 gives
				// about 0.092, t=5 about 0.0205, and from t=6 the floor holds.
				yield return new WaitForSeconds( Mathf.Max( Mathf.Exp( - t * 0.5f ) * 0.25f, 0.02f ) );

				t ++;

				// Skip is checked only after each wait, so a skip ends the count at the next tick.
				if( crUi.IsSkip() )
				{
					break;
				}
			}
			// カウント音を停止
			AudioManager.Instance.StopAllSEAndVoice();

			// カウント終了
			if( ! crUi.IsSkip() )
			{
				// ちょっと待つ
				yield return new WaitForSeconds( 0.5f );
				if( ChallengeResultUI._stats.isClear )
				{
					// クリア音を鳴らす
					AudioManager.Instance.PlaySE( "n_se_07" );

					// 拍手
					crUi.Clear();
				}
				else
				{
					// アイドル
					crUi.Failed();
				}
			}

			// 結果表示を待つ
			while( ! crUi.IsResultOpen() )
			{
				yield return null;

				if( crUi.IsSkip() )
				{
					// On a skip the reaction is set straight to its idle state, because Clear or
					// Failed was not played when the count was skipped.
					if( ChallengeResultUI._stats.isClear )
					{
						crUi.ClearIdle();
					}
					else
					{
						crUi.FailedIdle();
					}

					crUi.UpdateItem1();
					break;
				}
			}

			crUi.RecieveSkip( false );

			AudioManager.Instance.StopAllSEAndVoice();
			AudioManager.Instance.PlayBGM( BGM_ID.CHALLENGE_RESULT, false );

			// 結果画面アニメの待機
			while( ! crUi.IsScoreIdle() )
			{
				yield return null;
			}
			// リアクション
			// SkipをForceで有効にする
			crUi.RecieveSkip( true );

			// カウントアップ※残機
			while( ! crUi.UpdateItem2() )
			{
				AudioManager.Instance.PlaySE( UI_SE.CHALLENGE_CURSOR1 );
				yield return new WaitForSeconds( 0.02f );

				if( crUi.IsSkip() )
				{
					break;
				}
			}
			// カウント終了
			if( ! crUi.IsSkip() )
			{
				yield return new WaitForSeconds( 0.25f );

				// カウントアップ※ゲーム機
				while( ! crUi.UpdateItem3() )
				{
					AudioManager.Instance.PlaySE( UI_SE.CHALLENGE_CURSOR1 );
					yield return new WaitForSeconds( 0.02f );

					if( crUi.IsSkip() )
					{
						break;
					}
				}
			}
			// After a skip, items 2 and 3 each get one update call here. UpdateItem4 runs on both
			// paths.
			if( crUi.IsSkip() )
			{
				crUi.UpdateItem2();
				crUi.UpdateItem3();
			}
			crUi.UpdateItem4();

			// SkipをForceで無効に戻す
			crUi.RecieveSkip( false );

			yield return null;

			// Debug
			if( debug || ( RankingManager.Instance.GetRatio() >= 0.0f && RankingManager.Instance.GetRatio() <= 0.5f ) )
			{
				// オンライン表示
				crUi.Online();
				// Reached only when the ranking ratio is between 0.0 and 0.5 inclusive.
				while( ! crUi.IsOnlineIdle() )
				{
					yield return null;
				}
			}

			while( ! InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER, InputManager.PadID.PAD_1, false ) )
			{
				yield return null;
			}

			AudioManager.Instance.PlaySE( UI_SE.CHALLENGE_DECIDE );


			// 消去
			crUi.Close();
			while( ! crUi.IsHide() )
			{
				yield return null;
			}
			// The UI is deactivated only once IsHide reports true, and only then does the scene
			// end.
			crUi.Activate( false );

			// ゲーム（エリア）のリトライ
			Terminate( SceneName.SceneID.SceneWorld );
		}

		public override bool ShowControllerSupportStart( bool isForce )
		{
			return true;
		}

		public override void ShowControllerSupportEnd()
		{
			;
		}
	}
}
