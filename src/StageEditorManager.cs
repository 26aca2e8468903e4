/*
 * Runs an in-game stage editor driven by the first gamepad. Update either shows a mode menu or
 * runs one branch per MODE; the handlers move a grid cursor or a marker, or change a setting, and
 * write the results into dictionaries keyed by cell position. These dictionaries hold both the
 * saved per-cell data and the scene objects that mirror it, so every creator and deleter updates
 * both together. RefreshData copies the cell data into a StageData asset, SaveStageData adds
 * markers, enemies, spawners and settings, and LoadStageData rebuilds everything from that asset.
 * Many helpers read the shared editBlockInfo for size and model name, so it must be set before
 * they run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UniRx;

namespace LORNEREX
{
    /// <summary>
    /// Starts in Start, then does all its work from Update; the helpers communicate through the
    /// fields below rather than through parameters.
    /// </summary>
    public class StageEditorManager : Singleton<StageEditorManager>
    {
        /// <summary>
        /// Working stage asset created in Start. LoadStageData rebuilds the editor from it, and
        /// RefreshData and SaveStageData write the editor state back into it.
        /// </summary>
        StageData stageData;
        /// <summary>
        /// Template cloned with Instantiate for each placed bubble spawner marker; the clones are
        /// destroyed, not returned to a pool.
        /// </summary>
        [SerializeField]
        GameObject spownerObj;
        /// <summary>
        /// Settings for the next spawner to place. EditSpowner edits them, and Enter copies them
        /// into spownerDataList. Start resets them with init().
        /// </summary>
        BubbleSpownerInfo spownerInfo;
        /// <summary>
        /// Block brush. size picks the footprint from cusorDataDic, and kind selects a normal,
        /// one-way, damage or decoration block. fileName names the model for blocks and
        /// decoFileName the model for decorations.
        /// </summary>
        private struct EditBlockInfo
        {
            public BLOCK_SIZE size;
            public BLOCK_KIND kind;
            public string fileName;
            public string decoFileName;
        }
        /// <summary>
        /// Shared brush state. Besides EditBlock, the CreateBlock overloads and the wind footprint
        /// helpers read size and fileName from here. The BlockData overload of CreateBlock
        /// overwrites both fields.
        /// </summary>
        EditBlockInfo editBlockInfo;
        /// <summary>
        /// Model names that ModelManager offers for the brush's size and kind. EditBlock rebuilds
        /// this list on every call, and index points into it.
        /// </summary>
        List<string> editBlockNameList = new List<string>();
        /// <summary>
        /// True while the mode menu is shown. In any frame Update either drives the menu or runs
        /// exactly one edit branch.
        /// </summary>
        bool isModeSel = true;
        /// <summary>
        /// Menu entries, in the order of editMenuObj and editMenuImg. TOP and BOTTOM are the wrap
        /// limits used by ModeSelect, and NUM (twelve) sizes the per-mode arrays.
        /// </summary>
        public enum MODE
        {
            BLOCK,
            WIND,
            PLAYER,
            ENEMY,
            WIND_ALL_DIR,
            WIND_ALL_POW,
            SPOWNER,
            BOSS,
            CLEAR_FOOD,
            EXTEND_BUBBLE,
            TIME_RANK,
            SAVE,
            NUM,
            TOP     = BLOCK,
            BOTTOM  = SAVE,
        }
        /// <summary>
        /// Brush fields chosen with Y. The value indexes blockEditMenuImg, blockEditCursorObj and
        /// blockEditText, so those arrays need NUM entries.
        /// </summary>
        public enum BLOCK_EDIT_MODE
        {
            SIZE,
            KIND,
            ID,
            NUM,

            TOP     = SIZE,
            BOTTOM  = ID,

        }
        /// <summary>
        /// Spawner template fields chosen with Y. The value indexes the three spownerEdit arrays.
        /// </summary>
        public enum SPOWNER_EDIT_MODE
        {
            WAIT_TIME,
            NORMAL,
            BOM,
            THUNDER,

            NUM,
            TOP     = WAIT_TIME,
            BOTTOM  = THUNDER,

        }
        MODE editMode;
        BLOCK_EDIT_MODE blockEditMode;
        SPOWNER_EDIT_MODE spownerEditMode;

        [SerializeField]
        RectTransform menuTransform;
        [SerializeField]
        Text editTitle;
        [SerializeField]
        Image[] editMenuImg;
        [SerializeField]
        GameObject modeSelObj;
        [SerializeField]
        GameObject[] editMenuObj = new GameObject[(int)MODE.NUM];

        [SerializeField]
        Image[] blockEditMenuImg = new Image[(int)BLOCK_EDIT_MODE.NUM];
        [SerializeField]
        GameObject[] blockEditCursorObj = new GameObject[(int)BLOCK_EDIT_MODE.NUM];
        [SerializeField]
        Text[] blockEditText = new Text[(int)BLOCK_EDIT_MODE.NUM];

        [SerializeField]
        Image[] spownerEditMenuImg = new Image[(int)SPOWNER_EDIT_MODE.NUM];
        [SerializeField]
        GameObject[] spownerEditCursorObj = new GameObject[(int)SPOWNER_EDIT_MODE.NUM];
        [SerializeField]
        Text[] spownerEditText = new Text[(int)SPOWNER_EDIT_MODE.NUM];

        [SerializeField]
        Text windPowerTxt;
        [SerializeField]
        Text windDirTxt;
        [SerializeField]
        Text windEditSizeTxt;
        /// <summary>
        /// Strength for single-cell wind placement. EditWind steps it by 1 and keeps it within
        /// 0..WIND_POW_MAX.
        /// </summary>
        float windPower = 3.0f;
        /// <summary>
        /// Index 0 to 3 into windDirDic, used for single-cell wind.
        /// </summary>
        int windDir;
        /// <summary>
        /// Maps direction indexes to unit vectors, matching the arrow labels in EditWind and
        /// EditWindAllDir: 0 is up, 1 right, 2 down and 3 left.
        /// </summary>
        Dictionary<int, Vector2> windDirDic = new Dictionary<int, Vector2>()
    {
        { 0, Vector2.up  },
        { 1, Vector2.right  },
        { 2, Vector2.down  },
        { 3, Vector2.left  },
    };
        /// <summary>
        /// Caps windPower at 50. InitCamera also uses it as the minimum view width in cells.
        /// </summary>
        const float WIND_POW_MAX = 50.0f;
        [SerializeField]
        Text windAllDirTxt;
        /// <summary>
        /// Power given to new cells and to fresh wind arrows created by ChangeWindDir.
        /// </summary>
        const float windDefPower = 0.1f;
        /// <summary>
        /// Step that EditWindAllPow adds to, or subtracts from, every cell in the grid.
        /// </summary>
        const float windAddPower = 0.1f;
        /// <summary>
        /// Direction index for whole-stage wind. AddWindPower and ChangeWindPower also use it to
        /// orient the arrows they create.
        /// </summary>
        int windAllDir;

        [SerializeField]
        Text PlayerIDTxt;
        [SerializeField]
        Text playerDirTxt;
        /// <summary>
        /// Which of the four player start markers is being moved; R1 and L1 wrap it within the
        /// marker array.
        /// </summary>
        int editPlayer;

        [SerializeField]
        Text enemyKindTxt;
        ENEMY_KIND enemyKind;
        [SerializeField]
        Text enemyDirTxt;
        /// <summary>
        /// Facing for the next enemy placed; Y toggles it, and true is shown as left.
        /// </summary>
        bool enemyIsLeft = true;
        [SerializeField]
        Text enemyStartWaitTxt;
        /// <summary>
        /// Start delay for the next enemy, stepped by 0.1 and kept within 0..60.
        /// </summary>
        float enemyStartWait;

        /// <summary>BOSS種類</summary>
        [SerializeField]
        Text bossKindTxt;
        /// <summary>
        /// Cycles from NONE to BOSS_006 in EditBoss and is copied to stageData on save.
        /// </summary>
        BOSS_KIND bossKind;

        [SerializeField]
        Text ClearFoodIDTxt;
        /// <summary>
        /// Index of the clear-food marker being moved. The extra value foodPosCursor.Length means
        /// all markers at once.
        /// </summary>
        int editClearFood;

        [SerializeField]
        Text ExtendBubbleIDTxt;
        [SerializeField]
        Text ExtendBubbleIsSetTxt;
        [SerializeField]
        Text ExtendBubbleIsLifeTxt;
        /// <summary>
        /// Extend bubble slot being edited. Its int value indexes extendBubblePosCursor and
        /// extendBubbleLifeTime.
        /// </summary>
        EXTEND_KIND editExtendBubble;

        [SerializeField]
        Text TimeRankSTxt;
        [SerializeField]
        Text TimeRankATxt;
        /// <summary>
        /// Target clear times edited in EditTimeRank. Saving and loading replace zero or less with
        /// 30 for S and 60 for A.
        /// </summary>
        float timeRankS;
        float timeRankA;

        [SerializeField]
        Image statusBaseImg;
        [SerializeField]
        Text statusTxt;

        [SerializeField]
        Text CombinedBlockText;
        [SerializeField]
        Text NotCombinedBlockText;

        /// <summary>
        /// Footprint in cells for each block size. It sets the cursor scale, the cursor step, and
        /// which child cells multi-cell blocks and wind cover; SIZE2x28 has a 2x2 footprint here.
        /// EditBlock's size field walks this dictionary's keys in enumeration order, so only these
        /// sizes can be chosen.
        /// </summary>
        Dictionary<BLOCK_SIZE, CursorSizeData> cusorDataDic = new Dictionary<BLOCK_SIZE, CursorSizeData>()
    {
        { BLOCK_SIZE.SIZE1x1, new CursorSizeData(1,1)},
        { BLOCK_SIZE.SIZE2x2, new CursorSizeData(2, 2)},
        { BLOCK_SIZE.SIZE2x1, new CursorSizeData(2, 1)},
        { BLOCK_SIZE.SIZE4x2, new CursorSizeData(4, 2)},
        { BLOCK_SIZE.SIZE4x4, new CursorSizeData(4, 4)},
        { BLOCK_SIZE.SIZE3x3, new CursorSizeData(3, 3)},
        { BLOCK_SIZE.SIZE3x1, new CursorSizeData(3, 1)},
        { BLOCK_SIZE.SIZE2x28, new CursorSizeData(2, 2)},
    };

        /// <summary>
        /// Width and height in cells of one footprint.
        /// </summary>
        private class CursorSizeData
        {
            public int sizeX;
            public int sizeY;

            /// <summary>
            /// Stretches the cursor model over the footprint with 0.1 of slack. It anchors the
            /// model so it grows right and down from the cursor cell, the same direction child
            /// cells use (pos + (i, -j)). For 2x2 this gives scale (2.1, 2.1, 4.1) and local
            /// position (1.05, -0.05, 0).
            /// </summary>
            public void SetModelTrans( ref Transform modelTrans )
            {
                modelTrans.localScale = new Vector3( sizeX + 0.1f , sizeY + 0.1f , 4.1f);
                modelTrans.localPosition = new Vector3(modelTrans.localScale.x * 0.5f , 1.0f - modelTrans.localScale.y * 0.5f, 0.0f );
            }

            public CursorSizeData( int _sizeX, int _sizeY)
            {
                sizeX = _sizeX;
                sizeY = _sizeY;
            }
        }


        [SerializeField]
        Transform cursor;
        [SerializeField]
        Transform cursorModel;
        /// <summary>
        /// Preview model of the current brush, parented to the cursor. It is null until EditBlock
        /// first rents one, and while it is null EditBlock resets the brush.
        /// </summary>
        GameObject sampleBlockObj;
        /// <summary>
        /// Cursor cell in grid units. MoveCursor only steps by whole cell counts and clamps x and y
        /// at 0. The position therefore stays a whole-number key with z 0 that matches the
        /// dictionaries below.
        /// </summary>
        Vector3 cursorPos;

        [SerializeField]
        Transform[] plPosCursor = new Transform[4];
        [SerializeField]
        TextMesh[] plPosCursorTxt = new TextMesh[4];
        /// <summary>
        /// Facing per player start, true meaning left; each marker shows it as a left or right
        /// label.
        /// </summary>
        bool[] plDir = new bool[4];

        [SerializeField]
        Transform[] foodPosCursor = new Transform[15];

        [SerializeField]
        Transform[] extendBubblePosCursor = new Transform[6];
        /// <summary>
        /// Lifetime per extend bubble slot, stepped by 0.5 within 0..300.
        /// </summary>
        float[] extendBubbleLifeTime = new float[6];

        [SerializeField]
        Transform blockParent;
        [SerializeField]
        Transform windParent;
        /// <summary>
        /// Visibility of windParent. Update toggles it with X plus R2 or L2; it hides the arrows
        /// only and does not change any data.
        /// </summary>
        bool windOnOff = true;
        [SerializeField]
        Transform enemyParent;
        [SerializeField]
        Transform spownerParent;

        [SerializeField]
        private GameObject windPrefab;
        [SerializeField]
        private GameObject enemyPrefab;
        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// Rented block models keyed by cell. A multi-cell block has only one entry, at its origin
        /// cell.
        /// </summary>
        private Dictionary<Vector3, ModelController> blockList = new Dictionary<Vector3, ModelController>();
        /// <summary>
        /// Rented decoration models keyed by cell. They are kept separately so one cell can hold
        /// both a block and a decoration.
        /// </summary>
        private Dictionary<Vector3, ModelController> decoBlockList = new Dictionary<Vector3, ModelController>();
        /// <summary>
        /// Instantiated wind arrows keyed by cell. They are destroyed rather than returned.
        /// </summary>
        private Dictionary<Vector3, GameObject> windList = new Dictionary<Vector3, GameObject>();
        /// <summary>
        /// Per-cell data that RefreshData writes into stageData: block flags, size, parent link,
        /// model names and wind. A cell is removed once IsActive reports nothing left in it.
        /// </summary>
        private Dictionary<Vector3, BlockData> blockDataList = new Dictionary<Vector3, BlockData>();
        /// <summary>
        /// Rented enemy models. enemyDataList holds their saved settings under the same cell key.
        /// </summary>
        private Dictionary<Vector3, GameObject> enemyList = new Dictionary<Vector3, GameObject>();
        private Dictionary<Vector3, EnemyInfo> enemyDataList = new Dictionary<Vector3, EnemyInfo>();
        /// <summary>
        /// Spawner marker clones. spownerDataList holds their saved settings under the same cell
        /// key.
        /// </summary>
        private Dictionary<Vector3, GameObject> spownerList = new Dictionary<Vector3, GameObject>();
        private Dictionary<Vector3, BubbleSpownerInfo> spownerDataList = new Dictionary<Vector3, BubbleSpownerInfo>();

        /// <summary>
        /// Set while Enter (repCreate) or Cancel (repDelete) stays held after a press, so placing
        /// or erasing repeats every frame. While set, the block cursor steps by the brush size.
        /// </summary>
        bool repCreate;
        bool repDelete;

        [SerializeField]
        Text stageIDTxt;

        const string dirName = "BBEditStageData";
        const string fileName = "EditStageData";
        /// <summary>
        /// Builds the per-stage file name with a four-digit zero-padded id; for example, 7 gives
        /// EditStageData0007.json.
        /// </summary>
        private string GetFileName(int id)
        {
            return fileName + id.ToString("0000") + ".json";
        }
        /// <summary>
        /// Uses the same padding for a screenshot name; for example, 12 gives Stage0012.png.
        /// </summary>
        private string GetScreenshotFileName(int id)
        {
            return "Stage" + id.ToString("0000") + ".png";
        }
        string filePath;

        /// <summary>
        /// Becomes true once the asset load has delivered and the first stage is loaded. Update
        /// does nothing before then.
        /// </summary>
        bool isLoaded;

        // Use this for initialization
        void Start ()
        {
            // Create the working asset and empty dictionaries before any load can use them.
            stageData = ScriptableObject.CreateInstance<StageData>();
            blockList = new Dictionary<Vector3, ModelController>();
            blockDataList = new Dictionary<Vector3, BlockData>();
            // Reset the spawner template to its starting values.
            spownerInfo.init();
            // A loading error is replaced by an empty sequence, which completes without a value.
            // The callback below then never runs, and the editor stays idle instead of throwing.
            ResourceManager.Instance.LoadAssetsAsync("share_stage").Catch<int, System.Exception>(ex =>
            {
                return Observable.Empty<int>();
            })
            .Subscribe(x =>
            {
                // Load the stage chosen in GlobalData only once the shared stage assets have
                // arrived.
                LoadStageData(GlobalData.Instance.GetStageID());
                // Setting the flag after the load means the first Update already sees filled
                // dictionaries.
                isLoaded = true;
                // Fit the camera to the loaded stage at once; Update refits it every frame after
                // this.
                InitCamera(ref _camera);
            })
           .AddTo(gameObject);
        }
        //インデックス
        int index;
        /// <summary>
        /// Position in the cusorDataDic key list for the brush size field; R1 and L1 wrap it over
        /// the key count.
        /// </summary>
        int blockSizeID;
        // Update is called once per frame
        void Update ()
        {
            // Nothing runs until the load in Start has finished.
            if( !isLoaded)
            {
                return;
            }
            // A soft-reset frame skips all editing and display updates.
            if( InputManager.Instance.IsSoftReset())
            {
                return;
            }
            if (stageIDTxt)
            {
                stageIDTxt.text = GlobalData.Instance.GetStageID().ToString();
            }

            // Counts placed block and decoration models by whether they report themselves as
            // combinable.
            if(CombinedBlockText)
            {
                int combNum;
                combNum = blockList.Where(a => { return a.Value.IsCombinable(); }).Count();
                combNum += decoBlockList.Where(a => { return a.Value.IsCombinable(); }).Count();
                CombinedBlockText.text = combNum.ToString();
            }
            if (CombinedBlockText)
            {
                int notCombNum;
                notCombNum = blockList.Where(a => { return !a.Value.IsCombinable(); }).Count();
                notCombNum += decoBlockList.Where(a => { return !a.Value.IsCombinable(); }).Count();
                NotCombinedBlockText.text = notCombNum.ToString();
            }
            //エディットモードを選択
            if ( isModeSel )
            {

                if ( editTitle)
                {
                    editTitle.text = "編集モード選択";
                }
                if ( statusTxt )
                {
                    statusTxt.text = "";
                }
                // While a mode is being chosen, the menu is shown and every edit panel is hidden.
                modeSelObj.SetActive(true);

                foreach ( GameObject obj in editMenuObj)
                {
                    obj.SetActive(false);
                }
                ModeSelect();

                // The cursor and status panel are hidden in the menu.
                cursor.gameObject.SetActive(false);
                statusBaseImg.gameObject.SetActive(false);
                // Dropping a held placement makes a return to block mode start with one-cell
                // cursor steps.
                repCreate = false;

            }
            else
            {
                modeSelObj.SetActive(false);
                statusBaseImg.gameObject.SetActive(true);
                // Only the panel for the current mode is shown; editMenuObj must hold one object
                // per MODE value.
                for ( int i = 0;i < editMenuObj.Length; i++)
                {
                    editMenuObj[i].SetActive(i == (int)editMode);
                }
                switch ( editMode)
                {
                    case MODE.BLOCK:
                        if (editTitle)
                        {
                            editTitle.text = "ブロック編集";
                        }
                        cursor.gameObject.SetActive(true);
                        EditBlock();
                        // Decorations always use a 1x1 cursor, whatever size the brush holds.
                        if ( editBlockInfo.kind == BLOCK_KIND.DECO )
                        {
                            cusorDataDic[BLOCK_SIZE.SIZE1x1].SetModelTrans(ref cursorModel);
                        }
                        else
                        {
                            cusorDataDic[editBlockInfo.size].SetModelTrans(ref cursorModel);

                        }
                        break;
                    case MODE.WIND:
                        // A brush size whose enum value is above 2, left over from block mode,
                        // falls back to 1x1 on entering wind mode.
                        if ( (int)editBlockInfo.size > 2)
                        {
                            editBlockInfo.size = BLOCK_SIZE.SIZE1x1;
                        }

                        if (editTitle)
                        {
                            editTitle.text = "風編集";
                        }
                        EditWind();
                        cursor.gameObject.SetActive(true);
                        cusorDataDic[editBlockInfo.size].SetModelTrans(ref cursorModel);
                        break;
                    case MODE.PLAYER:
                        if (editTitle)
                        {
                            editTitle.text = "プレイヤー配置編集";
                        }
                        EditPlayerPos();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.ENEMY:
                        if (editTitle)
                        {
                            editTitle.text = "敵配置編集";
                        }
                        EditEnemy();
                        cursor.gameObject.SetActive(true);
                        // Enemies and spawners always use a 1x1 cursor.
                        cusorDataDic[BLOCK_SIZE.SIZE1x1].SetModelTrans(ref cursorModel);
                        break;
                    case MODE.WIND_ALL_DIR:
                        if (editTitle)
                        {
                            editTitle.text = "風全体向き設定";
                        }
                        EditWindAllDir();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.WIND_ALL_POW:
                        if (editTitle)
                        {
                            editTitle.text = "風全体強さ設定";
                        }
                        EditWindAllPow();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.SPOWNER:
                        if (editTitle)
                        {
                            editTitle.text = "泡発生機配置編集";
                        }
                        EditSpowner();
                        cursor.gameObject.SetActive(true);
                        cusorDataDic[BLOCK_SIZE.SIZE1x1].SetModelTrans(ref cursorModel);
                        break;
                    case MODE.BOSS:
                        if (editTitle)
                        {
                            editTitle.text = "ボス配置設定";
                        }
                        EditBoss();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.CLEAR_FOOD:
                        if ( editTitle )
                        {
                            editTitle.text = "クリアフード配置編集";
                        }
                        EditClearFoodPos();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.EXTEND_BUBBLE:
                        if (editTitle)
                        {
                            editTitle.text = "エクステンドバブル配置編集";
                        }
                        EditExtendBubblePos();
                        cursor.gameObject.SetActive(false);
                        break;
                    case MODE.TIME_RANK:
                        if (editTitle)
                        {
                            editTitle.text = "目標時間設定";
                        }
                        EditTimeRank();
                        cursor.gameObject.SetActive(false);
                        break;
                    // The save branch runs for one frame only and returns to the menu straight
                    // away.
                    case MODE.SAVE:
                        if (editTitle)
                        {
                            editTitle.text = "保存";
                        }
                        cursor.gameObject.SetActive(false);
                        SaveStageData();
                        isModeSel = true;
                        break;
                }
                // X leaves any edit mode after that mode's handler has already run in this frame.
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.X, InputManager.PadID.PAD_1))
                {
                    isModeSel = true;
                }
            }
            // X together with R2 or L2, pressed in either order, shows or hides all wind arrows.
            // Pairing a trigger with a held key makes the toggle fire once per combination rather
            // than every frame.
            if (( InputManager.Instance.IsNpadPressKey(InputManager.KeyID.X, InputManager.PadID.PAD_1) &&
                ( InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1) ||
                 InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1) ) ) ||
                ( InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.X, InputManager.PadID.PAD_1) &&
                ( InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1) ||
                  InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1)  )))
            {
                windOnOff = !windOnOff;
                windParent.gameObject.SetActive(windOnOff);
            }

            // The camera is refitted every frame so it follows new blocks and the cursor.
            InitCamera(ref _camera);
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Drives the mode menu. Up and Down move through MODE with wraparound, and R1 and L1 save
        /// the current stage, then load the next or previous id. Enter or Cancel opens the chosen
        /// mode.
        /// </summary>
        void ModeSelect()
        {
            // While L2 is held, the menu is hidden and Enter calls Capture for the current stage.
            // Returning early here also skips the highlight update below.
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
            {
                if (menuTransform)
                {
                    menuTransform.gameObject.SetActive(false);
                }
                if ( InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
                {
                    Capture(GlobalData.Instance.GetStageID());
                }
                return;
            }
            else
            {
                if (menuTransform)
                {
                    menuTransform.gameObject.SetActive(true);
                }
                //メニューの上下の送り処理
                if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                {
                    // Wraps around: Up on BLOCK goes to SAVE, and Down on SAVE goes to BLOCK.
                    if (editMode > MODE.TOP)
                    {
                        editMode--;
                    }
                    else
                    {
                        editMode = MODE.BOTTOM;
                    }
                }
                else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                {
                    if (editMode < MODE.BOTTOM)
                    {
                        editMode++;
                    }
                    else
                    {
                        editMode = MODE.TOP;
                    }
                }

                // Switching stages always saves the current one first, then changes the id in
                // GlobalData and loads that id.
                if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
                {
                    SaveStageData();
                    GlobalData.Instance.AddStageID(1);
                    LoadStageData(GlobalData.Instance.GetStageID());
                }
                else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
                {
                    SaveStageData();
                    GlobalData.Instance.SubStageID(1);
                    LoadStageData(GlobalData.Instance.GetStageID());
                }

                //決定、キャンセルボタンで編集モードになる
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1) ||
                    InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
                {
                    // Enter and Cancel both open the highlighted mode.
                    isModeSel = false;
                }
            }
            // The selected entry is drawn at alpha 0.8, the others at 0.5.
            for (int i = 0; i < editMenuImg.Length; i++)
            {
                editMenuImg[i].color = (i == (int)editMode) ? new Color(1.0f, 1.0f, 1.0f, 0.8f) : new Color(1.0f, 1.0f, 1.0f, 0.5f);
            }
        }

        /// <summary>
        /// Edits the block brush and places blocks. It keeps the model list and index consistent
        /// with the brush and uses R1/L1 to edit the field chosen with Y. It then moves the cursor,
        /// places with Enter or erases with Cancel while held, renews the preview after a change,
        /// and shows the cursor cell's data.
        /// </summary>
        void EditBlock()
        {
            bool isChange = false;
            editBlockNameList.Clear();
            editBlockNameList.AddRange(ModelManager.Instance.BlockList(editBlockInfo.size, editBlockInfo.kind));
            //添え字が外れた時用の補正
            if (editBlockNameList.Count <= 0 || index < 0)
            {
                // An empty list or a negative index gives 0, and an index past the end is pulled
                // back to the last entry; for example, index 7 with five names becomes 4.
                index = 0;
            }
            else if (index >= editBlockNameList.Count)
            {
                index = editBlockNameList.Count - 1;
            }

            //編集する個所を選択
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                // Y cycles SIZE, KIND, ID and back to SIZE.
                blockEditMode++;
                if (blockEditMode > BLOCK_EDIT_MODE.BOTTOM)
                {
                    blockEditMode = BLOCK_EDIT_MODE.TOP;
                }
            }

            //編集個所ごとに編集処理
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                // R1 steps the selected field forward with wraparound.
                switch (blockEditMode)
                {

                    case BLOCK_EDIT_MODE.SIZE:
                        blockSizeID ++;
                        if ( blockSizeID >= cusorDataDic.Keys.Count )
                        {
                            blockSizeID = 0;
                        }
                        // The size is read from the footprint table, so only sizes listed there
                        // can be reached.
                        editBlockInfo.size = cusorDataDic.Keys.ToList()[blockSizeID];
                        if (editBlockInfo.size >= BLOCK_SIZE.NUM)
                        {
                            editBlockInfo.size = BLOCK_SIZE.SIZE1x1;
                        }
                        break;
                    case BLOCK_EDIT_MODE.KIND:
                        // Kind wraps from the last value before NUM back to NORMAL.
                        editBlockInfo.kind++;
                        if (editBlockInfo.kind >= BLOCK_KIND.NUM)
                        {
                            editBlockInfo.kind = BLOCK_KIND.NORMAL;
                        }
                        break;
                    case BLOCK_EDIT_MODE.ID:
                        if (editBlockNameList.Count > 0)
                        {
                            // ID steps through the model list and writes the chosen name into the
                            // decoration slot or the block slot.
                            index++;
                            if (index >= editBlockNameList.Count)
                            {
                                index = 0;
                            }
                            if (editBlockInfo.kind == BLOCK_KIND.DECO)
                            {
                                editBlockInfo.decoFileName = editBlockNameList[index];

                            }
                            else
                            {
                                editBlockInfo.fileName = editBlockNameList[index];
                            }
                        }
                        break;
                    default:
                        break;
                }
                // Any R1 press marks the brush as changed, which forces a fresh list and a new
                // preview below.
                isChange = true;
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                // L1 mirrors R1 in the other direction; KIND wraps from NORMAL to DECO.
                switch (blockEditMode)
                {

                    case BLOCK_EDIT_MODE.SIZE:
                        blockSizeID --;
                        if ( blockSizeID < 0 )
                        {
                            blockSizeID = cusorDataDic.Keys.Count - 1;
                        }
                        editBlockInfo.size = cusorDataDic.Keys.ToList()[blockSizeID];

                        if (editBlockInfo.size < BLOCK_SIZE.SIZE1x1)
                        {
                            editBlockInfo.size = BLOCK_SIZE.SIZE4x4;
                        }
                        break;
                    case BLOCK_EDIT_MODE.KIND:
                        editBlockInfo.kind--;
                        if (editBlockInfo.kind < BLOCK_KIND.NORMAL)
                        {
                            editBlockInfo.kind = BLOCK_KIND.DECO;
                        }
                        break;
                    case BLOCK_EDIT_MODE.ID:
                        if (editBlockNameList.Count > 0)
                        {
                            // Stepping back from the first name wraps to the last.
                            index--;
                            if (index < 0 )
                            {
                                index = editBlockNameList.Count-1;
                            }

                            if (editBlockInfo.kind == BLOCK_KIND.DECO)
                            {
                                editBlockInfo.decoFileName = editBlockNameList[index];

                            }
                            else
                            {
                                editBlockInfo.fileName = editBlockNameList[index];
                            }

                        }

                        break;
                    default:
                        break;
                }
                isChange = true;
            }
            // After a change, the list is rebuilt for the new size or kind, and an index outside
            // its range restarts at 0.
            if (sampleBlockObj == null || isChange)
            {
                editBlockNameList.Clear();
                editBlockNameList.AddRange(ModelManager.Instance.BlockList(editBlockInfo.size, editBlockInfo.kind));
                if (index < 0 || index >= editBlockNameList.Count)
                {
                    index = 0;
                }
            }

            // The brush name always follows the list entry, so a changed size or kind picks a
            // model that exists for it.
            if (editBlockNameList.Count > 0)
            {
                if (editBlockInfo.kind == BLOCK_KIND.DECO)
                {
                    editBlockInfo.decoFileName = editBlockNameList[index];

                }
                else
                {
                    editBlockInfo.fileName = editBlockNameList[index];
                }

            }
            else
            {
                // With no models for this size and kind, placeholder names are stored per size.
                // Sizes with no case here keep their previous names.
                switch ( editBlockInfo.size )
                {
                    case BLOCK_SIZE.SIZE1x1: editBlockInfo.fileName = "1x1 Nothing"; editBlockInfo.decoFileName = "Deco1x1 Nothing"; break;
                    case BLOCK_SIZE.SIZE2x2: editBlockInfo.fileName = "2x2 Nothing"; editBlockInfo.decoFileName = "Deco2x2 Nothing"; break;
                    case BLOCK_SIZE.SIZE3x3: editBlockInfo.fileName = "3x3 Nothing"; editBlockInfo.decoFileName = "Deco3x3 Nothing"; break;
                    case BLOCK_SIZE.SIZE2x1: editBlockInfo.fileName = "2x1 Nothing"; editBlockInfo.decoFileName = "Deco2x1 Nothing"; break;
                    case BLOCK_SIZE.SIZE3x1: editBlockInfo.fileName = "3x1 Nothing"; editBlockInfo.decoFileName = "Deco3x1 Nothing"; break;
                    case BLOCK_SIZE.SIZE2x28: editBlockInfo.fileName = "2x28 Nothing"; editBlockInfo.decoFileName = "Deco2x28 Nothing"; break;
                    default:break;
                }
            }
            //１マス移動
            if (repCreate || repDelete)
            {
                // While placing or erasing is held, the cursor steps by the brush size, so
                // dragging lays blocks edge to edge; otherwise it moves one cell. MoveCursor
                // forces 1x1 for decorations.
                MoveCursor(editBlockInfo.kind == BLOCK_KIND.DECO, editBlockInfo.size);
            }
            else
            {
                MoveCursor(editBlockInfo.kind == BLOCK_KIND.DECO , BLOCK_SIZE.SIZE1x1);
            }
            
           

            // Records whether placement acted in this frame, so the erase branch below cannot act
            // in the same frame.
            bool isRepInput = false;
            //ブロック配置
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // The press frame arms repeat placement. From then on, every frame in which Enter
                // is still held places at the cursor.
                repCreate = true;
                isRepInput = true;
            }
            if (repCreate)
            {
                if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
                {
                    if (editBlockInfo.kind == BLOCK_KIND.DECO)
                    {
                        CreateDeco(cursorPos);
                    }
                    else
                    {
                        //size情報があるので変換不要
                        CreateBlock(false, cursorPos, cursorPos, editBlockInfo );
                    }
                    // Each placement is pushed into stageData straight away.
                    RefreshData();
                    isRepInput = true;
                }
                else
                {
                    // Releasing Enter ends repeat placement, and the cursor step returns to one
                    // cell.
                    repCreate = false;
                }
            }
            //ブロック削除
            if (!isRepInput)
            {
                // Cancel works the same way for erasing: it removes the decoration or the block at
                // the cursor for as long as it is held.
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
                {
                    repDelete = true;
                }
                if (repDelete)
                {
                    if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
                    {
                        if (editBlockInfo.kind == BLOCK_KIND.DECO)
                        {
                            DeleteDeco(cursorPos);
                        }
                        else
                        {
                            // Passing the brush size also clears the cells that the brush
                            // footprint covers.
                            DeleteBlock(cursorPos, editBlockInfo.size);
                        }
                        RefreshData();
                    }
                    else
                    {
                        repDelete = false;
                    }
                }
            }
           
            // The selected brush field is drawn at alpha 0.5 and the others at 0.25, keeping each
            // image's own color.
            for (int i = 0; i < blockEditMenuImg.Length; i++)
            {
                Color col = blockEditMenuImg[i].color;
                col.a = (i == (int)( blockEditMode )) ? 0.5f : 0.25f;
                blockEditMenuImg[i].color = col;
            }

            for (int i = 0; i < blockEditCursorObj.Length; i++)
            {
                // Only the marker next to the selected field is shown.
                blockEditCursorObj[i].SetActive(i == (int)(blockEditMode));
            }
            
            //ブロック表示
            if (sampleBlockObj == null || isChange)
            {
                // The previous preview goes back to the pool before a new one is rented.
                if (sampleBlockObj)
                {
                    ( sampleBlockObj ).GetComponent<ModelController>().Return();
                }
                BlockData data = new BlockData( true );
                // On the very first preview, the brush is reset to a normal 1x1 block with a fixed
                // default model name, whatever was selected before.
                if (sampleBlockObj == null)
                {
                    editBlockInfo.kind = BLOCK_KIND.NORMAL;
                    editBlockInfo.size = BLOCK_SIZE.SIZE1x1;//xサイズ
                    editBlockInfo.fileName = "bl_1x1_000000";
                    editBlockInfo.decoFileName = "";
                    data.isOneway = false;
                    data.isDamage = false;
                    data.isDisp = true;
                    data.isContact = true;
                    data.blockSize = BLOCK_SIZE.SIZE1x1;
                    data.modelFileName = editBlockInfo.fileName;
                    data.decoModelFileName = editBlockInfo.decoFileName;
                }
                else
                {
                    data.isOneway = editBlockInfo.kind == BLOCK_KIND.ONEWAY;
                    data.isDamage = editBlockInfo.kind == BLOCK_KIND.DAMAGE;
                    data.isDisp = true;
                    data.isContact = editBlockInfo.kind != BLOCK_KIND.DECO;
                    data.blockSize = editBlockInfo.size;
                    data.modelFileName = editBlockInfo.fileName;
                    data.decoModelFileName = editBlockInfo.decoFileName;
                }
                // The preview uses the decoration name for DECO and the block name for every other
                // kind.
                ModelController mdlCtrl = ModelManager.Instance.RentBlock( editBlockInfo.kind == BLOCK_KIND.DECO ? editBlockInfo.decoFileName : editBlockInfo.fileName );
                if ( mdlCtrl )
                {
                    //ブロック配置
                    sampleBlockObj = mdlCtrl.gameObject;
                    sampleBlockObj.transform.parent = cursor;
                    // Blocks sit one unit higher than decorations, the same offsets that
                    // CreateBlockModel and CreateDeco use for placed models.
                    sampleBlockObj.transform.localPosition = new Vector3( 0.0f , editBlockInfo.kind == BLOCK_KIND.DECO ? 0.0f :  1.0f, 0.0f );
                    sampleBlockObj.transform.localScale = Vector3.one;
                    sampleBlockObj.transform.localRotation = Quaternion.identity;
                    mdlCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                }
            }

            //テキスト表示
            blockEditText[(int)BLOCK_EDIT_MODE.SIZE].text = editBlockInfo.size.ToString();
            blockEditText[(int)BLOCK_EDIT_MODE.KIND].text = editBlockInfo.kind.ToString();
            blockEditText[(int)BLOCK_EDIT_MODE.ID].text = editBlockInfo.kind == BLOCK_KIND.DECO ? editBlockInfo.decoFileName : editBlockInfo.fileName;

            if (statusTxt)
            {
                // For a cell with data, the panel lists the parent cell (for child cells) and the
                // block and decoration details. It is opaque when the cell holds a block or a
                // decoration, and half transparent otherwise, as for a wind-only cell.
                if (blockDataList.ContainsKey(cursorPos))
                {
                    float alfa = 0.5f;
                    BlockData data = blockDataList[cursorPos];
                    StringBuilder builder = new StringBuilder();
                    if (data.IsChild())
                    {
                        builder.AppendLine("親の位置 : " + data.GetParent().ToString());
                    }
                    builder.AppendLine("選択中のブロック情報");
                    builder.AppendLine("位置 : " + cursorPos.ToString());
                    if (data.IsContact())
                    {
                        builder.AppendLine("ブロックあり");
                        builder.AppendLine("名前 : " + data.modelFileName);
                        if (data.IsOneway())
                        {
                            builder.AppendLine("一歩通行");
                        }
                        if (data.IsDamage())
                        {
                            builder.AppendLine("ダメージ");
                        }
                        alfa = 1.0f;
                    }
                    else
                    {
                        builder.AppendLine("ブロックなし");
                    }
                    if (data.IsDecoModel())
                    {
                        builder.AppendLine("装飾あり");
                        builder.AppendLine("名前 : " + data.decoModelFileName);
                        alfa = 1.0f;
                    }
                    else
                    {
                        builder.AppendLine("装飾なし");
                    }
                    statusTxt.text = builder.ToString();
                    statusBaseImg.color = new Color(statusBaseImg.color.r, statusBaseImg.color.g, statusBaseImg.color.b, alfa);
                }
                else
                {
                    // An empty cell shows only its position, and the panel's alpha is left as it
                    // was.
                    statusTxt.text = cursorPos.ToString();

                }
            }
        }

        /// <summary>
        /// 風の編集処理
        /// </summary>
        void EditWind()
       {
            // Edits single-cell wind. The cursor moves one cell at a time, Y turns the direction,
            // and R1/L1 change power by 1 within 0..50. R2/L2 change the footprint size, holding
            // Enter places wind over the footprint, and holding Cancel removes it.
            bool isMove = false;
            if ( MoveCursor(false) )
            {
                isMove = true;
            }
            //風の向きをセット
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                // Direction index wraps from 3 (left) back to 0 (up).
                windDir++;
                if ( windDir >= 4)
                {
                    windDir = 0;
                }
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                windPower ++;
                if (windPower > WIND_POW_MAX)
                {
                    windPower = WIND_POW_MAX;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                windPower --;
                if (windPower < 0.0f)
                {
                    windPower = 0.0f;
                }
            }
            // R2 and L2 also act as the fast-move modifier in MoveCursor, so the size only changes
            // in frames where the cursor did not move. Size cycles from SIZE1x1 to SIZE3x3 by enum
            // value.
            if (!isMove)
            {
                if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
                {
                    editBlockInfo.size++;
                    if (editBlockInfo.size > BLOCK_SIZE.SIZE3x3)
                    {
                        editBlockInfo.size = BLOCK_SIZE.SIZE1x1;
                    }
                }
                else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
                {
                    editBlockInfo.size--;
                    if (editBlockInfo.size < BLOCK_SIZE.SIZE1x1)
                    {
                        editBlockInfo.size = BLOCK_SIZE.SIZE3x3;
                    }
                }
            }
            //風配置
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // The press frame only arms placement. Because of the else-if, wind is written
                // from the next frame on, while Enter stays down.
                repCreate = true;
            }
            else if (repCreate && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // An existing cell keeps its block data and takes this wind; otherwise a new,
                // non-displayed cell is made. CreateWind with isBase true also covers the
                // footprint of editBlockInfo.size.
                if (blockDataList.ContainsKey(cursorPos))
                {
                    BlockData data = blockDataList[cursorPos];
                    data.SetWindVector( windDirDic[ windDir ] );
                    data.SetwindPower(windPower);
                    CreateWind(cursorPos, data, true);
                }
                else
                {
                    BlockData data = new BlockData( false );
                    data.SetWindVector(windDirDic[windDir]);
                    data.SetwindPower(windPower);
                    CreateWind(cursorPos, data, true);
                }
                RefreshData();
            }
            else
            {
                repCreate = false;
            }
            //風削除
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                // Erasing needs no prior press: every frame Cancel is down clears wind over the
                // footprint at the cursor.
                DeleteWind(cursorPos, true);
                RefreshData();
            }

            //テキスト表示
            windEditSizeTxt.text = editBlockInfo.size.ToString();
            // Power is shown with two decimals, so 3 appears as 3.00.
            windPowerTxt.text = windPower.ToString("0.00");
            switch (windDir)
            {
                default: windDirTxt.text = ""; break;
                case 0: windDirTxt.text = "↑"; break;
                case 1: windDirTxt.text = "→"; break;
                case 2: windDirTxt.text = "↓"; break;
                case 3: windDirTxt.text = "←"; break;
            }

            if (statusTxt)
            {
                if ( blockDataList.ContainsKey( cursorPos ) )
                {
                    BlockData data = blockDataList[ cursorPos ];
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("選択中の風情報");
                    builder.AppendLine("位置 : " + cursorPos.ToString());
                    builder.AppendLine("向き : " + data.GetWindVector().ToString());
                    builder.AppendLine("速さ : " + data.GetWindPower().ToString("0.00"));
                    statusTxt.text = builder.ToString();
                }
                else
                {
                    statusTxt.text = cursorPos.ToString();

                }
            }
        }

        /// <summary>
        /// Sets whole-stage wind direction. Y picks one of four directions, and Enter applies it to
        /// every cell of the grid spanned by the data.
        /// </summary>
        void EditWindAllDir()
        {
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                windAllDir++;
                if (windAllDir >= 4)
                {
                    windAllDir = 0;
                }
            }
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                ChangeWindAllDir(windDirDic[windAllDir]);
            }

            switch (windAllDir)
            {
                default: windAllDirTxt.text = ""; break;
                case 0: windAllDirTxt.text = "↑"; break;
                case 1: windAllDirTxt.text = "→"; break;
                case 2: windAllDirTxt.text = "↓"; break;
                case 3: windAllDirTxt.text = "←"; break;
            }

            if ( statusTxt )
            {
                statusTxt.text = "";
            }

        }

        /// <summary>
        /// Sets whole-stage wind power. Each R1 or L1 repeat adds or removes 0.1 on every cell;
        /// there is no clamp here.
        /// </summary>
        void EditWindAllPow()
        {
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                ChangeWindAllPow( windAddPower );
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                ChangeWindAllPow(-windAddPower);
            }
            if (statusTxt)
            {
                statusTxt.text = "";
            }
        }

        /// <summary>
        /// ボス編集
        /// </summary>
        void EditBoss()
        {
            // R1/L1 cycle the boss kind from NONE to BOSS_006 with wraparound; the label comes
            // from the enum value's description.
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1) )
            {
                bossKind++;
                if ( bossKind >= BOSS_KIND.NUM )
                {
                    bossKind = BOSS_KIND.NONE;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                bossKind--;
                if (bossKind < BOSS_KIND.NONE)
                {
                    bossKind = BOSS_KIND.BOSS_006;
                }
            }
            bossKindTxt.text = bossKind.GetDescription();
            if ( statusTxt )
            {
                statusTxt.text = "";
            }

        }

        /// <summary>
        /// Moves one of the four player start markers. R1/L1 pick the player, the arrows move by
        /// one unit (every frame while R2/L2 are held), and Y toggles the facing. The menu swaps
        /// sides to follow the marker.
        /// </summary>
        void EditPlayerPos()
        {
            if ( InputManager.Instance.IsNpadTriggerKey( InputManager.KeyID.R1 , InputManager.PadID.PAD_1 ) )
            {
                editPlayer++;
                if (editPlayer >= plPosCursor.Length )
                {
                    editPlayer = 0;
                }
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                editPlayer--;
                if (editPlayer < 0 )
                {
                    editPlayer = plPosCursor.Length -1;
                }
            }

            // Holding R2 or L2 makes the arrows move every frame instead of by key repeat.
            bool isFast = false;
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1) ||
                InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
            {
                isFast = true;
            }
            if (( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
            {
                // Up and Right have no limit; Down and Left only move while that coordinate is
                // above 0.
                plPosCursor[editPlayer].position += (Vector3.up);
            }
            else if (( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
            {
                if (plPosCursor[editPlayer].position.y > 0)
                {
                    plPosCursor[editPlayer].position += (Vector3.down);
                }
            }
            else if (( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
            {
                if (plPosCursor[editPlayer].position.x > 0)
                {
                    plPosCursor[editPlayer].position += (Vector3.left);
                }
            }
            else if (( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
            {
                plPosCursor[editPlayer].position += (Vector3.right);
            }

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                plDir[editPlayer] = !plDir[editPlayer];
                // The marker label and plDir change together, so the scene shows the facing that
                // will be saved.
                plPosCursorTxt[editPlayer].text = plDir[editPlayer] ? "左" : "右";
            }

            PlayerIDTxt.text = "PL" + ( editPlayer +1).ToString();
            playerDirTxt.text = plDir[editPlayer] ? "左" : "右";
            // Swaps the menu's horizontal offsets between (30, 800) and (800, 30), depending on
            // whether the marker lies right or left of the camera center. MoveCursor,
            // EditClearFoodPos and EditExtendBubblePos do the same.
            if ( plPosCursor[ editPlayer ].position.x > _camera.transform.position.x )
            {
                menuTransform.offsetMin = new Vector2( 30.0f, menuTransform.offsetMin.y );
                menuTransform.offsetMax = new Vector2( 800.0f , menuTransform.offsetMax.y );
            }
            else
            {
                menuTransform.offsetMin = new Vector2(800.0f, menuTransform.offsetMin.y);
                menuTransform.offsetMax = new Vector2(30.0f, menuTransform.offsetMax.y);
            }

            if (statusTxt)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("編集中のプレイヤー情報");
                builder.AppendLine("位置 : " + plPosCursor[ editPlayer ].position.ToString());
                builder.AppendLine("向き : " + ( plDir[editPlayer] ? "左" : "右" ) );
                builder.AppendLine("ID : PL" + ( editPlayer + 1 ).ToString() );
                statusTxt.text = builder.ToString();
            }
        }

        /// <summary>
        /// 敵の編集
        /// </summary>
        void EditEnemy()
        {
            // Places enemies. R1/L1 choose the kind with wraparound, R2/L2 set the start delay,
            // and Y sets the facing. Enter places or replaces at the cursor, and holding Cancel
            // removes. R2/L2 are also the fast-move modifier, so holding them moves the cursor and
            // changes the delay together.
            MoveCursor(false);
            //敵種類
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1) )
            {
                enemyKind++;
                if ( enemyKind >= ENEMY_KIND.NUM )
                {
                    enemyKind = ENEMY_KIND.STAND;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                enemyKind--;
                if ( enemyKind < ENEMY_KIND.STAND)
                {
                    enemyKind = ENEMY_KIND.MONSUTA;
                }
            }
            //時差
            if ( InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.R2 , InputManager.PadID.PAD_1 ) )
            {
                // The delay steps by 0.1, is clamped to 0..60 and is shown with one decimal.
                enemyStartWait += 0.1f;
                if (enemyStartWait > 60.0f)
                {
                    enemyStartWait = 60.0f;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
            {
                enemyStartWait -= 0.1f;

                if (enemyStartWait < 0.0f)
                {
                    enemyStartWait = 0.0f;
                }
            }

            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                enemyIsLeft = !enemyIsLeft;
            }

            //敵配置
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                // Enemies are placed only in the press frame, unlike blocks and wind.
                CreateEnemy(cursorPos, enemyKind, enemyIsLeft, enemyStartWait);
            }
            //敵削除
            else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                // Removal repeats every frame Cancel is held, so sweeping the cursor clears a
                // path.
                DeleteEnemy(cursorPos);
            }
            enemyKindTxt.text = enemyKind.GetDescription();
            enemyDirTxt.text = enemyIsLeft ? "左" : "右";
            enemyStartWaitTxt.text = enemyStartWait.ToString("F1");

            if (statusTxt)
            {
                if (enemyDataList.ContainsKey(cursorPos))
                {
                    EnemyInfo data = enemyDataList[cursorPos];
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("選択中の敵情報");
                    builder.AppendLine("位置 : " + cursorPos.ToString());
                    builder.AppendLine("種類 : " + data.enemyKind.GetDescription() );
                    builder.AppendLine("向き : " + ( data.isLeft ?"左":"右"));
                    builder.AppendLine("時差 : " + data.startWait.ToString("F1"));
                    statusTxt.text = builder.ToString();
                }
                else
                {
                    statusTxt.text = cursorPos.ToString();

                }
            }

        }

        /// <summary>
        /// 泡発生機の編集
        /// </summary>
        void EditSpowner()
        {
            // Places bubble spawners. Y picks a template field and R1/L1 change it. Enter copies
            // the template to the cursor cell, and holding Cancel removes the spawner there. The
            // status panel shows the spawner already at the cursor, not the template.
            MoveCursor(false);
            //編集モード切り替え
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1))
            {
                spownerEditMode++;
                if (spownerEditMode > SPOWNER_EDIT_MODE.BOTTOM)
                {
                    spownerEditMode = SPOWNER_EDIT_MODE.TOP;
                }
            }

            //編集個所ごとに編集処理
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                switch (spownerEditMode)
                {
                    //変更
                    case SPOWNER_EDIT_MODE.WAIT_TIME:
                        // Wait time has no upper limit on R1, and L1 keeps it at least 0.1. Each
                        // bubble count stays within 0..10.
                        spownerInfo.spownWait += 0.1f;
                        break;
                    //変更
                    case SPOWNER_EDIT_MODE.NORMAL:
                        if ( spownerInfo.normalBubbleNum < 10)
                        {
                            spownerInfo.normalBubbleNum++;
                        }
                        break;
                    case SPOWNER_EDIT_MODE.BOM:
                        if (spownerInfo.bombBubbleNum < 10)
                        {
                            spownerInfo.bombBubbleNum++;
                        }
                        break;
                    case SPOWNER_EDIT_MODE.THUNDER:
                        if (spownerInfo.thunderBubbleNum < 10)
                        {
                            spownerInfo.thunderBubbleNum++;
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                switch (spownerEditMode)
                {
                    case SPOWNER_EDIT_MODE.WAIT_TIME:
                        spownerInfo.spownWait -= 0.1f;
                        if (spownerInfo.spownWait < 0.1f)
                        {
                            spownerInfo.spownWait = 0.1f;
                        }
                        break;
                    //変更
                    case SPOWNER_EDIT_MODE.NORMAL:
                        if (spownerInfo.normalBubbleNum > 0)
                        {
                            spownerInfo.normalBubbleNum--;
                        }
                        break;
                    case SPOWNER_EDIT_MODE.BOM:
                        if (spownerInfo.bombBubbleNum > 0)
                        {
                            spownerInfo.bombBubbleNum--;
                        }
                        break;
                    case SPOWNER_EDIT_MODE.THUNDER:
                        if (spownerInfo.thunderBubbleNum > 0)
                        {
                            spownerInfo.thunderBubbleNum--;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Placement copies the current template, so later edits to the template do not change
            // spawners already placed.
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.ENTER, InputManager.PadID.PAD_1))
            {
                CreateSpowner(cursorPos, spownerInfo );
            }
            else if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                DeleteSpowner(cursorPos);
            }

            // The selected field is drawn at alpha 0.5 and the others at 0.25.
            for (int i = 0; i < spownerEditMenuImg.Length; i++)
            {
                Color col = spownerEditMenuImg[i].color;
                col.a = (i == (int)(spownerEditMode)) ? 0.5f : 0.25f;
                spownerEditMenuImg[i].color = col;
            }
            for (int i = 0; i < spownerEditCursorObj.Length; i++)
            {
                spownerEditCursorObj[i].SetActive(i == (int)(spownerEditMode));
            }
            //テキスト表示
            spownerEditText[(int)SPOWNER_EDIT_MODE.WAIT_TIME].text = spownerInfo.spownWait.ToString("0.0");
            spownerEditText[(int)SPOWNER_EDIT_MODE.NORMAL].text = spownerInfo.normalBubbleNum.ToString();
            spownerEditText[(int)SPOWNER_EDIT_MODE.BOM].text = spownerInfo.bombBubbleNum.ToString();
            spownerEditText[(int)SPOWNER_EDIT_MODE.THUNDER].text = spownerInfo.thunderBubbleNum.ToString();

            if (statusTxt)
            {
                if ( spownerDataList.ContainsKey( cursorPos ) )
                {
                    BubbleSpownerInfo data = spownerDataList[cursorPos];
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("選択中の発生機情報");
                    builder.AppendLine("位置 : " + cursorPos.ToString());
                    builder.AppendLine("発生間隔 : " + data.spownWait.ToString("0.0"));
                    builder.AppendLine("発生個数 : ");
                    // Counts are appended on one line after the heading: normal, bomb, thunder.
                    builder.Append("普通[" + data.normalBubbleNum + "] ");
                    builder.Append("爆[" +  data.bombBubbleNum + "]");
                    builder.Append("雷[" + data.thunderBubbleNum + "]");
                    statusTxt.text = builder.ToString();
                }
                else
                {
                    statusTxt.text = cursorPos.ToString();

                }
            }
        }

        /// <summary>
        /// Moves the clear-food markers. R1/L1 step through 0..foodPosCursor.Length, where the last
        /// value selects every marker; with 15 markers the values run from 0 to 15, and 15 shows
        /// ALL.
        /// </summary>
        void EditClearFoodPos()
        {
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                editClearFood++;
                // The wrap uses > rather than >= so the extra ALL value can be reached.
                if (editClearFood > foodPosCursor.Length )
                {
                    editClearFood = 0;
                }
            }
            else if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                editClearFood--;
                if (editClearFood < 0)
                {
                    editClearFood = foodPosCursor.Length;
                }
            }

            bool isFast = false;
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1) ||
                InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
            {
                isFast = true;
            }
            // In ALL mode, one arrow input moves every marker by one unit, each checked against
            // its own zero limit, and the menu does not swap sides.
            if (editClearFood == foodPosCursor.Length)
            {
                for (int i = 0; i < foodPosCursor.Length; i++)
                {
                    if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                    {
                        foodPosCursor[i].position += (Vector3.up);
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                    {
                        if (foodPosCursor[i].position.y > 0)
                        {
                            foodPosCursor[i].position += (Vector3.down);
                        }
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
                    {
                        if (foodPosCursor[i].position.x > 0)
                        {
                            foodPosCursor[i].position += (Vector3.left);
                        }
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
                    {
                        foodPosCursor[i].position += (Vector3.right);
                    }
                }
            }
            else
            {
                if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                {
                    foodPosCursor[editClearFood].position += (Vector3.up);
                }
                else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                {
                    if (foodPosCursor[editClearFood].position.y > 0)
                    {
                        foodPosCursor[editClearFood].position += (Vector3.down);
                    }
                }
                else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
                {
                    if (foodPosCursor[editClearFood].position.x > 0)
                    {
                        foodPosCursor[editClearFood].position += (Vector3.left);
                    }
                }
                else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
                {
                    foodPosCursor[editClearFood].position += (Vector3.right);
                }

                if (foodPosCursor[editClearFood].position.x > _camera.transform.position.x)
                {
                    menuTransform.offsetMin = new Vector2(30.0f, menuTransform.offsetMin.y);
                    menuTransform.offsetMax = new Vector2(800.0f, menuTransform.offsetMax.y);
                }
                else
                {
                    menuTransform.offsetMin = new Vector2(800.0f, menuTransform.offsetMin.y);
                    menuTransform.offsetMax = new Vector2(30.0f, menuTransform.offsetMax.y);
                }
            }

            // Single markers are labelled from 1; for example, index 14 shows 15.
            ClearFoodIDTxt.text = ( editClearFood == foodPosCursor.Length ) ? "ALL" : ( editClearFood + 1 ).ToString();
            if (statusTxt)
            {
                if ( editClearFood == foodPosCursor.Length )
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("編集中のクリアフード情報");
                    builder.AppendLine("まとめて移動");
                    statusTxt.text = builder.ToString();
                }
                else
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("編集中のクリアフード情報");
                    builder.AppendLine("位置 : " + foodPosCursor[editClearFood].position.ToString());
                    builder.AppendLine("ID : " + ( editClearFood + 1 ).ToString() );
                    statusTxt.text = builder.ToString();
                }
            }
        }

        /// <summary>
        /// Edits the extend bubble slots. Y cycles the slots up to the marker count, R1/L1 change
        /// the lifetime by 0.5 within 0..300, and Cancel switches the slot on or off. The arrows
        /// move the marker only while it is on.
        /// </summary>
        void EditExtendBubblePos()
        {
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.Y, InputManager.PadID.PAD_1 ) )
            {
                editExtendBubble++;
                // Relies on EXTEND_KIND values matching marker indexes, starting at E_0.
                if ((int)editExtendBubble >= extendBubblePosCursor.Length )
                {
                    editExtendBubble = EXTEND_KIND.E_0;
                }
            }
            //編集個所ごとに編集処理
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                extendBubbleLifeTime[(int)editExtendBubble] += 0.5f;
                if (extendBubbleLifeTime[(int)editExtendBubble] > 300.0f)
                {
                    extendBubbleLifeTime[(int)editExtendBubble] = 300.0f;
                }
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                extendBubbleLifeTime[(int)editExtendBubble] -= 0.5f;
                if (extendBubbleLifeTime[(int)editExtendBubble] < 0.0f)
                {
                    extendBubbleLifeTime[(int)editExtendBubble] = 0.0f;
                }
            }
            if (InputManager.Instance.IsNpadTriggerKey(InputManager.KeyID.CANCEL, InputManager.PadID.PAD_1))
            {
                // The marker's active state is what SaveStageData stores as whether the slot is
                // used.
                extendBubblePosCursor[(int)editExtendBubble].gameObject.SetActive(!extendBubblePosCursor[(int)editExtendBubble].gameObject.activeSelf);
            }

            bool isFast = false;
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1) ||
                InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
            {
                isFast = true;
            }
            if (extendBubblePosCursor[(int)editExtendBubble].gameObject.activeSelf)
            {
                    if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1))
                    {
                        extendBubblePosCursor[(int)editExtendBubble].position += (Vector3.up);
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1))
                    {
                        if (extendBubblePosCursor[(int)editExtendBubble].position.y > 0)
                        {
                            extendBubblePosCursor[(int)editExtendBubble].position += (Vector3.down);
                        }
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1))
                    {
                        if (extendBubblePosCursor[(int)editExtendBubble].position.x > 0)
                        {
                            extendBubblePosCursor[(int)editExtendBubble].position += (Vector3.left);
                        }
                    }
                    else if ((isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1)) || InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1))
                    {
                        extendBubblePosCursor[(int)editExtendBubble].position += (Vector3.right);
                    }
            }
            ExtendBubbleIDTxt.text = editExtendBubble.ToString();
            // The set label shows a circle for an active slot and X for an inactive one.
            ExtendBubbleIsSetTxt.text = extendBubblePosCursor[(int)editExtendBubble].gameObject.activeSelf ? "○" : "X";
            ExtendBubbleIsLifeTxt.text = extendBubbleLifeTime[(int)editExtendBubble].ToString("0.0");


            if (extendBubblePosCursor[(int)editExtendBubble].position.x > _camera.transform.position.x)
            {
                menuTransform.offsetMin = new Vector2(30.0f, menuTransform.offsetMin.y);
                menuTransform.offsetMax = new Vector2(800.0f, menuTransform.offsetMax.y);
            }
            else
            {
                menuTransform.offsetMin = new Vector2(800.0f, menuTransform.offsetMin.y);
                menuTransform.offsetMax = new Vector2(30.0f, menuTransform.offsetMax.y);
            }

            if (statusTxt)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine("編集中のエクステンドバブル情報");
                builder.AppendLine("位置 : " + extendBubblePosCursor[(int)editExtendBubble].position.ToString());
                builder.AppendLine("ID : " + editExtendBubble.ToString());
                bool bActive = extendBubblePosCursor[(int)editExtendBubble].gameObject.activeSelf;
                builder.AppendLine("有効 : " + (bActive ? "○" : "x"));
                statusTxt.text = builder.ToString();
            }

        }

        /// <summary>
        /// Sets target clear times. R1/L1 change the S time and R2/L2 the A time by 1, never below
        /// 0 and with no upper limit; saving replaces zero with a default.
        /// </summary>
        void EditTimeRank()
        {
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R1, InputManager.PadID.PAD_1))
            {
                timeRankS += 1.0f;
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L1, InputManager.PadID.PAD_1))
            {
                timeRankS -= 1.0f;
                if (timeRankS < 0.0f)
                {
                    timeRankS = 0.0f;
                }
            }
            if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
            {
                timeRankA += 1.0f;
            }
            else if (InputManager.Instance.IsNpadRepeatKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1))
            {
                timeRankA -= 1.0f;
                if (timeRankA < 0.0f)
                {
                    timeRankA = 0.0f;
                }
            }
            TimeRankSTxt.text = timeRankS.ToString("0");
            TimeRankATxt.text = timeRankA.ToString("0");
        }

        /// <summary>
        /// Moves the grid cursor by one footprint of size (1x1 for decorations). It moves every
        /// frame while R2 or L2 is held and by key repeat otherwise, and returns whether it moved
        /// in this frame. It also updates the cursor transform and the menu side.
        /// </summary>
        bool MoveCursor(bool isDeco, BLOCK_SIZE size =  BLOCK_SIZE.SIZE1x1 )
        {
            if ( isDeco )
            {
                size = BLOCK_SIZE.SIZE1x1;
            }
            bool isMove = false;
            bool isFast = false;
            if (InputManager.Instance.IsNpadPressKey(InputManager.KeyID.L2, InputManager.PadID.PAD_1) ||
                InputManager.Instance.IsNpadPressKey(InputManager.KeyID.R2, InputManager.PadID.PAD_1))
            {
                isFast = true;
            }
            // Only one direction is applied per frame, checked in the order up, down, left, right.
            if ( ( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.UP, InputManager.PadID.PAD_1) )|| InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.UP, InputManager.PadID.PAD_1) )
            {
                // With a 2x2 size, Up from (4, 6) goes to (4, 8).
                cursorPos += new Vector3(0.0f , cusorDataDic[size].sizeY );
                isMove = true;
            }
            else if ( ( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.DOWN, InputManager.PadID.PAD_1) ) || InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.DOWN, InputManager.PadID.PAD_1) )
            {
                cursorPos +=  new Vector3(0.0f , -cusorDataDic[size].sizeY );
                // Down and Left clamp at 0; for example, Down from y 1 with a 2x2 step ends at 0,
                // not -1.
                if ( cursorPos.y <= 0)
                {
                    cursorPos.y = 0;
                }
                isMove = true;
            }
            else if (( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.LEFT, InputManager.PadID.PAD_1) ) || InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.LEFT, InputManager.PadID.PAD_1) )
            {
                cursorPos +=  new Vector3(-cusorDataDic[size].sizeX , 0.0f );
                if (cursorPos.x <= 0)
                {
                    cursorPos.x = 0;
                }
                isMove = true;
            }
            else if ( ( isFast && InputManager.Instance.IsNpadPressKey(InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1) ) || InputManager.Instance.IsNpadRepeatKey( InputManager.KeyID.RIGHT, InputManager.PadID.PAD_1) )
            {
                // Up and Right have no upper limit; InitCamera widens the view as the cursor goes
                // further.
                cursorPos +=  new Vector3(cusorDataDic[size].sizeX , 0.0f );
                isMove = true;
            }

            if ( cursorPos.x > _camera.transform.position.x )
            {
                menuTransform.offsetMin = new Vector2( 30.0f, menuTransform.offsetMin.y );
                menuTransform.offsetMax = new Vector2( 800.0f , menuTransform.offsetMax.y );
            }
            else
            {
                menuTransform.offsetMin = new Vector2(800.0f, menuTransform.offsetMin.y);
                menuTransform.offsetMax = new Vector2(30.0f, menuTransform.offsetMax.y);
            }
            // The cursor transform is moved in every call, even without input, so it follows
            // changes to cursorPos made elsewhere.
            cursor.position = cursorPos;
            return isMove;
        }

        #region GenerateBlock

        //ブロック生成
        void CreateBlock( bool isInit , Vector3 pos, BlockData data )
        {
            // Loading path. The core overload reads size and model name from editBlockInfo, so the
            // loaded values are copied there first. This also leaves the brush holding the last
            // loaded block's size and name.
            editBlockInfo.size     = data.blockSize;
            editBlockInfo.fileName = data.modelFileName;
            CreateBlock( isInit, pos, data.GetParent(), data.IsOneway(), data.IsDamage(), data.IsDisp(), data.IsChild(), data.IsDeco());
        }

        //ブロック情報に変換して渡す用
        void CreateBlock( bool isInit , Vector3 pos, Vector3 parentPos ,  EditBlockInfo info, bool isChild = false)
        {

            // Brush path. The kind becomes the one-way, damage and decoration flags, and placed
            // blocks are always displayed.
            CreateBlock(isInit, pos, parentPos, info.kind == BLOCK_KIND.ONEWAY, info.kind == BLOCK_KIND.DAMAGE, true , isChild , info.kind == BLOCK_KIND.DECO );
        }
        //実処理
        void CreateBlock(bool isInit ,  Vector3 pos , Vector3 parentPos , bool is_oneway , bool is_damage ,bool is_disp , bool isChild = false , bool isDeco = false)
        {

            // When a root block is placed interactively, whatever the brush footprint covers at
            // pos is cleared first. Loading (isInit) and child cells skip this step.
            if ( !isInit && !isChild )
            {
                DeleteBlock(pos , editBlockInfo.size);
            }
            // An existing entry is updated instead of a new one being made, so fields this method
            // does not set, such as wind and the decoration name, are kept.
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(is_disp);
            }
            else
            {
                data = blockDataList[pos];
            }
            data.isOneway       = is_oneway;
            data.isDamage       = is_damage;
            data.isDisp         = is_disp;
            data.isContact      = !isDeco;
            // Size and model name come from editBlockInfo, not from the arguments.
            data.blockSize      = editBlockInfo.size;
            data.SetParent(isChild, parentPos);
            data.modelFileName  = editBlockInfo.fileName;


            if ( !blockDataList.ContainsKey( pos ) )
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                blockDataList[pos] = data;

            }
            //サイズ分生成
            if (!isChild && data.isDisp)
            {
                // A displayed root writes child cells for the rest of its footprint, extending
                // right and down. A 2x2 root at (5, 10) marks (5, 9), (6, 10) and (6, 9) as
                // children pointing at (5, 10). Children are not displayed and get no model, and
                // decorations get no children.
                if ( !isDeco && cusorDataDic.ContainsKey(data.blockSize) )
                {
                    for (int i = 0; i < cusorDataDic[data.blockSize].sizeX; i++)
                    {
                        for (int j = 0; j < cusorDataDic[data.blockSize].sizeY; j++)
                        {
                            if (!(i == 0 && j == 0))
                            {
                                CreateBlock(isInit, pos + new Vector3(i, -j), pos, is_oneway, is_damage, false, true, false);
                            }
                        }
                    }
                }

                // Any model already at pos is replaced by one for the new data.
                DeleteBlockModel( pos );
                CreateBlockModel(pos, data, isDeco );
            }

            // Interactive placement also refreshes the wind arrow for the cell; isBase false
            // limits this to the cell itself.
            if (!isInit)
            {
                CreateWind(pos, data, false);
            }
        }

        /// <summary>
        /// Rents the model named in data and places it only when the cell has no model yet. Block
        /// models sit one unit above the cell; decorations sit at the cell itself.
        /// </summary>
        void CreateBlockModel( Vector3 pos , BlockData data , bool isDeco )
        {
            if ( !blockList.ContainsKey(pos) )
            {
                ModelController mdlCtrl = ModelManager.Instance.RentBlock(data.modelFileName);
                if ( mdlCtrl )
                {
                    if ( isDeco )
                    {
                        mdlCtrl.transform.position = pos;
                    }
					else
					{
						mdlCtrl.transform.position = pos + new Vector3(0.0f, 1.0f);
					}

					mdlCtrl.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    mdlCtrl.transform.localRotation = Quaternion.identity;
                    blockList.Add(pos, mdlCtrl);
                    mdlCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
                }
            }
        }

        /// <summary>
        /// Removes block data at pos and at the cells tied to it. A child cell, or one that is not
        /// displayed, is cleared, and its parent is deleted in turn, so erasing any cell of a large
        /// block reaches its root. A displayed root loses its model and its children, both by its
        /// stored size and by size, the footprint of the block about to replace it.
        /// </summary>
        void DeleteBlock( Vector3 pos , BLOCK_SIZE size , bool isChild = false )
        {
            if ( blockDataList.ContainsKey( pos ) )
            {
                BlockData data = blockDataList[pos];
                if ((!data.IsDeco() && data.IsChild()) || !data.isDisp)
                {
                    Vector3 parentPos = data.GetParent();
                    data.isDisp     = false;
                    data.isContact  = false;
                    data.SetParent(false, new Vector3( -1.0f , -1.0f ) );
                    blockDataList[pos] = data;

                    // The parent link is followed with 1x1, so the root is handled by its own
                    // stored size.
                    DeleteBlock(parentPos, BLOCK_SIZE.SIZE1x1 );
                    //サイズ分削除
                    if (size != BLOCK_SIZE.SIZE1x1 && cusorDataDic.ContainsKey(size))
                    {
                        // This also clears the cells under a larger footprint starting here.
                        for ( int i = 0; i < cusorDataDic[size].sizeX; i++)
                        {
                            for (int j = 0; j < cusorDataDic[size].sizeY; j++)
                            {
                                if (!(i == 0 && j == 0))
                                {
                                    DeleteBlock(pos + new Vector3(i, -j), BLOCK_SIZE.SIZE1x1, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A displayed cell here is a root or a decoration; its model goes back to the
                    // pool.
                    if (data.isDisp)
                    {
                        DeleteBlockModel(pos);
                        data.isDisp = false;
                        data.isContact = false;
                        blockDataList[pos] = data;
                        // A cell with nothing left, as IsActive decides, is dropped from the
                        // dictionary. The local copy is still used by the loops below.
                        if( !data.IsActive() )
                        {
                            blockDataList.Remove(pos);
                        }
                        //サイズ分処理
                        if (!data.IsChild() && cusorDataDic.ContainsKey(data.blockSize))
                        {
                            for ( int i = 0; i < cusorDataDic[data.blockSize].sizeX; i++)
                            {
                                for (int j = 0; j < cusorDataDic[data.blockSize].sizeY; j++)
                                {
                                    if (!(i == 0 && j == 0))
                                    {
                                        DeleteBlock(pos + new Vector3(i, -j), BLOCK_SIZE.SIZE1x1, true);
                                    }
                                }
                            }
                        }
                        // For example, placing a 2x2 over a 1x1 root at (3, 3) also clears (3, 2),
                        // (4, 3) and (4, 2).
                        if (cusorDataDic.ContainsKey(size))
                        {
                            for (int i = 0; i < cusorDataDic[size].sizeX; i++)
                            {
                                for (int j = 0; j < cusorDataDic[size].sizeY; j++)
                                {
                                    if (!(i == 0 && j == 0))
                                    {
                                        DeleteBlock(pos + new Vector3(i, -j), BLOCK_SIZE.SIZE1x1, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the origin cell's model to the pool; child cells never have one.
        /// </summary>
        void DeleteBlockModel( Vector3 pos )
        {
            if (blockList.ContainsKey(pos))
            {
                blockList[pos].GetComponent<ModelController>().Return();
                blockList.Remove(pos);
            }
        }
        //装飾生成
        void CreateDeco( Vector3 pos )
        {
            // Placing a decoration keeps any block or wind data already in the cell and only sets
            // the decoration model name from the brush.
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
            CreateDeco(pos,  data);

        }

        /// <summary>
        /// Replaces any decoration model in the cell, rents the named one at the cell position and
        /// stores the data. The data is stored even if renting fails.
        /// </summary>
        void CreateDeco(Vector3 pos , BlockData data )
        {
            if ( decoBlockList.ContainsKey( pos ) )
            {

                decoBlockList[pos].GetComponent<ModelController>().Return();
                decoBlockList.Remove(pos);
            }
            ModelController mdlCtrl = ModelManager.Instance.RentBlock(data.decoModelFileName);
            if (mdlCtrl)
            {
                mdlCtrl.transform.position = pos;
                mdlCtrl.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                mdlCtrl.transform.localRotation = Quaternion.identity;
                decoBlockList.Add(pos, mdlCtrl);
                mdlCtrl.SetMotionTrigger(ModelController.MOTION_TRIGGER.APPEAR);
            }
            if ( !blockDataList.ContainsKey( pos ) )
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                blockDataList[pos] = data;

            }
        }


        /// <summary>
        /// Removes the decoration model and its name, and drops the cell if nothing else is left in
        /// it.
        /// </summary>
        void DeleteDeco( Vector3 pos )
        {
            if (decoBlockList.ContainsKey(pos))
            {
                decoBlockList[pos].GetComponent<ModelController>().Return();
                decoBlockList.Remove(pos);
            }
            if (blockDataList.ContainsKey(pos))
            {
                BlockData data = blockDataList[pos];
                data.decoModelFileName = "";
                blockDataList[pos] = data;
                if ( !data.IsActive() )
                {
                    blockDataList.Remove(pos);
                }
            }
        }

        //すべてのブロックにwindの風をセット
        void ChangeWindAllDir( Vector2 dir )
        {
            // Max on an empty key set throws, which is why an empty stage returns early.
            if (blockDataList.Count <= 0)
            {
                return;
            }
            // Covers every cell from (0, 0) to the largest x and y in use, empty ones included.
            // With largest keys x 3 and y 2, that is 4 by 3 = 12 cells, each created if missing.
            int maxX = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.x));
            int maxY = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.y));
            for (int i = 0; i <= maxX; i++)
            {
                for (int j = 0; j <= maxY; j++)
                {
                    ChangeWindDir( new Vector3( i , j ) , dir );
                }
            }
        }

        /// <summary>
        /// Adds power to every cell of the same rectangle that ChangeWindAllDir covers, creating
        /// missing cells; also returns early on an empty stage.
        /// </summary>
        void ChangeWindAllPow( float power )
        {
            if (blockDataList.Count <= 0)
            {
                return;
            }
            int maxX = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.x));
            int maxY = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.y));
            for (int i = 0; i <= maxX; i++)
            {
                for (int j = 0; j <= maxY; j++)
                {
                    AddWindPower(new Vector3(i, j), power);
                }
            }
        }

        //すべての風を削除
        void DeleteWindAll()
        {
            int maxX = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.x));
            int maxY = Mathf.CeilToInt(blockDataList.Keys.ToArray().Max(c => c.y));
            for (int i = 0; i <= maxX; i++)
            {
                for (int j = 0; j <= maxY; j++)
                {
                    DeleteWind( new Vector3(i, j) , false);
                }
            }
        }
        //ブロックデータ取得
        BlockData GetBlockData(Vector3 pos)
        {
            // A missing cell gives a fresh, empty BlockData that is not stored.
            if (!blockDataList.ContainsKey(pos))
            {
                return new BlockData(false);
            }
            else
            {
                return blockDataList[pos];
            }
        }
        //風の向きをセット
        void ChangeWindDir(Vector3 pos, Vector2 dir, bool isBase = true)
        {
            // Sets the wind direction for a cell, creating new cells with windDefPower, and
            // creates or turns the wind arrow at the cell center. The arrow is shown only for
            // positive power and a nonzero direction. With isBase, the footprint of
            // editBlockInfo.size gets the same direction.
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
                //風をセット
                data.SetWindVector( dir );
                data.SetwindPower( windDefPower );
                blockDataList.Add(pos, data);
            }
            else
            {
                data = blockDataList[pos];
                data.SetWindVector(dir);
                blockDataList[pos] = data;
            }
            if (!windList.ContainsKey(pos))
            {
                GameObject obj = Instantiate(windPrefab);
                obj.transform.parent = windParent;
                // Arrows sit half a cell in from the cell's corner coordinate, at its center.
                obj.transform.position = pos + new Vector3(0.5f, 0.5f);
                obj.GetComponent<WindObject>().SetWindPower(windDefPower);
                // Turns the arrow's up axis onto the direction, so the arrow for (1, 0) points
                // right.
                obj.transform.localRotation = Quaternion.FromToRotation(Vector3.up, (Vector3)dir);
                obj.SetActive(data.GetWindPower() > 0.0f && data.GetWindVector() != Vector2.zero);
                windList.Add(pos, obj);
            }
            else
            {
                windList[pos].transform.localRotation = Quaternion.FromToRotation(Vector3.up, (Vector3)dir);
                windList[pos].SetActive(data.GetWindPower() > 0.0f && data.GetWindVector() != Vector2.zero);
            }
            if (isBase)
            {
                if (cusorDataDic.ContainsKey(editBlockInfo.size))
                {
                    for ( int i = 0; i < cusorDataDic[editBlockInfo.size].sizeX; i++ )
                    {
                        for ( int j = 0; j < cusorDataDic[editBlockInfo.size].sizeY; j++ )
                        {
                            if (!( i == 0 && j == 0 ))
                            {
                                ChangeWindDir( pos + new Vector3( i, -j ), dir, false );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds power to a cell's wind. A new cell gets the power directly, and an existing one
        /// that has nothing left after the change is dropped. Arrows created here face windAllDir,
        /// and an arrow is shown only when the cell's direction is nonzero.
        /// </summary>
        void AddWindPower(Vector3 pos, float power)
        {
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
                data.SetwindPower( power );
                blockDataList.Add(pos, data);
            }
            else
            {
                data = blockDataList[pos];
                //風をセット
                data.AddwindPower(power);
                blockDataList[pos] = data;
                if ( !data.IsActive())
                {
                    blockDataList.Remove(pos);
                }
            }
            if (!windList.ContainsKey(pos))
            {
                GameObject obj = Instantiate(windPrefab);
                obj.transform.parent = windParent;
                obj.transform.position = pos + new Vector3(0.5f, 0.5f);
                obj.GetComponent<WindObject>().SetWindPower(data.GetWindPower());
                obj.transform.localRotation = Quaternion.FromToRotation(Vector3.up, (Vector3)windDirDic[windAllDir]);
                obj.SetActive(data.GetWindVector() != Vector2.zero);
                windList.Add(pos, obj);
            }
            else
            {
                windList[pos].GetComponent<WindObject>().SetWindPower(data.GetWindPower());
                windList[pos].SetActive(data.GetWindVector() != Vector2.zero);
            }
        }

        /// <summary>
        /// Sets a cell's wind power outright; new cells also take the whole-stage direction.
        /// CreateWind uses this to push the power into an existing cell.
        /// </summary>
        void ChangeWindPower(Vector3 pos, float power)
        {
            BlockData data;
            if (!blockDataList.ContainsKey(pos))
            {
                data = new BlockData(false);
                data.SetWindVector(windDirDic[windAllDir]);
                data.SetwindPower(power);
                blockDataList.Add(pos, data);
            }
            else
            {
                data = blockDataList[pos];
                //風をセット
                data.SetwindPower(power);
                blockDataList[pos] = data;
                if ( !data.isDisp )
                {
                    blockDataList[pos] = data;
                }
                if (!data.IsActive())
                {
                    blockDataList.Remove(pos);
                }
            }
            if (!windList.ContainsKey(pos))
            {
                GameObject obj = Instantiate(windPrefab);
                obj.transform.parent = windParent;
                obj.transform.position = pos + new Vector3(0.5f, 0.5f);
                obj.GetComponent<WindObject>().SetWindPower(power);
                obj.transform.localRotation = Quaternion.FromToRotation(Vector3.up, (Vector3)windDirDic[windAllDir]);
                obj.SetActive(data.GetWindPower() > 0.0f && data.GetWindVector() != Vector2.zero);
                windList.Add(pos, obj);
            }
            else
            {
                windList[pos].GetComponent<WindObject>().SetWindPower(power);
                windList[pos].SetActive(true);
                windList[pos].SetActive(data.GetWindVector() != Vector2.zero);
            }
        }

        /// <summary>
        /// Creates or updates the wind arrow for a cell from the power and rotation in data. It
        /// stores data for new cells, and for existing cells it merges direction and power through
        /// ChangeWindDir and ChangeWindPower. With isBase, every other cell of the
        /// editBlockInfo.size footprint gets the same wind.
        /// </summary>
        void CreateWind(Vector3 pos , BlockData data , bool isBase )
        {
            if (!windList.ContainsKey(pos))
            {
                GameObject obj = Instantiate( windPrefab );
                obj.transform.parent = windParent;
                obj.transform.position = pos + new Vector3(0.5f, 0.5f);
                obj.GetComponent<WindObject>().SetWindPower(data.GetWindPower() );
                obj.transform.localRotation = data.GetWindRot();
                obj.SetActive( data.GetWindPower() > 0.0f && data.GetWindVector() != Vector2.zero);
                windList.Add(pos, obj);
            }
            else
            {
                windList[pos].GetComponent<WindObject>().SetWindPower( data.GetWindPower() );
                windList[pos].transform.localRotation = data.GetWindRot();
                windList[pos].SetActive( data.GetWindPower() > 0.0f && !data.GetWindVector().Equals( Vector2.zero ) );
            }

            if (!blockDataList.ContainsKey(pos))
            {
                blockDataList.Add(pos, data);
            }
            else
            {
                // An existing entry is kept only when data is both displayed and solid; otherwise
                // it is replaced by data. Either way, the wind is merged below.
                if (!data.isDisp)
                {
                    blockDataList[pos] = data;
                }
                if (!data.isContact)
                {
                    blockDataList[pos] = data;
                }

                // isBase false keeps the direction change to this cell; the footprint is handled
                // below.
                ChangeWindDir( pos ,data.GetWindVector() , false);
                ChangeWindPower( pos , data.GetWindPower() );
            }
            //サイズに合わせて同データをが追加されるようにする
            if (isBase)
            {
                if (cusorDataDic.ContainsKey(editBlockInfo.size))
                {
                    for ( int i = 0; i < cusorDataDic[editBlockInfo.size].sizeX; i++ )
                    {
                        for ( int j = 0; j < cusorDataDic[editBlockInfo.size].sizeY; j++ )
                        {
                            if (!( i == 0 && j == 0 ))
                            {
                                Vector3 offsetPos = pos + new Vector3(i, -j);
                                // Footprint cells that already have data keep it and take the base
                                // cell's wind. Empty ones are given data with ResetBlock called on
                                // it.
                                BlockData offsetData = blockDataList.ContainsKey(offsetPos) ? blockDataList[offsetPos] : data;
                                if (!blockDataList.ContainsKey(offsetPos))
                                {
                                    offsetData.ResetBlock();
                                }
                                else
                                {
                                    offsetData.SetWindVector(data.GetWindVector());

                                    offsetData.SetwindPower(data.GetWindPower());
                                }

                                CreateWind(offsetPos, offsetData, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the arrow, clears the cell's wind with InitWindData, and drops the cell if
        /// nothing is left. With isBase, the whole editBlockInfo.size footprint is cleared.
        /// </summary>
        void DeleteWind( Vector3 pos ,bool isBase  )
        {
            if ( windList.ContainsKey( pos ) )
            {
                Destroy( windList[ pos ] );
                windList.Remove( pos );
            }
            if ( blockDataList.ContainsKey( pos ) )
            {
                BlockData data = blockDataList[pos];
                data.InitWindData();
                blockDataList[pos] = data;
                if (!data.IsActive())
                {
                    blockDataList.Remove(pos);
                }
            }
            if ( isBase )
            {
                if ( cusorDataDic.ContainsKey( editBlockInfo.size ) )
                {
                    for ( int i = 0; i < cusorDataDic[editBlockInfo.size].sizeX; i++ )
                    {
                        for ( int j = 0; j < cusorDataDic[editBlockInfo.size].sizeY; j++ )
                        {
                            if ( !( i == 0 && j == 0 ) )
                            {
                                Vector3 offsetPos = pos + new Vector3( i, -j );
                                DeleteWind( offsetPos , false);
                            }
                        }
                    }
                }
            }
        }
        #endregion GenerateBlock

        //敵生成
        void CreateEnemy( Vector3 pos ,  ENEMY_KIND kind , bool isLeft , float startWait)
        {
			// One enemy per cell. An occupied cell is emptied and the call repeated, so the new
			// kind, facing and delay replace the old enemy.
			if (!enemyList.ContainsKey(pos))
			{
					ModelController enemyCtrl = ModelManager.Instance.RentEnemy(kind);
					if (enemyCtrl)
					{
						GameObject enemyObj = enemyCtrl.gameObject;
						enemyObj.transform.parent = enemyParent;
						enemyObj.transform.position = pos;
						// Facing and idle motion are set at once, so the placed model shows how
						// the stage will start.
						enemyObj.GetComponent<ModelController>().SetMotionState_Face(isLeft ? ModelController.FACE.LEFT : ModelController.FACE.RIGHT, false);
						enemyObj.GetComponent<ModelController>().SetMotionTrigger(ModelController.MOTION_TRIGGER.IDLE);
						enemyList.Add(pos, enemyObj);
					}
			}
            else
            {
                DeleteEnemy(pos);
                CreateEnemy(pos, kind, isLeft, startWait);
            }

            // The saved entry records its own cell as startPos, which LoadStageData passes back
            // here.
            if (!enemyDataList.ContainsKey(pos))
            {
                EnemyInfo info = new EnemyInfo();
                info.enemyKind = kind;
                info.startPos = pos;
                info.startWait = startWait;
                info.isLeft = isLeft;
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

        }

        void DeleteEnemy( Vector3 pos )
        {
            if (enemyList.ContainsKey(pos))
            {
                enemyList[pos].GetComponent<ModelController>().Return();
                enemyList.Remove(pos);
            }
            if (enemyDataList.ContainsKey(pos))
            {
                enemyDataList.Remove(pos);
            }
        }

        /// <summary>
        /// One spawner per cell, replaced the same way as enemies. The marker is a clone of
        /// spownerObj, and the stored settings are info with startPos set to the cell.
        /// </summary>
        void CreateSpowner( Vector3 pos , BubbleSpownerInfo info)
        {
            if (!spownerList.ContainsKey(pos))
            {
                GameObject spownObj = Instantiate( spownerObj );
                spownObj.transform.parent = spownerParent;
                spownObj.transform.position = pos;
                spownObj.SetActive(true);
                spownerList.Add(pos, spownObj);
            }
            else
            {
                DeleteSpowner(pos);
                CreateSpowner(pos, info );
            }

            if (!spownerDataList.ContainsKey(pos))
            {
                BubbleSpownerInfo data = new BubbleSpownerInfo();
                data = info;
                data.startPos = pos;
                spownerDataList.Add(pos, data);
            }
            else
            {
                BubbleSpownerInfo data = spownerDataList[pos];
                data = info;
                data.startPos = pos;
                spownerDataList[pos] = data;
            }

        }

        /// <summary>
        /// Destroys the marker clone and forgets the cell's settings.
        /// </summary>
        void DeleteSpowner( Vector3 pos )
        {
            if (spownerList.ContainsKey(pos))
            {
                Destroy(spownerList[pos]);
                spownerList.Remove(pos);
            }
            if (spownerDataList.ContainsKey(pos))
            {
                spownerDataList.Remove(pos);
            }
        }

        /// <summary>
        /// Writes all cell data into stageData. It sizes the table from the largest x and y keys,
        /// cast to int (largest keys (30, 12) give SetBlockDataSize(30, 12)), then writes each cell
        /// and rebuilds the table. Nothing happens when there are no cells.
        /// </summary>
        void RefreshData()
        {
            if( blockDataList.Keys.Count > 0 )
            {
                //最大マップサイズを取得
                float maxX = blockDataList.Keys.ToArray().Max(c => c.x);
                float maxY = blockDataList.Keys.ToArray().Max(c => c.y);

                stageData.SetBlockDataSize((int)maxX, (int)maxY);
            
                //書きこみ
                foreach (var data in blockDataList)
                {
                    // Keys are whole numbers, so the int casts give exact cell indexes.
                    BlockData bd = data.Value;
                    Vector3 keys = data.Key;
                    stageData.SetBlockData(bd, (int)keys.x, (int)keys.y);
                }

                stageData.RefreshDataTbl();
            }
        }
        /// <summary>
        /// Fits the orthographic camera to the used area: at least 50 by 28 cells, and at least two
        /// cells past the cursor, scaled by the larger of the width and height ratios. An empty
        /// stage with the cursor at (0, 0) gives orthographicSize 14.1 and position (25, 15, -10).
        /// A largest x of 99 gives width 100, ratio 2, orthographicSize 28.1 and position (50, 29,
        /// -10).
        /// </summary>
        void InitCamera( ref Camera cam)
        {
            if (blockDataList == null) return;
            //横のサイズが足りない場合は補正する
            float sizeX = ( blockDataList.Count <= 0 ) ? 1 :  blockDataList.Keys.ToArray().Max(c => c.x) + 1.0f;//xサイズ
            float sizeY = ( blockDataList.Count <= 0 ) ? 1 :  blockDataList.Keys.ToArray().Max(c => c.y) + 1.0f; 
            // Keeps the cursor cell and the cell after it inside the view.
            sizeX = sizeX < cursorPos.x + 2.0f ? cursorPos.x + 2.0f : sizeX;
            sizeY = sizeY < cursorPos.y + 2.0f ? cursorPos.y + 2.0f : sizeY;

            if (sizeX < WIND_POW_MAX) { sizeX = WIND_POW_MAX; }
            if (sizeY < 28.0f) { sizeY = 28.0f; }

            float wRate = sizeX / WIND_POW_MAX;
            float hRate = sizeY / 28.0f;

            //補正したサイズを補正する
            float magRate = wRate > hRate ? wRate : hRate;
            cam.orthographicSize = (28.0f * 0.5f) * magRate + 0.1f;
            Vector3 camPos = new Vector3(sizeX * 0.5f, 28.0f * 0.5f * magRate + 1.0f, -10.0f);
            cam.transform.position = camPos;
        }

        /// <summary>
        /// Empties the editor. Pooled block, decoration and enemy models go back through ReturnAll,
        /// instantiated wind arrows and spawner clones are destroyed, every dictionary is cleared
        /// and stageData is reset.
        /// </summary>
        void InitStageData()
        {
            ModelManager.Instance.ReturnAll();
            blockList.Clear();
            decoBlockList.Clear();
            foreach( var d in windList )
            {
                Destroy( d.Value );
            }
            windList.Clear();
            blockDataList.Clear();
            enemyList.Clear();
            enemyDataList.Clear();
            foreach ( var d in spownerList )
            {
                Destroy( d.Value );
            }
            spownerList.Clear();
            spownerDataList.Clear();
            stageData.Init();

        }

        //ブロック配置記録
        void SaveStageData()
        {
            // Only a stage with at least one cell is saved.
            if (blockDataList.Keys.Count > 0)
            {
				// Marker local positions are stored as the start positions of players, foods and
				// extend bubbles; LoadStageData restores them the same way.
				for (int i = 0; i < plPosCursor.Length; i++)
				{
					stageData.SetPlayerStartPos((PLAYER_CTRL)i, plPosCursor[i].localPosition);
				}
				for (int i = 0; i < plDir.Length; i++)
				{
					stageData.playerIsLeft[i] = plDir[i];
				}

				// Enemy and spawner lists are rebuilt from the dictionaries, one entry per
				// occupied cell.
				stageData.enemyList.Clear();
                foreach (var val in enemyDataList)
                {
                    stageData.enemyList.Add(val.Value);
                }

                stageData.spownerList.Clear();
                foreach (var val in spownerDataList)
                {
                    stageData.spownerList.Add(val.Value);
                }

                //クリアフード情報セット
                for (int i = 0; i < foodPosCursor.Length; i++)
                {
                    stageData.SetClearFoodPos(i, foodPosCursor[i].localPosition);
                }
                //エクステンド情報
                for (int i = 0; i < extendBubblePosCursor.Length; i++)
                {
                    stageData.SetExBubblePos((EXTEND_KIND)i, extendBubblePosCursor[i].localPosition);
                    stageData.SetExBubble((EXTEND_KIND)i, extendBubblePosCursor[i].gameObject.activeSelf);
                    stageData.SetExBubbleLife((EXTEND_KIND)i, extendBubbleLifeTime[i]);
                }

                stageData.bossKind = bossKind;
                // A zero or negative target becomes 30 for S and 60 for A.
                stageData.clearRankTimeS = timeRankS <= 0.0f ? 30.0f  : timeRankS;
                stageData.clearRankTimeA = timeRankA <= 0.0f ?60.0f : timeRankA;

                // Cell data is written last, and then the stage id is set on the asset.
                RefreshData();
                CreateAsset(GlobalData.Instance.GetStageID());
            }
        }

        /// <summary>
        /// Stamps the current stage id onto the working asset.
        /// </summary>
        void CreateAsset(int id)
        {
            stageData.SetStageID(id);
        }
        //親の絵文字を取得
        static string ParentFile(string name)
        {
            // Splits name at " 1" followed by any one character and rejoins the parts with a dot;
            // "rock 1.png" gives "rock.png". The greedy item group takes the last such match.
            // Returns null when the pattern does not match.
            var match = Regex.Match(name, @"(?<item>.*) 1.(?<extension>.*)");
            if (!match.Success)
            {
                return null;
            }

            return string.Format("{0}.{1}", match.Groups["item"], match.Groups["extension"]);
        }


        //ブロック配置読み込み
        void LoadStageData( int id )
        {
            // Clears the editor, then rebuilds blocks, wind, decorations, markers, enemies,
            // spawners, boss and target times from stageData.
            ModelManager.Instance.ReturnAll();
            InitStageData();

            stageData.RefreshDataTbl();

            //マップ情報を元に一時データを残す
            int maxX = stageData.GetXNum();
            int maxY = stageData.GetYNum();
            // One BlockData is reused for every cell and filled by reference.
            BlockData bd = new BlockData(false);
            for (int i = 0; i < maxX; i++)
            {
                for (int j = 0; j < maxY; j++)
                {
                    stageData.GetBlockData(ref bd, i, j);
                    bd.SetModelFileName();
                    bd.SetDecoModelFileName();
                    // A solid cell that is neither displayed nor a child is written back with
                    // contact cleared and gets no block.
                    if (bd.IsContact() && !bd.IsDisp() && !bd.IsChild())
                    {
                        bd.isContact = false;
                        stageData.SetBlockData(bd, i, j);
                    }
                    else if (bd.IsContact() || bd.IsDisp())
                    {
                        // isInit true skips clearing the footprint and updating the wind, since
                        // wind is handled right after.
                        CreateBlock(true, new Vector3(i, j), bd);
                    }
                    // Wind is rebuilt without footprint spreading, because each covered cell
                    // carries its own stored wind.
                    if (bd.GetWindPower() > 0.0f)
                    {
                        CreateWind( new Vector3(i, j) ,  bd, false);
                    }

                    if (bd.IsDecoModel())
                    {
                        CreateDeco( new Vector3(i, j) ,bd );
                    }
                }
            }
            //プレイヤー位置の設定
            for (int i = 0; i < plPosCursor.Length; i++)
            {
                // Markers take the stored positions, and the facing labels are refreshed to match
                // plDir.
                plPosCursor[i].localPosition = stageData.GetPlayerStartPos((PLAYER_CTRL)i);
            }
            for (int i = 0; i < plDir.Length; i++)
            {
                plDir[i] = stageData.playerIsLeft[i];
                plPosCursorTxt[i].text = plDir[i] ? "左" : "右";
            }

            //敵データ適用
            foreach( var val in stageData.enemyList )
            {
                // Enemies and spawners are placed at their stored start cells through the same
                // creators used in interactive editing.
                CreateEnemy(val.startPos, val.enemyKind, val.isLeft, val.startWait);
            }

            foreach (var val in stageData.spownerList)
            {
                CreateSpowner( val.startPos , val );
            }

            //クリアフード設定
            for (int i = 0; i < foodPosCursor.Length; i++)
            {
                foodPosCursor[i].localPosition = stageData.GetClearFoodPos(i);
            }
            //エクステンドバブル
            for (int i = 0; i < extendBubblePosCursor.Length; i++)
            {
                extendBubblePosCursor[i].localPosition = stageData.GetExBubblePos((EXTEND_KIND)i);
                // The stored on/off flag becomes the marker's active state, which
                // EditExtendBubblePos reads.
                extendBubblePosCursor[i].gameObject.SetActive(stageData.IsExBubble( (EXTEND_KIND)i ) );
                extendBubbleLifeTime[i] = stageData.GetExBubbleLife((EXTEND_KIND)i);

            }
            bossKind = stageData.bossKind;
            // Targets of zero or less fall back to 30 and 60, the same defaults used when saving.
            timeRankS = stageData.clearRankTimeS <= 0.0f ? 30.0f : stageData.clearRankTimeS;
            timeRankA = stageData.clearRankTimeA <= 0.0f ? 60.0f : stageData.clearRankTimeA;
        }



        void Capture(int id)
        {            
        }
    }
}
