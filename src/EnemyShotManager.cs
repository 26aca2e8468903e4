/*
 * Keeps fixed pools of the four enemy shot types under this object and hands out free instances.
 * PoolCreate instantiates inactive copies of each prefab. The ShotCreate methods return the first
 * inactive instance, and DestroyAll runs Destroy on every pooled shot. A shot counts as in use
 * only while its GameObject is active, so each shot's own Destroy is what frees it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    // 敵の弾管理マネージャー
    public class EnemyShotManager : Singleton<EnemyShotManager>
    {
        [SerializeField] private EnemyShotTooth toothPrefab;
        [SerializeField] private EnemyShotBotol botolPrefab;
        [SerializeField] private EnemyShotBom   bomPrefab;
        [SerializeField] private EnemyShotClay  clayPrefab;

        /// <summary>
        /// Pool sizes. They are static, so every manager instance shares them.
        /// </summary>
        private static int toothPoolNum = 48;   // トゥース弾生成制限数
        private static int botolPoolNum = 32;   // ボトル弾生成制限数
        private static int bomPoolNum   = 8;    // ボム弾生成制限数
        private static int clayPoolNum  = 8;    // クレイ弾生成制限数

        private List<EnemyShotTooth> toothShots = new List<EnemyShotTooth>();
        private List<EnemyShotBotol> botolShots = new List<EnemyShotBotol>();
        private List<EnemyShotBom>   bomShots   = new List<EnemyShotBom>();
        private List<EnemyShotClay>  clayShots  = new List<EnemyShotClay>();

        // 生成制限数取得
        public static int GetPoolNumTooth()
        {
            return toothPoolNum;
        }
        // 生成制限数取得
        public static int GetPoolNumBotol()
        {
            return botolPoolNum;
        }
        // 生成制限数取得
        public static int GetPoolNumBom()
        {
            return bomPoolNum;
        }
        // 生成制限数取得
        public static int GetPoolNumClay()
        {
            return clayPoolNum;
        }

        //================================================================
        // 弾生成
        public void PoolCreate()
        {
            // トゥース弾生成
            if (toothShots.Count < toothPoolNum)
            {
                for (int i = 0; i < toothPoolNum; ++i)
                {
                    EnemyShotTooth toothShot = Instantiate(toothPrefab);
                    // Unity objects that fail to instantiate test false and are skipped, so a list
                    // can end up shorter than its limit.
                    if (toothShot)
                    {
                        toothShot.transform.parent = this.transform;
                        // Deactivating marks the new shot as free for the lookups below.
                        toothShot.gameObject.SetActive(false);
                        toothShots.Add(toothShot);
                    }
                }
            }

            // ボトル弾生成
            if (botolShots.Count < botolPoolNum)
            {
                for (int i = 0; i < botolPoolNum; ++i)
                {
                    EnemyShotBotol botolShot = Instantiate(botolPrefab);
                    if (botolShot)
                    {
                        botolShot.transform.parent = this.transform;
                        botolShot.gameObject.SetActive(false);
                        botolShots.Add(botolShot);
                    }
                }
            }

            // ボム弾生成
            if (bomShots.Count < bomPoolNum)
            {
                for (int i = 0; i < bomPoolNum; ++i)
                {
                    EnemyShotBom bomShot = Instantiate(bomPrefab);
                    if (bomShot)
                    {
                        bomShot.transform.parent = this.transform;
                        bomShot.gameObject.SetActive(false);
                        bomShots.Add(bomShot);
                    }
                }
            }

            // クレイ弾生成
            if (clayShots.Count < clayPoolNum)
            {
                for (int i = 0; i < clayPoolNum; ++i)
                {
                    EnemyShotClay clayShot = Instantiate(clayPrefab);
                    if (clayShot)
                    {
                        clayShot.transform.parent = this.transform;
                        clayShot.gameObject.SetActive(false);
                        clayShots.Add(clayShot);
                    }
                }
            }
        }

        // トゥース弾作成
        public EnemyShotTooth ShotCreateTooth()
        {
            // Returns null when every tooth shot is active. The shot is still inactive on return,
            // so two calls before it is activated give the same instance.
            return toothShots.Find(x => !x.gameObject.activeSelf);
        }

        // ボトル弾作成
        public EnemyShotBotol ShotCreateBotol()
        {
            return botolShots.Find(x => !x.gameObject.activeSelf);
        }

        // ボム弾作成
        public EnemyShotBom ShotCreateBom()
        {
            return bomShots.Find(x => !x.gameObject.activeSelf);
        }
        // クレイ弾作成
        public EnemyShotClay ShotCreateClay()
        {
            return clayShots.Find(x => !x.gameObject.activeSelf);
        }

        // 全ての弾の消去
        public void DestroyAll()
        {
            foreach (var shot in toothShots)
            {
                // Destroy is called on every pooled shot, active or not.
                shot.Destroy();
            }
            foreach (var shot in botolShots)
            {
                shot.Destroy();
            }
            foreach (var shot in bomShots)
            {
                shot.Destroy();
            }
            foreach (var shot in clayShots)
            {
                shot.Destroy();
            }
        }
    }
}
