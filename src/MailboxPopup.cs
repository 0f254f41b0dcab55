/*
 * Shows the mailbox as a list of mail beside a detail panel for one selected message, and rebuilds
 * both through Populate whenever UPDATED_DATA_MAIL is broadcast while the popup is enabled.
 * OnEnable adds the listeners and OnDisable removes them, so updates only arrive while the popup
 * is active. The selection field is shared state: SELECTED_MAIL broadcasts set it, Populate
 * defaults it to the last mail, deleting a message clears it, and the button handlers act on it
 * through the mailbox manager.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;

public class MailboxPopup : MonoBehaviour
{
	#region Static Methods
    public static string ResourcePath { get { return "Mailbox Popup"; } }
    #endregion

	#region Serialized Fields

    [SerializeField]
    private DataList MailList;
    [SerializeField]
    private MailContentDetail ContentPanel;
    [SerializeField]
    private GameObject NoMailMessage;
    
    /// <summary>
    /// The mail shown in the content panel. When this reference is null, Populate picks a default.
    /// </summary>
    private ServiceMailData selection;
    #endregion
    #region Unity Methods
    private void OnEnable()
    {
        Messenger.AddListener("UPDATED_DATA_MAIL", Populate);
        Messenger<ServiceMailData>.AddListener("SELECTED_MAIL", SetSelection);
        Managers.Mailbox.GetMailMessages();

        if (selection)
        {
            // A selection kept from an earlier opening is replaced by the manager's current entry
            // with the same ID and type, so the panel shows fresh data.
            selection = Managers.Mailbox.GetMail(selection.mailID, selection.type);
        }
        
        Populate();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_MAIL", Populate);
        Messenger<ServiceMailData>.RemoveListener("SELECTED_MAIL", SetSelection);
    }
    #endregion
	
	#region Private Methods
    void Populate()
    {
        List<ServiceMailData> allMail = Managers.Mailbox.GetAllMail();

        if (MailList)
        {
            MailList.Populate(allMail);
        }
        
        // A null or empty list clears the selection, so the content panel receives null.
        if (allMail.IsNullOrEmpty())
        {
            selection = null;
            if (NoMailMessage)
            {
                NoMailMessage.SetActive(true);
            }
        }
        else
        {
            if (NoMailMessage)
            {
                NoMailMessage.SetActive(false);
            }

            // Casting to object tests the reference itself and skips any overloaded null check.
            // With three mails and no selection, index 2, the last one, is chosen.
            if ((object)selection == null)
            {
                selection = allMail[allMail.Count - 1];
                // This broadcast also reaches SetSelection on this popup, which stores the same
                // mail again.
                Messenger<ServiceMailData>.Broadcast("SELECTED_MAIL", selection);
                
                if(selection.status == MailboxManager.ReadStatusMode.Unread)
                {
                    Managers.Mailbox.MarkMessageRead(selection.mailID, selection.type);
                }
            }
        }

        if (ContentPanel)
        {
            ContentPanel.Populate(selection);
        }
    }
    
    public void SetSelection(ServiceMailData selectedMail)
    {
        // A null argument is ignored, so the current selection stays.
        if ((object)selectedMail != null)
        {
            selection = selectedMail;
        }
    }

    public void OnClaimButtonPressed()
    {
        if (selection)
        {
            Managers.Mailbox.ClaimMessageRewards(selection.mailID, selection.type,
                (body) =>
                {
                    if (selection.reward && !selection.reward.IsEmpty)
                    {
                        var reward = selection.reward;

                        RewardsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();
                        if (popup)
                        {
                            popup.Populate(reward, null, false);
                        }
                    }
                });
            // This reaches Populate on this popup, which refreshes the list and the panel.
            Messenger.Broadcast("UPDATED_DATA_MAIL");
        }
    }

    public void OnDeleteButtonPressed()
    {
        if (selection)
        {
            Managers.Mailbox.DeleteMessage(selection.mailID, selection.type);
            // Clearing the selection before the broadcast makes Populate pick the last remaining
            // mail, or null if none remain.
            selection = null;
            Messenger.Broadcast("UPDATED_DATA_MAIL");
        }
    }

    public void OnViewButtonPressed()
    {
        Managers.Vehicle.LoadBattle(selection.battleID);
    }

    public void OnGoToButtonPressed()
    {
        Managers.Mailbox.GoToMailLink(selection);
    }
    #endregion
}
