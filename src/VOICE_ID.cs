/*
 * Defines voice identifiers as enum values in numeric bands, each tagged with a Description
 * string. Player voices start at 0, each boss's block starts at its number times 100, and the
 * progression cues start at 2000. Values inside a band come from implicit increments. The
 * Description indexes do not follow declaration order in every block, so an enum value cannot be
 * turned into its string by arithmetic.
 */
using System.ComponentModel;

namespace LORNEREX
{
    //=====================
    // 보이스 관련
    //---------------------
    // 100 단위로 자릿수를 나눈다.
    // 자리수의 숫자는 보스의 ID를 의미함
    // 1000 단위 부턴 보스가 아닌 다른 보이스
    //=====================
    public enum VOICE_ID
    {
        // 플레이어 보이스
        //============================
        [Description("_01")] PLAYER_ENTRY_IN = 0,
        /// <summary>
        /// Implicit increment makes this 1, and each player value rises by one up to PLAYER_CLEAR =
        /// 11.
        /// </summary>
        [Description("_02")] PLAYER_ENTRY_JOIN,
        [Description("_03")] PLAYER_ENTRY_SKILL,
        [Description("_04")] PLAYER_SKILL_LONG,
        [Description("_05")] PLAYER_SKILL_THUNDER,
        [Description("_06")] PLAYER_SKILL_BOMB,
        [Description("_07")] PLAYER_SKILL_WIND,
        [Description("_08")] PLAYER_SKILL_DASH,
        [Description("_09")] PLAYER_DAMAGE,
        [Description("_10")] PLAYER_HELP,
        [Description("_11")] PLAYER_ESCAPE,
        [Description("_12")] PLAYER_CLEAR,

        /// <summary>
        /// These are aliases that share the values 0 and 11, so Enum.GetValues returns those
        /// numbers twice, and ToString on 0 or 11 may give either name.
        /// </summary>
        [Description("_01")] PLAYER_MIN = PLAYER_ENTRY_IN,
        [Description("_12")] PLAYER_MAX = PLAYER_CLEAR,
        //============================

        // 보스 1 : 발렌틴
        //----------------------------
        [Description("VOICE05_01")] BOSS1_APPEAR = 1 * 100,
        /// <summary>
        /// The implicit increment gives 101 here and 107 for BOSS1_PREATTACK, so each boss block
        /// may grow to 100 entries before it collides with the next boss.
        /// </summary>
        [Description("VOICE05_02")] BOSS1_ATTACK1,
        [Description("VOICE05_03")] BOSS1_ATTACK2,
        [Description("VOICE05_04")] BOSS1_DAMAGE,
        [Description("VOICE05_05")] BOSS1_ANGRY,
        [Description("VOICE05_06")] BOSS1_BOUND,
        [Description("VOICE05_07")] BOSS1_DISAPPEAR,
        [Description("VOICE05_08")] BOSS1_PREATTACK,
        //============================

        // 보스 2 : 에델바이스
        //----------------------------
        [Description("VOICE06_01")] BOSS2_APPEAR = 2 * 100,
        [Description("VOICE06_02")] BOSS2_ATTACK1,
        [Description("VOICE06_03")] BOSS2_ATTACK2,
        [Description("VOICE06_04")] BOSS2_DAMAGE,
        [Description("VOICE06_05")] BOSS2_ANGRY,
        [Description("VOICE06_06")] BOSS2_BOUND,
        [Description("VOICE06_07")] BOSS2_DISAPPEAR,
        [Description("VOICE06_08")] BOSS2_PREATTACK,
        //============================

        // 보스 3 : 로리홀릭
        //----------------------------
        [Description("VOICE07_01")] BOSS3_APPEAR = 3 * 100,
        [Description("VOICE07_02")] BOSS3_ATTACK1,
        [Description("VOICE07_03")] BOSS3_ATTACK2,
        [Description("VOICE07_04")] BOSS3_DAMAGE,
        [Description("VOICE07_05")] BOSS3_ANGRY,
        [Description("VOICE07_06")] BOSS3_BOUND,
        [Description("VOICE07_07")] BOSS3_DISAPPEAR,
        [Description("VOICE07_08")] BOSS3_PREATTACK,
        //============================

        // 보스 4 : 슈에트 타르틴
        //----------------------------
        [Description("VOICE08_01")] BOSS4_APPEAR = 4 * 100,
        [Description("VOICE08_02")] BOSS4_ATTACK1,
        /// <summary>
        /// Index _03 is skipped here and given to BOSS4_PREATTACK, so ATTACK2 (402) carries _04.
        /// </summary>
        [Description("VOICE08_04")] BOSS4_ATTACK2,
        [Description("VOICE08_05")] BOSS4_DAMAGE,
        [Description("VOICE08_06")] BOSS4_ANGRY,
        [Description("VOICE08_07")] BOSS4_BOUND,
        [Description("VOICE08_08")] BOSS4_DISAPPEAR,
        /// <summary>
        /// The value is 407, but the string index is _03.
        /// </summary>
        [Description("VOICE08_03")] BOSS4_PREATTACK,
        //============================

        // 보스 5 : 프렌치 빅터
        //----------------------------
        [Description("VOICE09_01")] BOSS5_APPEAR = 5 * 100,
        [Description("VOICE09_02")] BOSS5_ATTACK1,
        [Description("VOICE09_03")] BOSS5_ATTACK2,
        [Description("VOICE09_04")] BOSS5_ATTACK3,
        /// <summary>
        /// The value is 504 with _06, because _05 belongs to BOSS5_PREATTACK.
        /// </summary>
        [Description("VOICE09_06")] BOSS5_ATTACK4,
        [Description("VOICE09_07")] BOSS5_DAMAGE,
        /// <summary>
        /// BOUND (506) comes before ANGRY (507) here, the reverse of bosses 1 to 4, so offsets from
        /// APPEAR are not shared across bosses.
        /// </summary>
        [Description("VOICE09_08")] BOSS5_BOUND,
        [Description("VOICE09_09")] BOSS5_ANGRY,
        [Description("VOICE09_10")] BOSS5_REVIVE,
        [Description("VOICE09_11")] BOSS5_DISAPPEAR,
        /// <summary>
        /// Counting from 500 gives 510.
        /// </summary>
        [Description("VOICE09_05")] BOSS5_PREATTACK,
        //============================

        // 진행 관련 (일반 구간)
        //============================
        [Description("VOICE10_01")] UI_READY = 2000,
        /// <summary>
        /// The implicit increment makes this 2001.
        /// </summary>
        [Description("VOICE10_02")] UI_GO,
        //============================
    }
}
