using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	/// <summary>
	/// Base of every test: a fresh engine, an empty PlayerPrefs folder, the host's declarations.
	/// </summary>
	public abstract class EngineTest : IDisposable {
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		protected EngineTest() {
			EngineLoop.Reset();
			Directory.CreateDirectory(dataPath);
			EngineLoop.PersistentDataPath = dataPath;
			Host.GameHost.Declare();
		}

		public virtual void Dispose() {
			EngineLoop.Reset();
			try {
				Directory.Delete(dataPath, true);
			} catch (IOException) {
			}
		}
	}
}
