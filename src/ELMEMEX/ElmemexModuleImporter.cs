/*
 * Binds a native game library to C#: the enums and structs mirror the values and memory layouts
 * the library uses, private extern declarations import its functions, and public static wrappers
 * expose them. Most wrappers pass their arguments straight through. The others adapt managed
 * arrays, either by pinning an array for one call (sound samples, save data in) or by taking a
 * native pointer and copying buffer.Length bytes out of it (frame texture, save data out). The
 * class keeps no state, so all game state lives on the native side between calls. The unsafe
 * members need the assembly compiled with unsafe code allowed.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;        //DllImport のために必要

// 総本山で公開されているライブラリーを使用しているため、公開されている命名規則に統一しています。
namespace ELMEMEX
{
    public static class ElmemexModuleImporter
    {
        //============================================================
        // 定数等の定義
        //============================================================

        /**
        * ボタン定義
        */
        public enum ButtonBitShift : int
        {
            /// <summary>
            /// Values are bit positions inside gtPad._buttons, not masks, and the declaration order
            /// differs from the value order. A button is set or tested with 1UL &lt;&lt; value:
            /// Jump gives 1UL &lt;&lt; 9 = 0x200, and Start gives 0x2000000.
            /// </summary>
            Coin         = 24,
            Start        = 25,
            Up           = 0,
            Down         = 2,
            Left         = 3,
            Right        = 1,
            Shot         = 8,
            Jump         = 9
        }

        /**
        * ピクセルフォーマット定義
        */
        public enum GT_TEXTURE_FORMAT : int
        {
            /// <summary>
            /// Both formats use one byte per channel and four bytes per pixel, so a W×H texture
            /// takes W×H×4 bytes, e.g. 100×50 gives 20,000. They differ only in whether red or blue
            /// comes first.
            /// </summary>
            GT_TEXTURE_FORMAT_R8G8B8A8_UNORM        = 0,
            GT_TEXTURE_FORMAT_B8G8R8A8_UNORM        = 1,
        }

        /*!
        * @brief ディップスイッチ定義
        */
        public enum DIPSW
        {
            /// <summary>
            /// Values form consecutive groups, one per setting, and each value names one choice:
            /// 0-1 language, 2-3 demo sound, 4-7 difficulty, 8-11 extend, 12-15 lives. A value goes
            /// on its own to addGameSetting, cast to int.
            /// </summary>
            DipSW_English           = 0,        /*!< 英語表示 */
            DipSW_Japanese          = 1,        /*!< 日本語表示 */
            DipSW_DemoSound_On      = 2,        /*!< デモ画面の音有効 */
            DipSW_DemoSound_Off     = 3,        /*!< デモ画面の音無効 */
            DipSW_Difficulty_Easy   = 4,        /*!< よわい */
            DipSW_Difficulty_Normal = 5,        /*!< ふつう */
            DipSW_Difficulty_Hard   = 6,        /*!< つよい */
            DipSW_Difficulty_Veryhard= 7,       /*!< すごく つよい */ 
            DipSW_Extend_A          = 8,        /*!< 20000 ２０００００てん */
            DipSW_Extend_B          = 9,        /*!< 30000 ３０００００てん */
            DipSW_Extend_C          = 10,       /*!< 40000 ４０００００てん */
            DipSW_Extend_D          = 11,       /*!< なし */
            DipSW_Life_1            = 12,       /*!< 1 １ */
            DipSW_Life_2            = 13,       /*!< 2 ２ */
            DipSW_Life_3            = 14,       /*!< 3 ３ */
            DipSW_Life_5            = 15       /*!< 5 ５ */
        }

        /// <summary>
        /// Numbered implicitly from 0, so GamePlay is 4, PasswordInput_Screen is 9, Reserved_2
        /// through Reserved_16 are 10 to 24, and GameState_Max is 25. getGameState returns a plain
        /// int that is compared by casting it to this enum.
        /// </summary>
        public enum GameState
        {
            GameState_ProgramStart = 0,
            GameState_Initialize,
            GameState_POST,
            GameState_AdvertiseDemo,
            GameState_GamePlay,
            GameState_GameOver_Screen,
            GameState_Ranking_Screen,
            GameState_Continue_Screen,
            GameState_Ending_Screen,
            GameState_PasswordInput_Screen,
            GameState_Reserved_2,
            GameState_Reserved_3,
            GameState_Reserved_4,
            GameState_Reserved_5,
            GameState_Reserved_6,
            GameState_Reserved_7,
            GameState_Reserved_8,
            GameState_Reserved_9,
            GameState_Reserved_10,
            GameState_Reserved_11,
            GameState_Reserved_12,
            GameState_Reserved_13,
            GameState_Reserved_14,
            GameState_Reserved_15,
            GameState_Reserved_16,
            GameState_Max
        }


        /*!
         * @brief  関数API用戻り値
         */
        public enum GT_GAME_INTERFACE_ERROR_FACTOR: Int64
        {
            /*!< 正常終了 */
            OK                              = 0             ,

            /// <summary>
            /// Errors are negative and OK is 0, stored in a 64-bit underlying type.
            /// </summary>
            ERROR_ILLEGAL_PARAMETER         = -1            ,   /*!< 不正な引数を受け取った */
            ERROR_NOT_IMPLEMENTED           = -2            ,   /*!< APIが未実装 */
            ERROR_NO_SUPPORTED              = -3            ,   /*!< 機能が未サポート */
            ERROR_IMPOSSIBLE_GAME_STATE     = -4            ,   /*!< 現在のゲーム状態において該当APIは使用禁止*/
            ERROR_NOT_COMMITED              = -5            ,   /*!< 設定等が未commitのゲーム状態において指定APIは使用禁止*/
            ERROR_INVALID_STATE_SAVE_DATA   = -6            ,   /*!< 未対応のｾｰﾌﾞﾃﾞｰﾀであるため異常終了した*/
            ERROR_STATE_SAVE_FAILED         = -7            ,   /*!< ゲーム中断状態の保存に失敗した*/
            ERROR_STATE_LOAD_FAILED         = -8            ,   /*!< 中断時点からのゲーム再開に失敗した*/

            ERROR_ETC                       = -99999999     ,   /*!< その他エラー */
        }

        /*!
         * @brief  実績情報
         */
        public enum BUBBLEBOBBLE_achievement
        {
            /// <summary>
            /// achievement_no in getAchievementStatus and setAchievementStatus takes these values
            /// cast to UInt32. Only 0 and 1 name achievements; LIST_SIZE is their count, 2.
            /// </summary>
            ACHIEVEMENT_ALLCLEAR_NORMALMODE     = 0             ,   /*!< 実績No: 1 オールクリア：通常 */
            ACHIEVEMENT_ALLCLEAR_SPECIALMODE    = 1             ,   /*!< 実績No: 2 オールクリア：スペシャル */

            ACHIEVEMENT_LIST_SIZE               = 2             ,   /*!< 配列サイズ */
        }

        /// <summary>
        /// Interface version passed to CreateGameModule; VER_200 stands for version 2.00.
        /// </summary>
        public enum gtVer : int
        {
            VER_200                 = 200,
        }

        /// <summary>
        /// Settings with no DIPSW value. They are int constants so they go straight to
        /// addGameSetting, and they carry on DIPSW's numbering from 16.
        /// </summary>
        public static class GameSetting_Continue
        {
            public const int gt_Continue_Infinite   = 16;       /*!< continue without limit */
        }
        public static class GameSetting_Bullet
        {
            public const int gt_Bullet_Infinite     = 17;
        }
        public static class GameSetting_Round
        {
            public const int gt_Round_2             = 18;
        }
        public static class GameSetting_Player
        {
            public const int gt_Player_1P           = 19;       /*!< one player only */
        }

        //============================================================
        // 構造体等定義
        //============================================================
        public struct gtPad
        {
            /// <summary>
            /// Sequential layout with no padding: one 8-byte button word plus four 2-byte unsigned
            /// axes, each 0 to 65535, makes 16 bytes per pad. setInputData sends an array of these
            /// structs.
            /// </summary>
            public UInt64   _buttons;                              //コントローラのボタン状態 ※ 上記のボタンビット
            public UInt16   _analogLX;                       
            public UInt16   _analogLY;                       
            public UInt16   _analogRX;                       
            public UInt16   _analogRY;
        }

        /// <summary>
        /// Eight 4-byte fields, 32 bytes, filled by the library through getTextureInfo. _textureW ×
        /// _textureH × 4 gives the pixel data size in either format.
        /// </summary>
        public struct gt_TextureInfo
        {
            public UInt32   _textureW;
            public UInt32   _textureH;
            /// <summary>
            /// This enum field marshals as its 4-byte int underlying type.
            /// </summary>
            public GT_TEXTURE_FORMAT _format;
            public Int32     _rectX;
            public Int32     _rectY; 
            public Int32     _rectW;
            public Int32     _rectH;
            public Int32     _rotate;
        }

        //============================================================
        // DLL-Import
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern bool BUBBLEBOBBLE_gt_CreateGameModule( int version );
        /// <summary>
        /// Every import names the same library without a file extension, leaving the extension to
        /// the platform's loader. With no MarshalAs attribute, each bool in these signatures
        /// marshals as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_ReleaseGameModule();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_reset();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_setInputData( gtPad[] pad, UInt32 arrayCount );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_update();            // <import signatureより抜粋>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_pause( bool pauseFlag );    // <import signatureより抜粋>

        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern float BUBBLEBOBBLE_gt_getBuildVersion();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_render();

        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_getTextureInfo( ref gt_TextureInfo info );   // <import signatureより抜粋>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        unsafe static extern void BUBBLEBOBBLE_gt_getTexture( byte** buffer );  // <import signatureより抜粋>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern UInt64 BUBBLEBOBBLE_gt_getTextureSize();            // <import signatureより抜粋>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern UInt32 BUBBLEBOBBLE_gt_getFrameCount();     // <import signatureより抜粋>

        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern int BUBBLEBOBBLE_gt_getGameState();       // <import signatureより抜粋>

        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern int BUBBLEBOBBLE_gt_getSoundFreq();       // <import signatureより抜粋>
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern int BUBBLEBOBBLE_gt_getSoundChannelCount();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        unsafe static extern bool BUBBLEBOBBLE_gt_getSoundWaveBuffer(
            UInt64 sampleCount,     // サンプル配列数
            short* pBuffer        // サンプルバッファへのポインタ
            );

        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern int BUBBLEBOBBLE_gt_getMaxPlayers();

        //============================================================
        // 実績実装
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern bool BUBBLEBOBBLE_gt_getAchievementStatus(UInt32 achievement_no);
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_setAchievementStatus(UInt32 achievement_no, bool _flag);

        //============================================================
        // セーブデータ実装
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern UInt64 BUBBLEBOBBLE_gt_getSaveDataSize();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        unsafe static extern void BUBBLEBOBBLE_gt_setSaveDataMemory( byte* pointer );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_initSaveData();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        unsafe static extern void BUBBLEBOBBLE_gt_getSaveDataMemory(byte** ptr);
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern bool BUBBLEBOBBLE_gt_updateSaveDataMemory();

        //============================================================
        // 設定画面（テストモード）実装
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_initGameSetting();
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_addGameSetting( int setting );   // DipSwitch値
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_reflectGameSetting();

        //============================================================
        // 管理者デバッグパラメータ設定
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setDisableHitJudge( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setNeverDecrementStock( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setFullPower( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setPowerClear( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setGiveUp( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setRoundSelectEnable( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setRoundNo( int _roundNo );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setAnotherMode1( bool _flag );
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern void BUBBLEBOBBLE_gt_DebugParameter_setAnotherMode2( bool _flag );

        //============================================================
        // プレイ情報
        //============================================================
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern Int64 BUBBLEBOBBLE_gt_getCurrentScore(int _player);
        [DllImport("GameBubblebobble_Windows64bit_Release")]    // DLLの読み込みに必要
        static extern Int64 BUBBLEBOBBLE_gt_getOnePlayHiScore(int _player);

        //============================================================
        // 外部開放プロパティ
        //============================================================

        public static bool CreateGameModule( int version ) {
            // The library's bool result is returned as is; no handle is kept here, so the module
            // exists only on the native side.
            return BUBBLEBOBBLE_gt_CreateGameModule( version );
        }

        public static void ReleaseGameModule() {
            BUBBLEBOBBLE_gt_ReleaseGameModule();
        }

        public static void reset() {
            BUBBLEBOBBLE_gt_reset();
        }

        public static void setInputData( gtPad[] pad ) {
            // The count comes from the array itself, so it always matches the data. A null array
            // throws NullReferenceException here before any native call, and an empty one sends a
            // count of 0.
            BUBBLEBOBBLE_gt_setInputData( pad, (UInt32)pad.Length );
        }

        public static void update() {
            BUBBLEBOBBLE_gt_update();
        }
        public static void pause( bool pauseFlag ) {
            BUBBLEBOBBLE_gt_pause( pauseFlag );
        }

        public static float getBuildVersion()  {
            return BUBBLEBOBBLE_gt_getBuildVersion();
        }

        public static void render()
        {
            BUBBLEBOBBLE_gt_render();
        }

        public static gt_TextureInfo getTextureInfo() {
            // The struct starts zeroed and the library fills it through the reference, so any
            // field it leaves alone reads 0.
            gt_TextureInfo info = new gt_TextureInfo();
            BUBBLEBOBBLE_gt_getTextureInfo( ref info );
            return info;
        }

        public static unsafe void getTexture( byte[] buffer )
        {
            byte* ptr;
            // The library writes the address of its pixel data into ptr. Marshal.Copy then reads
            // exactly buffer.Length bytes from that address, so the buffer length alone sets how
            // much is copied, e.g. 20,000 bytes for a 100×50 texture. Nothing here frees the
            // native memory.
            BUBBLEBOBBLE_gt_getTexture( &ptr );
            System.Runtime.InteropServices.Marshal.Copy( (IntPtr)ptr, buffer, 0, buffer.Length );
        }
        public static ulong getTextureSize()
        {
            return BUBBLEBOBBLE_gt_getTextureSize();
        }

        public static UInt32 getFrameCount()
        {
            return BUBBLEBOBBLE_gt_getFrameCount();
        }

        /// <summary>
        /// The int maps onto GameState by cast, e.g. 4 is GameState_GamePlay.
        /// </summary>
        public static int getGameState()
        {
            return BUBBLEBOBBLE_gt_getGameState();
        }

        public static int getSoundFreq()
        {
            return BUBBLEBOBBLE_gt_getSoundFreq();
        }

        public static int getSoundChannelCount()
        {
            return BUBBLEBOBBLE_gt_getSoundChannelCount();
        }

        public static unsafe bool getSoundWaveBuffer(
            UInt64     sampleCount,
            short[] buffer           // 固定でShortを使用する
        )
        {
            // 固定ポインタを使用し、Short配列のポインタをDllに渡す
            fixed ( short* pBuffer = buffer ) {
                // fixed pins the array only for this call, so the garbage collector can't move it
                // while the library uses the pointer; a null or empty array gives a null pointer.
                // sampleCount is passed as given rather than taken from buffer.Length, so the
                // caller keeps the two in step.
                return BUBBLEBOBBLE_gt_getSoundWaveBuffer( sampleCount, pBuffer );
            }
        }

        //============================================================
        // 実績実装
        //============================================================

        public static bool getAchievementStatus(UInt32 achievement_no)
        {
            // Valid numbers are the BUBBLEBOBBLE_achievement members 0 and 1.
            return BUBBLEBOBBLE_gt_getAchievementStatus(achievement_no);
        }

        public static void setAchievementStatus(UInt32 achievement_no, bool _flag)
        {
            BUBBLEBOBBLE_gt_setAchievementStatus(achievement_no, _flag);
        }

        //============================================================
        // 設定実装
        //============================================================
        
        public static int getMaxPlayers()
        {
            return BUBBLEBOBBLE_gt_getMaxPlayers();
        }

        //============================================================
        // セーブデータ実装
        //============================================================

        public static ulong getSaveDataSize()
        {
            return BUBBLEBOBBLE_gt_getSaveDataSize();
        }

        public static unsafe void setSaveDataMemory( byte[] buffer )
        {
            // 固定ポインタを使用し、ByteArrayのポインタをDLLに渡す
            fixed ( byte* pBuffer = buffer ) {
                // The array is pinned only while this call runs, and the same null or empty rule
                // as in getSoundWaveBuffer applies.
                BUBBLEBOBBLE_gt_setSaveDataMemory( pBuffer );
            }
        }

        public static void initSaveData()
        {
            BUBBLEBOBBLE_gt_initSaveData();
        }

        /**
         * @brief セーブデータメモリユニットへの参照を取得し、内容をバッファへコピーする
         * @param[out] buffer        コピー先バッファ
         */
        public static unsafe void getSaveDataMemory(byte[] buffer)
        {
            // ネイティブ側のポインタを受け取り、ByteArrayへコピーする
            byte* ptr;
            // Same pattern as getTexture: the library supplies the pointer, and the copy length is
            // buffer.Length rather than a size read from the library.
            BUBBLEBOBBLE_gt_getSaveDataMemory( &ptr );
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)ptr, buffer, 0, buffer.Length);
        }

        public static bool updateSaveDataMemory()
        {
            return BUBBLEBOBBLE_gt_updateSaveDataMemory();
        }

        //============================================================
        // 設定画面（テストモード）実装
        //============================================================
        
        public static void initGameSetting()
        {
            BUBBLEBOBBLE_gt_initGameSetting();
        }

        /// <summary>
        /// setting is a plain int: either a DIPSW member cast to int or one of the GameSetting
        /// constants 16 to 19.
        /// </summary>
        public static void addGameSetting( int setting )
        {
            BUBBLEBOBBLE_gt_addGameSetting( setting );
        }

        public static void reflectGameSetting()
        {
            BUBBLEBOBBLE_gt_reflectGameSetting();
        }

        //============================================================
        // 管理者デバッグパラメータ設定
        //============================================================

        public static void DebugParameter_setDisableHitJudge( bool _flag )
        {
            // These debug wrappers pass their flag or round number straight through, with no check
            // on game state or range.
            BUBBLEBOBBLE_gt_DebugParameter_setDisableHitJudge( _flag );
        }

        public static void DebugParameter_setNeverDecrementStock( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setNeverDecrementStock( _flag );
        }

        public static void DebugParameter_setFullPower( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setFullPower( _flag );
        }

        public static void DebugParameter_setPowerClear( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setPowerClear( _flag );
        }

        public static void DebugParameter_setGiveUp( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setGiveUp( _flag );
        }

        public static void DebugParameter_setRoundSelectEnable( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setRoundSelectEnable( _flag );
        }

        public static void DebugParameter_setRoundNo( int _roundNo ){
            BUBBLEBOBBLE_gt_DebugParameter_setRoundNo( _roundNo );
        }

        public static void DebugParameter_setAnotherMode1( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setAnotherMode1( _flag );
        }

        public static void DebugParameter_setAnotherMode2( bool _flag )
        {
            BUBBLEBOBBLE_gt_DebugParameter_setAnotherMode2( _flag );
        }

        //============================================================
        // プレイ情報
        //============================================================
        [Obsolete("正しい結果を得るには 'getOnePlayHiScore' を使用してください。")]
        public static Int64 getCurrentScore(int _player)
        {
            // Calls still compile, with an obsolete warning rather than an error, because the
            // attribute does not set the error flag.
            return BUBBLEBOBBLE_gt_getCurrentScore(_player);
        }

        public static Int64 getOnePlayHiScore(int _player)
        {
            // _player goes through unchecked.
            return BUBBLEBOBBLE_gt_getOnePlayHiScore(_player);
        }
    }
}
