/*
 * Names each input as an enum value; NUM equals 13, the count of single inputs, and the composite
 * values follow it.
 */
namespace LORNEREX
{
	// 入力定数
	public enum BUTTON_CONFIG
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
		JUMP1,
		JUMP2,
		BUBBLE1,
		BUBBLE2,
		SKILL1,
		SKILL2,
		PAUSE,
		SCREEN_RATIO,
		SCANLINE,

		NUM,

		BUBBLE,     // 合成定数(最後に定義すること)
		JUMP,       // 合成定数(最後に定義すること)
		SKILL,      // 合成定数(最後に定義すること)
		ANY,        // 合成定数(最後に定義すること)
	}
}
