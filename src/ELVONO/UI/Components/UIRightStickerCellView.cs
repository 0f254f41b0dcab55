/*
 * Renders a right-side sticker row: the sticker found for the action's id plus a delivery
 * indicator driven by the action's delivery state.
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
    public class UIRightStickerCellView : UIChatCellView
    {
        [SerializeField]
        private UISticker stickerView = null;
        [SerializeField]
        private Image deliveryStatusImage = null;
        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        public override void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled)
        {
            base.SetData(model, appTranslationEnabled, autoTranslationEnabled);

            // A model that is not an IFIZZStickerAction yields null here, and the StickerId read
            // then throws.
            IFIZZStickerAction stickerAction = model as IFIZZStickerAction;
            IFIZZSticker sticker = FIZZSDKWrapper.GetSticker(stickerAction.StickerId);
            stickerView.SetData(sticker, true, true);

            // Sent and Published both show the indicator; every other delivery state hides it, so
            // each call overwrites whatever the previous model left.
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
