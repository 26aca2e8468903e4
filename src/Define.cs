/*
 * Shared gameplay enums for bosses, bubbles, shots, death causes, directions, enemies, food,
 * actions, players and skills, plus serializable structs for boss and enemy spawn settings and
 * screen resolution entries. The System.ComponentModel Description attribute attaches a Japanese
 * label to boss and enemy members. Values follow declaration order unless set explicitly, and each
 * NUM equals the number of members before it.
 */
using System.ComponentModel;
using UnityEngine;

namespace LORNEREX
{
	// ボスの種類
	public enum BOSS_KIND
	{
		[Description("なし")]
		NONE,
		[Description("モーシン(1)")]
		BOSS_001,
		[Description("ビリリ(2)")]
		BOSS_002,
		[Description("ボミー(3)")]
		BOSS_003,
		[Description("ザワーワ(4)")]
		BOSS_004,
		[Description("ドランク(5)")]
		BOSS_005,
		[Description("すかるもんすた(6)")]
		BOSS_006,

		/// <summary>
		/// NUM is 7 and counts NONE as well, so the number of real bosses is NUM - 1.
		/// </summary>
		NUM
	}

	// バブルの種類
	public enum BUBBLE_KIND
	{
		NORMAL,

		THUNDER,
		BOMB,
		EXTEND,

		NUM
	}
	// バブルの発射物
	public enum BULLET_KIND
	{
        /// <summary>
        /// The non-enemy kinds come first; every kind from ENEMY_TOOTH onward carries the ENEMY_
        /// prefix.
        /// </summary>
        BUBBLE,

        LONG,
        THUNDER,
        BOMB,
        
        ENEMY_TOOTH,
        ENEMY_BOTOL,
        ENEMY_BOM,
        ENEMY_CLAY,
        ENEMY_BBOM, // バブルにならないボム
        ENEMY_BOSS1,

		NUM
	}

	// 死因
	public enum DEATH_KIND
	{
		NORMAL,

		FIRE,
		WATER,
		THUNDER,
		BOM,

		NUM
	}

	// 向き
	public enum DIR
	{
		/// <summary>
		/// NONE is 0, so default(DIR) and an unset DIR field read as NONE.
		/// </summary>
		NONE,

		UP,
		DOWN,
		LEFT,
		RIGHT,

		NUM,
	}

	// 敵の種類
	public enum ENEMY_KIND
	{
		[Description("チョッコン")]
		STAND = 0,
		[Description("ウゴック")]
		WALK,
		[Description("ウゴック(床)")]
		WALK_FLOOR,
		[Description("ポヨヨン(縦)")]
		JUMP_V,
		[Description("ポヨヨン(横)")]
		JUMP_H,
		[Description("プロッペ(固)")]
		FLOAT,
		[Description("プロッペ(上下)")]
		FLOAT_V,
		[Description("プロッペ(落下)")]
		FLOAT_F,
		[Description("ルビー(固)")]
		SHOOTER,
		[Description("ジュニア(固)")]
		DRUNK_S,
		[Description("フワワ(斜)")]
		BOUND,
		[Description("ポヨヨン(左右)")]
		JUMP_W,
		[Description("ルビー(歩)")]
		SHOOTER_W,
		[Description("ルビー(3)")]
		SHOOTER_3,
		[Description("フワワ(縦)")]
		BOUND_V,
		[Description("フワワ(横)")]
		BOUND_H,
		[Description("ジュニア(歩)")]
		DRUNK_W,
		[Description("ジュニア(光)")]
		DRUNK_B,
		[Description("すかるもんすた(縦)")]
		SKULL_V,
		[Description("すかるもんすた(横)")]
		SKULL_H,
		[Description("すかるもんすた旧(縦)")]
		SKULL_O_V,
		[Description("すかるもんすた旧(横)")]
		SKULL_O_H,
		[Description("もんすた")]
		MONSUTA,

		/// <summary>
		/// NUM is 23, one past MONSUTA at 22.
		/// </summary>
		NUM
	}

	// 食べ物の種類
	public enum FOOD_KIND
	{
		BANANA,
		ORANGE,
		PEACH,
		WATERMELON,
		GRAPE,
		PINEAPPLE,
		DIAMOND,

		NUM
	}

	// 食べ物のサイズ
	public enum FOOD_SIZE
	{
		SMALL,
		LARGE,
		BOSS,

		NUM
	}

	// アクション
	public enum PLAYER_ACTION
	{
		IDLE,
		MOVE_LEFT,
		MOVE_RIGHT,
		JUMP,
		SHOT,
		SKILL,

		NUM
	}

	// プレイヤー
	public enum PLAYER_CTRL
	{
		/// <summary>
		/// PL_1 is 0, so these values can index an array of length NUM, which is 4.
		/// </summary>
		PL_1 = 0,
		PL_2,
		PL_3,
		PL_4,

		NUM
	}

	// スキル
	public enum SKILL_KIND
	{
		/// <summary>
		/// NONE is 0, so an unset SKILL_KIND reads as no skill.
		/// </summary>
		NONE,
		LONG_SHOT,
		THUNDER,
		BOMB,
		STOP_WIND,
		DASH,

		NUM
	}

	[System.Serializable]
	public struct BossInfo
	{
		public ENEMY_KIND bossKind;
		public float startWait;
		public Vector3 startPos;
		public bool isLeft;
	}

	[System.Serializable]
	public struct EnemyInfo
	{
		public ENEMY_KIND enemyKind;
		public float startWait;
		public Vector3 startPos;
		public bool isLeft;
		/// <summary>
		/// Declared as uint, so it can never be negative.
		/// </summary>
		public uint angryLv;
	}

	[System.Serializable]
	public struct ResolutionType
	{
		[SerializeField]
		public int Width;
		[SerializeField]
		public int Height;
		[SerializeField]
		public string Text;
		[SerializeField]
		public int index;
	}
}
