/*
 * Runs the album screen, where unlocked background music tracks, two movies and challenge-mode
 * tracks are shown as a grid of buttons that can be replayed. The buttons are kept in one array
 * indexed by BUTTON_KIND. Unlock and played flags are read from GlobalData each frame and shown as
 * enabled and NEW marks. Update reads pad 1: directions move selButton through the grid, Enter
 * starts the chosen item, and Cancel leaves the screen. Three fields carry the state: selButton is
 * the cursor, decideButton is the item chosen and still being handled, and playedButton is the
 * item currently playing. Music is started and stopped through AudioManager; movies run in a
 * coroutine that reserves playback through SystemUIManager.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace LORNEREX
{
    ///----------------------------------------------------------------------------
    /// アルバム.
    ///----------------------------------------------------------------------------
    public class AlbumUI : UIPartController
    {
        //! ボタン名
        public enum BUTTON_KIND
        {
            /// <summary>
            /// The members from BGM1 (0) through CHALLENGE4 (22) are the indexes into buttonCtrl,
            /// so their order must match the order of the serialized array.
            /// </summary>
            BGM1,
            BGM2,
            BGM3,
            BGM4,
            BGM5,
            BGM6,
            BGM7,
            BGM8,
            BGM9,
            BGM10,
            BGM11,
            BGM12,
            BGM13,
            BGM14,
            MOVIE_OP,
            MOVIE_ED,
            CHALLENGE_TITLE,
            CHALLENGE_SKILL,
            CHALLENGE_RESULT,
            CHALLENGE1,
            CHALLENGE2,
            CHALLENGE3,
            CHALLENGE4,

            /// <summary>
            /// NUM is 23, the button count; it also means "none chosen" for decideButton and
            /// playedButton, and navigation wraps at it.
            /// </summary>
            NUM,
            /// <summary>
            /// NONE is another name for the value 23, so it compares equal to NUM.
            /// </summary>
            NONE = NUM,
            /// <summary>
            /// RETURN is 24, past the last array index; decideButton is set to it when the player
            /// backs out of the album, and range checks against NUM turn it away from array access.
            /// </summary>
            RETURN,    //!< 戻る
        }

        // ***************************************************************
        // メンバ変数.
        // ***************************************************************
        [SerializeField, NamedArray(typeof(BUTTON_KIND))]
        private AlbumButtonController[]    buttonCtrl = null;

        /// <summary>
        /// Text field that SelectButton fills with the info text ID of the highlighted button.
        /// </summary>
        [SerializeField]
        private TranslationTMP             buttonInfoTxt   = null;

        /// <summary>
        /// Object that is shown only once the challenge mode is open in the save data; this is
        /// checked on each refresh of the enabled state.
        /// </summary>
        [SerializeField]
        private GameObject                 challengeTitleObj = null;

        /// <summary>
        /// Cursor position; Init sets it to BGM1 and the navigation methods keep it within 0..22.
        /// </summary>
        private BUTTON_KIND        selButton;
        /// <summary>
        /// NUM when nothing is chosen; otherwise it holds the button being handled, or RETURN after
        /// Cancel; Update only moves the cursor while this is NUM.
        /// </summary>
        private BUTTON_KIND        decideButton = BUTTON_KIND.NUM;
        /// <summary>
        /// The button whose content is playing, used to draw the played marker and to turn a second
        /// Enter on the same track into a stop.
        /// </summary>
        private BUTTON_KIND        playedButton = BUTTON_KIND.NUM;
        /// <summary>
        /// Becomes true only after a refresh in which every button object is active in the
        /// hierarchy; SetEnable receives its negation, so that argument stays true until that
        /// happens.
        /// </summary>
        private bool               isInitEnable = false;
        /// <summary>
        /// Lets callers outside this class see the current choice, including RETURN after the album
        /// has been left.
        /// </summary>
        public BUTTON_KIND GetDecideButton(){ return decideButton; }

        /// <summary>
        /// Maps each music button to the track it plays; DesideButton also uses membership in this
        /// map to tell music buttons apart from movie buttons.
        /// </summary>
        private Dictionary<BUTTON_KIND, BGM_ID>     bgmKindDic = new Dictionary<BUTTON_KIND, BGM_ID>(){
            { BUTTON_KIND.BGM1,    BGM_ID.TITLE  },
            { BUTTON_KIND.BGM2,    BGM_ID.WORLD },
            { BUTTON_KIND.BGM3,    BGM_ID.AREA1 },
            { BUTTON_KIND.BGM4,    BGM_ID.AREA2 },
            { BUTTON_KIND.BGM5,    BGM_ID.AREA3 },
            { BUTTON_KIND.BGM6,    BGM_ID.AREA4 },
            { BUTTON_KIND.BGM7,    BGM_ID.AREA5 },
            { BUTTON_KIND.BGM8,    BGM_ID.INVICIBLE },
            { BUTTON_KIND.BGM9,    BGM_ID.RESULT  },
            { BUTTON_KIND.BGM10,    BGM_ID.EXTEND  },
            { BUTTON_KIND.BGM11,    BGM_ID.BOSS  },
            { BUTTON_KIND.BGM12,    BGM_ID.LAST_BOSS  },
            { BUTTON_KIND.BGM13,    BGM_ID.OPENING  },
            { BUTTON_KIND.BGM14,    BGM_ID.ENDING  },
            { BUTTON_KIND.CHALLENGE1,    BGM_ID.CHALLENGE_AREA1  },
            { BUTTON_KIND.CHALLENGE2,    BGM_ID.CHALLENGE_AREA2_NO_INTRO  },
            { BUTTON_KIND.CHALLENGE3,    BGM_ID.CHALLENGE_AREA3_NO_INTRO  },
            { BUTTON_KIND.CHALLENGE4,    BGM_ID.CHALLENGE_BOSS  },
            { BUTTON_KIND.CHALLENGE_TITLE,    BGM_ID.CHALLENGE_TITLE  },
            { BUTTON_KIND.CHALLENGE_SKILL,    BGM_ID.CHALLENGE_SETUP  },
            { BUTTON_KIND.CHALLENGE_RESULT,    BGM_ID.CHALLENGE_RESULT  },
        };
        /// <summary>
        /// Maps the two movie buttons to their movie; any chosen button that is not in bgmKindDic
        /// is looked up here.
        /// </summary>
        private Dictionary<BUTTON_KIND, MOVIE_KIND>     movieKindDic = new Dictionary<BUTTON_KIND, MOVIE_KIND>(){
            { BUTTON_KIND.MOVIE_OP,     MOVIE_KIND.OPENING },
            { BUTTON_KIND.MOVIE_ED,     MOVIE_KIND.ENDING }
        };

        //=============================================================================
        /**
        *  ボタン選択状態を更新.
        */
        //-----------------------------------------------------------------------------
        private void UpdatePlayedButton()
        {
            // Goes over every array slot, so a slot left empty in the inspector is skipped instead
            // of being dereferenced.
            for( int i = 0; i < buttonCtrl.Length; i++ )
            {
                if (buttonCtrl[i] == null) { continue; }

                // Movie buttons never show the played marker; every other button shows it only
                // when its index equals playedButton. With playedButton at NUM, no button shows
                // it.
                switch (i)
                {
                case (int)BUTTON_KIND.MOVIE_OP:
                case (int)BUTTON_KIND.MOVIE_ED:
                    buttonCtrl[i].SetPlayed(false);
                    break;

                default:
                    buttonCtrl[i].SetPlayed(i != (int)BUTTON_KIND.RETURN && i == (int)playedButton);
                    break;
                }
                
            }
        }

        //=============================================================================
        /**
        *  解除状態を表示.
        */
        //-----------------------------------------------------------------------------
        private void UpdateEnabledButton()
        {
            // Each unlock flag from GlobalData goes straight into the matching button; the array
            // index and the ALBUM_CONTENT value are paired by hand, so a new button needs a line
            // here as well.
            bool state;
            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_1 );
            buttonCtrl[(int)BUTTON_KIND.BGM1   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_2 );
            buttonCtrl[(int)BUTTON_KIND.BGM2   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_3 );
            buttonCtrl[(int)BUTTON_KIND.BGM3   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_4 );
            buttonCtrl[(int)BUTTON_KIND.BGM4   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_5 );
            buttonCtrl[(int)BUTTON_KIND.BGM5   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_6 );
            buttonCtrl[(int)BUTTON_KIND.BGM6   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_7 );
            buttonCtrl[(int)BUTTON_KIND.BGM7   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_8 );
            buttonCtrl[(int)BUTTON_KIND.BGM8   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_9 );
            buttonCtrl[(int)BUTTON_KIND.BGM9   ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_10 );
            buttonCtrl[(int)BUTTON_KIND.BGM10  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_11 );
            buttonCtrl[(int)BUTTON_KIND.BGM11  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_12 );
            buttonCtrl[(int)BUTTON_KIND.BGM12  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_13 );
            buttonCtrl[(int)BUTTON_KIND.BGM13  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.BGM_14 );
            buttonCtrl[(int)BUTTON_KIND.BGM14  ].SetEnable( state, !isInitEnable );

            // The movie buttons use the same unlock check as the music buttons; whether they can
            // play is decided later in DesideButton.
            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.MOVIE_OP );
            buttonCtrl[(int)BUTTON_KIND.MOVIE_OP  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.MOVIE_ED );
            buttonCtrl[(int)BUTTON_KIND.MOVIE_ED  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_TITLE );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE_TITLE  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_SKILL );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE_SKILL  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_RESULT );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE_RESULT  ].SetEnable( state, !isInitEnable );

            // The four challenge buttons are paired with the CHALLENGE_BGM_1..4 flags, in the same
            // order as their bgmKindDic tracks.
            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_1 );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE1  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_2 );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE2  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_3 );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE3  ].SetEnable( state, !isInitEnable );

            state = GlobalData.Instance.IsOpenAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_4 );
            buttonCtrl[(int)BUTTON_KIND.CHALLENGE4  ].SetEnable( state, !isInitEnable );


            // NEW marks are refreshed after the enabled state, so both reflect the same frame's
            // GlobalData.
            UpdateNewDispButtonAll();

            // isInitEnable is recomputed on every call: it is true when no button is inactive in
            // the hierarchy and false as soon as one is found.
            isInitEnable = true;
            foreach (var v in buttonCtrl)
            {
                if(!v.gameObject.activeInHierarchy)
                {
                    isInitEnable = false;
                    break;
                }
            }

            if (challengeTitleObj)
            {
                // チャレンジタイトルはチャレンジオープン前なら非表示
                challengeTitleObj.SetActive(GlobalData.Instance.saveData.param.isChallengeOpen);
            }
        }

        // NEW表示を更新
        private void UpdateNewDispButtonAll()
        {
            // Walks from BGM1 (0) up to CHALLENGE4 (22); RETURN is outside this range and gets no
            // NEW mark.
            for (var i = BUTTON_KIND.BGM1; i < BUTTON_KIND.NUM; ++i)
            {
                UpdateNewDispButton(i);
            }
        }

        // NEW表示を更新する
        private void UpdateNewDispButton(BUTTON_KIND kind)
        {
            // NEW is shown while GlobalData reports the content as not yet played; each case pairs
            // one button with one flag.
            var isPlayed = false;

            switch (kind)
            {
            case BUTTON_KIND.BGM1:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_1 );
                buttonCtrl[(int)BUTTON_KIND.BGM1   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM2:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_2 );
                buttonCtrl[(int)BUTTON_KIND.BGM2   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM3:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_3 );
                buttonCtrl[(int)BUTTON_KIND.BGM3   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM4:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_4 );
                buttonCtrl[(int)BUTTON_KIND.BGM4   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM5:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_5 );
                buttonCtrl[(int)BUTTON_KIND.BGM5   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM6:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_6 );
                buttonCtrl[(int)BUTTON_KIND.BGM6   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM7:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_7 );
                buttonCtrl[(int)BUTTON_KIND.BGM7   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM8:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_8 );
                buttonCtrl[(int)BUTTON_KIND.BGM8   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM9:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_9 );
                buttonCtrl[(int)BUTTON_KIND.BGM9   ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM10:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_10 );
                buttonCtrl[(int)BUTTON_KIND.BGM10  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM11:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_11 );
                buttonCtrl[(int)BUTTON_KIND.BGM11  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM12:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_12 );
                buttonCtrl[(int)BUTTON_KIND.BGM12  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM13:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_13 );
                buttonCtrl[(int)BUTTON_KIND.BGM13  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.BGM14:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.BGM_14 );
                buttonCtrl[(int)BUTTON_KIND.BGM14  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.MOVIE_OP:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.MOVIE_OP );
                buttonCtrl[(int)BUTTON_KIND.MOVIE_OP  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.MOVIE_ED:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.MOVIE_ED );
                buttonCtrl[(int)BUTTON_KIND.MOVIE_ED  ].SetNew( isPlayed == false );
                break;
            
            case BUTTON_KIND.CHALLENGE_TITLE:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_TITLE );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_TITLE  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.CHALLENGE_SKILL:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_SKILL );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_SKILL  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.CHALLENGE_RESULT:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_RESULT );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_RESULT  ].SetNew( isPlayed == false );
                break;
            
            case BUTTON_KIND.CHALLENGE1:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_1 );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE1  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.CHALLENGE2:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_2 );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE2  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.CHALLENGE3:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_3 );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE3  ].SetNew( isPlayed == false );
                break;

            case BUTTON_KIND.CHALLENGE4:
                isPlayed = GlobalData.Instance.IsPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_4 );
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE4  ].SetNew( isPlayed == false );
                break;
            }
        }

        // NEW表示を設定する
        private void SetNewDispButton(BUTTON_KIND kind, bool tf)
        {
            // Writes the played flag to GlobalData and updates the NEW mark at the same time, so
            // the button matches the stored flag without waiting for the next refresh; Update
            // calls this with true on Enter, which clears NEW.
            switch (kind)
            {
            case BUTTON_KIND.BGM1:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_1, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM1   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM2:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_2, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM2   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM3:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_3, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM3   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM4:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_4, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM4   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM5:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_5, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM5   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM6:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_6, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM6   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM7:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_7, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM7   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM8:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_8, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM8   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM9:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_9, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM9   ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM10:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_10, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM10  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM11:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_11, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM11  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM12:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_12, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM12  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM13:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_13, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM13  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.BGM14:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.BGM_14, tf);
                buttonCtrl[(int)BUTTON_KIND.BGM14  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.MOVIE_OP:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.MOVIE_OP, tf);
                buttonCtrl[(int)BUTTON_KIND.MOVIE_OP  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.MOVIE_ED:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.MOVIE_ED, tf);
                buttonCtrl[(int)BUTTON_KIND.MOVIE_ED  ].SetNew( tf == false );
                break;
            
            case BUTTON_KIND.CHALLENGE_TITLE:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_TITLE, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_TITLE  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.CHALLENGE_SKILL:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_SKILL, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_SKILL  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.CHALLENGE_RESULT:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_RESULT, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE_RESULT  ].SetNew( tf == false );
                break;
            
            case BUTTON_KIND.CHALLENGE1:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_1, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE1  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.CHALLENGE2:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_2, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE2  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.CHALLENGE3:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_3, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE3  ].SetNew( tf == false );
                break;

            case BUTTON_KIND.CHALLENGE4:
                GlobalData.Instance.SetPlayAlbumContent(ALBUM_CONTENT.CHALLENGE_BGM_4, tf);
                buttonCtrl[(int)BUTTON_KIND.CHALLENGE4  ].SetNew( tf == false );
                break;
            }
        }

        /// <summary>
        /// Awake runs Init, so the screen starts with a clean state even if nothing else calls it.
        /// </summary>
        private void Awake()
        {
            Init();
        }

        public override void Init()
        {
            // The cursor returns to the first track and is highlighted before the remaining state
            // is cleared.
            selButton = BUTTON_KIND.BGM1;
            SetButton( selButton );

            decideButton = BUTTON_KIND.NUM;
            playedButton = BUTTON_KIND.NUM;
            // Clearing this means the next refresh recomputes it from the active state of the
            // button objects.
            isInitEnable = false;
            // Music is stopped on entry, so the album starts silent until a track is chosen.
            AudioManager.Instance.StopBGM();

        }

        ///-----------------------------------------------------------------------------
        /**
        *  更新.
        */
        ///-----------------------------------------------------------------------------
        private void Update() 
        {
            

            // While the animator runs, the enabled and NEW states are refreshed every frame, which
            // picks up unlocks made elsewhere.
            if(animator != null && animator.enabled == true){
                AnimatorStateUpdate();
				UpdateEnabledButton();
            }

            // 設定ボタンメニューが動作していなければ以下の処理を行わない.
            if(SettingUIManager.Instance.IsHide( SettingUIManager.UI_KIND.BUTTON_SETTING_MENU ) == false ){
                return;
            }
            
            // アニメーション中にも以下の処理を行わない
            if (IsIdle() == false) { return; }

            // The played markers are redrawn every idle frame from playedButton, so they follow
            // changes made by DesideButton and ResetButton.
            UpdatePlayedButton();

            // While a movie is playing this stops here, so Cancel during playback is handled only
            // by the PlayMovie coroutine and not also by the album.
            if (SystemUIManager.Instance.IsMoviePlayStop() == false) { return; }

            // 決定状態判定.
            if (decideButton != BUTTON_KIND.NUM ) {
                // When a choice is still held and is not RETURN (a movie whose playback has not
                // yet started, for example), Cancel drops it through ResetButton instead of
                // leaving the screen.
                if( decideButton != BUTTON_KIND.RETURN && InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL , InputManager.PadID.PAD_1 )){
                    // キャンセルボタンで決定状態を解除
                    ResetButton( decideButton );
                }
            
            }else{
                // The highlight is set again on every frame, so it cannot drift from selButton.
                SetButton( selButton );
                
                // Only one direction is handled per frame; up and down step through the enum
                // order, left and right jump between rows.
                if(InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.UP , InputManager.PadID.PAD_1 )){
                    AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
                    SubButton();
                    
                }else if(InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.DOWN , InputManager.PadID.PAD_1 )){
                    AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
                    AddButton();

                }else if(InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.RIGHT , InputManager.PadID.PAD_1 )){
                    AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
                    RightButton();

                }else if(InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.LEFT , InputManager.PadID.PAD_1 )){
                    AudioManager.Instance.PlaySE( UI_SE.MOVE_CURSOR );
                    LeftButton();
                }


                // Enter works only on an unlocked button; the played flag is written first, so NEW
                // clears even if DesideButton does not start anything.
                if(IsEnabledButton( selButton ) && InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.ENTER , InputManager.PadID.PAD_1 ) ){
                    // 確定ボタン
                    decideButton = selButton;
                    SetNewDispButton(decideButton, true);
                    DesideButton( decideButton );

                }else if(InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL , InputManager.PadID.PAD_1 )){
                    // Save data is written before leaving, so the played flags changed in this
                    // visit are kept.
                    GlobalData.Instance.DataSave();
                    // キャンセルボタン
                    AudioManager.Instance.PlaySE( UI_SE.RETURN );
                    // RETURN stays in decideButton after leaving, so this branch does not run
                    // again; GetDecideButton exposes it and Init clears it.
                    decideButton = BUTTON_KIND.RETURN;
                    
                    // 元のUI に切り替える
                    SettingUIManager.Instance.SetMode( SettingUIManager.UI_MODE.SETTING , SettingUIManager.OPEN_SCENE.DEFAULT );
                    // The world track is started again on return to the settings UI, replacing any
                    // album track.
                    AudioManager.Instance.PlayBGM( BGM_ID.WORLD, true );
               
                }
            }
    
        }

                /// <summary>
        /// 加算ボタン
        /// </summary>
        void AddButton()
        {
            // Steps forward in enum order; from CHALLENGE4 (22) the value reaches NUM (23) and
            // wraps to BGM1.
            selButton = selButton + 1;
            // 終端なので先頭に戻す
            if( selButton >= BUTTON_KIND.NUM )
            {
                selButton = BUTTON_KIND.BGM1;
            }

            SetButton( selButton );
        }

        /// <summary>
        /// 減算ボタン
        /// </summary>
        void SubButton()
        {
            // Steps back; from BGM1 (0) the value becomes -1 and wraps to CHALLENGE4 (22), the
            // last selectable button.
            selButton = selButton - 1;
            // 負の値になったら終端の手前に移動
            if( selButton < 0 )
            {
                selButton = BUTTON_KIND.CHALLENGE4;
            }

            SetButton( selButton );
        }

        /// <summary>
        /// Moves the cursor between three rows. For example, BGM3 (2) plus 9 gives BGM12 (11),
        /// BGM12 plus 7 gives CHALLENGE3 (21)... no: BGM12 is 11, plus 7 gives CHALLENGE1 (18)...
        /// precisely, 11 + 7 = 18, which is CHALLENGE_RESULT.
        /// </summary>
        void RightButton()
        {
            // 1行目から2行目に
            if (selButton <= BUTTON_KIND.BGM5)
            {
                // BGM1..BGM5 (0..4) plus 9 land on BGM10..BGM14 (9..13).
                selButton += 9;
            }
            else if (selButton <= BUTTON_KIND.BGM7)
            {
                // BGM6 and BGM7 both go to MOVIE_OP, so LeftButton can only lead back to BGM6.
                selButton = BUTTON_KIND.MOVIE_OP;
            }
            else if (selButton <= BUTTON_KIND.BGM9)
            {
                selButton = BUTTON_KIND.MOVIE_ED;
            }
            else if (selButton <= BUTTON_KIND.BGM14)
            {
                // BGM10..BGM14 (9..13) plus 7 land on CHALLENGE_TITLE..CHALLENGE2 (16..20).
                selButton += 7;
            }

            // 2行目から1行目に
            else if (selButton == BUTTON_KIND.MOVIE_OP)
            {
                selButton = BUTTON_KIND.CHALLENGE3;
            }
            else if (selButton == BUTTON_KIND.MOVIE_ED)
            {
                selButton = BUTTON_KIND.BGM8;
            }
            
            // 2行目内移動
            else if(selButton <= BUTTON_KIND.CHALLENGE4)
            {
                // CHALLENGE_TITLE..CHALLENGE4 (16..22) minus 16 land on BGM1..BGM7 (0..6), closing
                // the cycle; for example CHALLENGE4 (22) goes to BGM7 (6).
                selButton -= 16;
            }

            // Anything that ends at NUM or beyond goes back to BGM1, so the array index stays
            // valid.
            if( selButton >= BUTTON_KIND.NUM ){
                selButton = BUTTON_KIND.BGM1;
            }
            SetButton( selButton );
        }

        /// <summary>
        /// This is the reverse of RightButton: each move made there is undone here, except that
        /// MOVIE_OP returns to BGM6 even when it was reached from BGM7.
        /// </summary>
        void LeftButton()
        {
            // 1行目から2行目に
            if (selButton <= BUTTON_KIND.BGM7)
            {
                // BGM1..BGM7 (0..6) plus 16 land on CHALLENGE_TITLE..CHALLENGE4 (16..22); for
                // example BGM1 goes to CHALLENGE_TITLE.
                selButton += 16;
            }
            else if (selButton <= BUTTON_KIND.BGM9)
            {
                selButton = BUTTON_KIND.MOVIE_ED;
            }
            else if (selButton <= BUTTON_KIND.BGM14)
            {
                // BGM10..BGM14 (9..13) minus 9 land on BGM1..BGM5 (0..4).
                selButton -= 9;
            }

            // 2行目から1行目に
            else if (selButton == BUTTON_KIND.MOVIE_OP)
            {
                selButton = BUTTON_KIND.BGM6;
            }
            else if (selButton == BUTTON_KIND.MOVIE_ED)
            {
                selButton = BUTTON_KIND.BGM8;
            }
            else if (selButton <= BUTTON_KIND.CHALLENGE2)
            {
                // CHALLENGE_TITLE..CHALLENGE2 (16..20) minus 7 land on BGM10..BGM14 (9..13);
                // CHALLENGE3 and CHALLENGE4 are handled next and both go to MOVIE_OP.
                selButton -= 7;
            }
            else if (selButton <= BUTTON_KIND.CHALLENGE4)
            {
                selButton = BUTTON_KIND.MOVIE_OP;
            }

            // Same range guard as in RightButton.
            if( selButton >= BUTTON_KIND.NUM ){
                selButton = BUTTON_KIND.BGM1;
            }
            SetButton( selButton );
        }

        //! ボタン設定
        public void    SetButton( BUTTON_KIND kind ){
            // Every highlight is cleared first, so only one button is selected at a time.
            UnSelectedButtonAll();
            SelectButton( kind );
        }
        //! ボタン選択
        public void    SelectButton( BUTTON_KIND kind )
        {
            // NUM and RETURN are ignored, because neither has an array slot.
            if( kind >= BUTTON_KIND.NUM ){
                return;
            }

            buttonCtrl[(int)kind].Select();

            // The info text is optional; when it is assigned it shows the text ID that belongs to
            // the highlighted button.
            if (buttonInfoTxt)
            {
                buttonInfoTxt.SetTextID( buttonCtrl[ (int)kind ].GetInfoTxtID() );
            }
        }
        //! ボタン選択解除
        public void    UnSelectedButton( BUTTON_KIND kind ){
            if( kind >= BUTTON_KIND.NUM ){
                return;
            }
            
            buttonCtrl[(int)kind].UnSelected();
        }

   
        //! ボタン選択
        public void    SelectButtonAll( )
        {
            // Acts on every slot without a null check, unlike UpdatePlayedButton.
            foreach(var btn in buttonCtrl){
                btn.Select();
            }
        }
        //! ボタン選択解除
        public void    UnSelectedButtonAll( ){
            foreach(var btn in buttonCtrl){
                btn.UnSelected();
            }
        }

        //! ボタン有効パラメータ設定関数（内部関数)
        private void    EnabledButton( BUTTON_KIND kind , bool tf ){

            // Same range guard as SelectButton; the second argument to SetEnable is always true
            // here.
            if( kind >= BUTTON_KIND.NUM ){
                return;
            }
            
            buttonCtrl[(int)kind].SetEnable( tf, true );
        }
        //! ボタン有効判定関数（内部関数)
        private bool   IsEnabledButton( BUTTON_KIND kind ){
            // Any value from NUM upward counts as disabled, so Enter cannot act on RETURN or on
            // "none".
            if( kind >= BUTTON_KIND.NUM ){
                return false;
            }

            return buttonCtrl[(int)kind].IsEnable();
        }
        private void DesideButton( BUTTON_KIND kind )
        {

            // A music button toggles: the first Enter starts its track and clears the choice right
            // away, and a second Enter on the playing track stops it through ResetButton.
            if (bgmKindDic.ContainsKey(kind))
            {
                // BGM
                if (playedButton != kind)
                {
                    // Starting a new track replaces the one recorded in playedButton, so only one
                    // button carries the played marker.
                    AudioManager.Instance.PlayBGM(bgmKindDic[kind], true);
                    playedButton = kind;
                    decideButton = BUTTON_KIND.NUM; // 決定状態解除
                }
                else
                {
                    ResetButton( kind );
                }
            }
            else if (SystemUIManager.Instance.IsMoviePlayStop())
            {
                // ムービー
                if (movieKindDic.ContainsKey(kind))
                {
                    // コントローラーでの入力が出来なくするため不許可の通知をしてメニューボタンの入力判定が入らないようにする
                    InputManager.Instance.SetIsButtonSettingMenu(false, true);
                    // decideButton is not cleared here; it stays on the movie until PlayMovie
                    // finishes, which keeps cursor input blocked meanwhile.
                    playedButton = kind;
                    StartCoroutine(PlayMovie(movieKindDic[kind]));
                }
            }
        }

        // ボタンをリセットして決定状態を解除する
        private void ResetButton( BUTTON_KIND kind )
        {
            // Music is stopped only for music buttons; for a movie button this only plays the
            // sound and clears the state.
            if (bgmKindDic.ContainsKey(kind))
            {
                AudioManager.Instance.StopBGM();
            }
            AudioManager.Instance.PlaySE( UI_SE.CANCEL );
            // Both fields go back to NUM, so no played marker is drawn and cursor input resumes on
            // the next idle frame.
            playedButton = BUTTON_KIND.NUM; // 再生中をリセット
            decideButton = BUTTON_KIND.NUM; // 決定状態解除
        }

        // アルバムからムービー再生予約
        private IEnumerator PlayMovie( MOVIE_KIND kind )
        {
            // Music stops before the movie is reserved, so the two do not overlap.
            AudioManager.Instance.StopBGM();
            SystemUIManager.Instance.SetMovieFile( kind, true );    // 再生予約

            // 再生状態になるまで待機
            while(SystemUIManager.Instance.IsMoviePlaying() == false )
            {
                // The stop check below would pass at once if it ran before playback begins, so
                // this waits first until playback has actually started.
                yield return null;
            }

            while( SystemUIManager.Instance.IsMoviePlayStop() == false )
            {
                // Cancel during playback pauses the movie and asks for confirmation; the numeric
                // arguments are passed to OpenSelectWindow as they stand.
                if( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.CANCEL , InputManager.PadID.PAD_1 ) )
                {
                    AudioManager.Instance.PlaySE( UI_SE.CANCEL );

                    SystemUIManager.Instance.MoviePause(true);  // ムービー一時停止

                    // 確認選択ウィンドウを表示
                    SystemUIManager.Instance.OpenSelectWindow( 56, 179, 59, 58, true);
                    // The previous answer is cleared before waiting, so an old result cannot end
                    // the wait straight away.
                    SystemUIManager.Instance.ResetSelectDecideState();

                    // 操作が入力されるまで待つ
                    while( SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.NONE )
                    {
                        yield return null;
                    }

                    // 確認ウィンドウを非表示
                    SystemUIManager.Instance.CloseSelectWindow();

                    // 隠れるのを待つ
                    while( SystemUIManager.Instance.IsHideSelectWindow() == false )
                    {
                        // The answer is read only after the window has fully hidden.
                        yield return null;
                    }

                    // RIGHT is the answer that ends playback: the movie is unpaused, one frame
                    // passes, and then it is stopped; any other answer simply resumes it.
                    if( SystemUIManager.Instance.GetSelectDecideState() == SelectWindowUI.DECIDE_STATE.RIGHT ){
                        // [はい]が押された
                        SystemUIManager.Instance.MoviePause(false);  // ムービー再開

                        yield return null;
                        // ムービーを_UI上で_停止する
                        SystemUIManager.Instance.MovieStop();
                    }
                    else
                    {
                        // [いいえ]が押された
                        SystemUIManager.Instance.MoviePause(false); // ムービー再開
                    }
                }

                // One check per frame until the movie reports that it has stopped, either at its
                // end or after a confirmed cancel.
                yield return null;
            }

            // Stop is called again after the loop, so the movie is stopped whichever way the loop
            // ended.
            SystemUIManager.Instance.MovieStop();

            // Clearing the choice lets Update move the cursor again.
            decideButton = BUTTON_KIND.NUM; // 決定をおろす

            // Menu button input is allowed again, undoing the block set in DesideButton before the
            // coroutine started.
            InputManager.Instance.SetIsButtonSettingMenu(true, true);
        }

    }
}
