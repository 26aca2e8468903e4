// The host's part of starting the game, as Unity does it: make the boot GameObject, add Mother, step frames,
// feed the timed key presses from the command line, print each scene change (Debug output goes to the console).
// Usage: dotnet run --project host -- --frames 600 --press 90:Return --press 200:Escape
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        private const int PressFrames = 2;

        public static int Main(string[] args)
        {
            int frames = 600;
            var presses = new List<KeyValuePair<int, KeyCode>>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames" && i + 1 < args.Length)
                {
                    frames = int.Parse(args[++i]);
                }
                else if (args[i] == "--press" && i + 1 < args.Length)
                {
                    string[] parts = args[++i].Split(':');
                    presses.Add(new KeyValuePair<int, KeyCode>(int.Parse(parts[0]), (KeyCode)Enum.Parse(typeof(KeyCode), parts[1])));
                }
                else
                {
                    Console.Error.WriteLine("usage: host [--frames N] [--press FRAME:KEY]...");
                    return 2;
                }
            }

            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[frame " + Time.frameCount + "] scene loaded: " + scene.name);
            SceneManager.sceneUnloaded += scene => Console.WriteLine("[frame " + Time.frameCount + "] scene unloaded: " + scene.name);

            var boot = new GameObject("Mother");
            boot.AddComponent<LORNEREX.Mother>();
            for (int frame = 0; frame < frames && !StandIn.QuitRequested; frame++)
            {
                foreach (var press in presses)
                {
                    if (press.Key == frame)
                    {
                        StandIn.SetKey(press.Value, true);
                    }
                    else if (press.Key + PressFrames == frame)
                    {
                        StandIn.SetKey(press.Value, false);
                    }
                }
                StandIn.Step();
            }
            Console.WriteLine("[frame " + Time.frameCount + "] " + (StandIn.QuitRequested ? "quit" : "end of frames"));
            return 0;
        }
    }
}
