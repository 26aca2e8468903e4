/*
 * A singleton that keeps every enemy it creates and reuses an inactive instance of the requested
 * kind before instantiating a prefab. CreateStageEnemy must run first, because it stores the
 * prefab set; CreateEnemy returns null until then. Skull kinds are counted in skullCnt, so
 * isDestroyedEnemys turns true once the list holds no more entries than that count. DestroyEnemy
 * removes an enemy from the list and deactivates it, and the counting methods walk the list
 * filtering on IsAct or IsLive.
 */
using System.Collections.Generic;
using UnityEngine;
//================================================================================
//  敵の管理をするクラス
//  ===========================================
//  | 　　 処理　　 |　概要　　　　　　　　　　
//  |---------------|---------------------
//  | GetEnemyNum　 | 生成中の敵の数を取得
//  | CreateEnemy　 | 敵の生成
//  | DestroyEnemy　| 敵の解体
//  ===========================================
//================================================================================
namespace LORNEREX
{
	public class EnemyManager : Singleton<EnemyManager>
	{
		//メンバ
		private List<EnemyObject> enemys = new List<EnemyObject>();
		private EnemyPrefabs enemyPrefabs;
		/// <summary>
		/// Recomputed after stage creation and after each DestroyEnemy as list size minus skullCnt
		/// &lt;= 0.
		/// </summary>
		private bool isDestroyedEnemys	= false;		//エネミーがすべて消滅したか

		//スカル数記録用
		private int skullCnt;

		//エネミーがすべて消滅したか？
		public bool IsDestroyedEnemys()
		{
			return isDestroyedEnemys;
		}
		//エネミーの生成
		public void CreateStageEnemy(ref StageData stageData, ref EnemyPrefabs prefabs)
		{
			//エネミーのプレハブを設定する
			enemyPrefabs = prefabs;
			//同じ敵タイプを作成していないかのチェック用変数
			bool isCreated = false;
			int enemyCount = 0;//出現ナンバー
			// Reset per stage. Skulls are counted whether reused or newly instantiated. Example: 5
			// enemies including 2 skulls gives 5-2 = 3, so false; once three non-skulls are
			// removed, 2-2 = 0, so true.
			skullCnt = 0;	//スカル数初期化

			//StageDataを基にエネミーを作成していく
			foreach(EnemyInfo info in stageData.enemyList)
			{
				//作成状態を初期化
				isCreated = false;
				// enemyCount restarts for each entry and counts list positions up to the match,
				// starting at 1. If nothing matches it ends at the list size; for example, with 3
				// listed enemies a new instance is created with number 3.
				enemyCount = 0;//出現ナンバー初期化

				//作成済みの敵を先に検索
				foreach(EnemyObject enemy in enemys)
				{
					enemyCount++;//出現ナンバー
					// Only an inactive enemy of the same kind is reused; the first one found wins.
					if(!enemy.gameObject.activeSelf && info.enemyKind == enemy.GetKind())
					{
						enemy.Create(this.transform, info, enemyCount, true);
						enemy.SetIsSummon(false);
						enemy.gameObject.SetActive(true);
						isCreated = true;

						//スカルを記録する
						if(info.enemyKind == ENEMY_KIND.SKULL_V
						|| info.enemyKind == ENEMY_KIND.SKULL_H
						|| info.enemyKind == ENEMY_KIND.SKULL_O_V
						|| info.enemyKind == ENEMY_KIND.SKULL_O_H)
						{
							skullCnt++;
						}
						break;
					}
				}
				if(!isCreated)
				{
					//実体化のTransform情報を使って、作成済みの敵の情報をコピーして作成する
						//enemyPrefabs管理しているのはすべて同じ敵なので、単純に新しくつくればいいだけかもしれない
					EnemyObject obj = Object.Instantiate(enemyPrefabs.GetEnemyPrefab(info.enemyKind));
					// If instantiation yields nothing, the entry is neither added nor counted as a
					// skull.
					if(obj)
					{
						obj.Create(this.transform, info, enemyCount, true);
						enemys.Add(obj);
						//スカルを記録する
						if(info.enemyKind == ENEMY_KIND.SKULL_V
						|| info.enemyKind == ENEMY_KIND.SKULL_H
						|| info.enemyKind == ENEMY_KIND.SKULL_O_V
						|| info.enemyKind == ENEMY_KIND.SKULL_O_H)
						{
							skullCnt++;
						}
					}
				}
			}
			//エネミーがすべて消滅しているか
			isDestroyedEnemys = (enemys.Count - skullCnt) <= 0;
		}
		//エネミーの数チェック
		public int GetEnemyNum()
		{
			int num = 0;
			foreach(EnemyObject enemy in enemys)
			{
				if(enemy.IsAct())
				{
					num++;
				}
			}

			return num;
		}
		//まだ手動で消えてない敵の数を取得（GetEnemyNum()と違いドロップ前も含める）
		public int GetLiveEnemyNum()
		{
			int num = 0;
			foreach(EnemyObject enemy in enemys)
			{
				if(enemy.IsLive())
				{
					num++;
				}
			}

			return num;
		}
		//各敵の数取得
		public int GetEnemyNum(ENEMY_KIND kind)
		{
			int num = 0;
			foreach(EnemyObject enemy in enemys)
			{
				if(enemy.GetKind() == kind)
				{
					if(enemy.IsAct())
					{
						num++;
					}
				}
			}

			return num;
		}
		//エネミーの生成
		public EnemyObject CreateEnemy(Vector3 pos, ENEMY_KIND kind, bool isLeft, float startWait = 0.0f, bool isFood = false)
		{
			// Prefabs are only stored by CreateStageEnemy, so before that call no enemy can be
			// made.
			if(!enemyPrefabs)
			{
				return null;
			}
			int enemyCount = 0;//出現ナンバー

			//情報格納
			EnemyInfo info = new EnemyInfo();
			info.enemyKind = kind;
			info.isLeft = isLeft;
			info.startPos = pos;
			info.startWait = startWait;

			//作成済みの敵を先に検索
			foreach(EnemyObject enemy in enemys)
			{
				enemyCount++;//出現ナンバー
				// The first inactive enemy of this kind is re-created here and returned, so no new
				// instance is made below.
				if(!enemy.gameObject.activeSelf && info.enemyKind == enemy.GetKind())
				{
					enemy.Create(this.transform, info, enemyCount, true);
					enemy.gameObject.SetActive(true);
					return enemy;
				}
			}
			//実体化のTransform情報を使って、作成済みの敵の情報をコピーして作成する
			//enemyPrefabs管理しているのはすべて同じ敵なので、単純に新しくつくればいいだけかもしれない
			EnemyObject obj = Object.Instantiate(enemyPrefabs.GetEnemyPrefab(info.enemyKind));
			if(obj)
			{
				// Only newly instantiated enemies receive isFood; a reused instance above always
				// passes true.
				obj.Create(this.transform, info, enemyCount, isFood);
				enemys.Add(obj);
			}
			return obj;
		}

