// Stand-in for the ELVONO chat SDK's views (ELVONO.UI.Components: UIMainView, UITabBar, UIGameChatView,
// UIProfileView; SDK not available here). UIGameChatView shows one room: a row per chat message or sticker of
// the room's history, made from the row prefabs (loaded by name with Resources.Load; a missing prefab gives no
// row), and new rows as the room's actions arrive. The player types into its input field (ChatInput); Send()
// publishes the typed text to the room.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ELVONO.Actions;
using ELVONO.ELVONOEnum;
using ELVONO.Events;
using ELVONO.Models;
using ELVONO.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components {
	internal static class ViewUtils {
		internal static T AddChild<T>(Transform parent, string name) where T : Component {
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent, false);
			return child.AddComponent<T>();
		}
	}

	public class UIMainView : MonoBehaviour {
		public UITabBar TabBar;
		public Button CloseButton;

		private void Awake() {
			if (TabBar == null) {
				TabBar = ViewUtils.AddChild<UITabBar>(transform, "TabBar");
			}
			if (CloseButton == null) {
				CloseButton = ViewUtils.AddChild<Button>(transform, "CloseButton");
			}
		}
	}

	public class UITabBar : MonoBehaviour {
		public class Tab {
			public string Id;
			public Sprite Icon;
			public string Label;
			public MonoBehaviour View;
			public Action OnSelected;
		}

		private readonly List<Tab> tabs = new List<Tab>();

		public ReadOnlyCollection<Tab> Tabs { get { return tabs.AsReadOnly(); } }
		public string SelectedTabId { get; private set; }

		/// <summary>Adds a tab, or replaces the one with the same id.</summary>
		public void AddTab(string id, Sprite icon, string label, MonoBehaviour view, Action onSelected) {
			Tab tab = tabs.Find(t => t.Id == id);
			if (tab == null) {
				tab = new Tab { Id = id };
				tabs.Add(tab);
			}
			tab.Icon = icon;
			tab.Label = label;
			tab.View = view;
			tab.OnSelected = onSelected;
		}

		/// <summary>Shows the bar; with no tab selected yet, selects the first.</summary>
		public void Show() {
			gameObject.SetActive(true);
			if (tabs.Count > 0 && tabs.Find(t => t.Id == SelectedTabId) == null) {
				SelectTab(tabs[0].Id);
			}
		}

		public void SelectTab(string id) {
			Tab tab = tabs.Find(t => t.Id == id);
			if (tab == null) {
				return;
			}
			SelectedTabId = id;
			if (tab.View != null) {
				tab.View.gameObject.SetActive(true);
			}
			if (tab.OnSelected != null) {
				tab.OnSelected();
			}
		}
	}

	public class UIGameChatView : MonoBehaviour {
		public RectTransform Content;
		public TMP_InputField Input;
		public bool AppTranslationEnabled = true;
		public bool AutoTranslationEnabled = false;

		[SerializeField] private string chatMessageCellPath = "UILeftChatCellView";
		[SerializeField] private string leftStickerCellPath = "UILeftStickerCellView";
		[SerializeField] private string rightStickerCellPath = "UIRightStickerCellView";
		[SerializeField] private string leftRepeatStickerCellPath = "UILeftRepeatStickerCellView";
		[SerializeField] private string rightRepeatStickerCellPath = "UIRightRepeatStickerCellView";

		private ELVONORoom room;
		private readonly List<UIChatCellView> cells = new List<UIChatCellView>();

		public ELVONORoom Room { get { return room; } }
		public ReadOnlyCollection<UIChatCellView> Cells { get { return cells.AsReadOnly(); } }

		private void Awake() {
			if (Input == null) {
				Input = ViewUtils.AddChild<TMP_InputField>(transform, "ChatInput");
			}
		}

		private void OnEnable() {
			ELVONOEvents.OnChatMessageAction += OnChatMessageAction;
			ELVONOEvents.OnStickerAction += OnStickerAction;
			ELVONOEvents.OnRoomHistoryUpdate += OnRoomHistoryUpdate;
		}

		private void OnDisable() {
			ELVONOEvents.OnChatMessageAction -= OnChatMessageAction;
			ELVONOEvents.OnStickerAction -= OnStickerAction;
			ELVONOEvents.OnRoomHistoryUpdate -= OnRoomHistoryUpdate;
		}

		public void SetData(ELVONORoom room) {
			this.room = room;
			Rebuild();
		}

		/// <summary>Publishes the typed text to the room; the input is cleared once the message is sent.</summary>
		public void Send() {
			if (room == null) {
				return;
			}
			FIZZSDK.PublishChatMessage(room.RoomId, Input.text, (action, error) => {
				if (error == null) {
					Input.text = string.Empty;
				}
			});
		}

		public void SendSticker(string stickerId) {
			if (room != null) {
				FIZZSDK.PublishSticker(room.RoomId, stickerId);
			}
		}

		private void Rebuild() {
			foreach (UIChatCellView cell in cells) {
				if (cell != null) {
					Destroy(cell.gameObject);
				}
			}
			cells.Clear();
			if (room == null) {
				return;
			}
			for (int row = 0; row < room.ActionList.Count; row++) {
				AddRow(row);
			}
		}

		private void AddRow(int row) {
			IFIZZAction action = room.ActionList[row];
			string path = RowPrefabPath(row);
			GameObject prefab = path == null ? null : Resources.Load<GameObject>(path);
			if (prefab == null) {
				return;
			}
			GameObject rowObject = Instantiate(prefab, Content != null ? (Transform)Content : transform);
			UIChatCellView cell = rowObject.GetComponent<UIChatCellView>();
			if (cell == null) {
				return;
			}
			cell.rowNumber = row;
			UILeftChatCellView chatCell = cell as UILeftChatCellView;
			if (chatCell != null) {
				chatCell.onCellAvatarClicked = ShowProfileOfRow;
				chatCell.onTranslateTogglePressed = delegate (int toggledRow) { };
			}
			UILeftStickerCellView stickerCell = cell as UILeftStickerCellView;
			if (stickerCell != null) {
				stickerCell.onCellAvatarClicked = ShowProfileOfRow;
			}
			cell.SetData(action, AppTranslationEnabled, AutoTranslationEnabled);
			cells.Add(cell);
		}

		private string RowPrefabPath(int row) {
			IFIZZAction action = room.ActionList[row];
			if (action.ActionType == ELVONOActionType.ActionChatMessage) {
				return chatMessageCellPath;
			}
			if (action.ActionType != ELVONOActionType.ActionSticker) {
				return null;
			}
			IFIZZAction previous = row > 0 ? room.ActionList[row - 1] : null;
			bool repeat = previous != null && previous.ActionType == ELVONOActionType.ActionSticker && previous.UserId == action.UserId;
			if (action.IsSelfAction) {
				return repeat ? rightRepeatStickerCellPath : rightStickerCellPath;
			}
			return repeat ? leftRepeatStickerCellPath : leftStickerCellPath;
		}

		private void ShowProfileOfRow(int row) {
			if (room != null && row >= 0 && row < room.ActionList.Count && FIZZUISDK.Instance.ProfileView != null) {
				FIZZUISDK.Instance.ProfileView.ShowProfile(room.ActionList[row].UserId);
			}
		}

		private void OnNewAction(IFIZZAction action) {
			if (room != null && action.RoomId == room.RoomId) {
				int row = room.ActionList.IndexOf(action);
				if (row >= 0) {
					AddRow(row);
				}
			}
		}

		private void OnChatMessageAction(IFIZZChatMessageAction action) {
			OnNewAction(action);
		}

		private void OnStickerAction(IFIZZStickerAction action) {
			OnNewAction(action);
		}

		private void OnRoomHistoryUpdate(string roomId, ELVONORoom updated) {
			if (room != null && roomId == room.RoomId) {
				Rebuild();
			}
		}
	}

	public class UIProfileView : MonoBehaviour {
		public string UserId { get; private set; }
		/// <summary>The shown user's profile; null for a user the chat doesn't know.</summary>
		public ELVONOUserProfile Profile { get; private set; }

		public void ShowProfile(string userId) {
			UserId = userId;
			ELVONOUserProfile profile;
			Profile = userId != null && ELVONOBackend.Users.TryGetValue(userId, out profile) ? profile : null;
			gameObject.SetActive(true);
		}

		public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
