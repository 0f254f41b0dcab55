// Stand-in for the ELVONO chat SDK's room actions (ELVONO.Actions; SDK not available here): the action
// interfaces the SDK adds to the five in src/ELVONO/Actions, and the in-memory actions the stand-in records
// in a room's history.
using System;
using System.Collections.Generic;
using ELVONO.ELVONOEnum;
using ELVONO.Models;

namespace ELVONO.Actions {
	public interface IFIZZChatMessageAction : IFIZZAction, IFIZZObject {
		string Message { get; }
		string TranslatedMessage { get; }
		ELVONOChatMessageTranslationState TranslationState { get; }
		/// <summary>The translation when it is shown, else the original message.</summary>
		string GetActiveMessage();
		void ToggleTranslatedAndOriginal();
	}

	public interface IFIZZStickerAction : IFIZZAction, IFIZZObject {
		string StickerId { get; }
	}

	public interface IFIZZJoinRoomAction : IFIZZAction, IFIZZObject {
		List<ELVONORoomUserData> AddedUsers { get; }
	}

	public interface IFIZZLeaveRoomAction : IFIZZAction, IFIZZObject {
		string LeftUserId { get; }
	}

	internal class ELVONOAction : IFIZZAction {
		private static long lastId;

		internal ELVONOAction(ELVONOActionType type, string roomId, ELVONOUserProfile user) {
			ActionType = type;
			RoomId = roomId;
			UserId = user.UserId;
			Nick = user.Nick;
			ElvonoUserId = ELVONOBackend.ElvonoIdOf(user.UserId);
			ActionId = (++lastId).ToString();
			ClientActionId = Guid.NewGuid().ToString("N");
			UnixTimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
			DeliveryState = ELVONOActionState.ActionStatePublished;
		}

		public ELVONOActionType ActionType { get; private set; }
		public string Nick { get; private set; }
		/// <summary>Milliseconds since 1970 (UTC).</summary>
		public string UnixTimeStamp { get; private set; }
		public string RoomId { get; private set; }
		public string UserId { get; private set; }
		public string ElvonoUserId { get; private set; }
		public string ClientActionId { get; private set; }
		public string ActionId { get; private set; }
		public bool IsSelfAction { get { return UserId != null && UserId == FIZZSDK.GetUserId(); } }
		public ELVONOActionState DeliveryState { get; internal set; }
	}

	internal class ELVONOChatMessageAction : ELVONOAction, IFIZZChatMessageAction {
		private bool showTranslation;

		internal ELVONOChatMessageAction(string roomId, ELVONOUserProfile user, string message)
			: base(ELVONOActionType.ActionChatMessage, roomId, user) {
			Message = message;
		}

		public string Message { get; private set; }
		public string TranslatedMessage { get; private set; }
		public ELVONOChatMessageTranslationState TranslationState { get; internal set; }

		public string GetActiveMessage() {
			return showTranslation ? TranslatedMessage : Message;
		}

		public void ToggleTranslatedAndOriginal() {
			if (TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslated) {
				showTranslation = !showTranslation;
			}
		}

		internal void SetTranslation(string translated) {
			TranslatedMessage = translated;
			TranslationState = ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslated;
			showTranslation = true;
		}
	}

	internal class ELVONOStickerAction : ELVONOAction, IFIZZStickerAction {
		internal ELVONOStickerAction(string roomId, ELVONOUserProfile user, string stickerId)
			: base(ELVONOActionType.ActionSticker, roomId, user) {
			StickerId = stickerId;
		}

		public string StickerId { get; private set; }
	}

	internal class ELVONOJoinRoomAction : ELVONOAction, IFIZZJoinRoomAction {
		internal ELVONOJoinRoomAction(string roomId, ELVONOUserProfile user)
			: base(ELVONOActionType.ActionJoinRoom, roomId, user) {
			AddedUsers = new List<ELVONORoomUserData> { new ELVONORoomUserData(user.UserId, user.Nick) };
		}

		public List<ELVONORoomUserData> AddedUsers { get; private set; }
	}

	internal class ELVONOLeaveRoomAction : ELVONOAction, IFIZZLeaveRoomAction {
		internal ELVONOLeaveRoomAction(string roomId, ELVONOUserProfile user)
			: base(ELVONOActionType.ActionLeaveRoom, roomId, user) {
			LeftUserId = user.UserId;
		}

		public string LeftUserId { get; private set; }
	}
}
