/*
 * Connects the player to chat rooms through the chat SDK and shows or hides its UI. When usingChat
 * is set, Startup waits for sign-in. It then reuses an access token saved in PlayerPrefs, or
 * creates one for the user and saves it, and initializes the SDK with that token. Only after
 * initialization succeeds does it subscribe to user, guild and room events, sync the nickname,
 * join rooms and mark itself initialized; Shutdown removes the subscriptions only if they were
 * made. RefreshRooms keeps guildRoom in step with guild membership, picks up the single global
 * room, and broadcasts CHAT_ROOM_INF_UPDATED when either changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELVONO;
using ELVONO.Actions;
using ELVONO.Events;
using ELVONO.Models;
using ELVONO.Requests;
using ELVONO.UI.Components;
using ELVONO.UI.Core;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.Events;
using DorvaDex.Utils;
using UnityEngine;
using ELVONOEnum = ELVONO.ELVONOEnum;

public class ChatManager : AbstractManager {

	#region API Members
	/// <summary>
	/// When false, Startup never starts the chat SDK and Shutdown skips shutting it down.
	/// </summary>
	[SerializeField]
	bool usingChat;

	public bool UsingChat { get { return usingChat; } }

	/// <summary>
	/// PlayerPrefs key under which the user's chat token is kept between sessions.
	/// </summary>
	private const string USER_ACCESS_TOKEN = "elvonoUserAccessToken";
	private const string ClientSecret = "YOUR_ELVONO_CLIENT_SECRET";
	private const string AppId = "YOUR_ELVONO_APP_ID";
	#endregion

	#region Members
	public Sprite GuildChatIcon;
	public Sprite GlobalChatIcon;

	private ELVONORoom globalRoom;
	private ELVONORoom guildRoom;
	/// <summary>
	/// Set once the SDK has initialized; guild updates are ignored before then.
	/// </summary>
	private bool initialized;
	/// <summary>
	/// Records that listeners were added, so Shutdown removes only what was registered.
	/// </summary>
	private bool startedListening;
	/// <summary>
	/// Kept so the same delegate can later be removed from the close button.
	/// </summary>
	private UnityEngine.Events.UnityAction closeButtonListener;

	public ELVONORoom GuildRoom { get { return guildRoom; } }
	public ELVONORoom GlobalRoom { get { return globalRoom; } }
	#endregion

	#region AbstractManager
	public override void PreInit() {
	}

	public override void Startup() {
		if (usingChat) {
			StartCoroutine(InitializeChatWhenSignedIn());
		}

		_status = TManagerStatus.STARTED;
	}

	/// <summary>
	/// The chat user is the player's account, so it waits until the authentication manager has it.
	/// </summary>
	private IEnumerator InitializeChatWhenSignedIn() {
		while (!Managers.Authentication.IsSignedIn) {
			yield return null;
		}
		InitializeChat();
	}

	public override void Shutdown() {
		if (startedListening) {
			Messenger.RemoveListener("UPDATED_DATA_USER", SetChatUsername);
			Messenger<ServiceGuildData>.RemoveListener("UPDATED_DATA_GUILD", CheckRefreshRooms);
			ELVONOEvents.OnJoinRoomAction -= OnJoinRoomAction;
			ELVONOEvents.OnLeaveRoomAction -= OnLeaveRoomAction;
		}

		if (usingChat) {
			FIZZSDK.Shutdown();
		}
	
		_status = TManagerStatus.SHUTDOWN;
	}

	public override void OnAPIResponse(JSONObject json) {
		base.OnAPIResponse(json);
	}
	#endregion

	#region Setup
	private void InitializeChat() {
		// A saved token skips the user lookup and goes straight to SDK setup.
		if (PlayerPrefs.HasKey(USER_ACCESS_TOKEN)) {
			ConfigureFIZZSDK(PlayerPrefs.GetString(USER_ACCESS_TOKEN));
		} else {
			// The token is saved only when a config comes back; on failure nothing is stored and
			// no setup is attempted.
			FIZZSDKConfig.CreateOrFindUser(ClientSecret, AppId, AbstractManagers.UserID, ELVONOEnum.FIZZSDKEnvironment.FIZZSDKSandboxEnvironment, delegate (FIZZSDKConfig config, ELVONOError error) {
				if (config != null) {
					PlayerPrefs.SetString(USER_ACCESS_TOKEN, config.Token);
					PlayerPrefs.Save();
					ConfigureFIZZSDK(config.Token);
				}
			});
		}
	}

	private void ConfigureFIZZSDK(string userConfigToken) {
		if (!string.IsNullOrEmpty(userConfigToken)) {
			FIZZSDKConfig config = FIZZSDKConfig.CreateWithEnvironment(userConfigToken, AppId, ELVONOEnum.FIZZSDKEnvironment.FIZZSDKSandboxEnvironment);

			// On error the callback returns early, leaving initialized false and no listeners
			// added.
			FIZZSDK.Initialize(config, delegate (ELVONOError error) {
				if (error != null) {
					return;
				}

				StartListeningForEvents();

				SetChatUsername();
				RefreshRooms();

				initialized = true;
			});
		}
	}

	private void StartListeningForEvents() {
		Messenger.AddListener("UPDATED_DATA_USER", SetChatUsername);
		Messenger<ServiceGuildData>.AddListener("UPDATED_DATA_GUILD", CheckRefreshRooms);
		ELVONOEvents.OnJoinRoomAction += OnJoinRoomAction;
		ELVONOEvents.OnLeaveRoomAction += OnLeaveRoomAction;
		startedListening = true;
	}
	#endregion

	private void OnJoinRoomAction(IFIZZJoinRoomAction action, ELVONORoom room) {
		// Only the local user's own join triggers a refresh; other users joining are ignored.
		if (action.AddedUsers.Find(user => user.UserId == FIZZSDK.GetUserId()) != null) {
			RefreshRooms();
		}
	}

	private void OnLeaveRoomAction(IFIZZLeaveRoomAction action, ELVONORoom room) {
		if (action.LeftUserId == FIZZSDK.GetUserId()) {
			RefreshRooms();
		}
	}

	public void RefreshRooms() {
		// Refresh Guild Room
		if (Managers.Guild.IsInGuild) {
			// The room ID is derived from the guild ID, so moving to another guild yields a
			// different name and a new join.
			string guildRoomName = string.Format("SynRoom{0}", Managers.Guild.GuildData.GuildID);
			if (guildRoom == null || guildRoom.RoomId.Equals(guildRoomName) == false) {
				IFIZZJoinRoomRequest joinRoomReq;
				FIZZSDK.CreateJoinTransientRoomRequest(guildRoomName, out joinRoomReq);
				// After the join is acknowledged, the first transient room the SDK lists becomes
				// guildRoom, whether or not an error came back.
				FIZZSDK.ProcessJoinRoomRequest(joinRoomReq, delegate (IFIZZJoinRoomRequest ackRequest, ELVONOError error) {
					List<ELVONORoom> rooms = FIZZSDK.GetRooms(ELVONOEnum.ELVONORoomType.RoomTypeTransientRoom);
					if (!rooms.IsNullOrEmpty()) {
						guildRoom = rooms[0];
					} else {
						guildRoom = null;
					}
					Messenger.Broadcast("CHAT_ROOM_INF_UPDATED");
				});
			}
		} else if (guildRoom != null) {
			// Having no guild while a guild room is held leaves that room, and guildRoom is
			// cleared once the SDK acknowledges.
			IFIZZLeaveRoomRequest leaveRoomReq;
			FIZZSDK.CreateLeaveRoomRequest(guildRoom.RoomId, out leaveRoomReq);
			FIZZSDK.ProcessLeaveRoomRequest(leaveRoomReq, delegate (IFIZZLeaveRoomRequest ackRequest, ELVONOError error) {
				guildRoom = null;
				Messenger.Broadcast("CHAT_ROOM_INF_UPDATED");
			});
		}

		// Refresh Global Room
		if (globalRoom == null) {
			// A global room is adopted only when exactly one default room exists; zero or several
			// leave globalRoom null, to be retried on the next refresh.
			List<ELVONORoom> rooms = FIZZSDK.GetRooms(ELVONOEnum.ELVONORoomType.RoomTypeDefault);
			if (!rooms.IsNullOrEmpty()) {
				if (rooms.Count == 1) {
					globalRoom = rooms[0];
					Messenger.Broadcast("CHAT_ROOM_INF_UPDATED");
				}
			}
		}
	}

	private void CheckRefreshRooms(ServiceGuildData data) {
		if (initialized) {
			RefreshRooms();
		}
	}

	/// <summary>
	/// Tabs are added only for rooms already known, and selecting one loads that room into the
	/// shared game chat view.
	/// </summary>
	public void SetChatViewActive(bool active, Action onCloseListener = null) {
		if (FIZZUISDK.Instance.MainView != null) {
			UIMainView mainView = FIZZUISDK.Instance.MainView;
			if (active) {

				if (globalRoom != null) {
					mainView.TabBar.AddTab("global", GlobalChatIcon, AbstractManagers.Localization.Lookup(LocalizationKeys.GLOBAL), FIZZUISDK.Instance.GameChatView, delegate () {
						SetRoomData(globalRoom);
					});
				}

				if (guildRoom != null) {
					mainView.TabBar.AddTab("guild", GuildChatIcon, AbstractManagers.Localization.Lookup(LocalizationKeys.GUILD), FIZZUISDK.Instance.GameChatView, delegate () {
						SetRoomData(guildRoom);
					});
				}

				mainView.TabBar.Show();
			}

			if (mainView.CloseButton) {
				if (active) {
					// Pressing the close button deactivates the view, which removes this listener,
					// and then runs the caller's onCloseListener.
					closeButtonListener = delegate {
												SetChatViewActive(false);
												if (onCloseListener != null) {
													onCloseListener();
												}
					};
					mainView.CloseButton.onClick.AddListener(closeButtonListener);
				} else if (closeButtonListener != null) {
					mainView.CloseButton.onClick.RemoveListener(closeButtonListener);
					closeButtonListener = null;
				}
			}

			mainView.gameObject.SetActive(active);
		}

		// The game chat view is toggled even when the main view is missing.
		if (FIZZUISDK.Instance.GameChatView != null) {
			FIZZUISDK.Instance.GameChatView.gameObject.SetActive(active);
		}
	}

	private void SetChatUsername() {
		// Pushes the game username to chat only when it is non-empty and differs from the current
		// nick; the result of the update is ignored.
		if (!string.IsNullOrEmpty(Managers.User.UserName) && Managers.User.UserName.Equals(FIZZSDKWrapper.GetUserNick()) == false) {
			FIZZSDKWrapper.UpdateProfileNickRequest(Managers.User.UserName, delegate (IFIZZUpdateProfileRequest req, ELVONOError err) {
			}, false);
		}
	}

	public void SetRoomData(ELVONORoom room) {
		// A null room, or one whose ID is "0", is ignored.
		if (room == null || room.RoomId == "0") {
			return;
		}

		if (FIZZUISDK.Instance.GameChatView != null) {
			FIZZUISDK.Instance.GameChatView.SetData(room);
		}
	}
}
