/*
 * Holds fixed game-wide limits and defaults, plus the challenge bonus tables, with a clamped
 * lookup into the remaining-count bonus.
 */
namespace LORNEREX
{
	public class GameConst
	{
		public const string SaveDataMountName = "BBSave";

		public const string SaveDataFileName = "BBSaveData";

		public const LANGUAGE DEFAULT_LANG = LANGUAGE.JPN;

		public const int DEFAULT_LIFE_MAX = 4;

		public const int DEFAULT_LIFE_MAX_MULTI = 8;

		public const int DEFAULT_LIFE_MAX_CHALLENGE = 10;

		public const int LIFE_MAX = 99;

		public const int AREA_ID_MAX = 13;

		public const int ORIGINAL_AREA_ID = 11;

		public const int CHALLENGE_AREA_ID = 13;

		public const int STAGE_ID_MAX = 300;

		public const int BASIC_STAGE_SIZE_X = 50;

		public const int BASIC_STAGE_SIZE_Y = 26;

		public const int MIN_STAGE_SIZE_X = 8;

		public const int MIN_STAGE_SIZE_Y = 5;

		public const int CLEAR_FOOD_MAX = 15;

		public const int SKILL_LV_MAX = 3;

		public const int FLOW_STRENGTH_MAX = 3;

		public const int CHALLENGE_LOW_FLOOR = 50;

		public const int CHALLENGE_MIDDLE_FLOOR = 80;

		public const int CHALLENGE_HIGH_FLOOR = 100;

		/// <summary>
		/// Bonus amounts indexed by count; index 0 gives no bonus.
		/// </summary>
		public static readonly int[] CHALLENGE_EXTEND_BONUS = new int[7] { 0, 100000, 500000, 1000000, 4000000, 7000000, 10000000 };

		public static readonly int[] CHALLENGE_REMAIN_BONUS = new int[17]
		{
			0, 100000, 200000, 300000, 400000, 500000, 600000, 700000, 800000, 900000,
			1000000, 1250000, 1750000, 2500000, 3500000, 5000000, 10000000
		};

		/// <summary>
		/// Clamps the index instead of throwing. A value of 0 or less returns 0, 3 returns 300000,
		/// and any count from 16 upward returns the last entry, 10000000.
		/// </summary>
		public static int GetRemainBonus(int num)
		{
			if (num <= 0)
			{
				return 0;
			}
			if (num >= CHALLENGE_REMAIN_BONUS.Length)
			{
				return CHALLENGE_REMAIN_BONUS[CHALLENGE_REMAIN_BONUS.Length - 1];
			}
			return CHALLENGE_REMAIN_BONUS[num];
		}
	}
}
