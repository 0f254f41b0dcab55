/*
 * Shows a left-side sticker row with only the sticker, without avatar or nick, by looking up the
 * sticker for the action's id and passing it to the sticker view.
 */
using ELVONO.Actions;
using ELVONO.Models;
using ELVONO.UI.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ELVONO.UI.Components
{
    public class UILeftRepeatStickerCellView : UIChatCellView
    {
        [SerializeField]
        private UISticker stickerView = null;

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        public override void SetData(IFIZZAction model, bool appTranslationEnabled, bool autoTranslationEnabled)
        {
            base.SetData(model, appTranslationEnabled, autoTranslationEnabled);

            // The model must be an IFIZZStickerAction: otherwise the as-cast yields null and
            // reading StickerId throws.
            IFIZZStickerAction stickerAction = model as IFIZZStickerAction;
            IFIZZSticker sticker = FIZZSDKWrapper.GetSticker(stickerAction.StickerId);
            stickerView.SetData(sticker, true, false);
        }

        private void Initialize()
        {
        }
    }

}
