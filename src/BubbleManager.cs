/*
 * Keeps a pool of pre-built bubble objects for each kind, split into free bubbles and bubbles
 * reserved for spawners, and hands them out on request. PoolCreate must run before BubbleCreate
 * can find anything, because every lookup scans the one shared `bubbles` list. BubbleCreate sorts
 * that list by remaining life and returns the first inactive bubble of the right kind and
 * ownership. For free requests it falls back to recycling a live, uncaptured bubble, and then to a
 * NORMAL bubble. BreakLinkStart seeds a chain break, and AddBreakLink spreads it to every bubble
 * that accepts a count, collecting captured-enemy bubbles so that each one learns the final total.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    /////////////////////////// <summary>
    /// シーンに配置するバブル生成クラス
    /// </summary>
    public class BubbleManager : Singleton<BubbleManager>
    {
        /// <summary>
        /// Prefab source for each kind; a kind with no prefab is silently skipped by PoolCreate.
        /// </summary>
        [SerializeField]
        private BubblePrefabs bubblePrefabs;

        /// <summary>
        /// Every pooled bubble of both ownerships; an inactive object here means it is available.
        /// </summary>
        List<BubbleBase> bubbles = new List<BubbleBase>();

        /// <summary>
        /// Captured-enemy bubbles reached during one chain pass; cleared at the start of each
        /// accepted BreakLinkStart.
        /// </summary>
        List<BubbleBase> enemyBubble = new List<BubbleBase>();

        /// <summary>
        /// Start of the current chain; its position is passed to every SetBreakCnt call made by
        /// AddBreakLink.
        /// </summary>
        BubbleBase linkStartBubble = new BubbleBase();

        /// <summary>
        /// Per-kind count built twice by PoolCreate, once free and once spawner-reserved, e.g.
        /// NORMAL 16 gives 32 objects; the table totals 38 per half and 76 overall.
        /// </summary>
        private static Dictionary<BUBBLE_KIND, int> poolNumDic = new Dictionary<BUBBLE_KIND, int>
        {
            { BUBBLE_KIND.NORMAL, 16 },
            { BUBBLE_KIND.THUNDER, 8 },
            { BUBBLE_KIND.BOMB, 8 },
            { BUBBLE_KIND.EXTEND, 6 }
        };

        /// <summary>
        /// Kinds missing from the table report 0; the rest report double the table value, matching
        /// PoolCreate's two passes, e.g. THUNDER 8 gives 16.
        /// </summary>
        public static int GetPoolNum(BUBBLE_KIND kind)
        {
            if (!poolNumDic.ContainsKey(kind))
            {
                return 0;
            }

            return poolNumDic[kind] * 2;
        }

        /////////////////////////// <summary>
        /// プールを生成
        /// </summary>
        public void PoolCreate()
        {
            // First pass: free bubbles, the ones handed out by BubbleCreate(kind) without the
            // spawner flag.
            foreach (var dic in poolNumDic)
            {
                for (int i = 0; i < dic.Value; i++)
                {
                    var prefab = bubblePrefabs.GetPrefab(dic.Key);
                    if (prefab == null)
                    {
                        continue;
                    }
                    // Each instance is parented under the manager and deactivated so it waits in
                    // the pool until BubbleCreate picks it.
                    var bubble = GameObject.Instantiate(prefab);
                    if (bubble)
                    {
                        bubble.transform.parent = this.transform;
                        bubble.gameObject.SetActive(false);
                        bubble.isSpowner = false;
                        bubbles.Add(bubble);
                    }
                }
            }

            // プールを生成
            foreach (var dic in poolNumDic)
            {
                // Second pass: the same counts again, reserved for spawners.
                for (int i = 0; i < dic.Value; i++)
                {
                    var prefab = bubblePrefabs.GetPrefab(dic.Key);
                    if (prefab == null)
                    {
                        continue;
                    }
                    var bubble = GameObject.Instantiate(prefab);
                    if (bubble)
                    {
                        bubble.transform.parent = this.transform;
                        bubble.gameObject.SetActive(false);

                        // Marked so that only BubbleCreate(kind, true) returns it, and free
                        // requests never recycle it.
                        bubble.isSpowner = true;
                        bubbles.Add(bubble);
                    }
                }
            }
        }

        /////////////////////////// <summary>
        /// プールに追加
        /// </summary>
        public void AddPoolBubble(BUBBLE_KIND kind, int num)
        {
            // Adds as many spawner-reserved bubbles of this kind as the table lists; a kind absent
            // from the table makes the dictionary indexer throw KeyNotFoundException.
            for (int i = 0; i < poolNumDic[kind]; i++)
            {
                var bubble = GameObject.Instantiate(bubblePrefabs.GetPrefab(kind));
                if (bubble)
                {
                    bubble.transform.parent = this.transform;
                    bubble.gameObject.SetActive(false);

                    bubble.isSpowner = true;
                    bubbles.Add(bubble);
                }
            }
        }

        /////////////////////////// <summary>
        /// 全バブルを終了
        /// </summary>
        public void BreakAllBubble(bool isEffect = false, bool isOneDestroy = false)
        {
            // Ends every pooled bubble, active or not, with the given effect flags and false as
            // the third argument.
            foreach (var bubble in bubbles)
            {
                bubble.BubbleEnd(isEffect, isOneDestroy, false);
            }
        }

        /////////////////////////// <summary>
        /// 出現中のバブル数を取得
        /// </summary>
        public int GetBubbleNum(BUBBLE_KIND kind)
        {
            // Counts only active objects of the kind, across both ownerships.
            return bubbles.FindAll(b => b.gameObject.activeSelf && b.kind == kind).Count;
        }

        /////////////////////////// <summary>
        /// バブルの生成
        /// </summary>
        public BubbleBase BubbleCreate(BUBBLE_KIND kind, bool isSpowner = false)
        {
            // Rejects kinds outside 0 to NUM-1, including NUM itself, by returning null.
            if ((int)kind < 0 || (int)kind >= (int)BUBBLE_KIND.NUM)
            {
                return null;
            }

            if (isSpowner)
            {
                // ライフ時間が長いもの順に配置
                bubbles.Sort((a, b) => (int)((b.lifeTimer - a.lifeTimer) * 100f));

                // プールから
                foreach (var bubble in bubbles)
                {
                    // After the sort, the first inactive reserved match has the largest lifeTimer.
                    // The comparator multiplies the difference by 100 and truncates it, so
                    // lifetimes 3.456 and 3.450 give 0.6, then 0, and count as equal. If no
                    // reserved bubble is idle, the spawner path returns null without recycling.
                    if (bubble.kind == kind && bubble.isSpowner && !bubble.gameObject.activeSelf)
                    {
                        return bubble;
                    }
                }
            }
            else
            {
                // ライフ時間が長いもの順に配置
                bubbles.Sort((a, b) => (int)((b.lifeTimer * 100f) - (a.lifeTimer * 100f)));

                // プールから
                foreach (var bubble in bubbles)
                {
                    // Free path first tries an idle free bubble of the exact kind.
                    if (bubble.kind == kind && !bubble.isSpowner && !bubble.gameObject.activeSelf)
                    {
                        return bubble;
                    }
                }

                // 捕獲されていないものを再利用
                foreach (var bubble in bubbles)
                {
                    // No idle free match of this kind exists at this point, so any match here is a
                    // live bubble; EXTEND bubbles and captured bubbles are never taken over.
                    if (!bubble.IsCaptured()
                        && !bubble.isSpowner
                        && bubble.kind != BUBBLE_KIND.EXTEND
                        && bubble.kind == kind)
                    {
                        // The live bubble is broken without direction or effect, then set active
                        // and given fresh life, so the caller gets it as if new.
                        bubble.BreakBubble(Vector2.zero, false, false);
                        bubble.gameObject.SetActive(true);
                        bubble.ResetLifeTime();
                        return bubble;
                    }
                }

                // A non-NORMAL request that found nothing retries once as NORMAL; a NORMAL request
                // does not recurse, so this stops after one level.
                if (kind != BUBBLE_KIND.NORMAL)
                {
                    return BubbleCreate(BUBBLE_KIND.NORMAL);
                }
            }

            return null;
        }

        /////////////////////////// <summary>
        /// エキストラバブルの生成
        /// </summary>
        public BubbleBase ExtendBubbleCreate(ref StageData data)
        {
            // Returns null at once when data tests false.
            if (!data)
            {
                return null;
            }

            // 余ってるExTRAバブルを全て登録
            for (int i = 0; i < (int)EXTEND_KIND.NUM; i++)
            {
                // Every extend kind the stage marks gets a bubble, with its position and life
                // taken from the stage data.
                if (data.IsExBubble((EXTEND_KIND)i))
                {
                    // This is the same condition as BubbleCreate's first lookup, so the EXTEND
                    // request below returns an idle EXTEND bubble rather than falling through to
                    // NORMAL. The first shortage stops the loop, so all later kinds are skipped.
                    if (!bubbles.Exists(b => b.kind == BUBBLE_KIND.EXTEND && !b.isSpowner && !b.gameObject.activeSelf))
                    {
                        break;
                    }
                    EXTENDBubble extend = BubbleCreate(BUBBLE_KIND.EXTEND) as EXTENDBubble;
                    extend.SetExtendKind((EXTEND_KIND)i);
                    extend.Init(data.GetExBubblePos((EXTEND_KIND)i), false, false, data.GetExBubbleLife((EXTEND_KIND)i), (EXTEND_KIND)i);
                }
            }

            // Bubbles are placed by side effect; the method returns null on every path.
            return null;
        }

        /// <summary>
        /// All six properties read and write the static poolNumDic, some through a chain of the
        /// others, so setting any of them replaces the table for every instance and for later
        /// PoolCreate calls.
        /// </summary>
        public Dictionary<BUBBLE_KIND, int> PoolNumDic { get => PoolNumDic1; set => PoolNumDic1 = value; }
        public Dictionary<BUBBLE_KIND, int> PoolNumDic1 { get => PoolNumDic3; set => PoolNumDic3 = value; }
        public Dictionary<BUBBLE_KIND, int> PoolNumDic2 { get => PoolNumDic3; set => PoolNumDic3 = value; }
        public Dictionary<BUBBLE_KIND, int> PoolNumDic3 { get => PoolNumDic4; set => PoolNumDic4 = value; }
        public Dictionary<BUBBLE_KIND, int> PoolNumDic4 { get => poolNumDic; set => poolNumDic = value; }
        public Dictionary<BUBBLE_KIND, int> PoolNumDic5 { get => poolNumDic; set => poolNumDic = value; }

        /////////////////////////// <summary>
        /// リンクの開始
        /// </summary>
        public void BreakLinkStart(BubbleBase startBubble)
        {
            // The start bubble gets depth 0 and an enemy count of 1 if it holds a captured enemy.
            // If it refuses, nothing changes, and enemyBubble and linkStartBubble keep the
            // previous pass's values.
            if (!startBubble.SetBreakCnt(startBubble.isBreakLeft, 0, startBubble.IsCapturedEnemy() ? 1 : 0, startBubble.transform.position, startBubble.GetBaseScale(), startBubble.transform.position))
            {
                return;
            }

            // State is reset only after the start bubble has accepted.
            enemyBubble.Clear();
            linkStartBubble = startBubble;
            if (startBubble.IsCapturedEnemy())
            {
                enemyBubble.Add(startBubble);
            }

            AddBreakLink(startBubble);

            // Runs after the whole recursion, so every captured-enemy bubble gets the same final
            // total, e.g. a captured start plus two captured bubbles reached gives 3 each.
            foreach (var bubble in enemyBubble)
            {
                bubble.SetBreakMaxCnt(enemyBubble.Count);
            }
        }

        /////////////////////////// <summary>
        /// リンクを追加
        /// </summary>
        private void AddBreakLink(BubbleBase startBubble)
        {
            // Every bubble that accepts SetBreakCnt becomes a start for the next level; recursion
            // continues only while some bubble returns true.
            List<BubbleBase> nextStartBubble = new List<BubbleBase>();
            // Depth for this level is the start bubble's own count plus one.
            int breakCnt = startBubble.GetBreakLinkCnt();

            foreach (var bubble in bubbles)
            {
                // Enemy argument is the running count plus one when this bubble holds a captured
                // enemy, e.g. two collected so far and a captured bubble gives 3.
                if (bubble.SetBreakCnt(startBubble.isBreakLeft, breakCnt + 1, enemyBubble.Count + (bubble.IsCapturedEnemy() ? 1 : 0), startBubble.transform.position, startBubble.GetBaseScale(), linkStartBubble.transform.position))
                {
                    nextStartBubble.Add(bubble);

                    if (bubble.IsCapturedEnemy())
                    {
                        enemyBubble.Add(bubble);
                    }
                }
            }

            // Recursion starts only after the full scan, so all bubbles at this depth are counted
            // before any bubble deeper in the chain.
            foreach (var bubble in nextStartBubble)
            {
                AddBreakLink(bubble);
            }
        }
    }
}
