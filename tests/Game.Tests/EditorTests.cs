// The user stage editor with its tables and prefabs made here as the share_stage_editor bundle: a stage edited with
// the pad, saved to a slot and loaded back, then handed to a test play and restored when the stage scene returns;
// a soft reset from a test play leaves editor mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LORNEREX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// DeclaredOnly makes GetField see only the one type it is called on, so Set walks the base
        /// types itself to reach fields declared by a base class.
        /// </summary>
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Sets a serialized field, as the inspector does.
        private static T Set<T>(T target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            // No type in the chain declares the field, so a renamed serialized field fails the
            // test here instead of leaving a default behind.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static T Row<T>(int id) where T : ScriptableObject
        {
            return Set(ScriptableObject.CreateInstance<T>(), "iconData", new EditIconData { id = id });
        }

        private static TTable Table<TTable, TRow>(params TRow[] rows) where TTable : ScriptableObject
        {
            return Set(ScriptableObject.CreateInstance<TTable>(), "list", rows.ToList());
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A 50x28 stage with a floor and two-cell side walls, which the editor keeps as the border.
        private static StageData Walls()
        {
            var stage = ScriptableObject.CreateInstance<StageData>();
            // Takes the last cell index on each axis: 49 and 27 give the 50x28 grid that the loops
            // below fill.
            stage.SetBlockDataSize(49, 27);
            for (int x = 0; x < 50; x++)
            {
                for (int y = 0; y < 28; y++)
                {
                    // Columns 0, 1, 48 and 49 make the two-cell side walls, and row 0 is the
                    // floor.
                    if (x < 2 || x >= 48 || y == 0)
                    {
                        stage.SetBlockData(new BlockData(true) { modelFileName = "wall_001" }, x, y);
                    }
                }
            }
            return stage;
        }

        // The bundle's assets; the prefabs sit under an inactive holder, out of play as assets are.
        private static Dictionary<string, UnityEngine.Object> EditorBundle()
        {
            var block = Row<EditBlockData>(0);
            (block.modelFileName, block.blockSize) = ("block_001", BLOCK_SIZE.SIZE2x2);
            var enemy = Row<EditEnemyData>(0);
            (enemy.enemyKind, enemy.angryLv) = (ENEMY_KIND.JUMP_V, 2u);
            var wind = Row<EditWindData>(0);
            (wind.windDir, wind.windPower, wind.blockSize) = (DIR.RIGHT, EditWindData.WindPower.MIDDLE, BLOCK_SIZE.SIZE2x2);
            var image = Row<EditImageData>(0);
            image.stageData = Walls();

            var assets = new GameObject("share_stage_editor");
            // Components added under an inactive holder get no Awake until they are active, so the
            // prefabs do not start up in the hub scene.
            assets.SetActive(false);
            // Kept across scene loads, because the bundle must outlive the hub and serve both the
            // editor and the stage scene.
            UnityEngine.Object.DontDestroyOnLoad(assets);
            GameObject prefab = Child(assets, "StageEditModeManager");
            var editor = prefab.AddComponent<StageEditModeManager>();
            var winds = Child(prefab, "EditWindManager").AddComponent<EditWindManager>();
            Set(winds, "backGround", Child(winds.gameObject, "bg").AddComponent<Image>());
            Set(editor, "editWindManager", winds);
            Set(editor, "_camera", Child(prefab, "Camera").AddComponent<Camera>());
            Set(editor, "statusTxt", Child(prefab, "status").AddComponent<TextMeshProUGUI>());
            Set(editor, "plPosCursor", Enumerable.Range(0, 4).Select(i => Child(prefab, "pl" + i).transform).ToArray());
            Set(editor, "foodPosCursor", Enumerable.Range(0, 5).Select(i => Child(prefab, "food" + i).transform).ToArray());
            Set(editor, "screenShotObj", Child(prefab, "Screenshot").AddComponent<EditorScreenshot>());
            return new Dictionary<string, UnityEngine.Object>
            {
                { "data/editimagedatatbl.asset", Table<EditImageDataTbl, EditImageData>(image) },
                { "data/editblockdatatbl.asset", Table<EditBlockDataTbl, EditBlockData>(block) },
                { "data/editenemydatatbl.asset", Table<EditEnemyDataTbl, EditEnemyData>(enemy) },
                { "data/editwinddatatbl.asset", Table<EditWindDataTbl, EditWindData>(wind) },
                { "data/editsavedatatbl.asset", Table<EditSaveDataTbl, EditSaveData>(Row<EditSaveData>(0), Row<EditSaveData>(1)) },
                { "data/editstagebase.asset", Walls() },
                { "prefabs/stageeditmodemanager.prefab", prefab },
                { "prefabs/editenemyhud.prefab", Child(assets, "EditEnemyHUD").AddComponent<EditEnemyHUD>().gameObject },
                { "prefabs/stageeditmodeui.prefab", Child(assets, "StageEditModeUI").AddComponent<StageEditModeUIManager>().gameObject },
            };
        }

        // From the world hub to the editor's menu, with the bundle above.
        private static (StageEditModeManager, StageEditModeUIManager) OpenEditor(GameRun run)
        {
            run.Boot();
            // Soft reset is re-enabled only once the hub takes input, so a key pressed before that
            // could be lost.
            run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
            run.Press(KeyCode.H);  // the first action key claims the keyboard for player 1
            // ResourceManager's private bundle map, keyed by bundle name and then by asset path,
            // is filled directly, so no bundle file is read.
            var bundles = (Dictionary<string, Dictionary<string, UnityEngine.Object>>)typeof(ResourceManager).GetField("_assets", Fields).GetValue(ResourceManager.Instance);
            // share_stage gets an entry with no assets in it, so only the editor bundle's assets
            // are supplied.
            bundles["share_stage"] = new Dictionary<string, UnityEngine.Object>();
            bundles["share_stage_editor"] = EditorBundle();
            UnityEngine.Object.FindObjectOfType<SceneWorld>().Terminate(SceneName.SceneID.SceneStageEditMode);
            // Instance alone is not enough, because loading may still be running while it is set.
            run.StepUntil(() => StageEditModeManager.Instance != null && StageEditModeManager.Instance.IsLoaded());
            StageEditModeUIManager ui = StageEditModeUIManager.Instance;
            run.StepUntil(() => ui.GetUIMode() == StageEditModeUIManager.UI_MODE.MENU);
            return (StageEditModeManager.Instance, ui);
        }

        [Fact]
        public void AStageEditedWithThePadSavesLoadsBackAndComesBackFromATestPlay()
        {
            using (var run = new GameRun())
            {
                void Keys(params KeyCode[] keys) { foreach (KeyCode k in keys) { run.Press(k); } }
                var (editor, ui) = OpenEditor(run);

                // From the cursor's start: the block, two cells right the enemy, one up the wind, each picked as its tab does.
                ui.SetMode(StageEditModeUIManager.UI_MODE.EDIT);
                editor.SetEditterMode(StageEditModeManager.EDITTER_MODE.BLOCK);
                editor.SetEditBlockData(ui.GetEditBlockData(0));
                Keys(KeyCode.J, KeyCode.D, KeyCode.D);
                editor.SetEditterMode(StageEditModeManager.EDITTER_MODE.ENEMY);
                editor.SetEditEnemyData(ui.GetEditEnemyData(0));
                Keys(KeyCode.J, KeyCode.W);
                editor.SetEditterMode(StageEditModeManager.EDITTER_MODE.WIND);
                editor.SetEditWindData(ui.GetEditWindData(0));
                Keys(KeyCode.J);
                // Player 1 moved and turned left, the first reward moved, and the rank times.
                editor.SetEditterMode(StageEditModeManager.EDITTER_MODE.PLAYER);
                Keys(KeyCode.D, KeyCode.W, KeyCode.U);
                editor.SetEditterMode(StageEditModeManager.EDITTER_MODE.FOOD);
                Keys(KeyCode.W, KeyCode.W, KeyCode.D);
                editor.SetTimeRank(20f, 45f);

                // Slot 1 is one of the two rows in editsavedatatbl.
                editor.SaveEditStageData(1);  // as the save window does for an empty slot
                string saved = File.ReadAllText(Path.Combine(run.DataPath, StageEditModeManager.GetDirName(1), StageEditModeManager.StageDataFileName));
                // Changing the ranks after the save means that a load which did not read the file
                // would leave 99 and fail the comparison below.
                editor.SetTimeRank(99f, 99f);
                editor.LoadEditStageData(1);
                StageData stage = GlobalData.Instance.GetEditStage();
                Assert.Equal(saved, JsonUtility.ToJson(stage));
                BlockData cell = new BlockData(false), windCell = cell;
                stage.GetBlockData(ref cell, 3, 1);
                stage.GetBlockData(ref windCell, 7, 3);
                // The 2x2 block at cell (3,1) reports (2,2) as its parent, DIR.RIGHT reads back as
                // Vector2.right, and MIDDLE reads back as power 5.
                Assert.Equal(("block_001", new Vector3(2f, 2f), Vector2.right, 5f), (cell.modelFileName, cell.GetParent(), windCell.GetWindVector(), windCell.GetWindPower()));
                EnemyInfo enemy = Assert.Single(stage.enemyList);
                // The enemy went in two cells right of the block, and the wind went in one cell up
                // from the enemy at cell (7,3).
                Assert.Equal((ENEMY_KIND.JUMP_V, new Vector3(6.5f, 2.5f), 2u), (enemy.enemyKind, enemy.startPos, enemy.angryLv));
                Assert.Equal((new Vector3(2.5f, 2.5f), true, new Vector3(2.5f, 4.5f), 20f, 45f),
                    (stage.GetPlayerStartPos(PLAYER_CTRL.PL_1), stage.playerIsLeft[0], stage.GetClearFoodPos(0), stage.clearRankTimeS, stage.clearRankTimeA));

                // Test play: the menu hands the stage over and opens the entry panel; the stage scene returns here.
                editor.SetEditStageData();
                ui.SetMode(StageEditModeUIManager.UI_MODE.PLAY);
                // The stage scene is allowed at most 10 steps to load.
                run.StepUntil(() => run.LoadedScenes.Contains("SceneStage"), 10);
                Assert.Equal((GAME_MODE.EDITOR, stage), (GlobalData.Instance.GetGameMode(), GlobalData.Instance.GetEditStage()));
                UnityEngine.Object.FindObjectOfType<SceneStage>().Terminate(SceneName.SceneID.SceneStageEditMode);
                // A new manager, not the old one, shows that the editor scene was loaded again
                // rather than left running.
                run.StepUntil(() => StageEditModeManager.Instance != null && StageEditModeManager.Instance != editor && StageEditModeManager.Instance.IsLoaded());
                // The stage restored on return must match the saved file exactly.
                Assert.Equal(saved, JsonUtility.ToJson(GlobalData.Instance.GetEditStage()));
            }
        }

        [Fact]
        public void ASoftResetAfterATestPlayLeavesEditorMode()
        {
            using (var run = new GameRun())
            {
                var (editor, ui) = OpenEditor(run);
                editor.SetEditStageData();
                ui.SetMode(StageEditModeUIManager.UI_MODE.PLAY);
                // Without waiting for soft reset to come back on, the Q press below would be
                // ignored.
                run.StepUntil(() => run.LoadedScenes.Contains("SceneStage") && !InputManager.Instance.disableSoftReset, 60);
                run.Press(KeyCode.Q);
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld");
                // A soft reset from a test play returns to the basic game in area 1.
                Assert.Equal((GAME_MODE.BASIC, 1), (GlobalData.Instance.GetGameMode(), GlobalData.Instance.GetAreaID()));
            }
        }
    }
}
