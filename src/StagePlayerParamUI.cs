/*
 * Shows one player's skill panel: either a no-entry placeholder or the skill icon, level, held
 * count and an energy slider. Update animates count and energy changes with two 0.2 s timers. The
 * max timer fills the slider to 1 and then commits a raised count to the text, and the energy
 * timer eases the slider toward skillEnergyTarget. The max timer takes priority, so an energy
 * change requested during a count increase plays after it. Entry and skill choice come from
 * GlobalData, and counts and energy come from PlayerManager when it exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LORNEREX {

    /// <summary>
    /// プレイヤー情報制御
    /// </summary>
    public class StagePlayerParamUI : MonoBehaviour {
        [SerializeField]
        private PLAYER_CTRL plCtrl;
        [SerializeField]
        private GameObject noEntryObj;
        [SerializeField]
        private GameObject playerInfoObj;
        [SerializeField]
        private Image skillNothingImg;
        [SerializeField]
        private TextMeshProUGUI skillNumText;
        [SerializeField]
        private Image skillNumMaxImg;
        [SerializeField]
        private Image skillIconImg;
        [SerializeField]
        private Image skillLvImg;
        [SerializeField]
        private Slider skillEnergy;
        [SerializeField]
        private Image skillEnergyFillImg;
        [SerializeField]
        private Image skillEnergyMaxImg;
        [SerializeField]
        private GameObject deathObj;

        // エネルギー量満タン表示時間
        private const float energyFillWait = 0.2f;
        // エネルギー量満タン表示計算
        private float energyFillTimer = 0.0f;
        // エネルギー増量表示時間
        private const float energyFillMaxWait = 0.2f;
        // エネルギー増量表示計算
        private float energyFillMaxTimer = 0.0f;

        // スキルレベルを描画するためのスプライト群
        [SerializeField]
        private Sprite[] skillLvSprites = new Sprite[4];

        // スキルエネルギー描画するためのスプライト群
        [SerializeField]
        private Sprite[] skillEnergyFillSprite = new Sprite[6];
        [SerializeField]
        private Sprite[] skillEnergyMaxSprite = new Sprite[6];

        Animator animator;
        int dispSkillNum = -1;//("-1"で初期値)
        /// <summary>
        /// The count the panel is moving to; it is above dispSkillNum while a max-fill animation is
        /// pending.
        /// </summary>
        int dispTargetSkillNum = -1;//("-1"で初期値)
        SKILL_KIND skillKind;
        float skillEnergyTarget = 1.0f;


        //----------------------------------------------------------------------
        /// <summary>
        /// プレイヤーコントロールの種類を取得する
        /// </summary>
        //----------------------------------------------------------------------
        public PLAYER_CTRL GetPlCtrl() {
            return plCtrl;
        }

        //----------------------------------------------------------------------
        /// <summary>
        /// 生成された時に呼ばれる
        /// </summary>
        //----------------------------------------------------------------------
        private void Awake() {
            // The Animator may be absent; SetSkillEnergy checks it before triggering.
            animator = GetComponent<Animator>();
            Init();
        }

        private void Update() {
 
            // スキル最大数の時
            if (energyFillMaxTimer > 0.0f) {

                energyFillMaxTimer -= Time.deltaTime;
                if (energyFillMaxTimer < 0.0f) {
                    energyFillMaxTimer = 0.0f;
                }

                // t = 1 - remaining / 0.2, so with 0.1 s left t = 0.5 and the slider covers half
                // its remaining gap to 1 on that frame; when the timer ends it is set to exactly
                // 1.
                skillEnergy.value = (energyFillMaxTimer <= 0.0f) ? 1.0f : Mathf.Lerp(skillEnergy.value, 1, 1 - (energyFillMaxTimer / energyFillMaxWait));

                // 割合を満タンにして、スキルの所持数を変更する
                if (energyFillMaxTimer <= 0.0f) {
                    // The raised count appears only once the fill is done, and the max-energy
                    // image shows for counts above 0.
                    dispSkillNum = dispTargetSkillNum;
                    TMPNonAllocUtil.SetCharNonAlloc(skillNumText, dispSkillNum);
                    skillEnergyMaxImg.enabled = dispSkillNum > 0;
                }
            }
            else if (energyFillTimer > 0.0f) {

                energyFillTimer -= Time.deltaTime;
                if (energyFillTimer < 0.0f) {
                    energyFillTimer = 0.0f;
                }

                // Same easing toward skillEnergyTarget; this branch waits while the max timer
                // runs, so it starts afterwards from a full slider.
                skillEnergy.value = (energyFillTimer <= 0.0f) ? skillEnergyTarget : Mathf.Lerp(skillEnergy.value, skillEnergyTarget, 1 - (energyFillTimer / energyFillWait));
            }
        }




        //----------------------------------------------------------------------
        /// <summary>
        /// 初期化
        /// </summary>
        //----------------------------------------------------------------------
        private void Init() {
            // A dispSkillNum of -1 makes the next SetSkillNum write the count.
            dispSkillNum = -1;
            skillEnergyTarget = 0.0f;
            energyFillMaxTimer = 0.0f;

            SetActive();
        }


        //----------------------------------------------------------------------
        /// <summary>
        /// アクティブ化
        /// </summary>
        //----------------------------------------------------------------------
        public void SetActive() {
            SetActive(GlobalData.Instance.GetPlayerEntry(plCtrl));
        }

        public void SetActive(bool tf) {
            var skillInfo = GlobalData.Instance.GetSkillInfo(plCtrl);

            //（替え玉実装時にスキルの初期化が上手くいっていないのでif文で分けた）
            // トライアル時にプレイヤーが死んでしまった時（初期スキルなし時）とオンラインモードの時
            if (tf)
            {
                noEntryObj.SetActive(false);

                playerInfoObj.SetActive(true);

                // skillKind is stored before SetSkillNum, whose early return depends on it.
                skillKind = skillInfo.kind;

                // 初期状態
                if (skillInfo.kind == SKILL_KIND.NONE) {
                    // A NONE skill shows the nothing image and the icon and hides count, level and
                    // energy; later SetSkillNum and SetSkillEnergy calls return early for it.
                    skillNothingImg.gameObject.SetActive(true);
                    skillIconImg.gameObject.SetActive(true);
                    skillIconImg.sprite = skillInfo.iconS;
                    skillNumText.gameObject.SetActive(false);
                    skillLvImg.gameObject.SetActive(false);
                    skillNumMaxImg.gameObject.SetActive(false);
                    skillEnergyMaxImg.gameObject.SetActive(false);
                    skillEnergy.gameObject.SetActive(false);

                    return;
                }

                skillNothingImg.gameObject.SetActive(false);

                SetSkillNum();

                // 表示設定
                skillIconImg.sprite = skillInfo.iconS;
                // Skill level and skill kind index the sprite arrays directly.
                skillLvImg.sprite = skillLvSprites[GlobalData.Instance.GetSkillLevel(plCtrl)];
                skillEnergy.gameObject.SetActive(true);
                skillEnergyFillImg.sprite = skillEnergyFillSprite[(int)skillInfo.kind];

                skillNumText.gameObject.SetActive(true);
                skillLvImg.gameObject.SetActive(true);
                skillEnergyMaxImg.gameObject.SetActive(true);
                skillNumMaxImg.gameObject.SetActive(true);
                skillEnergy.gameObject.SetActive(true);

                skillEnergyMaxImg.sprite = skillEnergyMaxSprite[(int)skillInfo.kind];

                // Energy is set last, after the sprites, which starts its eased slider update.
                SetSkillEnergy();
            }
            else
            {
                // Not entered: only the placeholder shows, and skillKind keeps its previous value.
                noEntryObj.SetActive(true);

                playerInfoObj.SetActive(false);
            }

        }



        //--------------------
        /// <summary>
        /// プレイヤー情報のスキルの所持数を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetSkillNum(int num) {
            if (skillKind == SKILL_KIND.NONE) { return; }
            if (dispSkillNum == num) { return; }

            // Falling from a positive count to zero or below eases the slider to 0.
            if ((dispSkillNum > 0) && (num <= 0)) {
                SetSkillEnergy(0.0f, false);
            }

            // 現在の数より大きく中継地点を追い越していたか
            if (num > dispSkillNum && num > dispTargetSkillNum) {
                // A rise past both the shown and the pending count starts the max fill unless it
                // is already running, and defers the text. For example, with 1 shown and num 2,
                // the slider reaches 1 after 0.2 s, the text turns to 2, and then the energy eases
                // to the new rate.
                if (energyFillMaxTimer <= 0.0f) {
                    energyFillMaxTimer = energyFillMaxWait;
                }

                dispTargetSkillNum = num;
                SetSkillEnergy();
                return;
            }

            // Decreases, and counts not above the pending target, are shown at once.
            dispSkillNum = num;
            dispTargetSkillNum = num;
            TMPNonAllocUtil.SetCharNonAlloc(skillNumText, dispSkillNum);
            skillEnergyMaxImg.enabled = (num > 0);
            SetSkillEnergy();
        }

        public void SetSkillNum() {
            if (skillKind == SKILL_KIND.NONE) { return; }

            // Without a PlayerManager the panel shows 0 with the max marker off.
            if (PlayerManager.IsExist()) {
                skillNumMaxImg.enabled = PlayerManager.Instance.IsSkillNumMax(plCtrl);
                SetSkillNum(PlayerManager.Instance.GetSkillNum(plCtrl));
            } else {
                skillNumMaxImg.enabled = false;
                SetSkillNum(0);
            }
        }


        //--------------------
        /// <summary>
        /// プレイヤー情報のスキルのエネルギー量を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetSkillEnergy(float energy, bool fast) {
            if (skillKind == SKILL_KIND.NONE) { return; }

            // GuageUp fires only when the requested value is above the current slider value and an
            // Animator exists.
            if (skillEnergy.value < energy && animator) {
                animator.SetTrigger("GuageUp");
            }

            // The fast path sets the slider to the stored target without changing it; the slow
            // path stores the new target and restarts the 0.2 s ease.
            if (fast) {
                skillEnergy.value = skillEnergyTarget;
            } else {
                skillEnergyTarget = energy;
                energyFillTimer = energyFillWait;
            }
        }

        public void SetSkillEnergy() {
            if (PlayerManager.IsExist()) {
                SetSkillEnergy(PlayerManager.Instance.GetSkillEnergyRate(plCtrl), false);
            } else {
                SetSkillEnergy(0.0f, true);
            }
        }


        //--------------------
        /// <summary>
        /// プレイヤー情報の死亡状態を設定
        /// </summary>
        /// <returns>なし</returns>
        //--------------------
        public void SetDeath(bool tf) {
            if (deathObj) {
                deathObj.SetActive(tf);
            }
        }
    }
}
