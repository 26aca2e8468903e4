/*
 * Enumerations for language, game mode, extend letters, movie kind, control type and clear rank;
 * each ends in NUM, which equals its count of real members.
 */
namespace LORNEREX
{
	// 言語
	public enum LANGUAGE
	{
		JPN,
		ENG_US,
		FRE,
		GER,
		ITA,
		SPA,
		SCH,
		TCH,
		KOR,
		NET,
		POR,
		RUS,
		ENG_GB,
		FRE_CA,
		SPA419,
		NUM
	}

	// ゲームモード
	public enum GAME_MODE
	{
		BASIC = 0,
		CHALLENGE,
		EDITOR,

		NUM
	}

	// エクステンド
	public enum EXTEND_KIND
	{
		E_0 = 0,
		X_1,
		T_2,
		E_3,
		N_4,
		D_5,

		NUM
	}

	// ムービーの種類
	public enum MOVIE_KIND
	{
		TITLE,
		OPENING,
		ENDING,

		NUM
	}

	// 操作種別
	public enum CTRL_TYPE
	{
		TYPE_A,
		TYPE_B,

		NUM
	}

	// ステージクリアランク
	public enum STAGE_CLEAR_RANK
	{
		/// <summary>
		/// NONE is 0, so integer order runs NONE &lt; B &lt; A &lt; S.
		/// </summary>
		NONE,

		B,
		A,
		S,

		NUM
	}
}