		//エネミー行動・状態開始
		public void EnemyActStart()
		{
			// SE259 plays once after the loop if any enemy's SetStart returned true, not once per
			// enemy.
			bool seFLG = false;//SE再生用
			foreach(EnemyObject enemy in enemys)
			{
				//開始待機状態を開始状態にする
				if(enemy.SetStart())
				{
					seFLG = true;//SE再生
				}
			}//ループ終了

			if(seFLG)
			{
				AudioManager.Instance.PlaySE("SE259");
			}
		}

		//指定したEnemyを消す
		public void DestroyEnemy(EnemyObject enemy, bool isCaptured = true)
		{
			// With isCaptured false, an enemy that IsCaptured reports as captured is left in the
			// list and stays active.
			if(!isCaptured && enemy.IsCaptured())
			{
				//消さない
				return;
			}
			enemy.ReturnPoolModel();
			enemys.Remove(enemy);
			enemy.gameObject.SetActive(false);
			//エネミーがすべて消滅しているか
			isDestroyedEnemys = (enemys.Count - skullCnt) <= 0;
		}
		//エネミーを一斉に消す
		public void DestroyAllEnemy(bool isClear = true)
		{
			// Iterates backwards because DestroyEnemy removes entries; a forward loop would skip
			// the element after each removal.
			for(int i = enemys.Count - 1; i >= 0; i--)
			{
				DestroyEnemy(enemys[i], isClear);
			}
		}
		//出現しているエネミーキャラをすべて倒す
		public void KillAllEnemy()
		{
			// Backwards for the same reason: captured enemies are removed, while the rest are only
			// told to die and stay listed.
			for(int i = enemys.Count - 1; i >= 0; i--)
			{
				//道中描画で気絶済みの場合は倒せないので特例処理を入れる
				if(enemys[i].IsCaptured())
				{
					DestroyEnemy(enemys[i], true);
				}
				else
				{
					enemys[i].SetDead();
				}
			}
		}
	}
}
