/*
 * Drives the world hub with key presses through GameRun. The first test covers area selection and
 * a locked next area. The second covers the challenge title's two rows, deciding between a full
 * run and training. The third covers the flags, achievement and trophy given on arriving after the
 * first hard clear. The Set helper writes non-public fields by reflection, so that UI objects made
 * in code stand in for references a prefab would hold. The third test reboots and compares the
 * save file's write time to show that nothing more is written on a second arrival.
 */
using System.IO;
using System.Reflection;
using LORNEREX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WorldTests
    {
        [Fact]
        public void AreaSelectThenDecideLeavesTheHubForTheStage()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                // The starting area is kept so that the moves can be checked relative to it: D
                // gives area + 1 and A brings it back to area.
                int area = GlobalData.Instance.GetAreaID();
                run.Press(KeyCode.H);  // the first action key pressed claims the keyboard for player 1

                run.Press(KeyCode.D);
                Assert.Equal(area + 1, GlobalData.Instance.GetAreaID());
                run.Press(KeyCode.A);
                Assert.Equal(area, GlobalData.Instance.GetAreaID());

                // The next area is locked on a fresh save: deciding it stays on the map until this one is cleared.
                run.Press(KeyCode.D);
                // Cleared so that an empty list after 30 frames shows that deciding the locked
                // area loaded no scene.
                run.LoadedScenes.Clear();
                run.Press(KeyCode.J);
                run.Step(30);
                Assert.Empty(run.LoadedScenes);
                // Once the current area is marked cleared, the same J press on area + 1 is
                // expected to load SceneStage within 60 frames.
                GlobalData.Instance.SetAreaClear(area);
                run.Press(KeyCode.J);
                run.StepUntil(() => run.LoadedScenes.Contains("SceneStage"), 60);
                Assert.Equal("SceneStage", Mother.Instance.CurrentSceneName());
                Assert.Equal(area + 1, GlobalData.Instance.GetAreaID());
            }
        }
    

        /// <summary>
        /// The field is looked up by name on the runtime type of target. If the name is not found,
        /// GetField returns null and SetValue then throws a NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void TheChallengeTitlesStartRowIsAFullRunAndItsFloorRowIsTraining()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                run.Press(KeyCode.H);
                // The challenge title as its prefab holds it; the challenge opens with the save's challenge flag.
                var title = new GameObject("ChallengeTitleUI").AddComponent<ChallengeTitleUI>();
                foreach (string text in new[] { "_stageText", "_stageNumText" })
                {
                    Set(title, text, new GameObject(text).AddComponent<TextMeshProUGUI>());
                }
                foreach (string image in new[] { "_stageTri1Image", "_stageTri2Image" })
                {
                    Set(title, image, new GameObject(image).AddComponent<Image>());
                }
                Set(GameUIManager.Instance, "challengeTitleUI", title);
                GlobalData.Instance.saveData.param.isChallengeOpen = true;

                // Row 0 is expected to give a full run (IsChallengeTraining false) and row 1
                // training (true). Each pass sets the challenge area again before J, because the
                // previous pass has gone back through the world.
                foreach (int row in new[] { 0, 1 })
                {
                    GlobalData.Instance.SetAreaID(GameConst.CHALLENGE_AREA_ID);
                    run.Press(KeyCode.J);
                    Assert.True(title.gameObject.activeSelf);
                    Set(title, "_cursor", row);  // the row decided, as the title's own input sets it
                    Set(title, "_decide", true);
                    run.StepUntil(() => run.LoadedScenes.Contains("SceneStage"), 60);

                    // The StageManager is made by hand after SceneStage loads. One frame passes
                    // before IsChallengeTraining is read, and the manager is then destroyed so
                    // that the next pass starts without it.
                    var stage = new GameObject("StageManager").AddComponent<StageManager>();
                    run.Step();
                    Assert.Equal(row == 1, stage.IsChallengeTraining());
                    Object.Destroy(stage.gameObject);
                    run.LoadedScenes.Clear();
                    // Clearing the list before Terminate lets the wait see this new SceneWorld
                    // load. The 30 extra frames let the world settle before the next J press.
                    Object.FindObjectOfType<SceneStage>().Terminate(SceneName.SceneID.SceneWorld);
                    run.StepUntil(() => run.LoadedScenes.Contains("SceneWorld"));
                    run.Step(30);
                }
            }
        }
    
        [Fact]
        public void ArrivingAfterTheFirstHardClearGivesTheEndingsFlagsAndTrophyOnce()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                GlobalData.Instance.SetAreaID(10);
                GlobalData.Instance.SetAreaClear(10);  // the first clear of area 10 is the hard ending
                Assert.True(GlobalData.Instance.IsEnding());
                // Terminating into SceneWorld re-enters the world. IsEnding turning false shows
                // that the arrival handled the ending.
                Object.FindObjectOfType<SceneWorld>().Terminate(SceneName.SceneID.SceneWorld);
                run.StepUntil(() => !GlobalData.Instance.IsEnding());
                run.Step(30);

                // What it wrote: the stats file and the save, read back by a new run.
                StandIn.Reset();
                string save = Path.Combine(run.DataPath, "BBSave", "BBSaveData");
                // The write time is pinned to the Unix epoch, so any save written by the second
                // arrival would leave a later time and fail the last assertion.
                File.SetLastWriteTimeUtc(save, System.DateTime.UnixEpoch);
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                run.Step(30);
                Steamworks.SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_2_12", out bool hardEnding);
                BBSaveParam param = GlobalData.Instance.saveData.param;
                // All four must be true after the reboot: the hard ending achievement,
                // isCongratulation[1], the open challenge, and the trophy flag for TROPHY_ID_12.
                Assert.Equal((true, true, true, true), (hardEnding, param.isCongratulation[1], param.isChallengeOpen, param.trophyFlag[(int)TrophyManager.GUARANTEE_TROPHY_ID.TROPHY_ID_12]));
                Assert.False(GlobalData.Instance.IsEnding());
                Assert.Equal(System.DateTime.UnixEpoch, File.GetLastWriteTimeUtc(save));  // entering again saves nothing more
            }
        }
    }
}
