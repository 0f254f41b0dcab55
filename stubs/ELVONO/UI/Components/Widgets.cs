// Stand-in for the ELVONO chat SDK's small UI widgets (ELVONO.UI.Components: TextWithEmoji, UIAvatar,
// UISticker; SDK not available here). They keep what they are given; nothing is drawn here.
using ELVONO.Models;
using ELVONO.UI.Config;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components {
	/// <summary>A text label that would draw emoji inline.</summary>
	public class TextWithEmoji : Text {
	}

	public class UIAvatar : MonoBehaviour {
		public string AvatarUrl { get; private set; }
		public UIAvatarConfig Config { get; private set; }

		public void UpdateConfiguration(UIAvatarConfig config) {
			Config = config;
		}

		public void LoadAvatar(string avatarUrl) {
			AvatarUrl = avatarUrl;
		}
	}

	public class UISticker : MonoBehaviour {
		public IFIZZSticker Sticker { get; private set; }
		public bool Animated { get; private set; }
		public bool ShowTail { get; private set; }

		public void SetData(IFIZZSticker sticker, bool animated, bool showTail) {
			Sticker = sticker;
			Animated = animated;
			ShowTail = showTail;
		}
	}
}
