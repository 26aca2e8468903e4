/*
 * Unity layer numbers and their matching bit masks as integer constants. Each Mask constant equals
 * 1 shifted left by its layer number, so masks can be ORed together and tested against layer bits.
 */
using UnityEngine;

namespace LORNEREX
{
	public static class LayerName
	{
		// レイヤー名
		public const int Default = 0;
		public const int TransparentFX = 1;
		public const int IgnoreRaycast = 2;
		public const int Water = 4;
		public const int UI = 5;
		public const int PostProcessing = 8;
		public const int BubbleShot = 9;
		public const int EnemyAttack = 10;
		public const int Bubble = 11;
		public const int AttackColl = 12;
		public const int Player = 13;
		public const int Enemy = 14;
		public const int Wind = 15;
		public const int Spike = 16;
		public const int EnemyHit = 17;
		public const int PlayerAttack = 18;
		public const int EnemyPush = 19;
		public const int Push = 20;
		public const int StageItem = 21;
		public const int Flow = 22;
		public const int BubblePush = 23;
		public const int StageItemGet = 24;
		public const int BackGround = 28;
		public const int DamageFloor = 29;
		public const int Block = 30;
		public const int Ceil = 31;

		// レイヤーマスク
		public const int DefaultMask = 1;
		public const int TransparentFXMask = 2;
		public const int IgnoreRaycastMask = 4;
		public const int WaterMask = 16;
		public const int UIMask = 32;
		public const int PostProcessingMask = 256;
		public const int BubbleShotMask = 512;
		public const int EnemyAttackMask = 1024;
		public const int BubbleMask = 2048;
		public const int AttackCollMask = 4096;
		public const int PlayerMask = 8192;
		public const int EnemyMask = 16384;
		public const int WindMask = 32768;
		public const int SpikeMask = 65536;
		public const int EnemyHitMask = 131072;
		public const int PlayerAttackMask = 262144;
		public const int EnemyPushMask = 524288;
		public const int PushMask = 1048576;
		public const int StageItemMask = 2097152;
		public const int FlowMask = 4194304;
		public const int BubblePushMask = 8388608;
		public const int StageItemGetMask = 16777216;
		public const int BackGroundMask = 268435456;
		public const int DamageFloorMask = 536870912;
		public const int BlockMask = 1073741824;
		/// <summary>
		/// 1 &lt;&lt; 31 is 2147483648, one more than int.MaxValue, so the unchecked cast wraps it
		/// to int.MinValue, -2147483648, with only the sign bit set.
		/// </summary>
		public const int CeilMask = unchecked((int)2147483648);

	}
}
