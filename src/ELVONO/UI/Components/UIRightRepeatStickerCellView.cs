/*
 * Shows a right-side sticker row holding the sticker and a delivery indicator, looking the sticker
 * up by the action's sticker id.
 */
using ELVONO.Actions;
using ELVONO.ELVONOEnum;
using ELVONO.Models;
using ELVONO.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components
{
    public class UIRightRepeatStickerCellView : UIChatCellView
    {
        [SerializeField]
        private UISticker stickerView = null;
        [SerializeField]
        private Image deliveryStatusImage = null;
        protected override void Awake()
        {
            this.Initialize();
        }

        public override void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled)
        {
            base.SetData(model, appTranslationEnabled, autoTranslationEnabled);
            // The model must be an IFIZZStickerAction, or the null cast makes the StickerId read
            // throw.
            IFIZZStickerAction stickerAction = model as IFIZZStickerAction;
            IFIZZSticker sticker = FIZZSDKWrapper.GetSticker(stickerAction.StickerId);
            stickerView.SetData(sticker, true, false);

            // The indicator is shown only for the Sent and Published states and hidden for any
            // other state. It is set explicitly on every call, so it reflects the current model.
            if (_model.DeliveryState == ELVONOActionState.ActionStateSent || _model.DeliveryState == ELVONOActionState.ActionStatePublished)
            {
                deliveryStatusImage.gameObject.SetActive(true);
            }
            else
            {
                deliveryStatusImage.gameObject.SetActive(false);
            }
        }

        private void Initialize()
        {

        }
    }
}
