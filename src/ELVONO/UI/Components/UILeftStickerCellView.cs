/*
 * Renders a left-side sticker row with the sender's avatar, a coloured nick and the sticker.
 * SetData fills the nick from the model, looks up the sticker by id, then loads the profile from
 * the cache or requests it. Fetched or updated profiles arrive through the events subscribed in
 * OnEnable and replace the avatar and nick. Avatar clicks are passed to the owner along with the
 * row number.
 */
using System;
using System.Collections.Generic;
using ELVONO.Actions;
using ELVONO.Events;
using ELVONO.Models;
using ELVONO.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components
{
    public class UILeftStickerCellView : UIChatCellView
    {
        [SerializeField]
        private UIAvatar avatar = null;
        [SerializeField]
        private TextWithEmoji nickLabel = null;
        [SerializeField]
        private UISticker stickerView = null;
        public Action<int> onCellAvatarClicked;

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        /// <summary>
        /// The handlers added here are removed in OnDisable, so a disabled cell ignores profile
        /// events and clicks.
        /// </summary>
        private void OnEnable()
        {
            ELVONOEvents.OnProfilesFetched += OnProfilesFetched;
            ELVONOEvents.OnUpdateProfile += OnUpdateProfile;
            avatar.transform.parent.GetComponent<Button>().onClick.AddListener(this.AvatarClicked);
        }

        private void OnDisable()
        {
            ELVONOEvents.OnProfilesFetched -= OnProfilesFetched;
            ELVONOEvents.OnUpdateProfile -= OnUpdateProfile;
            avatar.transform.parent.GetComponent<Button>().onClick.RemoveListener(this.AvatarClicked);
        }

        public override void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled)
        {
            base.SetData(model, appTranslationEnabled, autoTranslationEnabled);

            // The model's nick is shown at once and may later be overwritten by the profile's nick
            // in SetupProfile. The colour is derived from the user id.
            nickLabel.text = _model.Nick;
            nickLabel.color = Utils.GetUserNickColor(_model.UserId);

            // A non-sticker model makes the as-cast null, and reading StickerId then throws.
            IFIZZStickerAction stickerAction = model as IFIZZStickerAction;
            IFIZZSticker sticker = FIZZSDKWrapper.GetSticker(stickerAction.StickerId);
            stickerView.SetData(sticker, true, true);

            LoadProfile();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Handling is left to the owner; the delegate is invoked without a null check, so it must
        /// be assigned before the avatar is clicked.
        /// </summary>
        private void AvatarClicked()
        {
            onCellAvatarClicked(rowNumber);
        }

        /// <summary>
        /// On a cache miss, a fetch is requested for this one user id, and OnProfilesFetched
        /// applies the result if it matches the current model.
        /// </summary>
        private void LoadProfile()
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
            nickLabel.text = profile.Nick;
        }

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
