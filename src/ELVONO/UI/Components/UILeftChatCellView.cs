/*
 * Renders a left-aligned chat row: a coloured title with the sender and the message's age, the
 * message text, the sender's avatar and translation controls. SetData fills the row from an action
 * model. Chat-message actions go through LoadChatMessageAction, which picks the text and uses the
 * action's translation state to decide which translation control is visible. Avatars come from the
 * profile cache, or from a fetch whose result arrives through the profile events subscribed in
 * OnEnable. The translate button sends a request whose callback swaps in the returned action and
 * redraws the row, while the toggle flips between original and translated text.
 */
using System;
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.Events;
using ELVONO.ELVONOEnum;
using ELVONO.Models;
using ELVONO.Requests;
using ELVONO.UI.ArabicSupport;
using ELVONO.UI.Config;
using ELVONO.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components
{
    public class UILeftChatCellView : UIChatCellView
    {
        [SerializeField]
        private UIAvatar avatar = null;
        [SerializeField]
        private SynTextMeshPro titleLabel = null;
        [SerializeField]
        private RectTransform translateToggleNode = null;
        [SerializeField]
        private Button translateToggle = null;
        [SerializeField]
        private RectTransform translateButtonNode = null;
        [SerializeField]
        private Button translateButton = null;
        [SerializeField]
        private Text translateButtonText = null;
        public Action<int> onCellAvatarClicked;
        /// <summary>
        /// Called with rowNumber after the toggle switches the displayed text. It is invoked
        /// without a null check, so the owner must assign it before the toggle can be pressed.
        /// </summary>
        public Action<int> onTranslateTogglePressed;
        /// <summary>
        /// Only LoadChatMessageAction assigns this; the toggle and avatar handlers return early
        /// while it is null.
        /// </summary>
        private IFIZZChatMessageAction _chatMessageAction;

        /// <summary>
        /// Applies the shared left-cell configuration once, after the base setup.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        /// <summary>
        /// Subscriptions and listeners are added here and removed in OnDisable with the same
        /// handlers. A disabled cell therefore gets no profile events or clicks, and re-enabling
        /// does not register a handler twice.
        /// </summary>
        private void OnEnable()
        {
            ELVONOEvents.OnProfilesFetched += OnProfilesFetched;
            ELVONOEvents.OnUpdateProfile += OnUpdateProfile;

            translateToggle.onClick.AddListener(this.ToggleTranslateClicked);
            translateButton.onClick.AddListener(this.TranslateChatMessageClicked);

            // The clickable area is the Button on the avatar's parent object, not the avatar
            // itself.
            avatar.transform.parent.GetComponent<Button>().onClick.AddListener(this.AvatarClicked);
        }

        private void OnDisable()
        {
            ELVONOEvents.OnProfilesFetched -= OnProfilesFetched;
            ELVONOEvents.OnUpdateProfile -= OnUpdateProfile;

            translateToggle.onClick.RemoveListener(this.ToggleTranslateClicked);
            translateButton.onClick.RemoveListener(this.TranslateChatMessageClicked);

            avatar.transform.parent.GetComponent<Button>().onClick.RemoveListener(this.AvatarClicked);
        }

        /// <summary>
        /// Applies the base settings first, then the avatar and translate-toggle settings from the
        /// same config.
        /// </summary>
        public void UpdateConfiguration(UILeftChatCellViewConfig config)
        {
            base.UpdateConfiguration(config);
            avatar.UpdateConfiguration(config.avatarConfig);
            translateToggle.UpdateConfiguration(config.translateButtonConfig);
        }

        /// <summary>
        /// The avatar is loaded for every action type, but the title and message text only for chat
        /// messages; other action types leave those untouched here.
        /// </summary>
        public override void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled)
        {
            base.SetData(model, appTranslationEnabled, autoTranslationEnabled);

            LoadAvatar();

            if (model.ActionType == ELVONOActionType.ActionChatMessage)
            {
                // Render title label
                if (titleLabel)
                {
                    // Render time span
                    TimeSpan timeSpan = DateTime.Now - Utils.GetDateTimeToUnixTime(model.UnixTimeStamp);
                    // Only the Days, Hours and Minutes components are shown. A message 1 day, 2
                    // hours, 5 minutes and 40 seconds old reads "[1d 2h 5m ago]", and the seconds
                    // are dropped.
                    string strSinceLastMessage = string.Format("[{0}d {1}h {2}m ago]", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
                    string strTimeWithColor = FormatUtils.FormatStringWithEmphasis(strSinceLastMessage, "#D5AF92", false);

                    string strNameWithColor;
                    // The player's own messages show "[You]" in place of the nick, and each name
                    // variant gets its own colour string.
                    if (model.IsSelfAction)
                    {
                        strNameWithColor = FormatUtils.FormatStringWithEmphasis("[You]", "#1FE2EB", false);
                    }
                    else
                    {
                        string nameDisplay = string.Format("[{0}]", model.Nick);
                        strNameWithColor = FormatUtils.FormatStringWithEmphasis(nameDisplay, "#FF8889", false);
                    }

                    // Produces "<name>: <time>", where each part is already wrapped by
                    // FormatStringWithEmphasis.
                    titleLabel.text = string.Format("{0}: {1}", strNameWithColor, strTimeWithColor);
                }

                // Load chat message action
                LoadChatMessageAction();
            }
        }

        /// <summary>
        /// Custom views hide the message text and both translation controls; LoadCustomAction does
        /// the switching after the base call.
        /// </summary>
        public override void SetCustomData(RectTransform customView)
        {
            base.SetCustomData(customView);
            LoadCustomAction();
        }

        private void Initialize()
        {
            this.UpdateConfiguration(UIConfig.leftChatCellViewConfig);
        }

        /// <summary>
        /// Shows the message label and hides the custom node, then fills the label with the
        /// action's active message, which may be the original or the translation.
        /// </summary>
        private void LoadChatMessageAction()
        {
            messageLabel.gameObject.SetActive(true);
            customNode.gameObject.SetActive(false);

            _chatMessageAction = _model as  IFIZZChatMessageAction;
            // When Utils.ShouldFixRTLMessage approves, right-to-left text is passed through
            // ArabicFixer.Fix; otherwise the message is shown as is.
            if (Utils.ShouldFixRTLMessage(_chatMessageAction))
            {
                var fixedText = ArabicFixer.Fix(_chatMessageAction.GetActiveMessage());
                messageLabel.text = fixedText;
            } 
            else
            {
                messageLabel.text = _chatMessageAction.GetActiveMessage();
            }

            // Show/hide toggle and button
            bool shouldShowTranslateToggle = false;
            // The button starts visible only when app translation is on, auto translation is off
            // and the wrapper reports the message as translatable. The state checks below may
            // override this value.
            bool shouldShowTranslateButton = _appTranslationEnabled && !_autoTranslationEnabled && FIZZSDKWrapper.IsTranslatableChatMessageAction(_chatMessageAction);
            // Translated shows the toggle and hides the button, and an error hides both. None
            // keeps the computed button visibility with the Translate caption. Translating forces
            // the button visible with the in-progress caption, and any other state hides both. For
            // example, with auto translation on and state None, the button stays hidden.
            if (_chatMessageAction.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslated)
            {
                shouldShowTranslateToggle = true;
                shouldShowTranslateButton = false;
            }
            else if (_chatMessageAction.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslationError)
            {
                shouldShowTranslateToggle = false;
                shouldShowTranslateButton = false;
            }
            else if (_chatMessageAction.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateNone)
            {
                shouldShowTranslateToggle = false;
                translateButtonText.text = Registry.localization.GetText("Translation_Translate");
            }
            else if (_chatMessageAction.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateTranslating)
            {
                shouldShowTranslateToggle = false;
                shouldShowTranslateButton = true;
                translateButtonText.text = Registry.localization.GetText("Translation_Translating");
            }
            else
            {
                shouldShowTranslateToggle = false;
                shouldShowTranslateButton = false;
            }

            translateToggleNode.gameObject.SetActive(shouldShowTranslateToggle);
            translateButtonNode.gameObject.SetActive(shouldShowTranslateButton);
        }

        private void LoadCustomAction()
        {
            messageLabel.gameObject.SetActive(false);
            customNode.gameObject.SetActive(true);

            translateToggleNode.gameObject.SetActive(false);
            translateButtonNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// Flips the action between translated and original text, refreshes the label, then reports
        /// the row to the owner.
        /// </summary>
        private void ToggleTranslateClicked()
        {
            if (_chatMessageAction == null) return;
            _chatMessageAction.ToggleTranslatedAndOriginal();
            messageLabel.text = _chatMessageAction.GetActiveMessage();
            onTranslateTogglePressed(rowNumber);
        }

        /// <summary>
        /// A request is sent only in the None state; taps in any other state do nothing. The
        /// caption switches to the in-progress text right after the request is issued.
        /// </summary>
        private void TranslateChatMessageClicked()
        {
            if (_chatMessageAction.TranslationState == ELVONOChatMessageTranslationState.ChatMessageTranslationStateNone)
            {
                FIZZSDKWrapper.TranslateMessageRequest(_chatMessageAction, (request, action, error) =>
                {
                    if (error == null)
                    {
                        // On success, the returned action replaces _model and the row is redrawn,
                        // which also refreshes _chatMessageAction and control visibility. On
                        // error, the callback leaves the row unchanged.
                        _model = action;
                        LoadChatMessageAction();
                    }
                });

                translateButtonText.text = Registry.localization.GetText("Translation_Translating");
            }
        }

        /// <summary>
        /// Opens the shared profile view for the message's sender. Does nothing when no chat
        /// message is loaded or no profile view exists.
        /// </summary>
        private void AvatarClicked()
        {
            if (_chatMessageAction != null && FIZZUISDK.Instance.ProfileView != null)
            {
                FIZZUISDK.Instance.ProfileView.ShowProfile(_chatMessageAction.UserId);
            }
        }

        /// <summary>
        /// A cached profile is applied at once. Otherwise a fetch is requested for this one user
        /// id, and the avatar is filled in later by OnProfilesFetched.
        /// </summary>
        private void LoadAvatar()
        {
            ELVONOUserProfile userProfile = FIZZSDKWrapper.GetProfile(_model.UserId);
            if (userProfile != null)
            {
                SetupProfile(userProfile);
            }
            else
            {
                List<string> userIds = new List<string>();
                userIds.Add(_model.UserId);
                FIZZSDKWrapper.FetchUserProfilesRequest(userIds);
            }
        }

        void SetupProfile(ELVONOUserProfile profile)
        {
            avatar.LoadAvatar(profile.Avatar);
        }

        /// <summary>
        /// Matches against the current _model. If the cell was given another model before the fetch
        /// returned, a profile for the earlier user is ignored. Stops at the first match.
        /// </summary>
        private void OnProfilesFetched(List<ELVONOUserProfile> profiles)
        {
            string userId = _model.UserId;
            foreach (var profile in profiles)
            {
                if (profile.UserId.Equals(userId))
                {
                    SetupProfile(profile);
                    break;
                }
            }
        }

        /// <summary>
        /// Applies profile updates only when they are for this cell's user.
        /// </summary>
        private void OnUpdateProfile(ELVONOUserProfile userProfile)
        {
            string userId = _model.UserId;
            if (userId.Equals(userProfile.UserId))
            {
                SetupProfile(userProfile);
            }
        }
    }
}
