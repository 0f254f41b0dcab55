// Stand-in for the ELVONO chat SDK's UI configuration (ELVONO.UI.Config; SDK not available here). The settings
// are visual only and nothing is drawn here, so the configurations carry no values; views just keep them.
using UnityEngine.UI;

namespace ELVONO.UI.Config {
	public static class UIConfig {
		public static readonly UILeftChatCellViewConfig leftChatCellViewConfig = new UILeftChatCellViewConfig();
	}

	public class UIChatCellViewConfig {
	}

	public class UILeftChatCellViewConfig : UIChatCellViewConfig {
		public UIAvatarConfig avatarConfig = new UIAvatarConfig();
		public UIButtonConfig translateButtonConfig = new UIButtonConfig();
	}

	public class UIAvatarConfig {
	}

	public class UIButtonConfig {
	}

	public static class UIConfigExtensions {
		public static void UpdateConfiguration(this Button button, UIButtonConfig config) {
		}
	}
}
