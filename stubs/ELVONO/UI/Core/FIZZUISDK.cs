// Stand-in for the ELVONO chat SDK's UI root (ELVONO.UI.Core.FIZZUISDK; SDK not available here): the main
// view with its tab bar and close button, the room chat view and the profile view. A scene may hold one;
// otherwise the first use of Instance makes it (kept across scenes). Its views start hidden.
using UnityEngine;
using ELVONO.UI.Components;

namespace ELVONO.UI.Core {
	public class FIZZUISDK : MonoBehaviour {
		private static FIZZUISDK instance;

		public UIMainView MainView;
		public UIGameChatView GameChatView;
		public UIProfileView ProfileView;

		public static FIZZUISDK Instance {
			get {
				if (instance == null) {
					instance = FindObjectOfType<FIZZUISDK>();
				}
				if (instance == null) {
					GameObject root = new GameObject("FIZZUISDK");
					DontDestroyOnLoad(root);
					instance = root.AddComponent<FIZZUISDK>();
				}
				return instance;
			}
		}

		private void Awake() {
			if (instance == null) {
				instance = this;
			}
			if (MainView == null) {
				MainView = ViewUtils.AddChild<UIMainView>(transform, "MainView");
			}
			if (GameChatView == null) {
				GameChatView = ViewUtils.AddChild<UIGameChatView>(transform, "GameChatView");
			}
			if (ProfileView == null) {
				ProfileView = ViewUtils.AddChild<UIProfileView>(transform, "ProfileView");
			}
			MainView.gameObject.SetActive(false);
			GameChatView.gameObject.SetActive(false);
			ProfileView.gameObject.SetActive(false);
		}

		private void OnDestroy() {
			if (instance == this) {
				instance = null;
			}
		}
	}
}
