/*
 * Enums for stage block kinds and block sizes; the values follow declaration order, so
 * BLOCK_KIND.NUM is 4 and BLOCK_SIZE.NUM is 20.
 */
using UnityEngine;

namespace LORNEREX
{
	// ブロックの種類
	public enum BLOCK_KIND
	{
		NORMAL = 0, // 通常
		ONEWAY, // すり抜け
		DAMAGE, // 1割れ
		DECO, // 装飾

		NUM
	}

	// ブロックのサイズ
	public enum BLOCK_SIZE
	{
		SIZE1x1 = 0,
		SIZE2x2,
		SIZE3x3,
		SIZE2x1,
		SIZE3x1,
		SIZE2x28,
		SIZE4x2,
		SIZE4x4,
		SIZE5x5,
		SIZE6x6,
		SIZE7x7,
		SIZE8x8,
		SIZE9x9,
		SIZE2x3,
		SIZE3x2,
		SIZE4x6,
		SIZE5x6,
		SIZE6x9,
		SIZE9x3,
		SIZE9x6,

		NUM
	}
}
