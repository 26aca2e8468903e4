/*
 * Holds one area's saved results and progress flags. The constructor sets a not-yet-played state,
 * with clearTime at TIME_MAX so that later SetClearTime calls keep only smaller times. SetStarNum,
 * SetHIScore, SetClearTime and SetPlayedFloor change their value only on an improvement.
 * SetClearFloor and the bool setters overwrite. IsAreaID matches on area ID, and for area 13 also
 * on player count, so that area can keep a separate record for each player count.
 */
using System;
using UnityEngine;

namespace LORNEREX
{
    /// <summary>
    /// キングダムのクリアデータ
    /// </summary>
    [Serializable]
    public class AreaStats
    {
        /// <summary>
        /// Private and set only in the constructor, so callers read it through GetAreaID or
        /// IsAreaID.
        /// </summary>
        [SerializeField] private int areaID; // ゾーン番号
        [SerializeField] public int starNum;   // よかった数

        [SerializeField] public int hiscore;   // ハイスコア
        [SerializeField] public float clearTime; // クリアにかかった時間
        [SerializeField] public bool isClearPresent; // クリアプレゼントを取ったかどうか
        /// <summary>
        /// Six slots, each cleared to false by the constructor.
        /// </summary>
        [SerializeField] public bool[] isExtend = new bool[6]; // エクステンドプレゼント
        [SerializeField] public bool isExtendPresent; // エクステンドプレゼントを取ったかどうか

        [SerializeField] public int playerNum = 1; // プレイ人数

        [SerializeField] public bool isPlay;        // 1回でも挑戦したか
        [SerializeField] public bool isClear;       // 1回でもクリアしたか
        [SerializeField] public bool isOpened;      // 選択肢に出す

        [SerializeField] public bool isCompleted;   // X4デフォルト達成か

        [SerializeField] public int clearFloor;   // クリアしたところまで
        [SerializeField] public int playedFloor;   // プレイしたところまで

        // 時間の表示法は他と違うので、4ケタでまるめる (タイムアタックが5998.xx表示になる不具合対策)
        public const float TIME_MAX = 5999;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AreaStats( int _areaID, int _playerNum )
        {
            areaID = _areaID;
            playerNum = _playerNum;
            clearFloor = 0;
            starNum = 0;
            hiscore = 0;
            // Starting at TIME_MAX lets the first real time replace it, e.g. SetClearTime(120.5f)
            // succeeds because 5999 > 120.5.
            clearTime = TIME_MAX;
            isPlay = false;
            isClear = false;
            isOpened = false;
            isCompleted = false;
            for ( int i = 0; i < isExtend.Length; i++ )
            {
                isExtend[i] = false;
            }
        }

        /// <summary>
        /// 問い合わせ
        /// </summary>
		public int GetAreaID() { return areaID; }
		/// <summary>
		/// Example: a record with areaID 13 and playerNum 2 matches (13, 2) but not (13, 1), while
		/// for id 5 the plNum argument is ignored.
		/// </summary>
		public bool IsAreaID( int id, int plNum ) { return areaID == id && ( id != 13 || playerNum == plNum ); } // タイムアタックだけは1P,2Pが別データになる

        /// <summary>
        /// 星数のセット
        /// </summary>
		public void SetStarNum( int num ) { if ( num > starNum ) starNum = num; }

        /// <summary>
        /// ハイスコアのセット
        /// </summary>
		public bool SetHIScore( int score ) { if ( score > hiscore ) { hiscore = score; return true; } return false; }

        /// <summary>
        /// クリア時間のセット
        /// </summary>
		public void SetClearTime( float time ) { if ( clearTime > time ) clearTime = time; }

        /// <summary>
        /// プレイしたかどうかのセット
        /// </summary>
		public void SetPlay( bool tf ) { isPlay = tf; }

        /// <summary>
        /// クリアしたかどうかのセット
        /// </summary>
		public void SetClear( bool tf ) { isClear = tf; }

        /// <summary>
        /// X2モード解放
        /// </summary>
		public void SetOpened( bool b ) { isOpened = b; }

        /// <summary>
        /// プレイ人数取得
        /// </summary>
		public int GetPlayerNum() { return playerNum; }
		/// <summary>
		/// A playerNum of 0 or below also counts as single play.
		/// </summary>
		public bool IsSinglePlay() { return playerNum <= 1; }

        /// <summary>
        /// クリアしたところまで
        /// </summary>
        public void SetClearFloor(int floor)
        {
            // Overwrites with no comparison, unlike SetPlayedFloor, so the stored value can go
            // down.
            clearFloor = floor;
        }

        /// <summary>
        /// プレイしたところまで
        /// </summary>
        public void SetPlayedFloor(int floor)
        {
            // Keeps the larger value: with playedFloor 3, a floor of 2 leaves 3 and a floor of 5
            // stores 5.
            playedFloor = ( playedFloor < floor ) ? floor : playedFloor;
        }
    }
}
