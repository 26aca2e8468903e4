/*
 * Keeps a pool of up to 16 player shots under this object and hands out inactive ones. A shot is
 * free while its GameObject is inactive. DestroyAll runs each shot's Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    // プレイヤー弾管理マネージャー
    public class PlayerShotManager : Singleton<PlayerShotManager>
    {
        [SerializeField] private PlayerShot shotPrefab;
        private static int poolNum = 16;   // 生成制限数
        private List<PlayerShot> shots = new List<PlayerShot>();

        // 生成制限数取得
        public static int GetPoolNum()
        {
            return poolNum;
        }

        //================================================================
        // 弾生成
        public void PoolCreate()
        {
            // The pool is only topped up. With 10 shots already present, the loop adds 6 more.
            if (shots.Count >= poolNum)
                return;

            // 指定数作成
            for (int i=shots.Count; i<poolNum; ++i)
            {
                PlayerShot shot = Instantiate(shotPrefab);
                // Failed instantiations are skipped, so the pool can stay below poolNum.
                if (shot)
                {
                    shot.transform.parent = this.transform;
                    shot.gameObject.SetActive(false);
                    shots.Add(shot);
                }
            }
        }

        // 弾作成
        public PlayerShot ShotCreate()
        {
            // Returns null when all shots are active. The result is still inactive, so the caller
            // has to start it.
            return shots.Find(x => !x.gameObject.activeSelf);
        }

        // 全ての弾の消去
        public void DestroyAll()
        {
            foreach (var shot in shots)
            {
                shot.Destroy();
            }
        }
    }
}
