/*
 * Declares the settings and guide popup layouts: settings gets one button list, and the guide
 * nests a guide list inside each category row's template.
 */
using UnityEngine;

namespace Host {
	/// <summary>The settings menu, the guide, the developer tools.</summary>
	public static partial class GameHost {
		static partial void DeclareMeta() {
			Popup<SettingsPopup>(popup => List(popup, "GeneralButtons", typeof(MenuItemElement)));
			Popup<GuidePopup>(popup => {
				GameObject category = List(popup, "CategoryList", typeof(GuideCategoryElement));
				List(category.GetComponent<GuideCategoryElement>(), "GuideList", typeof(GuideElement));
			});
		}
	}
}
