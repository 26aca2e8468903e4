namespace LORNEREX
{
	// GetOutgameChallengeStats参照 
	public class ChallengeStats
	{
        /// <summary>
        /// Floor shown on the results screen, kept within 0 to 9.
        /// </summary>
        public int floorNum; // リザルトで表示する到達堺(0～9)
        public float endTime; // 終わったときの時間(倍速補正なし)
		public int totalScore; // 叩き出したスコア
        public bool totalScoreNew; // 新記録かどうか
		public int baseScore; // 基本点
		public int extendBonus; // エクステンドボーナス
		public int remainBonus; // 残機ボーナス
		public int remainNum; // 生き残った人数
        public bool isClear; // クリアだったかどうか
        public bool isMulti; // マルチだったかどうか
		public int hiScore; // ハイスコア
        /// <summary>
        /// Six slots, the same length as the area's extend flags.
        /// </summary>
        public bool[] isExtend = new bool[6]; // 何回エクステンドしたか
        /// <summary>
        /// One flag per player slot, four in total.
        /// </summary>
        public bool[] isPlayer = new bool[4]; // プレイしたPID
    }
}
