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
                run.StepUntil(() => run.LoadedScenes.Contains("SceneTitle"));
                StandIn.SetKey(KeyCode.Return, true);
                run.Step();
                InputManager.Instance.SetPlayerController(PLAYER_CTRL.PL_1, true);  // the keyboard is player 1's pad
                StandIn.SetKey(KeyCode.Return, false);
                var runner = new GameObject("Arcade").AddComponent<ElmemexModuleRunner>();
                runner.EnableInput();
                run.StepUntil(() => State() == GameState.GameState_AdvertiseDemo, 100);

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
