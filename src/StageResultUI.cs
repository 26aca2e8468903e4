/*
 * Plays the stage result count-up. After the scores and time are set, CountStart moves from IDLE
 * to STAGE_SCORE and TIME_SCORE, each counting its number up over at most 0.5 s with a ticking
 * sound effect. A 0.5 s WAIT follows, then FINISH, which IsCountFinish reports. Init must return
 * the state to IDLE before another count can start, and it also zeroes the texts. Times are shown
 * as seconds and milliseconds, with minutes only from one minute up.
 */
using UnityEngine;
using TMPro;

namespace LORNEREX {

    /// <summary>
    /// ステージリザルトＵＩ
    /// </summary>
    public class StageResultUI : UIPartController {
        private enum STATE {
            IDLE,
            STAGE_SCORE,
            TIME_SCORE,
            WAIT,
            FINISH,
        }


        [SerializeField]
        private TextMeshProUGUI floorNo;
        [SerializeField]
        private TextMeshProUGUI scoreTxt;
        [SerializeField]
        private TextMeshProUGUI clearTimeTxt;
        [SerializeField]
        private TextMeshProUGUI timeScoreTxt;



        // ポインタ関係
        private AreaData areaData;
        private int stageScore;
        private float clearTime;
        private int timeScore;
        private int dispStageScore;
        private int dispTimeScore;
        private int dispChainScore;
        // カウントアップ関係
        private const float countUpTime = 0.5f;
        private float countUpTimer;
        /// <summary>
        /// Points added per second, chosen so each count would finish within countUpTime.
        /// </summary>
        private int countUpNumBySec;
        // カウントアップのＳＥ関係
        private const float countUpSeTime = 0.1f;
        private float countUpSeTimer;

        private STATE state;



        //--------------------------------------------------
        /// <summary>
        /// カウント開始
        /// </summary>
        //--------------------------------------------------
        public void CountStart() {
            // Ignored unless IDLE, so a running or finished count is not restarted.
            if (state == STATE.IDLE) {
                countUpTimer = countUpTime;
                // An SE timer of 0 makes the tick play on the first counting frame.
                countUpSeTimer = 0.0f;
                SetCountUpNumBySec(stageScore);
                dispStageScore = 0;

                InitTxt();

                state = STATE.STAGE_SCORE;
            }
        }



        //--------------------------------------------------
        /// <summary>
        /// カウント状態を取得
        /// </summary>
        //--------------------------------------------------
        public bool IsCountFinish() {
            return state == STATE.FINISH;
        }


