// Stand-in for the ELVONO chat SDK's UI-side helper (ELVONO.UI.Core.FIZZSDKWrapper; SDK not available here):
// profiles, stickers, nick changes and translation over the in-memory chat. Profiles count as cached once
// fetched (or once their user signs in). There is no translation service: a translation answers at once with
// the message's own text as its translation.
using System;
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.ELVONOEnum;
using ELVONO.Events;
using ELVONO.Models;
using ELVONO.Requests;

namespace ELVONO.UI.Core {
	public static class FIZZSDKWrapper {
		private static readonly HashSet<string> fetchedProfiles = new HashSet<string>();
		private static readonly Dictionary<string, IFIZZSticker> stickers = new Dictionary<string, IFIZZSticker>();

		public static string GetUserNick() {
			ELVONOUserProfile user = ELVONOBackend.CurrentUser;
			return user == null ? null : user.Nick;
		}

		public static void UpdateProfileNickRequest(string nick, Action<IFIZZUpdateProfileRequest, ELVONOError> callback, bool showLoader) {
			IFIZZUpdateProfileRequest request = new ELVONOUpdateProfileRequest(nick);
			ELVONOUserProfile user = ELVONOBackend.CurrentUser;
			if (user == null || string.IsNullOrWhiteSpace(nick)) {
				if (callback != null) callback(request, new ELVONOError(user == null ? "not signed in" : "empty nick"));
				return;
			}
			user.Nick = nick;
			if (callback != null) callback(request, null);
			ELVONOEvents.RaiseUpdateProfile(user);
		}

		/// <summary>The cached profile, or null until it has been fetched.</summary>
		public static ELVONOUserProfile GetProfile(string userId) {
			ELVONOUserProfile profile;
			if (userId == null || !ELVONOBackend.Users.TryGetValue(userId, out profile)) {
				return null;
			}
			return userId == ELVONOBackend.CurrentUserId || fetchedProfiles.Contains(userId) ? profile : null;
		}

		/// <summary>Answers through ELVONOEvents.OnProfilesFetched with the profiles of the known users.</summary>
		public static void FetchUserProfilesRequest(List<string> userIds) {
			List<ELVONOUserProfile> profiles = new List<ELVONOUserProfile>();
			if (userIds != null) {
				foreach (string userId in userIds) {
					ELVONOUserProfile profile;
					if (userId != null && ELVONOBackend.Users.TryGetValue(userId, out profile)) {
						fetchedProfiles.Add(userId);
						profiles.Add(profile);
					}
				}
			}
			ELVONOEvents.RaiseProfilesFetched(profiles);
		}

		/// <summary>Any sticker id names a sticker; null gives null.</summary>
		public static IFIZZSticker GetSticker(string stickerId) {
			if (stickerId == null) {
				return null;
			}
			IFIZZSticker sticker;
			if (!stickers.TryGetValue(stickerId, out sticker)) {
				sticker = new ELVONOSticker(stickerId);
				stickers[stickerId] = sticker;
			}
			return sticker;
		}

		/// <summary>Another user's untranslated text message.</summary>
		public static bool IsTranslatableChatMessageAction(IFIZZChatMessageAction action) {
			return action != null && !action.IsSelfAction && !string.IsNullOrWhiteSpace(action.Message)
				&& action.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateNone;
		}

		public static void TranslateMessageRequest(IFIZZChatMessageAction action, Action<IFIZZTranslateMessageRequest, IFIZZChatMessageAction, ELVONOError> callback) {
			IFIZZTranslateMessageRequest request = new ELVONOTranslateMessageRequest(action);
			ELVONOChatMessageAction message = action as ELVONOChatMessageAction;
			if (message == null || !IsTranslatableChatMessageAction(action)) {
				if (callback != null) callback(request, action, new ELVONOError("message not translatable"));
				return;
			}
			message.TranslationState = ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslating;
			message.SetTranslation(message.Message);
			if (callback != null) callback(request, message, null);
		}

		internal static void Reset() {
			fetchedProfiles.Clear();
			stickers.Clear();
		}

		private class ELVONOSticker : IFIZZSticker {
			internal ELVONOSticker(string stickerId) {
				StickerId = stickerId;
				Name = stickerId;
			}

			public string StickerId { get; private set; }
			public string Name { get; private set; }
		}
	}
}
