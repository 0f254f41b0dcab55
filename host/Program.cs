using System;
using System.Diagnostics;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host {
	/// <summary>
	/// Starts the game: starts the server stand-in when none answers at the game's server address, loads
	/// the first scene and runs frames paced to real time, carrying out the player's commands from standard
	/// input between frames, until the game quits or the given number of frames (--frames N) has run.
	/// </summary>
	public static class Program {
		public static int Main(string[] args) {
			int frames = -1;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--frames" && i + 1 < args.Length) {
					frames = int.Parse(args[++i]);
				}
			}
			using (StandInServer server = StandInServer.StartUnlessRunning(AppInfo.SynapseServerUrl)) {
				GameHost.Declare();
				CommandConsole.ListenToStandardInput();
				SceneManager.LoadScene(GameHost.FirstScene);
				Stopwatch clock = Stopwatch.StartNew();
				for (int n = 0; frames < 0 || n < frames; n++) {
					CommandConsole.RunPending();
					EngineLoop.Frame();
					if (EngineLoop.QuitRequested) {
						break;
					}
					double ahead = (n + 1) * EngineLoop.FrameStep - clock.Elapsed.TotalSeconds;
					if (ahead > 0) {
						Thread.Sleep(TimeSpan.FromSeconds(ahead));
					}
				}
			}
			return 0;
		}
	}
}
