/*
 * Drives the in-stage status display: stage number, remaining lives, elapsed time, score, the row
 * of extend letters, per-player skill panels and the area result panel. Numeric setters cache the
 * last shown value, starting at -1, and skip the text write when it is unchanged. A newly
 * collected extend letter is revealed by a coroutine. It waits for the extend UI to be hidden,
 * opens it, shows the letter with a ColectOne or ColectFull animator cue, then closes it, while
 * extendAct marks that sequence as running. Per-player calls are forwarded to every
 * StagePlayerParamUI whose control id matches.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX {
    /// <summary>
    /// ステージパラメータＵＩ制御
    /// </summary>
    public class StageParamUI : UIPartController {
        //----------------------------------------------------------------------
        // パラメータ
        //----------------------------------------------------------------------

        // エクステンドＵＩ関係
        [SerializeField]
        private Image[] extendImage = new Image[(int)EXTEND_KIND.NUM];
        [SerializeField]
        private TextMeshProUGUI lifeText;
        [SerializeField]
        private TextMeshProUGUI timeMText;
        [SerializeField]
        private TextMeshProUGUI timeSText;
        [SerializeField]
        private TextMeshProUGUI scoreText;
        [SerializeField]
        private TextMeshProUGUI stageNoText;
        [SerializeField]
        private UIPartController extendUICtrl;

        /// <summary>
        /// Seconds the letter stays up after its cue; the wait before the letter appears is this
        /// plus 0.25 s, 0.75 s in all.
        /// </summary>
        private const float     ExtendDispWait  = 0.5f;

        // プレイヤーの情報(下のスキル周り)
        [SerializeField]
        private StagePlayerParamUI[] playerInfo = new StagePlayerParamUI[(int)PLAYER_CTRL.NUM];

        // エリアの結果UI
        [SerializeField]
        public AreaResultUI areaResult;


        // 状態
        private int dispScore = -1;
        /// <summary>
        /// -1 matches no real count or score, so the first SetLife or SetScore always writes its
        /// text.
        /// </summary>
        private int dispLife = -1;

        // 表示("-1"で初期値)
        private int disp_m = -1;
        private int disp_s = -1;

        /// <summary>
        /// Non-null while ExtendSetAct runs; it blocks a second animated reveal and keeps
        /// CloseExtend from closing the UI mid-sequence.
        /// </summary>
        private Coroutine extendAct;


        //----------------------------------------------------------------------
        /// <summary>
        /// ステージ番号表示設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetDispStageNo(bool tf, int no) {
            // Both the text and its parent are checked because showing or hiding toggles the
            // parent object.
            if (stageNoText && stageNoText.transform.parent) {
                stageNoText.transform.parent.gameObject.SetActive(tf);
                stageNoText.SetText(no.ToString());
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 生成された時に呼ばれる
        /// </summary>
        //----------------------------------------------------------------------
        private void Awake() {
            Init();

            // dispScore is still -1 here, so this writes 0 to the score text.
            SetScore(0);
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 初期化処理
        /// </summary>
        //----------------------------------------------------------------------
        public override void Init() {
            // エクステンド関係初期化
            if (extendUICtrl) {
                // -1 is the animator's no-letter value; ExtendSetAct restores it after each
                // reveal.
                extendUICtrl.SetInteger("ColectOne", -1);
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 残機数設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetLife(int num) {
            // An unchanged count skips the write; the text goes through the non-allocating helper.
            if (dispLife == num) { return; }
            dispLife = num;

            if (lifeText) { TMPNonAllocUtil.SetCharNonAlloc(lifeText, dispLife); }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// スコア設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetScore(int _score) {
            if (dispScore == _score) { return; }
            
            // Formatted with group separators for the culture GlobalData returns; for example,
            // 1234567 becomes 1,234,567 under a comma-grouping culture.
            scoreText.SetText(_score.ToString("N0", GlobalData.Instance.GetCulture()));
            dispScore = _score;
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 時間設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetTime(float time) {
            // Time is taken in seconds; nothing happens unless both text fields exist.
            if (timeMText && timeSText) {
                //小数を千分位で切り上げ
                int _time = Mathf.CeilToInt(time * 1000) / 1000;

                // The millisecond ceiling followed by integer division leaves whole seconds,
                // rounding up only within a thousandth of the next second: 65.9996 gives 66000 /
                // 1000 = 66 (1 min 6 s), and 65.4 gives 65400 / 1000 = 65 (1 min 5 s).
                int s = _time % 60;
                int m = _time / 60;

                // 99分59秒が上限
                if (m > 99) {
                    // From 6000 s on, m would reach 100, so the display freezes at 99:59.
                    m = 99;
                    s = 59;
                }

                // Minutes and seconds are cached separately, and each is written as two digits
                // only when it changed.
                if (disp_m != m) {
                    TMPNonAllocUtil.SetCharNonAlloc(timeMText, m, true, 2);
                    disp_m = m;
                }

                if (disp_s != s) {
                    TMPNonAllocUtil.SetCharNonAlloc(timeSText, s, true, 2);
                    disp_s = s;
                }
            }
        }



        //--------------------
        /// <summary>
        /// エクステンド取得状態初期化
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void InitExtendGet() {
            // Clears every letter without animation, since anim is false.
            for (int i = 0; i < (int)EXTEND_KIND.NUM; i++) {
                SetExtend((EXTEND_KIND)i, false, false);
            }
        }

        //--------------------
        /// <summary>
        /// エクステンド取得
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetExtend(EXTEND_KIND kind, bool tf, bool anim = true) {
            // Out-of-range kinds, NUM included, are ignored.
            if (kind >= EXTEND_KIND.NUM) { return; }

            // Only a gain with anim set and no reveal already running is animated; a loss, a
            // second gain during a reveal, or anim false changes the image at once.
            if (tf == true && extendAct == null && anim) {
                extendAct = StartCoroutine(ExtendSetAct(kind, tf));
            } else {
                extendImage[(int)kind].enabled = tf;
                extendImage[(int)kind].color = Color.white;
            }
        }



        //--------------------
        /// <summary>
        /// エクステンド開く
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void OpenExtend() {
            extendUICtrl.Open();
        }

        //--------------------
        /// <summary>
        /// エクステンド閉じる
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void CloseExtend() {
            // While a reveal runs this does nothing; the coroutine clears extendAct and then calls
            // it itself.
            if (extendAct == null) {
                extendUICtrl.Close();
            }
        }


        //--------------------
        /// <summary>
        /// エクステンドＵＩが待機状態か取得
        /// </summary>
        //--------------------
        public bool IsIdleExtend() {
            return extendUICtrl.IsIdle();
        }


        //--------------------
        /// <summary>
        /// エクステンドＵＩが非表示状態か取得
        /// </summary>
        //--------------------
        public bool IsHideExtend() {
            return extendUICtrl.IsHide();
        }


        //--------------------
        /// <summary>
        /// エクステンド取得を行う
        /// </summary>
        //--------------------
        private System.Collections.IEnumerator ExtendSetAct(EXTEND_KIND kind, bool tf) {
            while (true) {
                // The extend UI must report hidden before it is opened for this letter.
                if (extendUICtrl.IsHide()) {
                    break;
                }
                yield return null;
            }

            OpenExtend();
            while (true) {
                if (IsIdleExtend()) {
                    break;
                }
                yield return null;
            }

            // With the UI open and idle, a further 0.75 s passes before the letter appears.
            yield return new WaitForSeconds(ExtendDispWait + 0.25f);

            extendImage[(int)kind].enabled = tf;
            extendImage[(int)kind].color = Color.white;

            // Checked after the image is enabled, so collecting the last missing letter plays
            // ColectFull instead of ColectOne.
            if (IsColectFull()) {
                extendUICtrl.SetTrigger("ColectFull");
            } else {
                extendUICtrl.SetInteger("ColectOne", (int)kind);
            }

            // Waits 0.5 s, then until the UI reports idle again, before resetting the cue.
            yield return new WaitForSeconds(ExtendDispWait);

            while (true) {
                if (extendUICtrl.IsIdle()) {
                    break;
                }
                yield return null;
            }
            extendUICtrl.SetInteger("ColectOne", -1);
            // extendAct is cleared before CloseExtend, which only closes when no reveal is
            // running.
            extendAct = null;
            CloseExtend();
        }


        //--------------------
        /// <summary>
        /// Ｅ取得済み確認
        /// </summary>
        /// <returns>true..Ｅ取得済み</returns>
        //--------------------
        private bool IsColectFull() {
            // Every letter image must be enabled; an empty array counts as full.
            foreach (var image in extendImage) {
                if (image.enabled == false) {
                    return false;
                }
            }
            return true;
        }








        //--------------------
        /// <summary>
        /// ボーナス初期化
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void InitSkillParam() {
            // Re-runs SetActive for each player id from PL_1 up to NUM.
            for (PLAYER_CTRL plc = PLAYER_CTRL.PL_1; plc < PLAYER_CTRL.NUM; plc++) {
                SetPlayerInfoActive(plc);
            }
        }


        //--------------------
        /// <summary>
        /// プレイヤー情報のアクティブ状態を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetPlayerInfoActive(PLAYER_CTRL pl) {
            // Every panel with a matching id is updated; with no match nothing happens.
            foreach (var p in playerInfo) {
                if (p.GetPlCtrl() == pl) {
                    p.SetActive();
                }
            }
        }



        //--------------------
        /// <summary>
        /// プレイヤー情報のスキルの所持数を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetSkillNum(PLAYER_CTRL pl) {
            foreach (var p in playerInfo) {
                if (p.GetPlCtrl() == pl) {
                    p.SetSkillNum();
                }
            }
        }


        //--------------------
        /// <summary>
        /// プレイヤー情報のスキルのエネルギー量を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetSkillEnergy(PLAYER_CTRL pl) {
            foreach (var p in playerInfo) {
                if (p.GetPlCtrl() == pl) {
                    p.SetSkillEnergy();
                }
            }
        }


        //--------------------
        /// <summary>
        /// プレイヤー情報の死亡状態を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetDeath(PLAYER_CTRL pl) {
            foreach (var p in playerInfo) {
                if (p.GetPlCtrl() == pl) {
                    // The death marker shows only when no lives remain and this player is dead.
                    p.SetDeath(PlayerManager.Instance.GetLifeNum() == 0 && PlayerManager.Instance.IsPlayerDead(pl));
                }
            }
        }


        //--------------------
        /// <summary>
        /// リザルトＵＩアクティブ
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void ResultSetActive(bool tf) {
            if (areaResult) { 
                areaResult.gameObject.SetActive(tf);
            }
        }
    }
}
