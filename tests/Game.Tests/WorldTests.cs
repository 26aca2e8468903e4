using LORNEREX;
using UnityEngine;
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
                int area = GlobalData.Instance.GetAreaID();
                run.Press(KeyCode.H);  // the first action key pressed claims the keyboard for player 1

                run.Press(KeyCode.D);
                Assert.Equal(area + 1, GlobalData.Instance.GetAreaID());
                run.Press(KeyCode.A);
                Assert.Equal(area, GlobalData.Instance.GetAreaID());

                run.LoadedScenes.Clear();
                run.Press(KeyCode.J);
                run.StepUntil(() => run.LoadedScenes.Contains("SceneStage"), 60);
                Assert.Equal("SceneStage", Mother.Instance.CurrentSceneName());
                Assert.Equal(area, GlobalData.Instance.GetAreaID());
            }
        }
    }
}
