// Stand-in for the ELVONO chat SDK's client (FIZZSDK, FIZZSDKConfig, ELVONOError; SDK not available here).
// There is no chat service: users, rooms and their histories live in memory (ELVONOBackend), every call
// answers at once, on the caller's thread, and a published action is added to the room's history and then
// raised to the room's listeners through ELVONOEvents. Each user is a member of the single default (global)
// room; transient rooms are made on first join.
using System;
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.ELVONOEnum;
using ELVONO.Events;
using ELVONO.Models;
using ELVONO.Requests;

namespace ELVONO {
	public class ELVONOError {
		public ELVONOError(string errorMessage) {
			ErrorMessage = errorMessage;
		}

		public string ErrorMessage { get; private set; }

		public override string ToString() {
			return "ELVONOError: " + ErrorMessage;
		}
	}

	public class FIZZSDKConfig {
		private FIZZSDKConfig(string token, string appId, FIZZSDKEnvironment environment) {
			Token = token;
			AppId = appId;
			Environment = environment;
		}

		public string Token { get; private set; }
		public string AppId { get; private set; }
		public FIZZSDKEnvironment Environment { get; private set; }

		/// <summary>Finds the chat user of this app user id, making one if needed, and answers with its token.</summary>
		public static void CreateOrFindUser(string clientSecret, string appId, string userId, FIZZSDKEnvironment environment, Action<FIZZSDKConfig, ELVONOError> callback) {
			if (string.IsNullOrEmpty(userId)) {
				if (callback != null) callback(null, new ELVONOError("a user id is needed"));
				return;
			}
			ELVONOBackend.FindOrCreateUser(userId, userId);
			if (callback != null) callback(new FIZZSDKConfig(ELVONOBackend.TokenOf(userId), appId, environment), null);
		}

		public static FIZZSDKConfig CreateWithEnvironment(string token, string appId, FIZZSDKEnvironment environment) {
			return new FIZZSDKConfig(token, appId, environment);
		}
	}

	public static class FIZZSDK {
		public static bool IsInitialized { get { return ELVONOBackend.CurrentUserId != null; } }

		/// <summary>Signs in the token's user; an unknown or malformed token is refused.</summary>
		public static void Initialize(FIZZSDKConfig config, Action<ELVONOError> callback) {
			string userId = config == null ? null : ELVONOBackend.UserOfToken(config.Token);
			if (userId == null) {
				if (callback != null) callback(new ELVONOError("invalid token"));
				return;
			}
			ELVONOBackend.FindOrCreateUser(userId, userId);
			ELVONOBackend.CurrentUserId = userId;
			ELVONOBackend.GlobalRoom();
			if (callback != null) callback(null);
		}

		public static void Shutdown() {
			ELVONOBackend.CurrentUserId = null;
		}

		public static string GetUserId() {
			return ELVONOBackend.CurrentUserId;
		}

		/// <summary>The signed-in user's rooms of that type, in the order they were made.</summary>
		public static List<ELVONORoom> GetRooms(ELVONORoomType roomType) {
			List<ELVONORoom> rooms = new List<ELVONORoom>();
			if (!IsInitialized) {
				return rooms;
			}
			foreach (ELVONORoom room in ELVONOBackend.Rooms) {
				if (room.RoomType == roomType && ELVONOBackend.IsMember(room, ELVONOBackend.CurrentUserId)) {
					rooms.Add(room);
				}
			}
			return rooms;
		}

		public static void CreateJoinTransientRoomRequest(string roomId, out IFIZZJoinRoomRequest request) {
			request = new ELVONORoomRequest(roomId);
		}

