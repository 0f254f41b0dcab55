// Stand-in for the ELVONO chat SDK's event hub (ELVONO.Events.ELVONOEvents; SDK not available here): the
// in-memory chat raises these at once, on the caller's thread, when a room or profile changes.
using System;
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.Models;

namespace ELVONO.Events {
	public static class ELVONOEvents {
		public static event Action<List<ELVONOUserProfile>> OnProfilesFetched;
		public static event Action<ELVONOUserProfile> OnUpdateProfile;
		public static event Action<IFIZZJoinRoomAction, ELVONORoom> OnJoinRoomAction;
		public static event Action<IFIZZLeaveRoomAction, ELVONORoom> OnLeaveRoomAction;
		public static event Action<IFIZZChatMessageAction> OnChatMessageAction;
		public static event Action<IFIZZStickerAction> OnStickerAction;
		public static event Action<string, ELVONORoom> OnRoomHistoryUpdate;

		internal static void ClearListeners() {
			OnProfilesFetched = null;
			OnUpdateProfile = null;
			OnJoinRoomAction = null;
			OnLeaveRoomAction = null;
			OnChatMessageAction = null;
			OnStickerAction = null;
			OnRoomHistoryUpdate = null;
		}

		internal static void RaiseProfilesFetched(List<ELVONOUserProfile> profiles) {
			if (OnProfilesFetched != null) OnProfilesFetched(profiles);
		}

		internal static void RaiseUpdateProfile(ELVONOUserProfile profile) {
			if (OnUpdateProfile != null) OnUpdateProfile(profile);
		}

		internal static void RaiseJoinRoomAction(IFIZZJoinRoomAction action, ELVONORoom room) {
			if (OnJoinRoomAction != null) OnJoinRoomAction(action, room);
		}

		internal static void RaiseLeaveRoomAction(IFIZZLeaveRoomAction action, ELVONORoom room) {
			if (OnLeaveRoomAction != null) OnLeaveRoomAction(action, room);
		}

		internal static void RaiseChatMessageAction(IFIZZChatMessageAction action) {
			if (OnChatMessageAction != null) OnChatMessageAction(action);
		}

		internal static void RaiseStickerAction(IFIZZStickerAction action) {
			if (OnStickerAction != null) OnStickerAction(action);
		}

		internal static void RaiseRoomHistoryUpdate(string roomId, ELVONORoom room) {
			if (OnRoomHistoryUpdate != null) OnRoomHistoryUpdate(roomId, room);
		}
	}
}
