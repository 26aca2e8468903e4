/*
 * A spawner object that, once started, periodically takes spawner-reserved bubbles from
 * BubbleManager and places them at its own position. It runs only while the stage reports game
 * state and a player is alive. Its kinds come from counts in BubbleSpownerInfo, built into a
 * shuffled list whose entries are marked as they spawn. When every entry is marked, the marks are
 * cleared and the list is reshuffled. Create or Awake sets position, timers and list, SetStart
 * moves the state from IDLE to ACT, and Update drives the timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX
{
    [System.Serializable]
    public struct BubbleSpownerInfo
    {
        public Vector3 startPos;
        public float startWait;
        public float spownWait;
        public int normalBubbleNum;
        public int bombBubbleNum;
        public int thunderBubbleNum;

        /// <summary>
        /// Sets defaults for everything except startWait, which keeps its current value.
        /// </summary>
        public void init()
        {
            startPos = Vector3.zero;
            spownWait = 2.0f;
            normalBubbleNum = 1;
            bombBubbleNum = 0;
            thunderBubbleNum = 0;
        }
    }

    public class BubbleSpowner : MonoBehaviour
    {
        enum STATE
        {
            IDLE = 0,
            ACT,
            NUM,
        }
        /// <summary>
        /// Value type: an element must be copied out, changed and written back for the change to
        /// stick in spownList.
        /// </summary>
        struct SpownInfo
        {
            public BUBBLE_KIND kind;
            public bool isSpown;

            public SpownInfo(BUBBLE_KIND _kind)
            {
                kind = _kind;
                isSpown = false;
            }
        }

        [SerializeField]
        private BubbleSpownerInfo spownerInfo;

        // リスト
        private List<SpownInfo> spownList = new List<SpownInfo>();

        private float startTimer;
        private float spownTimer;

        /// <summary>
        /// Defaults to IDLE, so Update does nothing until SetStart is called.
        /// </summary>
        STATE state;

        /////////////////////////// <summary>
        /// スポーン開始
        /// </summary>
        public void SetStart()
        {
            // Acts only from IDLE; repeated calls have no further effect.
            if (state == STATE.IDLE)
            {
                state = STATE.ACT;
            }
        }

        /////////////////////////// <summary>
        /// シーンに出現させる用
        /// </summary>
        public void Create(Transform parent, BubbleSpownerInfo info)
        {
            // Replaces the serialized info with the given one. The parent is set before
            // localPosition, so startPos is relative to the parent.
            spownerInfo = info;
            transform.parent = parent;
            transform.localPosition = spownerInfo.startPos;
            startTimer = 0.0f;
            spownTimer = 0.0f;
            CreateSpownList();
            gameObject.SetActive(true);
        }

        /////////////////////////// <summary>
        /// 初期化
        /// </summary>
        void Awake()
        {
            // 配置だけをしたかった
            transform.localPosition = spownerInfo.startPos;
            startTimer = 0.0f;
            spownTimer = 0.0f;
            CreateSpownList();
            gameObject.SetActive(true);
        }

        /////////////////////////// <summary>
        /// バブルの生成
        /// </summary>
        void Update()
        {
            if (!Singleton<StageManager>.Instance.IsGameState())
            {
                return;
            }

            if (state == STATE.IDLE)
            {
                return;
            }

            // Start delay counts only while ACT and in game state, e.g. startWait 1 and spownWait
            // 2 give the first bubble about 3 seconds after that.
            startTimer += Time.deltaTime;

            if (startTimer < spownerInfo.startWait)
            {
                return;
            }

            // Checked after the start timer, so the start delay keeps counting while no player is
            // alive, but the spawn timer pauses.
            if (Singleton<PlayerManager>.Instance.GetPlayerLiveNum() <= 0)
            {
                return;
            }

            spownTimer += Time.deltaTime;
            if (spownTimer >= spownerInfo.spownWait)
            {
                CreateBubble();
                // Reset to 0 after every attempt, successful or not, so any overshoot past
                // spownWait is dropped.
                spownTimer = 0.0f;
            }
        }

        /////////////////////////// <summary>
        /// バブルを生成
        /// </summary>
        private void CreateBubble()
        {
            // All entries used: clear the marks and reshuffle. With every count at 0 the list is
            // empty, so this runs each time and nothing spawns.
            if (!spownList.Exists(x => !x.isSpown))
            {
                ResetSpownList();
            }

            // 空を探す
            for (int i = 0; i < spownList.Count; i++)
            {
                // 生成されていないなら生成を実施
                if (!spownList[i].isSpown)
                {
                    // When the pool has no idle reserved bubble of this kind, the next unused
                    // entry is tried; if none succeed, nothing spawns this tick and all entries
                    // stay unmarked.
                    var bubble = Singleton<BubbleManager>.Instance.BubbleCreate(spownList[i].kind, true);
                    if (bubble)
                    {
                        // The bubble spawns at the spawner's world position, flagged as
                        // spawner-made.
                        bubble.Init(this.transform.position, true);
                        var tmpSpown = spownList[i];
                        tmpSpown.isSpown = true;
                        spownList[i] = tmpSpown;
                        return;
                    }
                }
            }
        }

        /////////////////////////// <summary>
        /// スポーンリストを生成
        /// </summary>
        private void CreateSpownList()
        {
            // Entries are added as normal, then bomb, then thunder, and shuffled, e.g. counts 2,
            // 1, 0 give three entries in random order.
            spownList.Clear();
            for (int i = 0; i < spownerInfo.normalBubbleNum; i++)
            {
                SpownInfo info = new SpownInfo(BUBBLE_KIND.NORMAL);
                spownList.Add(info);
            }
            for (int i = 0; i < spownerInfo.bombBubbleNum; i++)
            {
                SpownInfo info = new SpownInfo(BUBBLE_KIND.BOMB);
                spownList.Add(info);
            }
            for (int i = 0; i < spownerInfo.thunderBubbleNum; i++)
            {
                SpownInfo info = new SpownInfo(BUBBLE_KIND.THUNDER);
                spownList.Add(info);
            }
            // リストをシャッフル
            spownList.Shuffle();
        }

        /////////////////////////// <summary>
        /// スポーンリストをリセット
        /// </summary>
        private void ResetSpownList()
        {
            // Marks are cleared in place through the copy-and-write-back the struct needs.
            for (int i = 0; i < spownList.Count; i++)
            {
                var tmpSpown = spownList[i];
                tmpSpown.isSpown = false;
                spownList[i] = tmpSpown;
            }
            // リストをシャッフル
            spownList.Shuffle();
        }
    }
}