		/// <summary>Joins (making it if needed) the transient room; a join by a member changes nothing.</summary>
		public static void ProcessJoinRoomRequest(IFIZZJoinRoomRequest request, Action<IFIZZJoinRoomRequest, ELVONOError> callback) {
			ELVONOError error = null;
			if (!IsInitialized) {
				error = new ELVONOError("not signed in");
			} else if (request == null || string.IsNullOrEmpty(request.RoomId)) {
				error = new ELVONOError("a room id is needed");
			}
			if (error != null) {
				if (callback != null) callback(request, error);
				return;
			}
			ELVONORoom room = ELVONOBackend.FindOrCreateRoom(request.RoomId, ELVONORoomType.RoomTypeTransientRoom);
			ELVONOUserProfile user = ELVONOBackend.CurrentUser;
			if (ELVONOBackend.IsMember(room, user.UserId)) {
				if (callback != null) callback(request, null);
				return;
			}
			room.Members.Add(user.UserId);
			ELVONOJoinRoomAction action = new ELVONOJoinRoomAction(room.RoomId, user);
			room.ActionList.Add(action);
			if (callback != null) callback(request, null);
			ELVONOEvents.RaiseJoinRoomAction(action, room);
		}

		public static void CreateLeaveRoomRequest(string roomId, out IFIZZLeaveRoomRequest request) {
			request = new ELVONORoomRequest(roomId);
		}

		public static void ProcessLeaveRoomRequest(IFIZZLeaveRoomRequest request, Action<IFIZZLeaveRoomRequest, ELVONOError> callback) {
			ELVONORoom room = request == null ? null : ELVONOBackend.FindRoom(request.RoomId);
			if (!IsInitialized || room == null || !room.Members.Contains(ELVONOBackend.CurrentUserId)) {
				if (callback != null) callback(request, new ELVONOError("not a member of this room"));
				return;
			}
			ELVONOUserProfile user = ELVONOBackend.CurrentUser;
			room.Members.Remove(user.UserId);
			ELVONOLeaveRoomAction action = new ELVONOLeaveRoomAction(room.RoomId, user);
			room.ActionList.Add(action);
			if (callback != null) callback(request, null);
			ELVONOEvents.RaiseLeaveRoomAction(action, room);
		}

		/// <summary>Sends a text message to a room the signed-in user is in; a blank message is refused.</summary>
		public static void PublishChatMessage(string roomId, string message, Action<IFIZZChatMessageAction, ELVONOError> callback = null) {
			ELVONOError error = ELVONOBackend.CheckPublish(roomId);
			if (error == null && string.IsNullOrWhiteSpace(message)) {
				error = new ELVONOError("empty message");
			}
			if (error != null) {
				if (callback != null) callback(null, error);
				return;
			}
			ELVONOChatMessageAction action = ELVONOBackend.AddChatMessage(ELVONOBackend.FindRoom(roomId), ELVONOBackend.CurrentUser, message);
			if (callback != null) callback(action, null);
			ELVONOEvents.RaiseChatMessageAction(action);
		}

		public static void PublishSticker(string roomId, string stickerId, Action<IFIZZStickerAction, ELVONOError> callback = null) {
			ELVONOError error = ELVONOBackend.CheckPublish(roomId);
			if (error == null && string.IsNullOrEmpty(stickerId)) {
				error = new ELVONOError("no sticker");
			}
			if (error != null) {
				if (callback != null) callback(null, error);
				return;
			}
			ELVONOStickerAction action = ELVONOBackend.AddSticker(ELVONOBackend.FindRoom(roomId), ELVONOBackend.CurrentUser, stickerId);
			if (callback != null) callback(action, null);
			ELVONOEvents.RaiseStickerAction(action);
		}
	}

	/// <summary>
	/// Stand-in-only control of the in-memory chat, for the host and the tests: clear it, look at a room, and
	/// post as another user (the post reaches the room's listeners like one from this client).
	/// </summary>
	public static class ELVONOStandIn {
		public const string GlobalRoomId = ELVONOBackend.GlobalRoomId;

		/// <summary>Forgets every user, room and event listener (for a fresh test).</summary>
		public static void Reset() {
			ELVONOBackend.Reset();
			ELVONOEvents.ClearListeners();
		}

		public static ELVONORoom GetRoom(string roomId) {
			return ELVONOBackend.FindRoom(roomId);
		}

		public static IFIZZChatMessageAction PostChatMessage(string roomId, string userId, string nick, string message) {
			ELVONOUserProfile user = ELVONOBackend.FindOrCreateUser(userId, nick);
			ELVONORoom room = RoomOf(roomId, userId);
			ELVONOChatMessageAction action = ELVONOBackend.AddChatMessage(room, user, message);
			ELVONOEvents.RaiseChatMessageAction(action);
			return action;
		}

