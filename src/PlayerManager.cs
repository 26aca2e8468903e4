/*
 * Keeps the shared state for up to four player slots: remaining lives, skill charge counts and
 * energy per slot, movement slow-down rates and an invincibility flag. It also holds the list of
 * spawned player objects. CreatePlayer instantiates the prefab and adds it to that list. Most
 * other methods either pass a call on to every listed player or search the list by PLAYER_CTRL.
 * AddSkillEnergy turns full energy bars into charges through AddSkillNum, up to GlobalData's
 * maximum for that player. IsGameover combines lives, living players and BubbleManager's bubble
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX{
    /// <summary>プレイヤー管理クラス</summary>
    public class PlayerManager : Singleton<PlayerManager>
    {
        /// <summary>
        /// Each copy made by CreatePlayer is parented under this manager.
        /// </summary>
        [SerializeField]
        private PlayerObject playerPrefab;

        /// <summary>
        /// Indexed by (int)PLAYER_CTRL; the slot methods that check it return early for 4 or more.
        /// </summary>
        private int[] skillNum = new int[4];    //スキル使用回数
        /// <summary>
        /// Energy collected toward the next charge. ResetSkillNum sets it to 0, and so does
        /// spending a charge while the count is at maximum.
        /// </summary>
        private float[] skillEnergy = new float[4];    //スキルエネルギー
        /// <summary>
        /// Kept in creation order. GetPlayerPos indexes it directly by (int)PLAYER_CTRL, while the
        /// other lookups search it with GetPlayerCtrl.
        /// </summary>
        private List<PlayerObject> players = new List<PlayerObject>();
        /// <summary>
        /// Only players already in the list when SetInvisibleMode runs receive the flag;
        /// CreatePlayer does not apply it.
        /// </summary>
        private bool isInvicibleMode;   //無敵モードか
        /// <summary>
        /// A value of 1 means no slow-down; speedDownRateAll is the product of all four.
        /// </summary>
        private float[] speedDownRate = {1,1,1,1};
        private float speedDownRateAll = 1;
        private int lifeNum;    //プレイヤの残機数

        /// <summary>プレイヤー無敵モードのオンオフ</summary>
        /// <param name="tf">Flag</param>
        public void SetInvisibleMode(bool tf){
            foreach(PlayerObject pl in players){
                pl.SetInvicibleMode(tf);
            }
            isInvicibleMode = tf;
        }
        /// <summary>プレイヤー無敵モードか</summary>
        /// <returns>True=無敵モード</returns>
        public bool IsInvicibleMode(){
            return isInvicibleMode;
        }

        /// <summary>残機数セット</summary>
        /// <param name="num">残機数</param>
        public void SetLifeNum(int num){
            lifeNum = num;
        }
        /// <summary>残機数をデフォルトに戻す</summary>
        public void SetLifeDefault(){
            lifeNum = GlobalData.Instance.GetDefaultLife();
        }
        /// <summary>残機数を最大にする</summary>
        public void SetLifeMax(){
            lifeNum = 99;
        }
        /// <summary>残機数を取得</summary>
        /// <returns>残機数</returns>
        public int GetLifeNum(){
            return lifeNum;
        }
        /// <summary>残機数を減らす</summary>
        /// <returns>False=限界</returns>
        public bool SubLife(){
            // The count never goes below zero. For example, at 1 it drops to 0 and returns true,
            // and the next call returns false.
            if(lifeNum > 0){
                lifeNum--;
                return true;
            }
            lifeNum = 0;
            return false;
        }
        /// <summary>残機数を増やす</summary>
        public void AddLife(){
            lifeNum++;
            // Gaining a life clears the resurrection flag on every listed player.
            foreach(PlayerObject pl in players){
                pl.SetResurrection(false);
            }
            // A count that passes 99 is replaced by GlobalData's default, so 99 plus one becomes
            // the default value rather than 100.
            if(lifeNum > 99)SetLifeDefault();
        }

        /// <summary>プレイヤーの復活フラグセット</summary>
        /// <param name="isProduction">復活フラグ</param>
        public void AllPlayerResurrection(bool isProduction=true){
            foreach(PlayerObject pl in players){
                pl.SetResurrection(isProduction);
            }
        }
        /// <summary>プレイヤー全員消す</summary>
        public void DestroyAllPlayer(){
            // Destroy is given each player's GameObject, and the list
            // is cleared whether or not the objects are gone.
            for(int i = players.Count - 1; i >= 0; i--){
                Destroy(players[i].gameObject);
            }
            players.Clear();
        }

        /// <summary>スキル回数をリセットを</summary>
        /// <param name="pl">プレイヤー名</param>
        public void ResetSkillNum(PLAYER_CTRL pl){
            // Slots 4 and above are ignored. Otherwise charges are refilled to GlobalData's
            // maximum and energy is cleared.
            if((int)pl >= 4)return;
            skillNum[(int)pl] = GlobalData.Instance.GetSkillNumMax(pl);
            skillEnergy[(int)pl] = 0f;
        }
        public void ResetSkillNumAll(){
            for(int i = 0; i < 4; i++){
                ResetSkillNum((PLAYER_CTRL)i);
            }
        }
        /// <summary>スキル回数を減らす</summary>
        /// <param name="pl">プレイヤー名</param>
        public bool SubSkillNum(PLAYER_CTRL pl){
            if((int)pl >= 4)return false;
            // With no charge left, nothing changes and false is returned.
            if(skillNum[(int)pl] <= 0)return false;
            // At maximum, AddSkillEnergy leaves energy at 1, so it is cleared here and the bar
            // restarts from zero. For example, with a max of 3 at count 3, spending gives count 2
            // and energy 0.
            if(IsSkillNumMax(pl)) skillEnergy[(int)pl] = 0f;    //満タンなら
            skillNum[(int)pl]--;
            return true;
        }
        /// <summary>スキル回数を増やす</summary>
        /// <param name="pl">プレイヤー名</param>
        public bool AddSkillNum(PLAYER_CTRL pl){
            if((int)pl >= 4)return false;
            // Returning false here is what stops the conversion loop in AddSkillEnergy.
            if(skillNum[(int)pl] >= GlobalData.Instance.GetSkillNumMax(pl))return false;
            skillNum[(int)pl]++;
            return true;
        }
        /// <summary>スキル回数の取得</summary>
        /// <param name="pl">プレイヤー名</param>
        public int GetSkillNum(PLAYER_CTRL pl){
            if((int)pl >= 4)return 0;
            return skillNum[(int)pl];
        }
        /// <summary>スキル回数が最大か</summary>
        public bool IsSkillNumMax(PLAYER_CTRL pl){
            if((int)pl >= 4)return false;
            return skillNum[(int)pl] >= GlobalData.Instance.GetSkillNumMax(pl);
        }
        /// <summary>スキルエネルギー回数を増やす</summary>
        /// <param name="pl">プレイヤー名</param>
        /// <param name="ene">溜めるエネルギー値</param>
        public void AddSkillEnergy(PLAYER_CTRL pl,float ene){
            float ene_max = GlobalData.Instance.GetSkillEnergyMax(pl);
            skillEnergy[(int)pl] += ene;
            // Each full bar becomes one charge and the remainder is kept. For example, with a max
            // of 100, energy of 80 and 250 added, the total is 330. It drops to 230, 130, then 30
            // as charges are added, unless the charge cap is hit first.
            while(skillEnergy[(int)pl] >= ene_max){
                if(AddSkillNum(pl)) skillEnergy[(int)pl] -= ene_max;
                else{
                    // Once charges are at their cap, energy is set to 1 and the loop stops.
                    // GetSkillEnergyRate still reports 1 through IsSkillNumMax.
                    skillEnergy[(int)pl] = 1f;
                    break;
                }
            }
        }
        /// <summary>スキルエネルギーの取得</summary>
        /// <param name="pl">プレイヤー名</param>
        public float GetSkillEnergy(PLAYER_CTRL pl){
            return skillEnergy[(int)pl];
        }
        /// <summary>スキルエネルギー値の割合を取得</summary>
        /// <param name="pl">プレイヤー名</param>
        /// <returns>割合(0～1）</returns>
        public float GetSkillEnergyRate(PLAYER_CTRL pl){
            // Returns a nonzero value only for a slot with a spawned player. At maximum charges it
            // returns 1; otherwise it returns energy over max, for example 30/100 = 0.3.
            foreach(PlayerObject p in players){
                if(p.GetPlayerCtrl() == pl){
                    if(IsSkillNumMax(pl))return 1f;
                    return skillEnergy[(int)pl] / GlobalData.Instance.GetSkillEnergyMax(pl);
                }
            }
            return 0f;
        }
        /// <summary>スキルタイマの取得</summary>
        public float GetSkillTimer(PLAYER_CTRL pl){
            // The first player with a matching control answers; 0 is returned when none matches.
            foreach(PlayerObject p in players){
                if(p.GetPlayerCtrl() == pl){
                    return p.GetSkillTimer();
                }
            }
            return 0f;
        }

        /// <summary>プレイヤーの位置設定</summary>
        /// <param name="areaStartPos">エリアの中央基準位置</param>
        public void SetPlayerPos(Vector3 areaStartPos,ref StageData stageData,bool isFirstStage=true){
            // Existing players are re-initialised at the stage's start position and facing for
            // their slot, and isFirstStage is passed through.
            foreach(PlayerObject pl in players){
                pl.Init(areaStartPos,stageData.GetPlayerStartPos(pl.GetPlayerCtrl()),pl.GetPlayerCtrl(),stageData.playerIsLeft[(int)pl.GetPlayerCtrl()],
                isFirstStage);
            }
        }

        /// <summary>プレイヤーの作成</summary>
        /// <param name="areaStartPos">エリアの中央基準位置</param>
        /// <param name="stageData">ステージデータ</param>
        /// <param name="plCtrl">プレイヤー名</param>
        public void CreatePlayer(Vector3 areaStartPos, ref StageData stageData, PLAYER_CTRL plCtrl){
            PlayerObject player = Instantiate(playerPrefab);
            // The player is added to the list only if the copy exists.
            if(player){
                player.transform.parent = this.transform;
                player.Init(areaStartPos,stageData.GetPlayerStartPos(plCtrl),
                plCtrl,stageData.playerIsLeft[(int)plCtrl],true);
                players.Add(player);
            }
        }
        /// <summary>他の演出用</summary>
        public void SetStart(){
            foreach(PlayerObject pl in players){
                pl.SetStart();
            }
        }
        /// <summary>ステージクリア演出用</summary>
        /// <returns>False=入力したプレイヤーがいるか</returns>
        public bool SetStageClearWait(){
            bool flag = true;
            // Every player is called without stopping at the first false, so each one advances its
            // own state on this call. The result is true only if all of them returned true.
            foreach(PlayerObject pl in players){
                if(!pl.SetStageClearWait()){
                    flag = false;
                }
            }
            return flag;
        }
        /// <summary>エリアクリア演出用</summary>
        public void FreezRb(){
            // Freezing waits until every player reports ready.
            if(!IsReady())return;
            foreach(PlayerObject pl in players){
                pl.FreezRb();
            }
        }
        /// <summary>エリアクリア演出用</summary>
        /// <returns>True=移動完了</returns>
        public bool SetAreaClear(){
            // Once every living player has finished, no further per-player calls are made.
            if(IsAreaClear()){
                return true;
            }
            bool flag = true;
            foreach(PlayerObject pl in players){
                if(!pl.SetAreaClear()){
                    flag = false;
                }
            }
            return flag;
        }
        /// <summary>移動完了しているか</summary>
        /// <returns>True=完了</returns>
        public bool IsAreaClear(){
            foreach(PlayerObject pl in players){
                // Dead players are skipped so they never block completion. An empty list gives
                // true.
                if(pl.IsDead())continue;//死んでいるなら無視
                if(!pl.IsAreaClear()) return false;
            }
            return true;
        }
        public bool SetResurrectionWait(){
            // False means the players were not ready and resurrection was not started, so the
            // caller can try again.
            if(!IsReady())return false;
            AllPlayerResurrection();
            return true;
        }
        /// <summary>演出の準備が完了しているか</summary>
        /// <returns>True=準備完了</returns>
        public bool IsReady(){
            // True when no player reports not ready; an empty list counts as ready.
            if(players.FindAll(x => !x.IsReady()).Count > 0)return false;
            return true;
        }
        /// <summary>指定位置周辺で一番近いプレイヤーを取得</summary>
        public PlayerObject GetNearPlayer(Vector3 pos){
            // A value of -1 marks that no candidate has been found yet. Squared distances are
            // enough for comparison, and the strict > keeps the earlier player on a tie.
            float dist1 = -1f;
            float dist2 = -1f;
            PlayerObject nearPl = null;
            foreach(PlayerObject pl in players){
                // Players caught in a bubble or not acting can't be targeted.
                if(pl.IsCapturedBubble() || !pl.IsAct())continue;//泡に囚われているなら無視
                dist2 = (pl.transform.position - pos).sqrMagnitude;
                if(dist1 < 0f || dist1 > dist2){
                    dist1 = dist2;
                    nearPl = pl;
                }
            }
            return nearPl;
        }
        /// <summary>指定位置周辺で一番近いプレイヤーの座標を取得</summary>
        public Vector3 GetNearPlayerPos(Vector3 pos){
            PlayerObject pl = GetNearPlayer(pos);
            if(pl) return pl.transform.position;
            // With no eligible player, pos itself comes back, so the direction methods get a zero
            // vector, which Unity normalizes to zero.
            return pos;
        }
        /// <summary>指定したプレイヤーの座標を取得</summary>
        public Vector3 GetPlayerPos(PLAYER_CTRL pl){
            // Position is looked up by list index, not by matching GetPlayerCtrl.
            return players[(int)pl].transform.position;
        }
        /// <summary>指定位置周辺で一番近いプレイヤーの方向を取得</summary>
        public Vector3 GetNearPlayerDir(Vector3 pos){
            return (GetNearPlayerPos(pos) - pos).normalized;
        }
        public Vector3 GetNearPlayerAimDir(Vector3 pos){
            // Aims at a point 2 units above the nearest player rather than at its origin.
            return (GetNearPlayerPos(pos) + Vector3.up * 2f - pos).normalized;
        }
        /// <summary>指定プレイヤーの復活判定</summary>
        public bool PlayerResurrection(PLAYER_CTRL pl){
            foreach(PlayerObject p in players){
                if(p.GetPlayerCtrl() == pl){
                    return p.Resurrection();
                }
            }
            return false;
        }
        /// <summary>指定プレイヤーの死亡判定</summary>
        public bool IsPlayerDead(PLAYER_CTRL pl){
            foreach(PlayerObject p in players){
                if(p.GetPlayerCtrl() == pl){
                    return p.IsDead();
                }
            }
            // Also false when no spawned player has that slot.
            return false;
        }
        /// <summary>ゲームオーバー判定</summary>
        public bool IsGameover(){
            // Game over needs no lives left and no living players.
            if(lifeNum > 0)return false;
            if(GetPlayerLiveNum() > 0)return false;
            // Even then, the game continues while an EXTEND bubble exists alongside a BOMB or
            // THUNDER bubble. An EXTEND bubble on its own does not prevent game over.
            if(BubbleManager.Instance.GetBubbleNum(BUBBLE_KIND.EXTEND) > 0){
                if(BubbleManager.Instance.GetBubbleNum(BUBBLE_KIND.BOMB) > 0
                || BubbleManager.Instance.GetBubbleNum(BUBBLE_KIND.THUNDER) > 0){
                    return false;
                }
            }
            return true;
        }
        /// <summary>生きているプレイヤー人数取得</summary>
        public int GetPlayerLiveNum(){
            int count = 0;
            foreach(PlayerObject pl in players){
                // Counts players not dead, including ones still waiting to be resurrected.
                if(!pl.IsDead())count++;//死んでいなかったら加算
            }
            return count;
        }
        /// <summary>行動しているプレイヤー人数取得</summary>
        public int GetPlayerActNum(){
            int count = 0;
            foreach(PlayerObject pl in players){
                if(pl.IsAct())count++;//行動しているなら加算
            }
            return count;
        }
        /// <summary>全プレイヤーの移動の減速率を取得</summary>
        public float GetSpeedDownRate(){
            return speedDownRateAll;
        }
        public void ResetSpeedDownRate(){
            // Puts every slot and the combined rate back to 1, meaning no slow-down.
            speedDownRateAll = 1f;
            for(int i = 0; i < speedDownRate.Length; i++){
                speedDownRate[i] = 1f;
            }
        }
        /// <summary>プレイヤーの移動の減速率を設定</summary>
        public void SetSpeedDownRate(PLAYER_CTRL pl,float rate){
            speedDownRate[(int)pl] = rate;
            // The product is rebuilt from scratch so a replaced rate no longer counts. For
            // example, rates of 0.5 and 0.8 with the others at 1 give 0.4.
            speedDownRateAll = 1f;
            //減速率反映
            for(int i = 0; i < speedDownRate.Length; i++){
                speedDownRateAll *= speedDownRate[i];
            }
        }
    }
}
