using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// Keeps the stack of open popups (the last one is on top): creates popups from their prefabs
	/// under the popup parent, orders them, keeps the popup shadow under the top shadowed popup, and
	/// turns the back key into a close request for the top popup, or into Exit() on the screen's
	/// IEscapeButtonHandler when no popup is open.
	/// </summary>
	public class PopupManager : MonoBehaviour
	{
		public static event Action<GameObject> PerformanceTrackingOnBeginLoad;
		public static event Action<GameObject> PerformanceTrackingOnEndLoad;
		public static event Action<GameObject> PerformanceTrackingOnClose;

		private static PopupManager current;

		private readonly List<global::SynapsePopup> popups = new List<global::SynapsePopup>();
		private GameObject popupShadow;

		/// <summary>
		/// The manager of the running game: the one that woke last, else any found in the scenes.
		/// </summary>
		internal static PopupManager Current {
			get {
				if (!current)
				{
					current = FindObjectOfType<PopupManager>();
				}
				return current;
			}
		}

		/// <summary>
		/// Active while a popup that uses the shadow is open. Without a shadow given by
		/// SetPopupShadow (or once it is destroyed), a bare one under this manager stands in.
		/// </summary>
		public GameObject PopupShadow {
			get {
				if (!popupShadow)
				{
					popupShadow = new GameObject("Popup Shadow");
					popupShadow.transform.SetParent(transform, false);
					popupShadow.SetActive(false);
					UpdateShadow();
				}
				return popupShadow;
			}
		}

		private void Awake()
		{
			current = this;
		}

		private void OnEnable()
		{
			Messenger.AddListener("SCENES_CHANGED", Flush);
		}

		private void OnDisable()
		{
			Messenger.RemoveListener("SCENES_CHANGED", Flush);
		}

		private void OnDestroy()
		{
			if (current == this)
			{
				current = null;
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackPressed();
			}
		}

		/// <summary>
		/// One back press does one thing: closes (asks to close) the top popup if any is open,
		/// otherwise calls Exit() on the first active IEscapeButtonHandler.
		/// </summary>
		private void OnBackPressed()
		{
			global::SynapsePopup top = GetLastPopup();
			if (top)
			{
				top.RequestClose();
				return;
			}
			foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
			{
				IEscapeButtonHandler handler = behaviour as IEscapeButtonHandler;
				if (handler != null && behaviour.isActiveAndEnabled)
				{
					handler.Exit();
					return;
				}
			}
		}

		public void SetPopupShadow(GameObject shadow)
		{
			popupShadow = shadow;
			UpdateShadow();
		}

		public bool IsAnyPopupOpen()
		{
			RemoveDestroyed();
			return popups.Count > 0;
		}

		public global::SynapsePopup GetLastPopup()
		{
			RemoveDestroyed();
			return popups.Count > 0 ? popups[popups.Count - 1] : null;
		}

		/// <summary>
		/// Calls the action on every open popup, from the bottom of the stack to the top.
		/// </summary>
		public void ForEachPopupInList(Action<global::SynapsePopup> action)
		{
			RemoveDestroyed();
			foreach (global::SynapsePopup popup in popups.ToArray())
			{
				action(popup);
			}
		}

		/// <summary>
		/// Creates the popup from its prefab under the popup parent and opens it. A prefab without
		/// a SynapsePopup gets one. Returns null when there is no prefab.
		/// </summary>
		public global::SynapsePopup LoadPopup(GameObject prefab)
		{
			if (prefab == null)
			{
				Debug.LogWarning("PopupManager.LoadPopup: no popup prefab");
				return null;
			}
			PerformanceTrackingOnBeginLoad?.Invoke(prefab);
			Transform parent = AbstractManagers.Popup.PopupParent;
			GameObject instance = parent ? Instantiate(prefab, parent, false) : Instantiate(prefab);
			global::SynapsePopup popup = instance.GetComponent<global::SynapsePopup>();
			if (popup == null)
			{
				popup = instance.AddComponent<SynapsePopup>();
			}
			OpenPopup(popup);
			PerformanceTrackingOnEndLoad?.Invoke(instance);
			return popup;
		}

		/// <summary>
		/// Shows the popup on top of the others. Opening a popup that is already on top does
		/// nothing; one lower in the stack is brought to the top. A closed popup stays closed.
		/// </summary>
		public void OpenPopup(global::SynapsePopup popup)
		{
			if (popup == null || popup.IsClosed)
			{
				return;
			}
			RemoveDestroyed();
			if (popups.Count == 0 || popups[popups.Count - 1] != popup)
			{
				popups.Remove(popup);
				popups.Add(popup);

				Transform parent = AbstractManagers.Popup.PopupParent;
				if (parent && popup.transform.parent != parent)
				{
					popup.transform.SetParent(parent, false);
				}
				popup.transform.SetAsLastSibling();
				Vector3 position = popup.transform.localPosition;
				popup.transform.localPosition = new Vector3(position.x, position.y, DepthOf(popups.Count - 1));
			}
			if (!popup.gameObject.activeSelf)
			{
				popup.gameObject.SetActive(true);
			}
			UpdateShadow();
		}

		public void CloseAllPopups()
		{
			global::SynapsePopup[] open = popups.ToArray();
			for (int i = open.Length - 1; i >= 0; i--)
			{
				if (open[i])
				{
					open[i].TriggerClosePopup();
				}
			}
			RemoveDestroyed();
		}

		/// <summary>
		/// Drops every popup left, open or on its way out (run when the scenes change).
		/// </summary>
		public void Flush()
		{
			CloseAllPopups();
			popups.Clear();
			UpdateShadow();
		}

		/// <summary>
		/// Called by SynapsePopup.TriggerClosePopup.
		/// </summary>
		internal void OnPopupClosed(global::SynapsePopup popup)
		{
			if (popups.Remove(popup))
			{
				PerformanceTrackingOnClose?.Invoke(popup.gameObject);
			}
			UpdateShadow();
		}

		/// <summary>
		/// Local z of the popup at this stack index: each popup sits a popup offset plus a fade
		/// offset nearer the camera than the one under it, so its shadow fits in between.
		/// </summary>
		private static float DepthOf(int index)
		{
			return AbstractManagers.Popup.BasePopupDepth
				- index * (AbstractManagers.Popup.BasePopupOffset + AbstractManagers.Popup.BaseFadeOffset);
		}

		private void RemoveDestroyed()
		{
			popups.RemoveAll(p => p == null || p.IsClosed);
		}

		/// <summary>
		/// The shadow is shown while a popup that uses it is open, just under the topmost such
		/// popup when both share a parent.
		/// </summary>
		private void UpdateShadow()
		{
			if (!popupShadow)
			{
				return;
			}
			RemoveDestroyed();
			int index = popups.FindLastIndex(p => p.UsePopupShadow);
			if (index < 0)
			{
				if (popupShadow.activeSelf)
				{
					popupShadow.SetActive(false);
				}
				return;
			}
			if (!popupShadow.activeSelf)
			{
				popupShadow.SetActive(true);
			}
			Transform popup = popups[index].transform;
			Transform shadow = popupShadow.transform;
			if (shadow.parent == popup.parent)
			{
				int popupSibling = popup.GetSiblingIndex();
				int shadowSibling = shadow.GetSiblingIndex();
				shadow.SetSiblingIndex(shadowSibling < popupSibling ? popupSibling - 1 : popupSibling);
				Vector3 position = shadow.localPosition;
				shadow.localPosition = new Vector3(position.x, position.y, DepthOf(index) + AbstractManagers.Popup.BaseFadeOffset);
			}
		}
	}
}