		public static IFIZZStickerAction PostSticker(string roomId, string userId, string nick, string stickerId) {
			ELVONOUserProfile user = ELVONOBackend.FindOrCreateUser(userId, nick);
			ELVONORoom room = RoomOf(roomId, userId);
			ELVONOStickerAction action = ELVONOBackend.AddSticker(room, user, stickerId);
			ELVONOEvents.RaiseStickerAction(action);
			return action;
		}

		private static ELVONORoom RoomOf(string roomId, string userId) {
			if (roomId == GlobalRoomId) {
				return ELVONOBackend.GlobalRoom();
			}
			ELVONORoom room = ELVONOBackend.FindOrCreateRoom(roomId, ELVONORoomType.RoomTypeTransientRoom);
			room.Members.Add(userId);
			return room;
		}
	}

	internal static class ELVONOBackend {
		internal const string GlobalRoomId = "global";
		private const string TokenPrefix = "elvono-token:";

		internal static readonly Dictionary<string, ELVONOUserProfile> Users = new Dictionary<string, ELVONOUserProfile>();
		internal static readonly List<ELVONORoom> Rooms = new List<ELVONORoom>();
		internal static string CurrentUserId;

		internal static ELVONOUserProfile CurrentUser {
			get { return CurrentUserId == null ? null : Users[CurrentUserId]; }
		}

		internal static string TokenOf(string userId) {
			return TokenPrefix + userId;
		}

		internal static string UserOfToken(string token) {
			if (token == null || !token.StartsWith(TokenPrefix, StringComparison.Ordinal) || token.Length == TokenPrefix.Length) {
				return null;
			}
			return token.Substring(TokenPrefix.Length);
		}

		internal static string ElvonoIdOf(string userId) {
			return "elvono-" + userId;
		}

		internal static ELVONOUserProfile FindOrCreateUser(string userId, string nick) {
			ELVONOUserProfile user;
			if (!Users.TryGetValue(userId, out user)) {
				user = new ELVONOUserProfile(userId, nick, string.Empty);
				Users[userId] = user;
			}
			return user;
		}

		internal static ELVONORoom FindRoom(string roomId) {
			return Rooms.Find(room => room.RoomId == roomId);
		}

		internal static ELVONORoom FindOrCreateRoom(string roomId, ELVONORoomType roomType) {
			ELVONORoom room = FindRoom(roomId);
			if (room == null) {
				room = new ELVONORoom(roomId, roomType);
				Rooms.Add(room);
			}
			return room;
		}

		internal static ELVONORoom GlobalRoom() {
			return FindOrCreateRoom(GlobalRoomId, ELVONORoomType.RoomTypeDefault);
		}

		internal static bool IsMember(ELVONORoom room, string userId) {
			return room.RoomType == ELVONORoomType.RoomTypeDefault || room.Members.Contains(userId);
		}

		internal static ELVONOError CheckPublish(string roomId) {
			if (CurrentUserId == null) {
				return new ELVONOError("not signed in");
			}
			ELVONORoom room = FindRoom(roomId);
			if (room == null || !IsMember(room, CurrentUserId)) {
				return new ELVONOError("not a member of this room");
			}
			return null;
		}

		internal static ELVONOChatMessageAction AddChatMessage(ELVONORoom room, ELVONOUserProfile user, string message) {
			ELVONOChatMessageAction action = new ELVONOChatMessageAction(room.RoomId, user, message);
			room.ActionList.Add(action);
			return action;
		}

		internal static ELVONOStickerAction AddSticker(ELVONORoom room, ELVONOUserProfile user, string stickerId) {
			ELVONOStickerAction action = new ELVONOStickerAction(room.RoomId, user, stickerId);
			room.ActionList.Add(action);
			return action;
		}

		internal static void Reset() {
			Users.Clear();
			Rooms.Clear();
			CurrentUserId = null;
			ELVONO.UI.Core.FIZZSDKWrapper.Reset();
		}
	}
}
