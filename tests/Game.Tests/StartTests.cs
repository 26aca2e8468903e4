/*
 * Boots the game through GameRun, which advances frames and records the scenes it loads. The first
 * test checks the boot order up to the title and the language taken from STEAM_LANGUAGE. It then
 * checks that a saved BGM volume survives StandIn.Reset and a second boot. The second test checks
 * that the Q key, once the world allows soft reset, leads back to the title.
 */
using LORNEREX;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void BootReachesTheTitleInTheSteamLanguageAndKeepsSavedSettingsAcrossRuns()
        {
            using (var run = new GameRun())
            {
                // The variable is read during the boot, so it is set before Boot and cleared once
                // the title has loaded so that it does not leak into other tests in the process.
                System.Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "japanese");
                run.Boot();
                run.StepUntil(() => run.LoadedScenes.Contains("SceneTitle"));
                System.Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null);
                Assert.Equal(new[] { "world_scene", "SceneLogo", "SceneTitle" }, run.LoadedScenes.GetRange(0, 3).ToArray());
                Assert.True(GlobalData.Instance.isInit);
                Assert.Equal(LANGUAGE.JPN, GlobalData.Instance.GetLanguage());

                GlobalData.Instance.saveData.param.BGMVol = 0.25f;
                GlobalData.Instance.DataSave();

                // Reset and a second Boot make a new run, so the 0.25 read back two frames later
                // has to come from what DataSave wrote.
                StandIn.Reset();
                run.Boot();
                run.Step(2);
                Assert.Equal(0.25f, GlobalData.Instance.saveData.param.BGMVol);
            }
        }

        [Fact]
        public void SoftResetInTheWorldReturnsToTheTitle()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                // The list is emptied here so that index 0 is the first scene loaded after the
                // soft reset, not a scene from the boot.
                run.LoadedScenes.Clear();

                run.Press(KeyCode.Q);
                run.Step(3);

                Assert.Equal("SceneTitle", run.LoadedScenes[0]);
            }
        }
    }
}
