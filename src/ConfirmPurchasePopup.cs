/*
 * Asks the player to confirm spending gems on a store item and records whether to skip this
 * prompt. Populate must run first: it stores the purchase as confirmAction and shows the gem cost
 * in the question. Either button saves the toggle state to PlayerPrefs as 1 or 0, then closes the
 * popup; only Yes runs the purchase.
 */
using System;
using UnityEngine;
using DorvaDex;

public class ConfirmPurchasePopup : MonoBehaviour
{
    [SerializeField] private SynTextMeshPro QuestionText;

    public static string ResourcePath { get { return "Confirm Purchase Popup"; } }

    bool dontShowAgain;

    Action confirmAction;

    public void Populate(ServiceStoreItemData itemData)
    {
        confirmAction = () => Managers.Store.PurchaseGemStoreItem(itemData);

        QuestionText.text = DorvaDex.AbstractManagers.Localization.FormatLookup(LocalizationKeys.FMT_SPEND_val_GEMS, itemData.Cost.Quantity);
    }

    public void OnYesButtonTapped()
    {
        SavePreference();

        confirmAction();

        Close();
    }

    public void OnNoButtonTapped()
    {
        SavePreference();

        Close();
    }

    public void OnToggledValueChanged(bool value)
    {
        dontShowAgain = value;
    }

    private void Close()
    {
        DorvaDex.SynapsePopup popup = gameObject.GetComponent<DorvaDex.SynapsePopup>();
        // The close is skipped when no SynapsePopup component sits on this object.
        if (popup)
            popup.TriggerClosePopup();
    }

    private void SavePreference()
    {
        PlayerPrefs.SetInt("skipStoreConfirmation", dontShowAgain ? 1 : 0);
    }
}
