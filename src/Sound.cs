/*
 * Sound identifiers: background music IDs, album entries and UI sound effects. BGM_ID and UI_SE
 * attach a string to each member through the Description attribute; the enum's integer value comes
 * only from member order and has no link to the number inside that string.
 */
using System.ComponentModel;

namespace LORNEREX
{
    // BGM ID
    public enum BGM_ID
    {
        // ゲーム本編
        [Description("bgm001")]
        TITLE,
        /// <summary>
        /// The Description numbers do not follow member order: BOSS carries "bgm004" yet comes
        /// after AREA5 with "bgm008", and AREA2 jumps to "bgm005".
        /// </summary>
        [Description("bgm002")]
        WORLD,
        [Description("bgm003")]
        AREA1,
        [Description("bgm005")]
        AREA2,
        [Description("bgm006")]
        AREA3,
        [Description("bgm007")]
        AREA4,
        [Description("bgm008")]
        AREA5,
        [Description("bgm004")]
        BOSS,
        [Description("bgm009")]
        LAST_BOSS,
        [Description("bgm010")]
        INVICIBLE,
        [Description("bgm011")]
        RESULT,
        [Description("bgm012")]
        EXTEND,
        [Description("bgm013")]
        OPENING,
        [Description("bgm014")]
        ENDING,
        [Description("bgm015")]
        JINGLE,
        /// <summary>
        /// Each NO_INTRO member adds "_2" to the string of its matching AREA member.
        /// </summary>
        [Description("bgm003_2")]
        AREA1_NO_INTRO,
        [Description("bgm005_2")]
        AREA2_NO_INTRO,
        [Description("bgm006_2")]
        AREA3_NO_INTRO,
        [Description("bgm007_2")]
        AREA4_NO_INTRO,
        [Description("bgm008_2")]
        AREA5_NO_INTRO,

        // チャレンジ
        [Description("n_bgm01")]
        CHALLENGE_TITLE,        // タイトル
        [Description("n_bgm02")]
        CHALLENGE_SETUP,        // スロット
        [Description("n_bgm03")]
        CHALLENGE_AREA1,        // エリア1_1
        [Description("n_bgm03_2")]
        CHALLENGE_AREA1_NO_INTRO,// エリア1_2
        [Description("n_bgm04")]
        CHALLENGE_AREA1_UP_TEMPO,// エリア1_3
        [Description("n_bgm05")]
        CHALLENGE_AREA2_NO_INTRO,// エリア2_2
        [Description("n_bgm06")]
        CHALLENGE_AREA2_UP_TEMPO,// エリア2_3
        [Description("n_bgm07")]
        CHALLENGE_AREA3_NO_INTRO,// エリア3_2
        [Description("n_bgm08")]
        CHALLENGE_AREA3_UP_TEMPO,// エリア3_3
        [Description("n_bgm09")]
        CHALLENGE_BOSS,         // BOSS
        [Description("n_jin01")]
        CHALLENGE_SKULL,        // スカル男
        [Description("n_bgm10")]
        CHALLENGE_RESULT,       // リザルト
        [Description("n_bgm11")]
        CHALLENGE_CLEAR,        // クリア

        // ステージエディット
        [Description("bgm002")]
        STAGE_EDITOR,       // ステージエディット

        /// <summary>
        /// NUM is 34: twenty main-game IDs, thirteen challenge IDs and STAGE_EDITOR.
        /// </summary>
        NUM
    }

    // アルバムコンテンツ
    public enum ALBUM_CONTENT
    {
        /// <summary>
        /// BGM_1 to BGM_14 take values 0 to 13, MOVIE_OP is 14, MOVIE_ED is 15, the challenge
        /// entries run from 16 to 22, and NUM is 23.
        /// </summary>
        BGM_1 = 0,
        BGM_2,
        BGM_3,
        BGM_4,
        BGM_5, 
        BGM_6,
        BGM_7, 
        BGM_8,
        BGM_9, 
        BGM_10,
        BGM_11, 
        BGM_12,
        BGM_13,
        BGM_14,

        MOVIE_OP,       // BGMじゃないけど
        MOVIE_ED,       // BGMじゃないけど

        CHALLENGE_TITLE,
        CHALLENGE_SKILL,
        CHALLENGE_BGM_1,
        CHALLENGE_BGM_2,
        CHALLENGE_BGM_3,
        CHALLENGE_BGM_4,
        CHALLENGE_RESULT,

        NUM,
    }

    // UI系SE
    public enum UI_SE
	{
		[Description("SE100")]
		DECIDE,
		[Description("SE101")]
		DECIDE_SHORTCUT,
		[Description("SE104")]
		CANCEL,
		[Description("SE105")]
		RETURN,
		[Description("SE106")]
		MOVE_CURSOR,
		[Description("SE107")]
		BUTTON_ACTIVATE,
		[Description("SE109")]
		PUSH_LR,
		[Description("SE102")]
		WINDOW_OPEN,
		[Description("n_se_03")]
		CHALLENGE_CURSOR1,
		[Description("n_se_04")]
		CHALLENGE_CURSOR2,
		[Description("n_se_05")]
		CHALLENGE_DECIDE,
		[Description("SE118")]
		ITEM_DECIDE,                // 図鑑の獲得率が一つでも表示されたときに鳴らす音
		/// <summary>
		/// TAB_CHANGE and WINDOW_OPEN both carry "SE102", so two members share one string.
		/// </summary>
		[Description("SE102")]
		TAB_CHANGE,
		[Description("SE21_A")]
		PARTS_SET,
	}
}
