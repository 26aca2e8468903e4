/*
 * Plays the score tally at the end of an area. Each frame, Update raises the shown area score,
 * then the time score, then the chain score toward their targets, taking about one second per
 * stage. The shown parts are added into the total, which drives the new-record marker and the star
 * lamps taken from the area data. Init returns the state to IDLE and zeroes the area, time and
 * total values, so it must run before SetAreaScore, SetTimeScore and SetChainScore. CountStart
 * then begins the tally. Callers poll IsCountFinish, or call SetCountFinish to jump straight to
 * the final numbers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX {
    public class AreaResultUI : UIPartController {

        #region 列挙

        /// <summary>
        /// 演出状態。
        /// </summary>
        enum STATE {
            /// <summary>
            /// Stages move forward in declaration order. Only CountStart leaves IDLE, and only Init
            /// returns to it.
            /// </summary>
            IDLE,
            AREA_SCORE,
            TIME_SCORE,
            CHAIN_SCORE,
            FINISH,
        }

        #endregion
        #region 公開変数

        #endregion

        #region フィールド

        /// <summary>
        /// エクステンド画像ギズモ。
        /// </summary>
        [SerializeField]
        Image[] extendImage = new Image[(int)EXTEND_KIND.NUM];
        /// <summary>
        /// エリアID画像ギズモ。
        /// </summary>
        [SerializeField]
        Image areaNoImg;
        /// <summary>
        /// 新記録用画像ギズモ。
        /// </summary>
        [SerializeField]
        GameObject newRecordObj;
        /// <summary>
        /// 星７ケ画像ギズモ。
        /// </summary>
        [SerializeField]
        Image[] ImgStars;

        /// <summary>
        /// スコアのDataText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI scoreTxt;

        /// <summary>
        /// クリアタイムをDataTime
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI clearTimeTxt;

        /// <summary>
        /// ボーナスタイムをDataText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI timeScoreTxt;

        /// <summary>
        /// チェーンDataText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI chainNumTxt;

        /// <summary>
        /// チェインスコアのDataText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI chainScoreTxt;

        /// <summary>
        /// トータルスコアのDataText
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI totalScoreTxt;

        #endregion

        #region ローカル変数

        /// <summary>
        /// エリアデータ。
        /// </summary>
        AreaData areaData;

        /// <summary>
        /// ハイスコア。
        /// </summary>
        int hiScore;

        /// <summary>
        /// 目標スコア。
        /// </summary>
        int areaScore;

        /// <summary>
        /// クリアタイム（秒換算）。
        /// </summary>
        int clearTime;

        /// <summary>
        /// 時間加速貯め。
        /// </summary>
        int timeScore;

        /// <summary>
        /// チェーン数。
        /// </summary>
        int chainNum;

        /// <summary>
        /// 連鎖加速貯め。
        /// </summary>
        int chainScore;

        /// <summary>
        /// トータルスコア。
        /// </summary>
        int totalScore;

        /// <summary>
        /// 目標スコア表示用。
        /// </summary>
        int dispAreaScore;

        /// <summary>
        /// 時間加速表示用。
        /// </summary>
        int dispTimeScore;

        /// <summary>
        /// 連鎖加速表示用。
        /// </summary>
        int dispChainScore;

        /// <summary>
        /// カウントアップ用の時間。
        /// </summary>
        const float countUpTime = 1f;

        /// <summary>
        /// カウントアップ用のタイマー。
        /// </summary>
        float countUpTimer = 0f;

        /// <summary>
        /// カウントアップ用。
        /// 計算用の数値。
        /// カウントアップ時間で割った闘値。
        /// </summary>
        int countUpNumBySec;

        /// <summary>
        /// カウントアップ音再生間隔。
        /// </summary>
        const float countUpSeTime = 0.1f;

        /// <summary>
        /// カウントアップ音再生タイマー。
        /// </summary>
        float countUpSeTimer = 0;

        /// <summary>
        /// 演出状態。
        /// </summary>
        STATE state = STATE.IDLE;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 演出開始。
        /// </summary>
        /// <remarks>
        /// STATE_PLAYでStart処理を呼ぶ代わり用。
        /// </remarks>
        public void CountStart() {
            // Calls outside IDLE are ignored, so the tally cannot restart until Init runs again.
            if (state == STATE.IDLE) {
                // Each stage gets countUpTime, which is one second, before it is cut short.
                countUpTimer = countUpTime;
                // A zero timer makes CallCountUpSE play its sound on the first tally frame.
                countUpSeTimer = 0;
                SetCountUpNumBySec(areaScore);
                dispAreaScore = 0;
                // Clears every text to zero, with the clock at its placeholder, so the tally
                // starts from a blank board.
                InitTxt();
                state = STATE.AREA_SCORE;
            }
        }

        /// <summary>
        /// 演出が終了したか確認。
        /// </summary>
        /// <returns>演出が終了していたらtrue。</returns>
        public bool IsCountFinish() {
            return state == STATE.FINISH;
        }

        /// <summary>
        /// カウントアップ演出を強制終了。
        /// </summary>
        public void SetCountFinish() {
            //すでに演出が終了している場合はなにもしない
            if (state == STATE.IDLE || state == STATE.FINISH) {
                return;
            }

            // Snaps all shown values to their targets and refreshes the texts, total, record
            // marker and stars in one step.
            SetTotalScore();
            state = STATE.FINISH;
        }

        /// <summary>
        /// カウントアップ用。
        /// 演出時間とカウントアップ数を設定する。
        /// </summary>
        /// <param name="num">カウントアップする合計値。</param>
        void SetCountUpNumBySec(int num) {
            // With countUpTime at 1 this is a per-second rate. For areaScore 12345 the rate is
            // 12345, and at 0.016 s per frame Update adds floor(197.52) = 197 each frame. A target
            // under 63 gives 0 per frame at that rate, so the stage reaches its value only when
            // the timer runs out.
            countUpNumBySec = Mathf.FloorToInt((float)num / countUpTime);
        }
        /// <summary>
        /// カウントアップ音再生処理。
        /// </summary>
        void CallCountUpSE() {
            // The timer is counted down by frame time, so SE120 plays at most once every 0.1 s
            // however high the frame rate.
            countUpSeTimer -= Time.deltaTime;
            if (countUpSeTimer <= 0) {
                countUpSeTimer = countUpSeTime;
                AudioManager.Instance.PlaySysSE("SE120");
            }
        }

        /// <summary>
        /// エクステンドゲージ点灯状態を設定する。
        /// </summary>
        /// <param name="kind">対象エクステンド。</param>
        /// <param name="tf">true＝ON、false＝OFF。</param>
        public void SetExtend(EXTEND_KIND kind, bool tf) {
            // Kinds at or past NUM would index beyond extendImage, so they are ignored.
            if (kind >= EXTEND_KIND.NUM) {
                return;
            }
            extendImage[(int)kind].enabled = tf;
            // The colour is reset to white whether the lamp is turned on or off.
            extendImage[(int)kind].color = Color.white;
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// 演出処理。
        /// </summary>
        private void Update() {
            // The inherited animator update runs every frame, including in IDLE and FINISH.
            AnimatorStateUpdate();
            switch (state) {
            case STATE.AREA_SCORE://目標スコア
                // The per-frame step is floored, so a fraction of a point is lost each frame. The
                // timer check below makes up for this by snapping to the target.
                dispAreaScore += Mathf.FloorToInt(countUpNumBySec * Time.deltaTime);
                countUpTimer -= Time.deltaTime;
                // A stage ends when its second is up or its count reaches the target. The value is
                // then set to the target exactly, so any overshoot in a frame is never shown.
                if (countUpTimer <= 0 || dispAreaScore >= areaScore) {
                    //次の演出
                    dispAreaScore = areaScore;
                    countUpTimer = countUpTime;
                    // The clear time is shown only when the time stage begins, replacing the 99:59
                    // placeholder.
                    clearTimeTxt.SetText(GetTimeString(clearTime));
                    SetCountUpNumBySec(timeScore);
                    state = STATE.TIME_SCORE;
                }
                // The text is written after the snap, so the last frame of the stage shows the
                // exact target.
                scoreTxt.SetText(dispAreaScore.ToString("N0", GlobalData.Instance.GetCulture()));
                CallCountUpSE();
                // The total is rebuilt from the shown parts every frame, so it climbs along with
                // each stage.
                UpdateTotalScore();
                break;

            case STATE.TIME_SCORE://時間加速
                dispTimeScore += Mathf.FloorToInt(countUpNumBySec * Time.deltaTime);
                countUpTimer -= Time.deltaTime;
                if (countUpTimer <= 0 || dispTimeScore >= timeScore) {
                    //次の演出
                    dispTimeScore = timeScore;
                    countUpTimer = countUpTime;
                    // The chain count appears at once when the chain stage starts. Only the chain
                    // score counts up.
                    chainNumTxt.SetText(chainNum.ToString("N0", GlobalData.Instance.GetCulture()));
                    SetCountUpNumBySec(chainScore);
                    state = STATE.CHAIN_SCORE;
                }
                timeScoreTxt.SetText(dispTimeScore.ToString("N0", GlobalData.Instance.GetCulture()));
                CallCountUpSE();
                UpdateTotalScore();
                break;

            case STATE.CHAIN_SCORE://連鎖加速
                dispChainScore += Mathf.FloorToInt(countUpNumBySec * Time.deltaTime);
                countUpTimer -= Time.deltaTime;
                // On the last chain frame, SetTotalScore writes every final text, including
                // chainScoreTxt, so the else branch is not needed then.
                if(countUpTimer <= 0 || dispChainScore >= chainScore)
                {
                    SetTotalScore();
                    state = STATE.FINISH;
                }
                else
                {
                    chainScoreTxt.SetText(dispChainScore.ToString("N0", GlobalData.Instance.GetCulture()));
                    CallCountUpSE();
                    UpdateTotalScore();
                }                
                break;
            }
        }

        /// <summary>
        /// 起動時処理。
        /// </summary>
        private void Awake() {
            //星７ケ画像はすべて非表示にしておく
            foreach (Image img in ImgStars) {
                // Empty slots in the star array are skipped here.
                if (img) {
                    img.enabled = false;
                }
            }
            // The record marker stays hidden until UpdateTotalScore finds a total above the hi
            // score.
            newRecordObj.SetActive(false);

            Init();
        }
        /// <summary>
        /// 初期化。
        /// </summary>
        public override void Init() {
            // The default path uses an empty AreaData and the parameterless GetHIScore from
            // GlobalData.
            var data = new AreaData();
            Init(data, GlobalData.Instance.GetHIScore());
        }
        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="data"></param>
        /// <param name="_hiScore"></param>
        public void Init(AreaData data, int _hiScore) {
            // Init does not reset chainNum and chainScore; only SetChainScore changes them.
            state = STATE.IDLE;
            areaScore = 0;
            clearTime = 0;
            timeScore = 0;
            totalScore = 0;
            dispAreaScore = 0;
            dispTimeScore = 0;
            dispChainScore = 0;
            newRecordObj.SetActive(false);

            areaData = data;
            hiScore = _hiScore;
            foreach (Image img in ImgStars) {
                if (img) {
                    img.enabled = false;
                }
            }

            //エリアID
            if (GlobalData.Instance && areaNoImg) { 
                // The sprite is set only when both GlobalData and the image exist.
                areaNoImg.sprite = GlobalData.Instance.GetAreaNameSprite(areaData.areaID);
            }
            //エクステンド
            for (EXTEND_KIND e = EXTEND_KIND.E_0; e < EXTEND_KIND.NUM; e++) {
                // Each extend lamp is switched from GlobalData's record for this area ID.
                SetExtend(e, GlobalData.Instance.IsExtendGet(areaData.areaID, e));
            }

            InitTxt();
        }

        /// <summary>
        /// スコア表示の初期化
        /// </summary>
        void InitTxt()
        {
            // Each text field is checked for null, so an unassigned one is skipped.
            if (scoreTxt)
            {
                scoreTxt.SetCharNonAlloc(0);
            }
            if (clearTimeTxt)
            {
                // 5999 seconds formats as 99:59, the largest value GetTimeString can show.
                clearTimeTxt.text = GetTimeString(5999f);
            }
            if (timeScoreTxt)
            {
                timeScoreTxt.SetCharNonAlloc(0);
            }
            if (chainNumTxt)
            {
                chainNumTxt.SetCharNonAlloc(0);
            }
            if (chainScoreTxt)
            {
                chainScoreTxt.SetCharNonAlloc(0);
            }
            if (totalScoreTxt)
            {
                totalScoreTxt.SetCharNonAlloc(0);
            }
        }

        string GetTimeString(float _sec)
        {
            // Rounds to whole seconds before formatting.
            return GetTimeString(Mathf.RoundToInt(_sec));
        }
        string GetTimeString(int _sec)
        {
            // Anything under one second, including negative values, shows as 00:00.
            if (_sec < 1)
            {
                return "00:00";
            }


            // For example, 125 seconds gives 2 minutes and 5 seconds, shown as "02:05".
            int minute = _sec / 60;
            int second = _sec % 60;
            // From 6000 seconds the minutes would reach 100, so the output is held at 99:59.
            if (minute > 99)
            {
                minute = 99;
                second = 59;
            }

            return string.Format("{0:00}:{1:00}", minute, second);
        }

        /// <summary>
        /// 目標スコア設定。
        /// </summary>
        /// <param name="_score">目標スコア。</param>
        public void SetAreaScore(int _score) {
            // After Init the previous target is 0, so the shown count begins at 0.
            dispAreaScore = areaScore;
            areaScore = _score;
        }
        /// <summary>
        /// 時間加速・クリアタイム設定。
        /// </summary>
        /// <param name="_time">クリアタイム（時間）。</param>
        /// <param name="_score">時間差加速スコア。</param>
        public void SetTimeScore(float _time, int _score) {
            // After Init the previous time score is 0, so the shown time score begins at 0.
            dispTimeScore = timeScore;
            timeScore = _score;
            // The clear time is kept in whole seconds, and the clock text is reset to 99:59 until
            // the time stage reveals it.
            clearTime = Mathf.RoundToInt(_time);
            clearTimeTxt.text = GetTimeString(5999f);
        }
        /// <summary>
        /// 連鎖加速設定。
        /// </summary>
        /// <param name="chain">最大連鎖。</param>
        /// <param name="score">連鎖加速。</param>
        public void SetChainScore(int chain, int score) {
            chainNum = chain;
            dispChainScore = chainScore;
            chainScore = score;
        }

        /// <summary>
        /// トータルスコア設定。
        /// </summary>
        void UpdateTotalScore() {
            // Built from the shown values, not the targets, so it grows during the tally.
            totalScore = dispAreaScore + dispTimeScore + dispChainScore;

            //すでに演出が終了している場合はすべて足した状態でハイスコア判定を行う
            if (totalScore > areaScore + timeScore + chainScore) {
                totalScore = areaScore + timeScore + chainScore;
            }

            totalScoreTxt.SetText(totalScore.ToString("N0", GlobalData.Instance.GetCulture()));
            // The marker needs a strictly higher score, so a total equal to hiScore shows no new
            // record.
            newRecordObj.SetActive(hiScore < totalScore);
            // Stars are rechecked every time the total changes, so they light up during the count.
            SetStarNum(totalScore);
        }
        /// <summary>
        /// トータルスコア強制設定。
        /// </summary>
        void SetTotalScore() {

            // Setting the shown values to their targets makes UpdateTotalScore produce the final
            // total.
            dispAreaScore = areaScore;
            dispTimeScore = timeScore;
            dispChainScore = chainScore;

            clearTimeTxt.SetText(GetTimeString(clearTime));
            chainNumTxt.SetCharNonAlloc(chainNum);
            scoreTxt.SetText(dispAreaScore.ToString("N0", GlobalData.Instance.GetCulture()));
            timeScoreTxt.SetText(dispTimeScore.ToString("N0", GlobalData.Instance.GetCulture()));
            chainScoreTxt.SetText(dispChainScore.ToString("N0", GlobalData.Instance.GetCulture()));

            UpdateTotalScore();
        }

        /// <summary>
        /// 星７ケ点灯状態を設定する。
        /// </summary>
        /// <param name="score">対象スコア。</param>
        void SetStarNum(int score) {
            // With no area data the stars stay as they are.
            if (areaData == null) {
                return;
            }
            // The star count for this score comes from AreaData's own thresholds.
            int num = areaData.GetStarNum(score);

            for (int i = 0; i < ImgStars.Length; i++) {

                //星が灯ってから演出を再生する
                if (ImgStars[i].enabled == false && i < num) {
                    // SE121 plays once for each star that turns on in this call, so a jump from 1
                    // to 3 stars plays it twice in one frame.
                    AudioManager.Instance.PlaySysSE("SE121");
                }

                // The first num stars are lit and the rest are turned off. For example, num 3
                // lights indices 0 to 2.
                ImgStars[i].enabled = (i < num);
            }
        }

        #endregion
    }
}
