// Runs the game's own classes on the engine stand-in as the host does: one fresh persistentDataPath per test, the
// boot object with Mother, frames stepped one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using LORNEREX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class GameRun : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> LoadedScenes = new List<string>();

        public GameRun()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            StandIn.Reset();
            SceneManager.sceneLoaded += OnLoaded;
        }

        private void OnLoaded(Scene scene, LoadSceneMode mode)
        {
            LoadedScenes.Add(scene.name);
        }

        public void Boot()
        {
            new GameObject("Mother").AddComponent<Mother>();
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                StandIn.Step();
            }
        }

        /// <summary>Steps until the condition holds; fails after the given number of frames.</summary>
        public void StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                StandIn.Step();
            }
            Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
        }

        public void Press(KeyCode key)
        {
            StandIn.SetKey(key, true);
            Step();
            StandIn.SetKey(key, false);
            Step();
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= OnLoaded;
            StandIn.Reset();
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
        }
    }
}
