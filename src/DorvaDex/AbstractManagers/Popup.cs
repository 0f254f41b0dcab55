using UnityEngine;

namespace DorvaDex.AbstractManagers
{
	/// <summary>
	/// Static access to the popup manager of the running game, plus the popup layout settings
	/// (the parent popups are created under and the depths they are stacked at).
	/// </summary>
	public static class Popup
	{
		private static Transform popupParent;

		/// <summary>
		/// Local z of the bottom popup.
		/// </summary>
		public static float BasePopupDepth { get; set; } = -1;

		/// <summary>
		/// Distance between two stacked popups (besides the fade offset).
		/// </summary>
		public static float BasePopupOffset { get; set; } = 1;

		/// <summary>
		/// Distance between a popup and the shadow behind it.
		/// </summary>
		public static float BaseFadeOffset { get; set; } = 1;

		/// <summary>
		/// The transform popups are created under; null (or destroyed) means the scene root.
		/// </summary>
		public static Transform PopupParent { get { return popupParent ? popupParent : null; } }

		public static void SetPopupParent(Transform parent)
		{
			popupParent = parent;
		}

		public static void CloseAllPopups()
		{
			PopupManager manager = PopupManager.Current;
			if (manager)
			{
				manager.CloseAllPopups();
			}
		}

		public static bool IsAnyPopupOpen()
		{
			PopupManager manager = PopupManager.Current;
			return manager && manager.IsAnyPopupOpen();
		}

		public static void OpenPopup(global::SynapsePopup popup)
		{
			PopupManager manager = PopupManager.Current;
			if (manager)
			{
				manager.OpenPopup(popup);
			}
		}

		/// <summary>
		/// Creates and opens the popup of this prefab; null when there is no prefab or no popup
		/// manager.
		/// </summary>
		public static global::SynapsePopup LoadPopup(GameObject prefab)
		{
			PopupManager manager = PopupManager.Current;
			if (!manager)
			{
				Debug.LogWarning("Popup.LoadPopup: no PopupManager in the scenes");
				return null;
			}
			return manager.LoadPopup(prefab);
		}
	}
}
