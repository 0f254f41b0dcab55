using UnityEngine;
using UnityEngine.EventSystems;

namespace Host {
	/// <summary>
	/// What the game's scenes and prefabs hold: the host declares them to the engine stand-in, as Unity's
	/// scene and prefab files would.
	/// </summary>
	public static class GameHost {
		public const string FirstScene = "Main";

		static bool declared;

		public static void Declare() {
			if (declared) {
				return;
			}
			declared = true;
			EngineLoop.DeclareScene(FirstScene, BuildFirstScene);
		}

		static void BuildFirstScene() {
			GameObject camera = new GameObject("Main Camera");
			camera.AddComponent<Camera>();
			GameObject events = new GameObject("EventSystem");
			events.AddComponent<EventSystem>();
		}
	}
}