        private void SetCountUpNumBySec(int num) {
            // For example, 1000 points / 0.5 s = 2000 per second, about 33 per frame at 60 fps.
            countUpNumBySec = Mathf.FloorToInt((float)num / countUpTime);
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// SE処理
        /// </summary>
        //----------------------------------------------------------------------
        private void CallCountUpSE() {
            countUpSeTimer -= Time.deltaTime;

            if (countUpSeTimer <= 0.0f) {
                countUpSeTimer = countUpSeTime;

                AudioManager.Instance.PlaySysSE("SE120");
            }
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 更新処理
        /// </summary>
        //----------------------------------------------------------------------
        private void Update() {
            AnimatorStateUpdate();

            switch (state) {
                case STATE.STAGE_SCORE: {
                    // The per-frame step is floored, so small scores may not advance at all: 10
                    // points give 20 per second and a 60 fps step of 0, and the phase then ends
                    // when the 0.5 s timer runs out and snaps to the total.
                    dispStageScore += Mathf.FloorToInt(countUpNumBySec * Time.deltaTime);
                    countUpTimer -= Time.deltaTime;

                    // Either the timer or reaching the target ends the phase; the display snaps to
                    // the exact score, and the clear time is written only now.
                    if (countUpTimer <= 0.0f || dispStageScore >= stageScore) {
                        dispStageScore = stageScore;
                        countUpTimer = countUpTime;

                        clearTimeTxt.SetText(GetTimeString(clearTime));
                        SetCountUpNumBySec(timeScore);

                        state = STATE.TIME_SCORE;
                    }
                    
                    scoreTxt.SetText(dispStageScore.ToString("N0", GlobalData.Instance.GetCulture()));

                    CallCountUpSE();
                    break;
                }

                case STATE.TIME_SCORE: {
                    // Counts on from dispTimeScore, which SetTimeScore sets to the previous time
                    // score, or 0 after Init.
                    dispTimeScore += Mathf.FloorToInt(countUpNumBySec * Time.deltaTime);
                    countUpTimer -= Time.deltaTime;

                    if (countUpTimer <= 0.0f || dispTimeScore >= timeScore) {
                        dispTimeScore = timeScore;
                        // The timer is refilled so WAIT lasts another 0.5 s.
                        countUpTimer = countUpTime;

                        state = STATE.WAIT;
                    }
                    

                    timeScoreTxt.SetText(dispTimeScore.ToString("N0", GlobalData.Instance.GetCulture()));

                    CallCountUpSE();
                    break;
                }

                case STATE.WAIT: {
                    countUpTimer -= Time.deltaTime;

                    if (countUpTimer <= 0.0f) {
                        state = STATE.FINISH;
                    }

                    break;
                }
            }
        }



        //----------------------------------------------------------------------
        /// <summary>
        /// 生成された時に呼ばれる
        /// </summary>
        //----------------------------------------------------------------------
        private void Awake() {
            Init();
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// 初期化処理
        /// </summary>
        //----------------------------------------------------------------------
        public override void Init() {
            AreaData data = new AreaData();
            Init(data);
        }
        public void Init(AreaData data) {
            // Returning to IDLE lets CountStart run again.
            state = STATE.IDLE;
            stageScore = 0;
            clearTime = 0.0f;
            timeScore = 0;
            dispStageScore = 0;
            dispTimeScore = 0;
            dispChainScore = 0;

            areaData = data;

            InitTxt();
        }

        private void InitTxt() {
            TMPNonAllocUtil.SetCharNonAlloc(scoreTxt, 0);
            clearTimeTxt.text = GetTimeString(0);
            TMPNonAllocUtil.SetCharNonAlloc(timeScoreTxt, 0);
        }

        private string GetTimeString(float _sec) {
            // Seconds are rounded to whole milliseconds, so 83.4567 s gives 83457 ms.
            return GetTimeString(Mathf.RoundToInt(_sec * 1000.0f));
        }
        private string GetTimeString(int _msec) {
            // Zero or negative input shows 00"000.
            if (_msec <= 0) {
                return "00\"000";
            }

            // 83457 ms gives m 1, s 23 and ms 457, shown as 01'23"457; 5200 ms has no minutes and
            // shows 05"200.
            var m = _msec / 60 / 1000;
            var s = (_msec / 1000) % 60;
            var ms = _msec % 1000;

            // Above 99 minutes the text caps at 99'59"999.
            if (m > 99) {
                m = 99; s = 59; ms = 999;
            }

            if (m > 0) {
                return $"{m:00}'{s:00}\"{ms:000}";
            } else {
                return $"{s:00}\"{ms:000}";
            }
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// フロア番号設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetFloorNo(int no) {
            floorNo.SetText(no.ToString());
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// ステージスコア設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetStageScore(int _score) {
            // dispStageScore takes the old score, but CountStart resets it to 0 before counting.
            dispStageScore = stageScore;
            stageScore = _score;
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// タイムスコア設定
        /// </summary>
        //----------------------------------------------------------------------
        public void SetTimeScore(float _time, int _score) {
            dispTimeScore = timeScore;
            timeScore = _score;
            clearTime = _time;
            // The clear time text shows zero until the stage score phase ends.
            clearTimeTxt.text = GetTimeString(0);
        }
    }
}
