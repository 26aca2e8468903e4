using ELMEMEX;
using LORNEREX;
using Steamworks;
using UnityEngine;
using Xunit;
using GameState = ELMEMEX.ElmemexModuleImporter.GameState;

namespace Game.Tests
{
    public class ArcadeTests
    {
        private static GameState State()
        {
            return (GameState)ElmemexModuleImporter.getGameState();
        }

        [Fact]
        public void CoinAndStartPlayTheModuleItsHiScoreIsKeptAtTheDemoAndAllClearUnlocksTheTrophy()
        {
            using (var run = new GameRun())
            {
                run.Boot();
                run.StepUntil(() => Mother.Instance.CurrentSceneName() == "SceneWorld" && !InputManager.Instance.disableSoftReset);
                run.Press(KeyCode.H);  // the keyboard is player 1's pad
                while (GlobalData.Instance.GetAreaID() != GameConst.ORIGINAL_AREA_ID)
                {
                    run.Press(KeyCode.D);
                }
                run.Press(KeyCode.J);  // the hub's arcade cabinet makes the runner
                run.StepUntil(() => Object.FindObjectOfType<ElmemexModuleRunner>() && State() == GameState.GameState_AdvertiseDemo, 200);
                var runner = Object.FindObjectOfType<ElmemexModuleRunner>();

                run.Press(KeyCode.T);  // the aspect key (L2 in the key config) flips the saved setting
                Assert.True(GlobalData.Instance.saveData.param.originalAspect);

                run.Press(KeyCode.H);  // coin (L1)
                run.Press(KeyCode.N);  // start (R1)
                Assert.Equal(GameState.GameState_GamePlay, State());
                uint frame = ElmemexModuleImporter.getFrameCount();
                run.Step(12);
                Assert.Equal(frame + 12, ElmemexModuleImporter.getFrameCount());

                // Three rounds cleared by the module's power-clear flag: the all clear unlocks trophy 17.
                for (int round = 0; round < 3; round++)
                {
                    ElmemexModuleImporter.DebugParameter_setPowerClear(true);
                    run.Step();
                }
                Assert.Equal(GameState.GameState_Ending_Screen, State());
                SteamUserStats.GetAchievement("NEW_ACHIEVEMENT_2_17", out bool achieved);
                Assert.True(achieved);

                // Ending, game over, then the demo: only then does the runner take the module's score.
                Assert.Equal(0, runner.GetHiScore());
                run.StepUntil(() => State() == GameState.GameState_AdvertiseDemo, 500);
                Assert.True(runner.GetHiScore() > 0);
                Assert.Equal(ElmemexModuleImporter.getOnePlayHiScore(0), runner.GetHiScore());
            }
        }
    }
}
