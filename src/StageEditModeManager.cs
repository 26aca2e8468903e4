/*
 * Runs the stage editor scene. It loads a stage description into per-cell dictionaries, lets pad 1
 * move a grid cursor to place or erase blocks, wind and enemies and to move player starts and
 * reward markers, and writes the dictionaries back into a StageData for preview, GlobalData and
 * JSON save files. Every load first runs InitEditData, then builds models and records through
 * CreateEditStage and LoadEditImageData. Saving runs ApplyEditStageData and RefreshData before
 * serialising. blockDataList holds block, decoration and wind records keyed by whole-unit edit
 * positions, while enemies are keyed by positions offset by half a unit. Update edits nothing
 * until isLoaded is set and while unlock windows are open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using System.Linq;

namespace LORNEREX
{
    /// <summary>
    /// Derives from Singleton&lt;StageEditModeManager&gt;. Its dictionaries and model slots are
    /// created in Init, so any method that reads them needs Init to have run first.
    /// </summary>
    public class StageEditModeManager : Singleton<StageEditModeManager>
    {
        /// <summary>
        /// Unlock state of an editor content item. HIDDEN shares the value 0 with NOT_HAVE, and the
        /// implicit values continue from it: GET is 1, NEW 2, HAVE 3 and NUM 4.
        /// </summary>
        public enum CONTENT_STATUS
        {
            NOT_HAVE = 0,   // 未取得
            HIDDEN = NOT_HAVE, // 非表示: locked content is not had yet
            GET,            // 取得
            NEW,            // 取得済み(New)
            HAVE,           // 取得済み

            NUM,
        }

        /// <summary>
        /// Kind of object the cursor edits. SetDispCtrlIcon, SetCtrlIcon, MoveInput, SetEditData
        /// and ResetEditData all switch on it, and MENU (0) falls to their default or missing
        /// branches.
        /// </summary>
        public enum EDITTER_MODE
        {
            MENU = 0,       // ステージメニュー
            BLOCK,          // ブロック
            WIND,           // 風
            PLAYER,         // プレイヤー
            ENEMY,          // 敵
            FOOD,           // 料理

            NUM,
        }

        /// <summary>
        /// The explicit NUM = 3 and the TOP and BOTTOM aliases mark the first and last entries of
        /// the range SIZE (0) to ID (2).
        /// </summary>
        public enum BLOCK_EDIT_MODE
        {
            SIZE = 0,
            KIND,
            ID,

            NUM = 3,

            TOP = SIZE,
            BOTTOM = ID,
        }

        /// <summary>
        /// SAVE is 9, so NUM is 10; TOP and BOTTOM alias the first and last entries.
        /// </summary>
        public enum MODE
        {
            BLOCK = 0,        // ブロック配置
            WIND,             // 風
            PLAYER,           // プレイヤー
            ENEMY,            // 敵

            WIND_ALL_DIR,     // 風の生成
            WIND_ALL_POW,     // 風の強さ
            BOSS,             // ボス
            CLEAR_FOOD,       // クリア報酬
            TIME_RANK,        // 時間ランク
            SAVE,             // セーブ・ロード

            NUM,

            TOP = BLOCK,
            BOTTOM = SAVE
        }

        /// <summary>
        /// Cursor情報
        /// </summary>
        private class CursorSizeData
        {
            /// <summary>
            /// Footprint of one BLOCK_SIZE in cells. CreateBlock, DeleteBlock and the wind methods
            /// walk sizeX by sizeY to find the cells a multi-cell object covers.
            /// </summary>
            public int sizeX;
            public int sizeY;

            //ブロックサイズに合わせたカーソルモデルのscale,positionを調整
            public void SetModelTrans(ref Transform modelTrans)
            {
                // Pads the cursor box by 0.1 on each axis and gives it a depth of 4.1, then shifts
                // it so its left edge sits on the origin and its top edge at y = 1. For 3 by 2 the
                // scale is (3.1, 2.1, 4.1) and the position (1.55, -0.05, 0), so the box grows
                // right and down from the anchor cell, the same way block footprints do.
                modelTrans.localScale = new Vector3(sizeX + 0.1f, sizeY + 0.1f, 4.1f);
                modelTrans.localPosition = new Vector3(modelTrans.localScale.x * 0.5f, 1f - modelTrans.localScale.y * 0.5f, 0f);
            }

            public CursorSizeData(int _sizeX, int _sizeY)
            {
                sizeX = _sizeX;
                sizeY = _sizeY;
            }
        }

        #region 定義
        public const int EDIT_CONTENTS_MAX = 999;

        #endregion
        #region プロパティ
        /// <summary>
        /// Save slot that Init loads when GlobalData holds no edit stage. A negative value makes
        /// LoadEditStageData(int) start from the base asset without reading a file.
        /// </summary>
        public int startID { get; private set; }

        /// <summary>
        /// Read every frame by Update's helpers. SetEditterMode changes it with no other side
        /// effect, so the icons and cursor follow on the next Update.
        /// </summary>
        public EDITTER_MODE editterMode { get; private set; }

        /// <summary>
        /// モード変更
        /// </summary>
        /// <param name="mode"></param>
        public void SetEditterMode(EDITTER_MODE mode) { editterMode = mode; }
        //--------------------------------------------------
        //EntryBackground
        //--------------------------------------------------
        [SerializeField]
        UnityEngine.UI.Image entryBackgroundImg = null;

        [SerializeField]
        public Camera screenShotCamera = null;

        [SerializeField]
        EditorScreenshot screenShotObj = null;

        [SerializeField]
        GameObject menuFrameObj = null;

        [SerializeField]
        GameObject editFrameObj = null;

        /// <summary>
        /// 背景設定
        /// </summary>
        /// <param name="tf"></param>
        public void SetEntryBackground(bool tf)
        {
            // The image is optional in the scene; without it the call does nothing.
            if (entryBackgroundImg)
                entryBackgroundImg.enabled = tf;
        }

        /// <summary>
        /// エディタ操作アイコン表示切り替え
        /// </summary>
        void SetDispCtrlIcon()
        {
            // All five icons start hidden, so the non-edit path and MENU mode both send an
            // all-false set.
            bool is_move = false;
            bool is_deco = false;
            bool is_turn = false;
            bool is_put = false;
            bool is_del = false;

            //エディットUI非表示
            if (!Singleton<StageEditModeUIManager>.Instance.IsEditMode())
            {
                Singleton<StageEditModeUIManager>.Instance.SetDispCtrlIcon(is_move, is_deco, is_turn, is_put, is_del);
                return;
            }

            //エディットモードごとにアイコン表示切り替え
            switch (editterMode)
            {
                // Only PLAYER and ENEMY show the turn icon, which matches ChangeDirInput. WIND
                // shows put but not delete, and FOOD shows only move and decoration.
                case EDITTER_MODE.BLOCK:  // ブロック
                    is_move = true; is_deco = true;
                    is_put = true; is_del = true;
                    break;
                case EDITTER_MODE.WIND:   // 風
                    is_move = true; is_deco = true;
                    is_put = true;
                    break;
                case EDITTER_MODE.PLAYER: // プレイヤー
                    is_move = true; is_deco = true;
                    is_turn = true;
                    break;
                case EDITTER_MODE.ENEMY: // 敵
                    is_move = true; is_deco = true;
                    is_turn = true;
                    is_put = true; is_del = true;
                    break;
                case EDITTER_MODE.FOOD:  // 料理
                    is_move = true; is_deco = true;
                    break;
                default:
                    break;
            }
            // Visibility goes out first and the picture second. This runs every frame from Update,
            // so the icon picture tracks the current selection.
            Singleton<StageEditModeUIManager>.Instance.SetDispCtrlIcon(is_move, is_deco, is_turn, is_put, is_del);
            SetCtrlIcon();
        }

        /// <summary>
        /// 操作アイコン画像設定
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="kind"></param>
		public void SetCtrlIcon(Sprite sprite, CtrlIconObj.BASE_KIND kind)
        {
            Singleton<StageEditModeUIManager>.Instance.SetCtrlIcon(sprite, kind);
        }

        /// <summary>
        /// 操作アイコン画像設定(Player)
        /// </summary>
        /// <param name="pl"></param>
        public void SetCtrlIcon(PLAYER_CTRL pl)
        {
            Singleton<StageEditModeUIManager>.Instance.SetCtrlIcon(pl);
        }
        /// <summary>
        /// 操作アイコン画像設定(Food)
        /// </summary>
        /// <param name="isBigFood"></param>
        /// <param name="no"></param>
        public void SetCtrlIcon(bool isBigFood, int no)
        {
            Singleton<StageEditModeUIManager>.Instance.SetCtrlIcon(isBigFood, no);
        }

        /// <summary>
        /// 操作アイコン画像設定(Component)
        /// </summary>
        void SetCtrlIcon()
        {
            // Reads the selections stored by the SetEdit...Data methods. For block and wind, the
            // null-conditional chain passes a null sprite on when nothing is selected.
            Sprite sprite = null;
            switch (editterMode)
            {
                case EDITTER_MODE.BLOCK:
                    sprite = editBlockData?.iconData?.sprite;
                    SetCtrlIcon(sprite, CtrlIconObj.BASE_KIND.NORMAL);
                    break;
                case EDITTER_MODE.WIND:
                    sprite = editWindData?.iconData?.sprite;
                    SetCtrlIcon(sprite, CtrlIconObj.BASE_KIND.NORMAL);
                    break;
                case EDITTER_MODE.PLAYER:
                    SetCtrlIcon((PLAYER_CTRL)editPlayer);
                    break;
                case EDITTER_MODE.ENEMY:
                    sprite = editEnemyData?.iconData?.sprite;
                    CtrlIconObj.BASE_KIND base_kind = CtrlIconObj.BASE_KIND.NORMAL;
                    // The enemy's tab decides the icon background: HARD and SKULL tabs get their
                    // own base kind, and every other tab stays NORMAL.
                    if (editEnemyData.iconData.tabKind == EditIconData.TAB_KIND.HARD) { base_kind = CtrlIconObj.BASE_KIND.HARD; }       // ハードモード(黒地)
                    else if (editEnemyData.iconData.tabKind == EditIconData.TAB_KIND.SKULL) { base_kind = CtrlIconObj.BASE_KIND.SKULL; }  // ドクロモード(赤地)
                    SetCtrlIcon(sprite, base_kind);
                    break;
                case EDITTER_MODE.FOOD:
                    // Reward slots 0 to 2 are big food and later slots small, matching
                    // CreateFood's i < 3 test. The icon number is one-based, so slot 2 shows big
                    // food 3 and slot 3 shows small food 4.
                    SetCtrlIcon(editClearFood < 3, editClearFood + 1);
                    break;
                default: break;
            }
        }

        #endregion

        #region EditWorldSize

        /// <summary>
        /// Size of the editable area in cursor cells. SetEditSize sets it, editWindManager.Init
        /// receives it, and it never drops below 23 by 13.
        /// </summary>
        public uint editWidth { get; private set; }

        public uint editHeight { get; private set; }

        private void SetEditSize()
        {
            if (editStageData)
            {
                // Converts the stage's displayed cell count to cursor cells: four columns and two
                // rows come off the edges, then the rest is halved because one cursor cell spans
                // two units. A stage 56 wide gives (56 - 4) / 2 = 26 columns and one 28 high gives
                // (28 - 2) / 2 = 13 rows; smaller results are raised to the 23 by 13 base.
                uint width = ((uint)editStageData.DispNumX - 2 - 2) / 2;
                if (width < EDIT_WIDTH_BASE) { width = EDIT_WIDTH_BASE; }

                uint height = ((uint)editStageData.DispNumY - 2) / 2;
                if (height < EDIT_HEIGHT_BASE) { height = EDIT_HEIGHT_BASE; }

                editWidth = width;
                editHeight = height;
            }
            else
            {
                // Without stage data the base size is used.
                editWidth = EDIT_WIDTH_BASE;
                editHeight = EDIT_HEIGHT_BASE;
            }
        }

        // ハードモードImage
        private bool IsHardModeImage() { if ((editImageData != null) && (editImageData.iconData.tabKind == EditIconData.TAB_KIND.HARD)) { return true; } return false; }

        /// <summary>
        /// Pushes the background's hard flag onto every block model, decoration model and block
        /// record. IsHardModeImage is evaluated again for each element, but it reads the same
        /// editImageData, so all of them get the same value.
        /// </summary>
        private void SetHardModeImage()
        {
            foreach (var block in blockList.Values) { block.SetKind_Hard(IsHardModeImage()); }
            foreach (var block in decoBlockList.Values) { block.SetKind_Hard(IsHardModeImage()); }
            foreach (BlockData data in blockDataList.Values) { data.SetHard(IsHardModeImage()); }
        }

        #endregion

        #region 編集-データ

        /// <summary>
        /// Cap on placed enemies, checked in SetEditData. At the cap, an enemy can still be
        /// replaced at a position that is already occupied.
        /// </summary>
        private const int ENEMY_MAX = 12;
        private const int EDIT_START_X = 2;
        private const int EDIT_START_Y = 2;

        /// <summary>
        /// An edit position is a cursor cell scaled by curSizeW and curSizeH plus this offset, so
        /// cursor (0, 0) is edit cell (2, 2).
        /// </summary>
        private Vector3 editStartPos = new Vector3(EDIT_START_X, EDIT_START_Y);
        /// <summary>
        /// Players, reward markers and enemies sit half a unit inside their cell. Their positions
        /// and enemy keys carry this offset, while block and wind keys are whole units.
        /// </summary>
        private Vector3 editCharaDefPos = new Vector3(0.5f, 0.5f);

        private const uint EDIT_BLOCK_MIN_W = 2;
        private const uint EDIT_BLOCK_MIN_H = 2;

        /// <summary>
        /// Fixed cursor grid: MoveCursor clamps the cursor to 0..22 by 0..12, and
        /// SetStageDataWindDbjs walks the same 23 by 13 grid.
        /// </summary>
        private const int EDIT_WIDTH_BASE = 23;
        private const int EDIT_HEIGHT_BASE = 13;

        /// <summary>
        /// ウィンドウ表示中
        /// </summary>
        private bool isDispWindow = false;

        /// <summary>
        /// Name of the JSON file inside each save slot's StageData folder. Both loaders and
        /// CreateAsset build their paths with it.
        /// </summary>
        public const string StageDataFileName = "bb4f_stagedata.json";

        /// <summary>
        /// Copy of EditStageBase.asset made by LoadEditStageBase. editStageData is then pointed at
        /// it, so after a base load both fields refer to the same object.
        /// </summary>
        private StageData stageDataBase = null;

        /// <summary>
        /// Stage being edited. Each load replaces it, and SetEditStageData hands it to GlobalData.
        /// </summary>
        private StageData editStageData = null;

        [SerializeField]
        EditWindManager editWindManager = null;

        [SerializeField] EditCursorObj editCursorObj = null;

        /// <summary>
        /// Cursor cell on the 23 by 13 grid, not an edit position; editPos and editCharaPos derive
        /// positions from it.
        /// </summary>
        private int curPosX = 0;
        private int curPosY = 0;

        /// <summary>
        /// Units per cursor cell. Every conversion between cursor cells and edit positions scales
        /// by these values, so with 2 one cursor step moves two units.
        /// </summary>
        private float curSizeW = 2;
        private float curSizeH = 2;

        /// <summary>
        /// Scratch record that GetEditBlockData fills before SetEditData and ResetEditData change
        /// it.
        /// </summary>
        private BlockData blockData = default;

        private StringBuilder editStatusStr = new StringBuilder(256);

        /// <summary>
        /// Snapshot of the block being created. CreateBlock(bool, Vector3, BlockData) fills the
        /// editBlockInfo field, and the six-argument overload reads it.
        /// </summary>
        struct EditBlockInfo
        {
            public BLOCK_SIZE size;
            public BLOCK_KIND kind;
            public string fileName;
            public string decoFileName;
            public bool isHard;
        }

        /// <summary>
        /// Shared state. CreateBlock sets it, and ResetEditData, ChangeWindDir and DeleteWind later
        /// read its size, so they use the footprint of whichever block was created last.
        /// </summary>
        private EditBlockInfo editBlockInfo;

        private bool isModeSel = false;

        private MODE editMode = MODE.BLOCK;

        private BLOCK_EDIT_MODE blockEditMode = BLOCK_EDIT_MODE.SIZE;

        /// <summary>
        /// LoadEditImageData sets it from the background image, or to the editor or an area track
        /// when there is none.
        /// </summary>
        BGM_ID bgmID = BGM_ID.NUM;

        #endregion

        #region メニューUI
        [SerializeField]
        RectTransform menuTransform = null;

        [SerializeField]
        Text editTitle = null;

        [SerializeField]
        UnityEngine.UI.Image[] editMenuImg = null;

        [SerializeField]
        GameObject modeSelObj = null;

        [SerializeField]
        GameObject[] editMenuObj = null;

        [SerializeField] UnityEngine.UI.Image[] blockEditMenuImg = null;

        [SerializeField] GameObject[] blockEditCursorObj = null;

        [SerializeField] UnityEngine.UI.Text[] blockEditText = null;
        #endregion

        #region 風用メニューUI
        [SerializeField] UnityEngine.UI.Text windPowerTxt = null;

        [SerializeField] UnityEngine.UI.Text windDirTxt = null;

        [SerializeField] UnityEngine.UI.Text windEditSizeTxt = null;

        private float windPower = 0.0f;

        private int windDir = 0;

        [SerializeField] UnityEngine.UI.Text windAllDirTxt = null;

        /// <summary>
        /// Power given to a record that ChangeWindDir has to create, since such a record otherwise
        /// has no power.
        /// </summary>
        private const float windDefPower = 0.1f;
        private const float windAddPower = 0.1f;

        /// <summary>
        /// Index into windDirDic, used for records that ChangeWindPower has to create.
        /// </summary>
        private int windAllDir = 0;

        /// <summary>
        /// Eight directions clockwise from up, in 45 degree steps. The diagonals are not
        /// normalised, so (1, 1) has a length of about 1.41.
        /// </summary>
        private Dictionary<int, Vector2> windDirDic = new Dictionary<int, Vector2>
        {
            {0,  new Vector2(0.0f, 1.0f)},
            {1,  new Vector2(1.0f, 1.0f)},
            {2,  new Vector2(1.0f, 0.0f)},
            {3,  new Vector2(1.0f,-1.0f)},
            {4,  new Vector2(0.0f,-1.0f)},
            {5,  new Vector2(-1.0f,-1.0f)},
            {6,  new Vector2(-1.0f, 0.0f)},
            {7,  new Vector2(-1.0f, 1.0f)}
        };
        #endregion

        #region 敵用メニューUI
        [SerializeField] UnityEngine.UI.Text enemyKindTxt = null;

        private ENEMY_KIND enemyKind = ENEMY_KIND.STAND;

        [SerializeField] UnityEngine.UI.Text enemyDirTxt = null;

        private bool enemyIsLeft = false;

        [SerializeField] UnityEngine.UI.Text enemyStartWaitTxt = null;

        private float enemyStartWait = 0.0f;
        #endregion

        #region ボス用メニューUI
        [SerializeField] UnityEngine.UI.Text bossKindTxt = null;

        private BOSS_KIND bossKind = BOSS_KIND.NONE;
        #endregion

        #region 時間ランク用メニューUI
        [SerializeField] UnityEngine.UI.Text TimeRankSTxt = null;

        private float excellentTime = 0.0f;

        [SerializeField] UnityEngine.UI.Text TimeRankATxt = null;

        private float goodTime = 0.0f;
        #endregion

        #region ステータスバーUI
        [SerializeField]
        UnityEngine.UI.Image statusBaseImg = null;

        [SerializeField]
        TextMeshProUGUI statusTxt = null;

        [SerializeField]
        UnityEngine.UI.Text CombinedBlockText = null;

        [SerializeField]
        UnityEngine.UI.Text NotCombinedBlockText = null;
        #endregion

        #region

        /// <summary>
        /// プレイヤー操作キャラ
        /// </summary>
        private int editPlayer = (int)PLAYER_CTRL.PL_1;

        /// <summary>
        /// 報酬のバナナ操作キャラ
        /// </summary>
        private int editClearFood = (int)PLAYER_CTRL.PL_1;

        /// <summary>
        /// Cursor情報
        /// </summary>
        private Dictionary<BLOCK_SIZE, CursorSizeData> cusorDataDic = new Dictionary<BLOCK_SIZE, CursorSizeData>
        {
            { BLOCK_SIZE.SIZE1x1, new CursorSizeData(1, 1)  },
            { BLOCK_SIZE.SIZE2x2, new CursorSizeData(2, 2)  },
            { BLOCK_SIZE.SIZE3x3, new CursorSizeData(3, 3)  },
            { BLOCK_SIZE.SIZE4x4, new CursorSizeData(4, 4)  },
            { BLOCK_SIZE.SIZE5x5, new CursorSizeData(5, 5)  },
            { BLOCK_SIZE.SIZE6x6, new CursorSizeData(6, 6)  },
            { BLOCK_SIZE.SIZE7x7, new CursorSizeData(7, 7)  },
            { BLOCK_SIZE.SIZE8x8, new CursorSizeData(8, 8)  },
            { BLOCK_SIZE.SIZE9x9, new CursorSizeData(9, 9)  },

            { BLOCK_SIZE.SIZE2x1, new CursorSizeData(2, 1)  },
            { BLOCK_SIZE.SIZE2x3, new CursorSizeData(2, 3)  },
            { BLOCK_SIZE.SIZE3x1, new CursorSizeData(3, 1)  },
            { BLOCK_SIZE.SIZE3x2, new CursorSizeData(3, 2)  },
            { BLOCK_SIZE.SIZE4x6, new CursorSizeData(4, 6)  },
            { BLOCK_SIZE.SIZE5x6, new CursorSizeData(5, 6)  },
            { BLOCK_SIZE.SIZE6x9, new CursorSizeData(6, 9)  },
            { BLOCK_SIZE.SIZE9x3, new CursorSizeData(9, 3)  },
            { BLOCK_SIZE.SIZE9x6, new CursorSizeData(9, 6)  },
        };
        private GameObject sampleBlockObj;

        [SerializeField]
        Transform[] plPosCursor = null;

        /// <summary>
        /// Rented player models, one slot per PLAYER_CTRL. A null slot makes CreatePlayer rent a
        /// new model.
        /// </summary>
        ModelController[] plModel = null;

        /// <summary>
        /// One facing flag per PLAYER_CTRL, where true means facing left. CreateEditStage copies it
        /// from editStageData.playerIsLeft, and ApplyEditStageData copies it back.
        /// </summary>
        bool[] plDir = null;

        [SerializeField]
        Transform[] foodPosCursor = null;

        /// <summary>
        /// Rented reward models, indexed like foodPosCursor. A null slot makes CreateFood rent a
        /// model.
        /// </summary>
        ModelController[] foodModel = null;

        [SerializeField]
        Transform blockParent = null;

        [SerializeField]
        Transform enemyParent = null;

        [SerializeField]
        GameObject enemyPrefab = null;

        [SerializeField]
        Camera _camera = null;

        [SerializeField]
        UICamera _UIcamera = null;
        [SerializeField]
        UICamera _UIcamera2 = null;

        /// <summary>
        /// Block models keyed by the anchor cell of each displayed block; the covered child cells
        /// of a multi-cell block have no entry.
        /// </summary>
        public Dictionary<Vector3, ModelController> blockList;
        /// <summary>
        /// Decoration models keyed by cell. They are kept apart from blockList so one cell can hold
        /// both a block and a decoration.
        /// </summary>
        public Dictionary<Vector3, ModelController> decoBlockList;

        /// <summary>
        /// One record per edit cell, holding block, child link, decoration and wind data.
        /// ApplyEditStageData and RefreshData copy it into editStageData, so anything not stored
        /// here is not saved.
        /// </summary>
        public Dictionary<Vector3, BlockData> blockDataList;
        /// <summary>
        /// The three enemy dictionaries share their keys: the character position, which carries the
        /// half-unit offset.
        /// </summary>
        private Dictionary<Vector3, ModelController> enemyModelList;

        private Dictionary<Vector3, EnemyInfo> enemyDataList;

        private Dictionary<Vector3, EditEnemyHUD> enemyHUDList;
        /// <summary>
        /// Loaded in Init. When the prefab is missing, CreateEnemyHUD returns null.
        /// </summary>
        private EditEnemyHUD editEnemyHUDPrefab = null;

        /// <summary>
        /// 敵HUD表示Transform
        /// </summary>
        [SerializeField] Transform enemyHudTrans = null;

        private bool repCreate;
        private bool repDelete;

        [SerializeField]
        UnityEngine.UI.Text stageIDTxt = null;

        const string dirName = "BBEditStageData";
        const string fileName = "EditStageData";

        /// <summary>
        /// Last path read or written; the loaders and CreateAsset overwrite it each time.
        /// </summary>
        string filePath;

        /// <summary>
        /// Set once the async resource load finishes and the first stage is built. Until then
        /// Update only hides the cursor and the wind background.
        /// </summary>
        bool isLoaded = false;
        #endregion

        #region プレイヤー向き
        /// <summary>
        /// Raised by CreateEditStage and consumed by Update, which applies player facing on its
        /// next pass.
        /// </summary>
        private bool isSetFace;
        #endregion

        /// <summary>
        /// Background image whose stage data supplies the border blocks and decorations.
        /// InitEditData clears it so that LoadEditImageData does not try to remove blocks that
        /// ReturnAll has already returned.
        /// </summary>
        public EditImageData editImageData { get; private set; }

        public int editImageDataID { get; private set; }

        /// <summary>
        /// 編集-背景データ
        /// </summary>
        /// <param name="data"></param>
        public void SetEditImageData(EditImageData data)
        {
            // Selecting the current image again does nothing, so its blocks are not torn down and
            // rebuilt.
            if (editImageData == data) { return; }

            LoadEditImageData(data);
        }

        /// <summary>
        /// 編集-選択中の背景ID取得
        /// </summary>
        /// <returns></returns>
        public int GetEditImageDataID()
        {
            // -1 means no selection, here and in the other Get...DataID methods.
            return editImageData ? editImageData.iconData.id : -1;
        }

        public StageData GetEditImageDataStage()
        {
            return editImageData ? editImageData.stageData : null;
        }

        public EditBlockData editBlockData { get; private set; }

        /// <summary>
        /// 編集-ブロックデータ
        /// </summary>
        /// <param name="data"></param>
        public void SetEditBlockData(EditBlockData data)
        {
            editBlockData = data;
        }

        /// <summary>
        /// 編集-選択中のブロックID取得
        /// </summary>
        /// <returns></returns>
        public int GetEditBlockDataID()
        {
            return editBlockData ? editBlockData.iconData.id : -1;
        }

        /// <summary>
        /// 編集-エネミーデータ
        /// </summary>
        public EditEnemyData editEnemyData { get; private set; }

        public void SetEditEnemyData(EditEnemyData data)
        {
            editEnemyData = data;
        }

        /// <summary>
        /// 編集-選択中のエネミーID取得
        /// </summary>
        /// <returns></returns>
        public int GetEditEnemyDataID()
        {
            return editEnemyData ? editEnemyData.iconData.id : -1;
        }

        public EditWindData editWindData { get; private set; }

        /// <summary>
        /// 編集-Windデータ
        /// </summary>
        /// <param name="data"></param>
        public void SetEditWindData(EditWindData data)
        {
            editWindData = data;
        }

        /// <summary>
        /// 編集-選択中のWindID取得
        /// </summary>
        /// <returns></returns>
        public int GetEditWindDataID()
        {
            return editWindData ? editWindData.iconData.id : -1;
        }

        #region カーソル
        /// <summary>
        /// Cursor cell as a vector. The setter casts to int, so a position between cells is
        /// truncated toward zero onto a whole cell.
        /// </summary>
        private Vector3 cursorPos
        {
            get { return new Vector3(curPosX, curPosY); }

            set
            {
                curPosX = (int)value.x;
                curPosY = (int)value.y;
            }
        }

        /// <summary>
        /// Inverse of editPos: edit position (8, 10) gives cursor (3, 4) with a cell size of 2.
        /// </summary>
        private Vector3 GetCursorPos(Vector3 _editPos)
        {
            Vector3 pos = new Vector3();

            pos.x = (_editPos.x - editStartPos.x) / curSizeW;
            pos.y = (_editPos.y - editStartPos.y) / curSizeH;

            return pos;
        }

        private Vector3 editPos
        {
            // Cursor (3, 4) maps to (3 * 2, 4 * 2) + (2, 2) = (8, 10).
            get { return new Vector3(curPosX * curSizeW, curPosY * curSizeH) + editStartPos; }
        }

        private Vector3 editCharaPos
        {
            // Same cell, offset by half a unit: cursor (3, 4) gives (8.5, 10.5). This is the enemy
            // key and the position written to the player and reward markers.
            get { return new Vector3(curPosX * curSizeW, curPosY * curSizeH) + editStartPos + editCharaDefPos; }
        }

        /// <summary>
        /// Converts a cursor column to an integer edit column, so 3 becomes 8. The block and wind
        /// paths of SetEditData, and SetStageDataWindDbjs, look up records with it.
        /// </summary>
        private int getEditPosX(uint x)
        {
            return (int)(x * curSizeW + editStartPos.x);
        }

        private int getEditPosY(uint y)
        {
            return (int)(y * curSizeH + editStartPos.y);
        }

        /// <summary>
        /// Inverse of editCharaPos: (8.5, 10.5) gives (3, 4). A marker off the grid gives a
        /// fraction, which the cursorPos setter then truncates.
        /// </summary>
        private Vector3 GetCursorCharaPos(Vector3 _editCharaPos)
        {
            Vector3 pos = new Vector3();

            pos.x = (_editCharaPos.x - editStartPos.x - editCharaDefPos.x) / curSizeW;
            pos.y = (_editCharaPos.y - editStartPos.y - editCharaDefPos.y) / curSizeH;

            return pos;
        }

        /// <summary>
        /// Scales the cursor cell back up without the start and half-unit offsets, so (8.5, 10.5)
        /// becomes (6, 8, 0) for the HUD.
        /// </summary>
        private Vector3 GetHUDPosCharaPos(Vector3 _editCharaPos)
        {
            Vector3 cursorPos = GetCursorCharaPos(_editCharaPos);
            return new Vector3(cursorPos.x * curSizeW, cursorPos.y * curSizeH, 0);
        }
        #endregion


        /// <summary>
        /// Allocates the dictionaries and model slots, shows the menu frame, starts the editor BGM
        /// and loads "share_stage" asynchronously. The stage itself is built only when that load
        /// emits.
        /// </summary>
        public void Init()
        {
            // Returns rented models left over from earlier use before any new ones are rented.
            ModelManager.Instance.CleanUp();

            SetEntryBackground(false);

            // Placeholder so that editStageData is not null before the first load; the loaders
            // replace it.
            editStageData = ScriptableObject.CreateInstance<StageData>();

            // Every list and model slot that InitEditData clears is created here, before the first
            // load. There is one player slot per PLAYER_CTRL and one food slot per reward marker.
            blockList = new Dictionary<Vector3, ModelController>();
            decoBlockList = new Dictionary<Vector3, ModelController>();

            blockDataList = new Dictionary<Vector3, BlockData>();

            enemyModelList = new Dictionary<Vector3, ModelController>();
            enemyDataList = new Dictionary<Vector3, EnemyInfo>();
            enemyHUDList = new Dictionary<Vector3, EditEnemyHUD>();

            // Sized from the enum and from the scene markers. CreateEditStage and the edit methods
            // index these arrays by player and slot number.
            plModel = new ModelController[(int)PLAYER_CTRL.NUM];
            plDir = new bool[(int)PLAYER_CTRL.NUM];
            foodModel = new ModelController[foodPosCursor.Length];

            //Button「Edit」or「Workshop」
            menuFrameObj?.SetActive(true);
            editFrameObj?.SetActive(false);

            // Loaded synchronously from a bundle; a missing prefab leaves the field null.
            editEnemyHUDPrefab = ResourceManager.Instance.FindAsset<GameObject>("share_stage_editor", "prefabs/EditEnemyHUD.prefab", false)?.GetComponent<EditEnemyHUD>();

            // StageEditorBGM再生
            AudioManager.Instance.PlayBGM(BGM_ID.STAGE_EDITOR, false);

            // リソースを非同期に読み込み
            ResourceManager.Instance.LoadAssetsAsync("share_stage").Catch(
                (System.Exception ex) =>
                {
                    // A failed load becomes an empty sequence, so the subscriber below never runs,
                    // isLoaded stays false and the editor stays hidden.
                    return Observable.Empty<int>();
                }
            ).Subscribe(
                x =>
                {
                    // The stage held by GlobalData wins. Only when it is null is the startID slot
                    // loaded, and a slot without a file still yields the base stage.
                    if (!LoadEditStageData(GlobalData.Instance.GetEditStage()))
                    {
                        LoadEditStageData(startID);
                    }

                    // Manual and unlock windows run after the stage exists. isDispWindow, set
                    // inside that coroutine, keeps Update from editing while the windows are open.
                    StartCoroutine(DispOpenContentsWindow());

                    isLoaded = true;
                }
            ).AddTo(gameObject);
        }

        /// <summary>
        /// Rebuilds the wind overlay from stored records. For each cell of the 23 by 13 cursor grid
        /// it reads the record at the matching edit cell, so cursor (3, 4) reads (8, 10), and hands
        /// the matching wind entry to editWindManager. It needs editWindManager.Init to have run,
        /// as CreateEditStage does just before.
        /// </summary>
        private void SetStageDataWindDbjs()
        {
            if (editStageData)
            {
                BlockData blockData = new BlockData(false);
                for (uint editX = 0; editX < EDIT_WIDTH_BASE; ++editX)
                {
                    for (uint editY = 0; editY < EDIT_HEIGHT_BASE; ++editY)
                    {
                        // One scratch record is reused for every cell; GetBlockData overwrites it
                        // through ref.
                        editStageData.GetBlockData(ref blockData, getEditPosX(editX), getEditPosY(editY));
                        EditWindData windData = Singleton<StageEditModeUIManager>.Instance.GetWindData(GetWindDir(blockData), GetWindPower(blockData));
                        editWindManager.SetEditWindObjData(windData, editX, editY);
                    }
                }
            }
        }

        /// <summary>
        /// Shown only while the save flag is unset. It waits until the manual page hides, then sets
        /// the flag so later visits skip it.
        /// </summary>
        IEnumerator DispManual()
        {
            if (!GlobalData.Instance.saveData.param.isDispEditManual)
            {
                AudioManager.Instance.PlaySE(UI_SE.DECIDE);
                Singleton<StageEditModeUIManager>.Instance.SetPageEnd(true);
                Singleton<StageEditModeUIManager>.Instance.Open(StageEditModeUIManager.UI_KIND.MANUAL);
                while (!Singleton<StageEditModeUIManager>.Instance.IsHide(StageEditModeUIManager.UI_KIND.MANUAL))
                {
                    yield return null;
                }
                Singleton<StageEditModeUIManager>.Instance.SetPageEnd(false);
                // Only the in-memory save parameter is changed here.
                GlobalData.Instance.saveData.param.isDispEditManual = true;
            }
        }

        /// <summary>
        /// Runs after the first load from Init. It shows the manual, hides the editor UI and
        /// disables editor keys, then walks the icon kinds from IMAGE up to NUM, opening each
        /// unlock window in turn and waiting for it to close before asking for the next.
        /// </summary>
        IEnumerator DispOpenContentsWindow()
        {
            // Manual
            yield return DispManual();

            Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.HIDE);

            isDispWindow = true;

            // editterキーを無効
            InputManager.Instance.SetIsButtonSettingMenu(false, true);

            yield return null;

            // Image～Firework Motif までオープン
            for (EditIconData.ICON_KIND kind = EditIconData.ICON_KIND.IMAGE; kind < EditIconData.ICON_KIND.NUM; ++kind)
            {
                // OpenEditContent returning false skips the wait, and the loop moves straight on
                // to the next kind.
                if (Singleton<SystemUIManager>.Instance.OpenEditContent(kind))
                {
                    while (!Singleton<SystemUIManager>.Instance.IsHideAchievementWindow())
                    {
                        yield return null;
                    }
                }
            }

            yield return null;

            isDispWindow = false;

            // The UI mode and keys are restored only after every window has closed. Update resumes
            // editing on its next pass because isDispWindow has just been cleared.
            Singleton<StageEditModeUIManager>.Instance.SetMode(StageEditModeUIManager.UI_MODE.MENU);
            // editterキー有効
            InputManager.Instance.SetIsButtonSettingMenu(true, true);
        }


        /// <summary>
        /// Per-frame driver. It hides the cursor until loading finishes, idles while windows are
        /// open, applies deferred player facing, refreshes the control icons and swaps between the
        /// menu and edit frames. It then handles put, erase, turn, tab and move input, in that
        /// order.
        /// </summary>
        private void Update()
        {
			if (!isLoaded)
			{
				editCursorObj?.gameObject.SetActive(false);
				editWindManager.SetBackGround(false);
				return;
            }

			// While the unlock windows are shown, nothing below runs, not even the frame swap.
			if(isDispWindow){return;}

            if(isSetFace)
            {
                SetPlayerFace();
                isSetFace = false;
            }

            SetDispCtrlIcon();

			// Outside edit mode the cursor and wind background are hidden and the menu frame is
			// shown every frame; no input is read.
			if (!Singleton<StageEditModeUIManager>.Instance.IsEditMode())
            {
                editCursorObj?.gameObject.SetActive(false);
                editWindManager.SetBackGround(false);
                //Button「Edit」or「Workshop」
                menuFrameObj?.SetActive(true);
                editFrameObj?.SetActive(false);

                return;
            }

			//Button「EDIT」or「Workshop」
			editCursorObj?.gameObject.SetActive(true);
            // The wind grid background is shown only in WIND mode.
            editWindManager.SetBackGround(editterMode == EDITTER_MODE.WIND);
            menuFrameObj?.SetActive(false);
            editFrameObj?.SetActive(true);

			// Put takes priority over erase in the same frame. Both use repeat input, so holding
			// the button keeps placing or erasing as the cursor moves.
			if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
			{
				SetEditData();
            }
            else if(InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                ResetEditData();
            }           
            // Turn and tab input run before movement. In PLAYER and FOOD modes, the same L1 or R1
            // press reaches ChangeDataInput before EditPlayerPos or EditClearFoodPos reads it to
            // switch slots.
            ChangeDirInput();
            ChangeDataInput();
            MoveInput();
        }

        /// <summary>
        /// 編集ファイルが存在するか調べる
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsEditStageData(int id)
        {
            // A negative id has no slot.
            if (id < 0) { return false; }

            EditSaveData data = Singleton<StageEditModeUIManager>.Instance.GetEditSaveData(id);
            // A slot object can exist while empty; only a filled slot counts as saved data.
            if (data && !data.isEmpty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the header and requests the screenshot, then writes the stage file through
        /// SaveStageData. It then reloads the slot with data.Init and refreshes both the save and
        /// load icons. Negative ids and missing slots do nothing.
        /// </summary>
        public void SaveEditStageData(int id)
        {
            if (id < 0) { return; }

            EditSaveData data = Singleton<StageEditModeUIManager>.Instance.GetEditSaveData(id);
            if (data)
            {
                // Default name and comment built from the id; slot 7 is named "EditStage0007".
                data.name = "EditStage" + id.ToString("0000");
                data.comment = "こめんと：" + id;

                data.SaveHeader(id);
                screenShotObj.CaptureScreenShot(id);

                SaveStageData(id);

                data.Init(id);
                // セーブデータアイコン更新
                Singleton<StageEditModeUIManager>.Instance.RefreshSaveDataIcon(id);

                // ロードデータアイコン更新
                Singleton<StageEditModeUIManager>.Instance.RefreshLoadDataIcon(id);
            }
        }
        /// <summary>
        /// Uses the fixed id 9999 for both the screenshot and the stage file, so CreateAsset writes
        /// under GetDirName(9999).
        /// </summary>
        public void SaveWorkshopStageData()
        {
            screenShotObj.CaptureScreenShot(9999);
            SaveStageData(9999);
        }

        /// <summary>
        /// Copies the edit dictionaries into editStageData and hands it to GlobalData.
        /// CreateEditStage ends with this call, so every load also publishes the stage.
        /// </summary>
        public void SetEditStageData()
        {
            ApplyEditStageData();

            GlobalData.Instance.SetEditStage(editStageData);
        }

        #region del

        /// <summary>
        /// Returns every rented model and empties the player and food slots. Unlike InitEditData,
        /// it leaves the dictionaries and HUDs in place.
        /// </summary>
        private void ReturnModelAll()
        {
            ModelManager.Instance.ReturnAll();

            for (int i = 0; i < foodModel.Length; i++)
            {
                foodModel[i] = null;
            }

            for (int i = 0; i < plModel.Length; i++)
            {
                plModel[i] = null;
            }
        }
        #endregion

        #region ロード

        /// <summary>
        /// Replaces editStageData with a fresh copy of the base asset. If the asset is not found,
        /// stageDataBase keeps its previous value and editStageData points at that.
        /// </summary>
        private void LoadEditStageBase()
        {
            StageData src = ResourceManager.Instance.FindAsset<StageData>("share_stage_editor", "Data/EditStageBase.asset", false);
            if(src) { stageDataBase = UnityEngine.Object.Instantiate(src); }

            editStageData = stageDataBase;

            // エディタ初期画像設定
            EditImageData initImageData = Singleton<StageEditModeUIManager>.Instance.GetEditImageData(0);
            // Marks image 0 as obtained so the default background can be selected.
            GlobalData.Instance.SetEditContentStatus(EditIconData.ICON_KIND.IMAGE, 0, CONTENT_STATUS.GET);
            // InitEditData has cleared editImageData, so unless image 0 is missing this goes
            // through LoadEditImageData and builds image 0's blocks. CreateEditStage later swaps
            // in the stage's own image.
            SetEditImageData(initImageData);

            editStageData.imageDataID = 0;
        }

        /// <summary>
        /// Uses the given StageData object directly as the edited stage. A null argument returns
        /// false and leaves everything as it was, which lets Init fall back to the slot loader.
        /// </summary>
        private bool LoadEditStageData(StageData data)
        {
            if (data)
            {
                editStageData = data;
                // The old models are returned before the table is rebuilt and new models are
                // created.
                InitEditData();
                editStageData.RefreshDataTbl();
                CreateEditStage();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 編集データ読込(EditStageBase.assetベースモデルから作成)
        /// </summary>
        /// <param name="id"></param>
        public void LoadEditStageData(int id)
        {
            // Clears the edit state and resets the current stage object, then replaces it with a
            // copy of the base asset before any file is read. FromJsonOverwrite changes only the
            // fields present in the JSON, so fields missing from the file keep their base values.
            InitEditData();

            editStageData.Init();
            LoadEditStageBase();

            // A negative id keeps the base stage.
            if (0 <= id)
            {
                filePath = string.Format("{0}/{1}/{2}", Application.persistentDataPath, GetDirName(id), StageDataFileName);
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    // An empty file is skipped, leaving the base stage.
                    if (json != "")
                    {
                        JsonUtility.FromJsonOverwrite(json, editStageData);
                    }
                }
            }

            editStageData.RefreshDataTbl();
            CreateEditStage();
        }

        /// <summary>
        /// 編集データ読込(公表ステージ)
        /// </summary>
        /// <param name="path"></param>
        public void LoadEditStageData(string path)
        {
            // Same sequence as the slot loader, but the folder is given directly and there is no
            // negative-id case.
            InitEditData();

            editStageData.Init();
            LoadEditStageBase();

            filePath = string.Format("{0}/{1}", path, StageDataFileName);
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                if (json != "")
                {
                    JsonUtility.FromJsonOverwrite(json, editStageData);
                }
            }

            editStageData.RefreshDataTbl();
            CreateEditStage();
        }

        /// <summary>
        /// Builds the edit state from editStageData. It sanitises each cell, registers block, wind
        /// and decoration entries, places players, enemies and rewards, and reads the boss and time
        /// ranks. It then fits the camera, sizes the wind grid, loads the background image and
        /// publishes the stage. InitCamera runs after the cells because it sizes the view from
        /// blockDataList.
        /// </summary>
        void CreateEditStage()
        {
            int numX = editStageData.GetXNum();
            int numY = editStageData.GetYNum();

            BlockData blockData = new BlockData(false);

            for (int x = 0; x < numX; x++)
            {
                for (int y = 0; y < numY; y++)
                {
                    editStageData.GetBlockData(ref blockData, x, y);

                    // The top-right corner cell, where x is numX - 1 and y is numY - 1, is written
                    // back unchanged.
                    if (y >= numY - 1 && x >= numX - 1)
                    {
                        editStageData.SetBlockData(blockData, x, y);
                    }
                    else if (2 <= x && x < numX - 1 && 1 <= y)
                    {
                        // Editable cells are columns 2 to numX - 2 from row 1 up; with numX 50
                        // that is x 2..48. A contact cell that is neither displayed nor a child
                        // loses its contact flag. Displayed or contact cells get their block built
                        // with isInit true, so nothing is deleted first.
                        if (blockData.IsContact() && !blockData.IsDisp() && !blockData.IsChild())
                        {
                            blockData.isContact = false;
                            editStageData.SetBlockData(blockData, x, y);
                        }
                        else if (blockData.IsContact() || blockData.IsDisp())
                        {
                            CreateBlock(true, new Vector3(x, y), blockData);
                        }


                        if (0 < blockData.GetWindPower())
                        {
                            // isBase is false, so the size argument is not used and only this
                            // cell's wind is registered.
                            CreateWind(new Vector3(x, y), editBlockInfo.size, blockData, false);
                        }

                        if (blockData.IsDecoModel())
                        {
                            CreateDeco(new Vector3(x, y), blockData);
                        }

                        // Every editable cell ends up with a record, even an empty one.
                        if (!blockDataList.ContainsKey(new Vector3(x, y)))
                        {
                            blockDataList.Add(new Vector3(x, y), blockData);
                        }
                        else
                        {
                            blockDataList[new Vector3(x, y)] = blockData;
                        }
                    }
                    else
                    {
                        // Cells outside the editable range are wiped in the stage data and get no
                        // record.
                        blockData.ResetBlock();
                        editStageData.SetBlockData(blockData, x, y);
                    }
                }
            }

            // The marker positions are set first because the CreatePlayer loop below reads them.
            for (int i = 0; i < plPosCursor.Length; i++)
            {
                plPosCursor[i].localPosition = editStageData.GetPlayerStartPos((PLAYER_CTRL)i);
            }

            for (int i = 0; i < plModel.Length; i++)
            {
                CreatePlayer(plPosCursor[i].localPosition, (PLAYER_CTRL)i, editStageData.playerIsLeft[i]);
            }

            // Update applies the facing through SetPlayerFace; plDir is filled just below, before
            // Update next runs.
            isSetFace = true;

            for (int i = 0; i < plDir.Length; i++)
            {
                plDir[i] = editStageData.playerIsLeft[i];
            }

            // Each enemy is placed at its saved start position, which also becomes its dictionary
            // key.
            foreach (EnemyInfo info in editStageData.enemyList)
            {
                CreateEnemy(info.startPos, info.enemyKind, info.isLeft, info.startWait, info.angryLv);
            }

            // Slots 0 to 2 get big food and the rest small food.
            for (int i = 0; i < foodPosCursor.Length; i++)
            {
                CreateFood(editStageData.GetClearFoodPos(i), i, i < 3);
            }

            bossKind = editStageData.bossKind;

            // A non-positive time is kept as 0 here; ApplyEditStageData turns 0 into the 30 and 60
            // second defaults when writing back.
            excellentTime = editStageData.clearRankTimeS <= 0 ? 0.0f : editStageData.clearRankTimeS;
            goodTime = editStageData.clearRankTimeA <= 0 ? 0.0f : editStageData.clearRankTimeA;

            InitCamera(ref _camera);

            // The wind grid is sized from the stage before SetStageDataWindDbjs fills it.
            SetEditSize();
            editWindManager.Init(editWidth, editHeight);
            SetStageDataWindDbjs();
            // Loading the stage's own background first removes the blocks of the image that
            // LoadEditStageBase set, then builds the new image's blocks; SetEditStageData then
            // publishes the result.
            LoadEditImageData(Singleton<StageEditModeUIManager>.Instance.GetEditImageData(editStageData.imageDataID));

            SetEditStageData();
        }

        /// <summary>
        /// Swaps the background image. It removes the old image's border blocks and decorations
        /// from the edit dictionaries, builds the new image's blocks and decorations through the
        /// same CreateBlock and CreateDeco paths, then reapplies the hard flag.
        /// </summary>
        void LoadEditImageData(EditImageData imageData)
        {
            // A null image keeps the current background and its blocks; only the editor BGM is
            // restarted.
            if (imageData == null)
            {
                bgmID = BGM_ID.STAGE_EDITOR;
                AudioManager.Instance.PlayBGM(bgmID, true);
                return;
            }

            if (editImageData)
            {
                StageData debris = editImageData.stageData;

                int removeX = debris.GetXNum();
                int removeY = debris.GetYNum();

                BlockData removeData = new BlockData(false);

                for (int x = 0; x < removeX; x++)
                {
                    for (int y = 0; y < removeY; y++)
                    {
                        debris.GetBlockData(ref removeData, x, y);

                        // On the old image's border (the two left columns, the two right columns
                        // and row 0), both decoration and block are cleared. An interior cell
                        // loses whichever of the two it held.
                        if (x < 2 || removeX - 2 <= x || y < 1)
                        {
                            DeleteDeco(new Vector3(x, y));
                            DeleteBlock(new Vector3(x, y), removeData.blockSize, removeData.IsChild());
                        }
                        else if (!removeData.IsChild())
                        {
                            if (removeData.IsDecoFile())
                            {
                                DeleteDeco(new Vector3(x, y));
                            }
                            else if (removeData.IsContact() || removeData.IsDisp())
                            {
                                DeleteBlock(new Vector3(x, y), removeData.blockSize, removeData.IsChild());
                            }
                        }
                    }
                }
            }

            // ApplyEditStageData saves editImageDataID as the stage's image.
            editImageData = imageData;
            editImageDataID = imageData.iconData.id;

            // The branch below runs when the assigned object tests true; otherwise an area track
            // is played.
            if (editImageData)
            {
                bgmID = editImageData.bgmID;
                AudioManager.Instance.PlayBGM(BGM_ID.STAGE_EDITOR, false);

                StageData data = editImageData.stageData;

                int numX = data.GetXNum();
                int numY = data.GetYNum();

                BlockData blockData = new BlockData(false);

                for (int x = 0; x < numX; x++)
                {
                    for (int y = 0; y < numY; y++)
                    {
                        data.GetBlockData(ref blockData, x, y);

                        // A decoration cell gets only a decoration model.
                        if (blockData.IsDecoFile())
                        {
                            CreateDeco(new Vector3(x, y), blockData);
                        }
                        else if (!blockData.IsChild())
                        {
                            if (blockData.IsContact() || blockData.IsDisp())
                            {
                                // Blocks in the two left and two right columns above row 0 become
                                // non-contact scenery, and their model name is copied into the
                                // decoration name. Row 0 and the interior keep contact.
                                if (0 < y)
                                {
                                    if (x <= 1 || x >= numX - 2)
                                    {
                                        blockData.isContact = false;
                                        if (!blockData.IsChild())
                                        {
                                            blockData.decoModelFileName = blockData.modelFileName;
                                        }
                                    }
                                }


                                // Built with isInit true, so existing edit blocks are not deleted
                                // first.
                                CreateBlock(true, new Vector3(x, y), blockData);
                            }
                        }
                    }
                }
            }
            else
            {
                bgmID = BGM_ID.AREA1_NO_INTRO;
                AudioManager.Instance.PlayBGM(bgmID, true);
            }
            // Runs last so that the models created above also get the hard flag.
            SetHardModeImage();
        }
        #endregion


        /// <summary>
        /// 編集-風向きを取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        DIR GetWindDir(BlockData data)
        {
            // Only the four unit axis vectors map to a direction; a diagonal such as (1, 1) from
            // windDirDic gives DIR.NONE.
            if (data.GetWindVector() == Vector2.up)
            {
                return DIR.UP;
            }
            else if (data.GetWindVector() == Vector2.right)
            {
                return DIR.RIGHT;
            }
            else if (data.GetWindVector() == Vector2.down)
            {
                return DIR.DOWN;
            }
            else if (data.GetWindVector() == Vector2.left)
            {
                return DIR.LEFT;
            }
            return DIR.NONE;
        }

        /// <summary>
        /// 編集-風の強さを取得する
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        EditWindData.WindPower GetWindPower(BlockData data)
        {
            // Converts the stored float power into the wind data's power step.
            return EditWindData.GetWindPower(data.GetWindPower());
        }

        #region 保存

        /// <summary>
        /// プレビュー用データ準備
        /// </summary>
        private void ApplyEditStageData()
        {
            // With no records, nothing at all is written, including the player, enemy, reward,
            // boss and time data below.
            if (blockDataList.Keys.Count <= 0) return;

            foreach (KeyValuePair<Vector3, BlockData> data in blockDataList)
            {
                editStageData.SetBlockData(data.Value, (int)data.Key.x, (int)data.Key.y);
            }

            // Player and reward data come from the scene markers. The enemy list is rebuilt from
            // scratch, so deleted enemies disappear from the stage.
            for (int i = 0; i < plPosCursor.Length; i++)
            {
                editStageData.SetPlayerStartPos((PLAYER_CTRL)i, plPosCursor[i].localPosition);
            }

            for (int i = 0; i < plDir.Length; i++)
            {
                editStageData.playerIsLeft[i] = plDir[i];
            }

            editStageData.enemyList.Clear();
            foreach (KeyValuePair<Vector3, EnemyInfo> data in enemyDataList)
            {
                editStageData.enemyList.Add(data.Value);
            }

            for (int i = 0; i < foodPosCursor.Length; i++)
            {
                editStageData.SetClearFoodPos(i, foodPosCursor[i].localPosition);
            }

            editStageData.bossKind = bossKind;
            // An unset time becomes 30 seconds for the S rank and 60 for the A rank.
            editStageData.clearRankTimeS = excellentTime <= 0 ? 30.0f : excellentTime;
            editStageData.clearRankTimeA = goodTime <= 0 ? 60.0f : goodTime;

            // BGM対応
            editStageData.imageDataID = editImageDataID;
            // Hard mode and BGM are taken from the image entry looked up by id.
            EditImageData imageData = Singleton<StageEditModeUIManager>.Instance.GetEditImageData(editStageData.imageDataID);
            editStageData.isHard = imageData.IsHard();
            editStageData.bgmID = imageData.bgmID;

            // The block records go into the stage table last, after the other fields.
            RefreshData();
        }

        /// <summary>
        /// Preview&保存用
        /// </summary>
        /// <param name="id"></param>
        private void SaveStageData(int id)
        {
            // Applies the edit first so the file reflects the current state.
            ApplyEditStageData();
            CreateAsset(id);
        }

        /// <summary>
        /// Stage files live in a "StageData" folder under the slot's base directory.
        /// </summary>
        public static string GetDirName(int id)
        {
            return EditSaveData.GetBaseDirName(id) + "/StageData";
        }

        /// <summary>
        /// 編集ファイル書き出し
        /// </summary>
        private void CreateAsset(int id)
        {
            // Negative ids are never written.
            if (id < 0) { return; }

            // The id is stamped into the data before it is serialised.
            editStageData.SetStageID(id);
            string json = JsonUtility.ToJson(editStageData);
            filePath = string.Format("{0}/{1}/{2}", Application.persistentDataPath, GetDirName(id), StageDataFileName);
            // Creates the slot folder on the first save; an existing file is overwritten.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }
            File.WriteAllText(filePath, json, System.Text.Encoding.UTF8);
        }
        #endregion

        /// <summary>
        /// PLAYER and FOOD move their marker instead of the bare cursor, and both helpers call
        /// MoveCursor themselves. The status text is refreshed afterwards.
        /// </summary>
        void MoveInput()
        {
            switch (editterMode)
            {
                case EDITTER_MODE.PLAYER: EditPlayerPos(); break;//プレイヤーの位置の編集
                case EDITTER_MODE.FOOD: EditClearFoodPos(); break;//報酬の位置の編集
                default: MoveCursor(); break;//カーソル移動
            }
            DispEditStatus();
        }

        /// <summary>
        /// カーソル移動
        /// </summary>
        void MoveCursor()
        {
            // Only pad 1 moves the cursor. Up increases y and down decreases it, and each axis is
            // clamped to the 23 by 13 grid.
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                curPosX++;
                if (curPosX >= EDIT_WIDTH_BASE)
                {
                    curPosX = EDIT_WIDTH_BASE - 1;
                }
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                curPosX--;
                if (curPosX < 0)
                {
                    curPosX = 0;
                }
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                curPosY += 1;
                if (curPosY >= EDIT_HEIGHT_BASE)
                {
                    curPosY = EDIT_HEIGHT_BASE - 1;
                }
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                curPosY -= 1;
                if (curPosY < 0)
                {
                    curPosY = 0;
                }
            }
            // The cursor object is placed at the cursor cell times the cell size, without the
            // editStartPos offset that editPos adds.
            editCursorObj?.SetPos(curPosX * curSizeW, curPosY * curSizeH);

        }

        /// <summary>
        /// プレイヤ・敵の向き変更
        /// </summary>
        void ChangeDirInput()
        {
            // X toggles facing. In ENEMY mode the sound plays even when no enemy is at the cursor,
            // though nothing else changes then.
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.X, InputManager.PadID.PAD_1))
            {
                switch (editterMode)
                {
                    case EDITTER_MODE.PLAYER:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE_SHORTCUT);
                        // Flips only the selected player.
                        plDir[editPlayer] = plDir[editPlayer] ? false : true;
                        if (plModel[editPlayer]) { plModel[editPlayer].SetMotionState_Face(plDir[editPlayer] ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, true); }
                        Singleton<StageEditModeUIManager>.Instance.SetCtrlIconTurnPlay();
                        break;
                    case EDITTER_MODE.ENEMY:
                        AudioManager.Instance.PlaySE(UI_SE.DECIDE_SHORTCUT);
                        // The enemy is looked up by editCharaPos. Its record is read, changed and
                        // written back, then the model and HUD are updated to match.
                        if (enemyDataList.ContainsKey(editCharaPos))
                        {
                            var info = enemyDataList[editCharaPos];
                            info.isLeft = info.isLeft ? false : true;
                            enemyDataList[editCharaPos] = info;
                            if (enemyModelList.ContainsKey(editCharaPos)) { enemyModelList[editCharaPos]?.SetMotionState_Face(info.isLeft ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, false); }
                            if (enemyHUDList.ContainsKey(editCharaPos))
                            {
                                var hud = enemyHUDList[editCharaPos];
                                hud.SetDir(info.isLeft);
                                enemyHUDList[editCharaPos] = hud;
                            }
                            Singleton<StageEditModeUIManager>.Instance.SetCtrlIconTurnPlay();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// エディットタブ変更
        /// </summary>
        void ChangeDataInput()
        {
			// L1 pages back and R1 pages forward. PLAYER and FOOD have no page change here, so for
			// them only the sound and icon animation play.
			if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				SubSelectData();
                Singleton<StageEditModeUIManager>.Instance.SetCtrlIconCursorPlay(true);
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
			{
				AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
				AddSelectData();
                Singleton<StageEditModeUIManager>.Instance.SetCtrlIconCursorPlay(false);
            }           
        }

        /// <summary>
        /// 編集-現在のタブページ+1
        /// </summary>
        void AddSelectData()
        {
            // Forwards to the UI manager's tab for the current mode; MENU and FOOD match no case.
            switch (editterMode)
            {               
                case EDITTER_MODE.BLOCK:
                    Singleton<StageEditModeUIManager>.Instance.AddSelData(StageEditModeUIManager.UI_KIND.BLOCK);
                    break;
                case EDITTER_MODE.WIND:
                    Singleton<StageEditModeUIManager>.Instance.AddSelData(StageEditModeUIManager.UI_KIND.WIND);
                    break;
                case EDITTER_MODE.PLAYER:
                    break;

                case EDITTER_MODE.ENEMY:
                    Singleton<StageEditModeUIManager>.Instance.AddSelData(StageEditModeUIManager.UI_KIND.ENEMY);
                    break;               
            }
        }

        /// <summary>
        /// 編集-現在のタブページ-1
        /// </summary>
        void SubSelectData()
        {
            switch (editterMode)
            {  
                case EDITTER_MODE.BLOCK:
                    Singleton<StageEditModeUIManager>.Instance.SubSelData(StageEditModeUIManager.UI_KIND.BLOCK);
                    break;
                case EDITTER_MODE.WIND:
                    Singleton<StageEditModeUIManager>.Instance.SubSelData(StageEditModeUIManager.UI_KIND.WIND);
                    break;
                case EDITTER_MODE.PLAYER:
                    break;
                case EDITTER_MODE.ENEMY:
                    Singleton<StageEditModeUIManager>.Instance.SubSelData(StageEditModeUIManager.UI_KIND.ENEMY);
                    break;
            }          
        }

        /// <summary>
        /// Loads the cell's record into blockData. If the cell has no entry, blockData starts as an
        /// empty record.
        /// </summary>
        void GetEditBlockData(int x, int y)
        {
            // The key is the integer edit position, for example (8, 10) for cursor (3, 4).
            if (blockDataList.ContainsKey(new Vector3(x, y)))
                blockData = blockDataList[new Vector3(x, y)];
            else
                blockData = new BlockData(false);
        }

        /// <summary>
        /// カーソル位置にモデルを配置する
        /// </summary>
        void SetEditData()
        {
            // Put action for the current mode; PLAYER, FOOD and MENU have no case here.
            switch (editterMode)
            {
                case EDITTER_MODE.BLOCK:
                    AudioManager.Instance.PlaySE(UI_SE.PARTS_SET);
                    GetEditBlockData(getEditPosX((uint)curPosX), getEditPosY((uint)curPosY));
                    // Copies the selected block type into the cell's record. CreateBlock then
                    // deletes what was there and rebuilds with isInit false.
                    blockData.SetBlockData(editBlockData);
                    CreateBlock(false, editPos, blockData);
                    Singleton<StageEditModeUIManager>.Instance.SetCtrlIconPutPlay();
                    break;

                case EDITTER_MODE.ENEMY:
                    // At the cap of 12, an enemy can still be swapped at a position already in
                    // use; otherwise the cancel sound plays.
                    if (enemyModelList.Count < ENEMY_MAX || enemyModelList.ContainsKey(editCharaPos))
                    {
                        AudioManager.Instance.PlaySE(UI_SE.PARTS_SET);
                        bool isLeft = false;
                        EnemyInfo info;
                        // A replaced enemy keeps its facing; a new one faces right.
                        if (GetEnemyInfo(out info, editCharaPos))
                        {
                            isLeft = info.isLeft;
                        }
                        CreateEnemy(editCharaPos, editEnemyData.enemyKind, isLeft, enemyStartWait, editEnemyData.angryLv);
                        Singleton<StageEditModeUIManager>.Instance.SetCtrlIconPutPlay();
                    }
                    else { AudioManager.Instance.PlaySE(UI_SE.CANCEL); }
                    break;

                case EDITTER_MODE.WIND:
                    AudioManager.Instance.PlaySE(UI_SE.PARTS_SET);
                    GetEditBlockData(getEditPosX((uint)curPosX), getEditPosY((uint)curPosY));
                    blockData.SetWindData(editWindData);
                    // Spreads the wind over the footprint of the selected wind data, then updates
                    // only this cursor cell in the wind overlay.
                    CreateWind(editPos, editWindData.blockSize, blockData, true);
                    editWindManager.SetEditWindObjData((uint)curPosX, (uint)curPosY);
					Singleton<StageEditModeUIManager>.Instance.SetCtrlIconPutPlay();
                    break;
            }
        }

        /// <summary>
        /// カーソル位置のモデルを削除する
        /// </summary>
        private void ResetEditData()
        {
            switch (editterMode)
            {
                case EDITTER_MODE.BLOCK:
                    AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                    // Uses the footprint of the last created block, stored in editBlockInfo.
                    DeleteBlock(editPos, editBlockInfo.size);
                    Singleton<StageEditModeUIManager>.Instance.SetCtrlIconDeletePlay();
                    break;

                case EDITTER_MODE.ENEMY:
                    AudioManager.Instance.PlaySE(UI_SE.CANCEL);
                    DeleteEnemy(editCharaPos);
                    Singleton<StageEditModeUIManager>.Instance.SetCtrlIconDeletePlay();
                    break;

                case EDITTER_MODE.WIND:
					AudioManager.Instance.PlaySE(UI_SE.CANCEL);
					GetEditBlockData(getEditPosX((uint)curPosX), getEditPosY((uint)curPosY));
                    // Wind erase goes through the UI manager's empty wind entry and then the same
                    // paint path as SetEditData.
                    Singleton<StageEditModeUIManager>.Instance.SetEmptyWindData();
                    blockData.SetWindData(editWindData);
                    CreateWind(editPos, editWindData.blockSize, blockData, true);
                    editWindManager.SetEditWindObjData((uint)curPosX, (uint)curPosY);
					Singleton<StageEditModeUIManager>.Instance.SetCtrlIconPutPlay();
					break;
            }
        }

        /// <summary>
        /// 編集状況表示
        /// </summary>
        void DispEditStatus()
        {
            // The shared builder is cleared and refilled on every call. In PLAYER and FOOD modes
            // that happens twice a frame.
            editStatusStr.Clear();
            editStatusStr.AppendLine("編集情報");
            editStatusStr.AppendLine("位置 :  " + cursorPos.ToString());
            editStatusStr.AppendLine("編集位置" + editPos.ToString());

            switch (editterMode)
            {
                case EDITTER_MODE.PLAYER:
                    editStatusStr.AppendLine("向き : " + (plDir[editPlayer] ? "左" : "右"));
                    editStatusStr.AppendLine("ID : PL" + (editPlayer + 1).ToString());
                    break;

                case EDITTER_MODE.ENEMY:
                    EnemyInfo info;
                    if (GetEnemyInfo(out info, editCharaPos))
                    {
                        editStatusStr.AppendLine("種類 :  " + info.enemyKind.ToString());
                        editStatusStr.AppendLine("向き :  " + (info.isLeft ? "左" : "右"));
                    }
                    break;

                case EDITTER_MODE.WIND:
                    // Wind details appear only when the cell has a record.
                    if (blockDataList.ContainsKey(editPos))
                    {
                        BlockData data = blockDataList[editPos];
                        editStatusStr.AppendLine("向き :  " + data.GetWindVector().ToString());
                        editStatusStr.AppendLine("速さ :  " + data.GetWindPower().ToString("0.00"));
                    }
                    break;

                case EDITTER_MODE.FOOD:
                    editStatusStr.AppendLine("ID : " + (editClearFood + 1).ToString());
                    break;
            }

            statusTxt.text = editStatusStr.ToString();
        }
        /// <summary>
        /// Stores the raw times. A value of 0 or less means unset, and ApplyEditStageData replaces
        /// it with the defaults only when it writes the stage.
        /// </summary>
        public void SetTimeRank(float timeE, float timeG)
        {
            this.excellentTime = timeE;
            this.goodTime = timeG;
        }

        //ハイスコア管理用
        public void GetTimeRank(ref float timeE, ref float timeG)
        {
            // Returns the times as stored, so unset ranks read back as 0 or less.
            timeE = this.excellentTime;
            timeG = this.goodTime;
        }
        public UICamera UICamera()
        {
            return _UIcamera;
        }
        public UICamera UICamera2()
        {
            return _UIcamera2;
        }

        /// <summary>
        /// Builds names like "EditStageData0012.json" for id 12; the id is padded to four digits.
        /// </summary>
        private string GetFileName(int id)
        {
            return fileName + id.ToString("0000") + ".json";
        }

        /// <summary>
        /// For id 12 the screenshot name is "Stage0012.png".
        /// </summary>
        private string GetScreenshotFileName(int id)
        {
            return "Stage" + id.ToString("0000") + ".png";
        }

        public bool IsLoaded()
        {
            return isLoaded;
        }

        #region 食べ物

        /// <summary>
        /// Moves the selected player's start marker. The cursor is first synced from the marker, R1
        /// and L1 cycle through the markers with wrap-around, MoveCursor moves the cursor, and the
        /// marker is written back at the cell's character position. A marker at x 9.5 gives cursor
        /// (9.5 - 2 - 0.5) / 2 = 3.5, truncated to 3, so it snaps back to x 8.5.
        /// </summary>
        private void EditPlayerPos()
        {
            cursorPos = GetCursorCharaPos(plPosCursor[editPlayer].position);

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                editPlayer++;
                // Stepping past the last marker wraps to 0, and stepping below 0 wraps to the
                // last.
                if (editPlayer >= plPosCursor.Length)
                {
                    editPlayer = 0;
                }
                cursorPos = GetCursorCharaPos(plPosCursor[editPlayer].position);
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                editPlayer--;
                if (editPlayer < 0)
                {
                    editPlayer = plPosCursor.Length - 1;
                }
                cursorPos = GetCursorCharaPos(plPosCursor[editPlayer].position);
            }

            MoveCursor();
            // Writes the world position, the same one the sync at the top reads.
            plPosCursor[editPlayer].position = editCharaPos;
            DispEditStatus();
        }

        /// <summary>
        /// Same flow as EditPlayerPos, applied to reward markers, with editClearFood as the
        /// selected slot.
        /// </summary>
        private void EditClearFoodPos()
        {
            cursorPos = GetCursorCharaPos(foodPosCursor[editClearFood].position);

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                editClearFood++;
                if (editClearFood >= foodPosCursor.Length)
                {
                    editClearFood = 0;
                }
                cursorPos = GetCursorCharaPos(foodPosCursor[editClearFood].position);
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, PLAYER_CTRL.PL_1))
            {
                AudioManager.Instance.PlaySE(UI_SE.MOVE_CURSOR);
                editClearFood--;
                if (editClearFood < 0)
                {
                    editClearFood = foodPosCursor.Length - 1;
                }
                cursorPos = GetCursorCharaPos(foodPosCursor[editClearFood].position);
            }

            MoveCursor();
            foodPosCursor[editClearFood].position = editCharaPos;
            DispEditStatus();
        }
        #endregion

        #region ブロック

        /// <summary>
        /// Classifies the record: decoration first, then damage, then one-way, else normal. It
        /// stores the kind, size, model names and hard flag in the shared editBlockInfo, then
        /// passes them on with the record's parent, display and child flags.
        /// </summary>
        void CreateBlock(bool isInit, Vector3 pos, BlockData data)
        {
            if (data.IsDeco())
            {
                editBlockInfo.kind = BLOCK_KIND.DECO;
            }
            else if (data.IsDamage())
            {
                editBlockInfo.kind = BLOCK_KIND.DAMAGE;
            }
            else if (data.IsOneway())
            {
                editBlockInfo.kind = BLOCK_KIND.ONEWAY;
            }
            else
            {
                editBlockInfo.kind = BLOCK_KIND.NORMAL;
            }
            editBlockInfo.size = data.blockSize;
            editBlockInfo.fileName = data.modelFileName;
            editBlockInfo.decoFileName = data.decoModelFileName;
            editBlockInfo.isHard = data.isHard;

            CreateBlock(isInit, pos, data.GetParent(), editBlockInfo, data.IsDisp(), data.IsChild());
        }

        /// <summary>
        /// Writes one cell's record and, for a displayed root, the child records of its footprint
        /// and its model. isInit is true while loading, which skips deleting the old block and
        /// registering wind. isChild is true on the recursive calls made for covered cells.
        /// </summary>
        void CreateBlock(bool isInit, Vector3 pos, Vector3 parentPos, EditBlockInfo info, bool is_disp, bool isChild)
        {
            // A fresh placement first clears the old block, using the footprint in editBlockInfo
            // that the caller has just set.
            if (!isInit && !isChild)
            {
                DeleteBlock(pos, editBlockInfo.size);
            }

            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(is_disp);
            }
            else
            {
                data = blockDataList[pos];
            }
            // Turns the kind into flags; DECO is the only kind that is not contact.
            data.isOneway = (info.kind == BLOCK_KIND.ONEWAY) ? true : false;
            data.isDamage = (info.kind == BLOCK_KIND.DAMAGE) ? true : false;
            data.isContact = (info.kind != BLOCK_KIND.DECO);
            data.blockSize = info.size;
            data.modelFileName = info.fileName;
            data.decoModelFileName = info.decoFileName;
            data.SetParent(isChild, parentPos);
            data.isHard = info.isHard;
            // The background's hard flag replaces the value taken from info, so placed blocks
            // match the image.
            data.isHard = IsHardModeImage();
            data.isDisp = is_disp;


            if (!blockDataList.ContainsKey(pos))
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                blockDataList[pos] = data;
            }


            //データから自身を除いた残りのブロックを生成
            if (!isChild && data.isDisp)
            {
                // Child cells extend right and down from the anchor. A 3 by 2 block at (8, 10)
                // adds children at (9, 10), (10, 10), (8, 9), (9, 9) and (10, 9), each pointing
                // back to (8, 10). Sizes missing from cusorDataDic get no children.
                if (!data.IsDeco())
                {
                    if (cusorDataDic.ContainsKey(data.blockSize))
                    {
                        for (int x = 0; x < cusorDataDic[data.blockSize].sizeX; x++)
                        {
                            for (int y = 0; y < cusorDataDic[data.blockSize].sizeY; y++)
                            {
                                if (x != 0 || y != 0)
                                {
                                    CreateBlock(isInit, pos + new Vector3(x, -y), pos, info, false, true);
                                }
                            }
                        }
                    }
                }
                // The anchor's model is rebuilt even when one already existed.
                DeleteBlockModel(pos);
                CreateBlockModel(pos, data);
            }

            // Registers this cell's wind only for edits; loading creates wind separately.
            if (!isInit)
            {
                CreateWind(pos, editBlockInfo.size, data, false);
            }
        }

        /// <summary>
        /// Rents a model for a block anchor unless one is already there. A failed rent leaves the
        /// cell without a model.
        /// </summary>
        private void CreateBlockModel(Vector3 pos, BlockData data)
        {
            if (!blockList.ContainsKey(pos))
            {
                ModelController model = ModelManager.Instance.RentBlock(data.modelFileName);
                if (model)
                {
                    if (data.IsDeco())
                    {
                        model.transform.position = pos;
                    }
                    else
                    {
                        // Non-decoration models sit one unit above their anchor, matching the
                        // cursor box, whose top edge SetModelTrans places at y = 1.
                        model.transform.position = pos + new Vector3(0, 1, 0);
                    }
                    model.transform.localScale = new Vector3(1, 1, 1);
                    model.transform.localRotation = Quaternion.identity;
                    model.SetKind_Hard(data.isHard);
                    blockList.Add(pos, model);
                    model.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                }
            }
        }

        /// <summary>
        /// Clears a block's records and model, starting from any cell it covers. A cell without a
        /// record is ignored.
        /// </summary>
        private void DeleteBlock(Vector3 pos, BLOCK_SIZE size, bool isChild = false)
        {
            if (!blockDataList.ContainsKey(pos))
            {
                return;
            }
            BlockData data = blockDataList[pos];
            // A displayed decoration or root cell removes its model and flags, then clears the
            // cells covered by its own size and by the size argument, each through a 1 by 1
            // recursive call.
            if (data.IsDeco() || !data.IsChild())
            {
                if (data.isDisp)
                {
                    DeleteBlockModel(pos);
                    data.isDisp = false;
                    data.isContact = false;
                    data.modelFileName = "";
                    blockDataList[pos] = data;
                    if (!data.IsChild())
                    {
                        if (cusorDataDic.ContainsKey(data.blockSize))
                        {
                            for (int x = 0; x < cusorDataDic[data.blockSize].sizeX; x++)
                            {
                                for (int y = 0; y < cusorDataDic[data.blockSize].sizeY; y++)
                                {
                                    if (x != 0 || y != 0)
                                    {
                                        DeleteBlock(pos + new Vector3(x, -y), BLOCK_SIZE.SIZE1x1, true);
                                    }
                                }
                            }
                        }
                    }


                    if (cusorDataDic.ContainsKey(size))
                    {
                        for (int x = 0; x < cusorDataDic[size].sizeX; x++)
                        {
                            for (int y = 0; y < cusorDataDic[size].sizeY; y++)
                            {
                                if (x != 0 || y != 0)
                                {
                                    DeleteBlock(pos + new Vector3(x, -y), BLOCK_SIZE.SIZE1x1, true);
                                }
                            }
                        }
                    }
                    return;
                }
            }


            // A child cell, or a root that is not displayed, is detached and cleared here, and
            // deletion then moves to its recorded parent. For a child, this clears the block's
            // root and its model.
            Vector3 parentPos = data.GetParent();
            data.isDisp = false;
            data.isContact = false;
            data.SetParent(false, new Vector3(-1, -1));
            blockDataList[pos] = data;
            DeleteBlock(parentPos, BLOCK_SIZE.SIZE1x1);

            // The covered cells of a larger size argument are cleared as well.
            if (size != BLOCK_SIZE.SIZE1x1 && cusorDataDic.ContainsKey(size))
            {
                for (int x = 0; x < cusorDataDic[size].sizeX; x++)
                {
                    for (int y = 0; y < cusorDataDic[size].sizeY; y++)
                    {
                        if (x != 0 || y != 0)
                        {
                            DeleteBlock(pos + new Vector3(x, -y), BLOCK_SIZE.SIZE1x1, true);
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Returns the anchor's model to the pool and forgets it.
        /// </summary>
        private void DeleteBlockModel(Vector3 pos)
        {
            if (blockList.ContainsKey(pos))
            {
                blockList[pos].GetComponent<ModelController>().Return();
                blockList.Remove(pos);
            }
        }
        #endregion

        #region おまけ

        /// <summary>
        /// Adds the decoration named in the shared editBlockInfo at pos, with the background's hard
        /// flag; the record is created when missing.
        /// </summary>
        void CreateDeco(Vector3 pos)
        {
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
            }
            else
            {
                data = blockDataList[pos];
            }
            data.decoModelFileName = editBlockInfo.decoFileName;
            data.isHard = IsHardModeImage();

            CreateDeco(pos, data);
        }

        /// <summary>
        /// Replaces any decoration model at pos and rents the one named in the record. The record
        /// is stored even when the rent fails.
        /// </summary>
        void CreateDeco(Vector3 pos, BlockData data)
        {
            if (decoBlockList.ContainsKey(pos))
            {
                decoBlockList[pos].Return();
                decoBlockList.Remove(pos);
            }

            ModelController model = ModelManager.Instance.RentBlock(data.decoModelFileName);
            if (model)
            {
                model.transform.position = pos;
                model.transform.localScale = new Vector3(1, 1, 1);
                model.transform.localRotation = Quaternion.identity;
                model.SetKind_Hard(data.isHard);
                decoBlockList.Add(pos, model);
                model.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
            }

            if (!blockDataList.ContainsKey(pos))
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                blockDataList[pos] = data;
            }
        }

        /// <summary>
        /// Removes the decoration model and name but keeps the record, which may still hold block
        /// or wind data.
        /// </summary>
        private void DeleteDeco(Vector3 pos)
        {
            if (decoBlockList.ContainsKey(pos))
            {
                decoBlockList[pos].Return();
                decoBlockList.Remove(pos);
            }
            if (blockDataList.ContainsKey(pos))
            {
                BlockData data = blockDataList[pos];
                data.decoModelFileName = "";
                blockDataList[pos] = data;
            }
        }
        #endregion

        #region 風
        /// <summary>
        /// Returns an empty record for a missing cell without inserting one.
        /// </summary>
        private BlockData GetBlockData(Vector3 pos)
        {
            if (!blockDataList.ContainsKey(pos))
            {
                return new BlockData(false);
            }
            return blockDataList[pos];
        }

        /// <summary>
        /// Sets a cell's wind direction. A new record gets the default power of 0.1, and an
        /// existing one keeps its power. With isBase true, the direction also spreads over the
        /// footprint of editBlockInfo.size.
        /// </summary>
        void ChangeWindDir(Vector3 pos, Vector2 dir, bool isBase = true)
        {
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
                data.SetWindVector(dir);
                data.SetwindPower(windDefPower);
                blockDataList.Add(pos, data);
            }
            else
            {
                data = blockDataList[pos];
                data.SetWindVector(dir);
                blockDataList[pos] = data;
            }


            if (isBase)
            {
                if (cusorDataDic.ContainsKey(editBlockInfo.size))
                {
                    for (int x = 0; x < cusorDataDic[editBlockInfo.size].sizeX; x++)
                    {
                        for (int y = 0; y < cusorDataDic[editBlockInfo.size].sizeY; y++)
                        {
                            if (x != 0 || y != 0)
                            {
                                ChangeWindDir(pos + new Vector3(x, -y), dir, false);
                            }
                        }
                    }
                }
            }
        }

        void ChangeWindPower(Vector3 pos, float power)
        {
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
                // A new record takes its direction from windAllDir, where 0 means up.
                data.SetWindVector(windDirDic[windAllDir]);
                data.SetwindPower(power);
                blockDataList.Add(pos, data);
                return;
            }
            else
            {
                data = blockDataList[pos];
                data.SetwindPower(power);
                blockDataList[pos] = data;
                if (!data.isDisp)
                {
                    blockDataList[pos] = data;
                }
                return;
            }
        }

        /// <summary>
        /// Registers wind for a cell and, when isBase is true, for every other cell of the _size
        /// footprint. An existing record is replaced by data, and its direction and power are then
        /// set again through ChangeWindDir and ChangeWindPower.
        /// </summary>
        void CreateWind(Vector3 pos, BLOCK_SIZE _size, BlockData data, bool isBase)
        {
            if (!blockDataList.ContainsKey(pos))
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                if (!data.isDisp)
                {
                    blockDataList[pos] = data;
                }
                if (!data.isContact)
                {
                    blockDataList[pos] = data;
                }

                ChangeWindDir(pos, data.GetWindVector(), false);
                ChangeWindPower(pos, data.GetWindPower());
            }

            if (isBase)
            {
                if (cusorDataDic.ContainsKey(_size))
                {
                    for (int x = 0; x < cusorDataDic[_size].sizeX; x++)
                    {
                        for (int y = 0; y < cusorDataDic[_size].sizeY; y++)
                        {
                            if (x != 0 || y != 0)
                            {
                                // A 2 by 2 wind at (8, 10) also covers (9, 10), (8, 9) and (9, 9).
                                Vector3 windPos = pos + new Vector3(x, -y);
                                BlockData windData = blockDataList.ContainsKey(windPos)
                                                            ? blockDataList[windPos]
                                                            : data;
                                // A cell without a record starts from data with ResetBlock
                                // applied. An existing cell keeps its block data and takes the
                                // direction and power from data.
                                if (!blockDataList.ContainsKey(windPos))
                                {
                                    windData.ResetBlock();
                                }
                                else
                                {
                                    windData.SetWindVector(data.GetWindVector());
                                    windData.SetwindPower(data.GetWindPower());
                                }
                                CreateWind(windPos, _size, windData, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears a cell's wind data and drops the record when nothing else in it is active. With
        /// isBase, the footprint of editBlockInfo.size is cleared as well.
        /// </summary>
        void DeleteWind(Vector3 pos, bool isBase)
        {
            if (blockDataList.ContainsKey(pos))
            {
                BlockData data = blockDataList[pos];
                data.InitWindData();
                blockDataList[pos] = data;
                if (!data.IsActive())
                {
                    blockDataList.Remove(pos);
                }
            }

            if (isBase)
            {
                if (cusorDataDic.ContainsKey(editBlockInfo.size))
                {
                    for (int x = 0; x < cusorDataDic[editBlockInfo.size].sizeX; x++)
                    {
                        for (int y = 0; y < cusorDataDic[editBlockInfo.size].sizeY; y++)
                        {
                            if (x != 0 || y != 0)
                            {
                                Vector3 windPos = pos + new Vector3(x, -y);
                                DeleteWind(windPos, false);
                            }
                        }
                    }
                }

            }
        }
        #endregion

        #region 食べ物
        /// <summary>
        /// Places a reward marker and rents its banana model once. The model is a child of the
        /// marker, one unit below it, so moving the marker moves the model.
        /// </summary>
        void CreateFood(Vector3 pos, int id, bool big)
        {
            // The marker is the saved reward position, so it moves even when no model is rented.
            foodPosCursor[id].transform.position = pos;
            // A slot that already has a model keeps it; only the marker moves.
            if (!foodModel[id])
            {
                ModelController model = ModelManager.Instance.RentFood(FOOD_KIND.BANANA, big);
                if (model)
                {
                    foodPosCursor[id].gameObject.SetActive(true);
                    model.transform.parent = foodPosCursor[id];
                    model.transform.localPosition = Vector3.down;
                    model.transform.localScale = Vector3.one;
                    model.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                    foodModel[id] = model;
                }
            }
        }
        #endregion

        #region プレイヤ
        /// <summary>
        /// Rents a player model once per slot and parents it to that player's marker, so moving the
        /// marker carries the model.
        /// </summary>
        void CreatePlayer(Vector3 pos, PLAYER_CTRL pl, bool isLeft)
        {
            if (!plModel[(int)pl])
            {
                ModelController model = ModelManager.Instance.RentPlayer(pl, SKILL_KIND.NONE);
                if (model)
                {
                    model.transform.parent = plPosCursor[(int)pl];
                    model.transform.position = pos;
                    model.transform.localScale = Vector3.one;
                    model.ResetMotion();
                    plModel[(int)pl] = model;
                }
            }
        }

        /// <summary>
        /// Applies the idle motion and the saved facing to each rented player model.
        /// </summary>
        void SetPlayerFace()
        {
            for (int i = 0; i < plModel.Length; i++)
            {
                if (plModel[i])
                {
                    plModel[i].SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
                    plModel[i].SetMotionState_Face(plDir[i] ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, true);
                }
            }
        }
        #endregion

        #region 敵

        /// <summary>
        /// Returns false and a default EnemyInfo when no enemy is at pos.
        /// </summary>
        bool GetEnemyInfo(out EnemyInfo info, Vector3 pos)
        {
            if (enemyDataList.ContainsKey(pos))
            {
                info = enemyDataList[pos];
                return true;
            }
            else
            {
                info = new EnemyInfo();
            }
            return false;
        }

        /// <summary>
        /// Places or replaces an enemy at a character position, keeping the model, record and HUD
        /// dictionaries in step under the same key. An occupied position is cleared through
        /// DeleteEnemy and rebuilt by a recursive call.
        /// </summary>
        void CreateEnemy(Vector3 pos, ENEMY_KIND kind, bool isLeft, float startWait, uint angryLv)
        {
            if (!enemyModelList.ContainsKey(pos))
            {
                ModelController model = ModelManager.Instance.RentEnemy(kind);
                if (model)
                {
                    model.transform.parent = enemyParent;
                    model.transform.position = pos;
                    model.SetMotionState_Angry(angryLv);
                    // A positive angry level starts the angry motion; otherwise the enemy idles.
                    if (angryLv > 0) { model.SetMotionTrigger(ModelController.MOTION_TRIGGER.ANGRY); }
                    else { model.SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE); }
                    model.SetMotionState_Face(isLeft ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, false);
                    enemyModelList.Add(pos, model);
                }
            }
            else
            {
                // After this call the record and HUD exist again, so the updates below only
                // overwrite fields, and angryLv keeps the value the recursive call stored.
                DeleteEnemy(pos);
                CreateEnemy(pos, kind, isLeft, startWait, angryLv);
            }

            // The record and HUD are stored even when the model rent failed.
            if (!enemyDataList.ContainsKey(pos))
            {
                EnemyInfo info = new EnemyInfo();
                info.enemyKind = kind;
                info.startPos = pos;
                info.startWait = startWait;
                info.isLeft = isLeft;
                info.angryLv = angryLv;
                enemyDataList.Add(pos, info);
            }
            else
            {
                EnemyInfo info = enemyDataList[pos];
                info.enemyKind = kind;
                info.startPos = pos;
                info.startWait = startWait;
                info.isLeft = isLeft;
                enemyDataList[pos] = info;
            }

            // The HUD shows the facing and is placed at the cell scaled by the cursor size, as
            // GetHUDPosCharaPos computes.
            if (!enemyHUDList.ContainsKey(pos))
            {
                EditEnemyHUD hud = CreateEnemyHUD();
                hud.SetDir(isLeft);
                hud.SetPos(GetHUDPosCharaPos(pos));
                enemyHUDList.Add(pos, hud);
            }
            else
            {
                EditEnemyHUD hud = enemyHUDList[pos];
                hud.SetDir(isLeft);
                hud.SetPos(GetHUDPosCharaPos(pos));
                enemyHUDList[pos] = hud;
            }
        }

        /// <summary>
        /// Removes every trace of an enemy at one key. HUDs are instantiated objects and are
        /// destroyed, while models go back to the pool.
        /// </summary>
        void DeleteEnemy(Vector3 pos)
        {
            if (enemyModelList.ContainsKey(pos))
            {
                enemyModelList[pos].GetComponent<ModelController>().Return();
                enemyModelList.Remove(pos);
            }
            if (enemyDataList.ContainsKey(pos))
            {
                enemyDataList.Remove(pos);
            }
            if (enemyHUDList.ContainsKey(pos))
            {
                Destroy(enemyHUDList[pos].gameObject);
                enemyHUDList.Remove(pos);
            }
        }
        #endregion

        #region EditEnemyHUD

        /// <summary>
        /// Instantiates a HUD under enemyHudTrans, or returns null when Init did not find the
        /// prefab.
        /// </summary>
        private EditEnemyHUD CreateEnemyHUD()
        {
            if (editEnemyHUDPrefab == null) { return null; }
            return Instantiate(editEnemyHUDPrefab, Vector3.zero, Quaternion.identity, enemyHudTrans);
        }
        #endregion

        /// <summary>
        /// Copies blockDataList into editStageData. It sizes the table from the largest x and y
        /// keys, writes every record, then rebuilds the lookup table. With no records it does
        /// nothing.
        /// </summary>
        void RefreshData()
        {
            if (blockDataList.Keys.Count <= 0) return;

            float xmax = blockDataList.Keys.ToArray<Vector3>().Max<Vector3>(c => c.x);
            float ymax = blockDataList.Keys.ToArray<Vector3>().Max<Vector3>(c => c.y);

            // Keys reaching (48, 26) give SetBlockDataSize(48, 26).
            editStageData.SetBlockDataSize((int)xmax, (int)ymax);

            foreach (KeyValuePair<Vector3, BlockData> data in blockDataList)
            {
                BlockData block = data.Value;
                Vector3 pos = data.Key;
                editStageData.SetBlockData(block, (int)pos.x, (int)pos.y);
            }
            editStageData.RefreshDataTbl();

            // Forces a garbage collection after the bulk copy.
            GC.Collect();            
        }

        /// <summary>
        /// Fits the orthographic camera. The extent is the largest key plus one, at least two past
        /// the cursor and at least 50 by 28. The larger of its ratios to 50 and to 28 sets the
        /// scale.
        /// </summary>
        private void InitCamera(ref Camera cam)
        {
            if (blockDataList == null)
            {
                return;
            }
            // Keys reaching x 59 give a = 60 while b stays 28, so the scale is 1.2.
            float a = blockDataList.Count <= 0 ? 1 : blockDataList.Keys.ToArray<Vector3>().Max<Vector3>(c => c.x) + 1;
            float b = blockDataList.Count <= 0 ? 1 : blockDataList.Keys.ToArray<Vector3>().Max<Vector3>(c => c.y) + 1;

            a = (a < cursorPos.x + 2) ? cursorPos.x + 2 : a;
            b = (b < cursorPos.y + 2) ? cursorPos.y + 2 : b;

            if (a < 50) { a = 50; }
            if (b < 28) { b = 28; }

            var scaleX = a / 50;
            var scaleY = b / 28;
            var scale = scaleX > scaleY ? scaleX : scaleY;
            // With a scale of 1.2 the size is 16 * 1.2 + 0.1 = 19.3.
            cam.orthographicSize = (16.0f * scale) + 0.1f;

            // Centres on the extent horizontally; vertically the view rises with the scale and
            // drops by one cell height, so scale 1.2 and cell height 2 give (30, 14.8, -10).
            Vector3 pos = new Vector3(a * 0.5f, (14.0f * scale) - curSizeH, -10);
            cam.transform.position = pos;
        }

        /// <summary>
        /// Returns all models, clears every dictionary, destroys the enemy
        /// HUDs and forgets the background. Run it before any stage load.
        /// </summary>
        private void InitEditData()
        {
            // Every rented model is returned before the dictionaries that reference them are
            // cleared.
            ModelManager.Instance.ReturnAll();

            blockList.Clear();
            decoBlockList.Clear();
            blockDataList.Clear();

            enemyModelList.Clear();
            enemyDataList.Clear();

            for (int i = 0; i < plModel.Length; i++)
            {
                plModel[i] = null;
            }
            for (int i = 0; i < foodModel.Length; i++)
            {
                foodModel[i] = null;
            }

            // Cleared so the next LoadEditImageData treats its image as new.
            editImageData = null;

            foreach (var hud in enemyHUDList)
            {
                if (hud.Value != null)
                {
                    Destroy(hud.Value.gameObject);
                }
            }
            enemyHUDList.Clear();

            // Forces a garbage collection after the bulk clear.
            GC.Collect();
        }
    }
}
