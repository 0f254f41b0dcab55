/*
 * Drives the guild settings popup. On each enable it copies the minimum level, minimum strength,
 * recruitment status, message and invite list from Managers.Guild.GuildData into the widgets and
 * into local fields, and the UI event handlers then change only those local fields. Nothing
 * reaches the server until OnSaveSettings passes the fields to SaveGuildSettings. Saving, sending
 * an invite and revoking one all pass Refresh as the callback, so the popup re-reads GuildData
 * after the server answers. Player search is a separate path: OnSearch shows a loading label,
 * LoadRecruits fills the results and scrolls to them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildManagementPopup : MonoBehaviour
{
    public static string ResourcePath
    {
        get
        {
            return "Guild Edit Popup";
        }
    }

    [Header("Settings")]
    [SerializeField]
    private TMP_InputField SearchField;

    [Header("Settings")]
    [SerializeField]
    private TMP_InputField MessageField;

    [SerializeField]
    private SynSlider MinimumLevel;

    [SerializeField]
    private GameObject MinimumLevelGroup;

    [SerializeField]
    private SynSlider MinimumStrength;

    [SerializeField]
    private GameObject MinimumStrengthGroup;

    [SerializeField]
    private SynTextMeshPro RecruitmentStatusLabel;

    [Header("List")]
    [SerializeField]
    private ScrollRect ListScrollRect;

    [SerializeField]
    private DataList Invites;

    [SerializeField]
    private GameObject SearchResultsHeader;

    [SerializeField]
    private DataList SearchResults;

    [SerializeField]
    private SynTextMeshPro SearchResultLabel;

    /// <summary>
    /// Working copies of the edited settings. They differ from GuildData until OnSaveSettings sends
    /// them, and every Refresh overwrites them.
    /// </summary>
    string searchName;
    string guildMessage;
    /// <summary>
    /// Holds a RecruitmentStatus as an int so the Next and Prev handlers can step it with modular
    /// arithmetic.
    /// </summary>
    int status;
    int minimumLevel;
    int minimumStrength;

    /// <summary>
    /// Starts the results list empty, so no stale rows show before the first search.
    /// </summary>
    void Start()
    {
        SearchResults.Populate(new List<ServiceGuildMemberData>());
    }

    void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Level runs from 1 to the user's max player level, and strength runs from 100 to the max unit
    /// power; each range is assigned before its Value.
    /// </summary>
    void Refresh()
    {
        MinimumLevel.MinValue = 1;
        MinimumLevel.MaxValue = Managers.User.GetMaxPlayerLevel();
        MinimumLevel.Value = Managers.Guild.GuildData.MinRating;
        MinimumStrength.MinValue = 100;
        MinimumStrength.MaxValue = Managers.User.GetMaxUnitPower();
        MinimumStrength.Value = Managers.Guild.GuildData.MinStrength;

        // Calls the handlers directly so minimumLevel and minimumStrength match GuildData whether
        // or not setting Value raised the slider events.
        OnMinimumLevelSliderChanged(Managers.Guild.GuildData.MinRating);
        OnMinimumStrengthSliderChanged(Managers.Guild.GuildData.MinStrength);

        status = (int)Managers.Guild.GuildData.RecruitmentStatus;
        guildMessage = Managers.Guild.GuildData.Message;

        RefreshMessage();
        RefreshStatus();

        Invites.Populate(Managers.Guild.GuildData.Invites);
        // Hides only the result label; search results from an earlier search stay in the list.
        SearchResultLabel.gameObject.SetActive(false);
    }

    void RefreshMessage()
    {
        MessageField.text = guildMessage;
    }

    void RefreshStatus()
    {
        // The label key is the prefix with the status number appended, so status 2 looks up the
        // prefix followed by "2".
        RecruitmentStatusLabel.text = DorvaDex.AbstractManagers.Localization.Lookup(LocalizationKeys.RECRUITMENT_STATUS_PREFIX + status);

        // Graphics of both sliders are tinted white while the status is Open and grey otherwise;
        // only their colour changes, not whether they respond.
        List<Graphic> graphics = new List<Graphic>();
        graphics.AddRange(MinimumStrength.GetComponentsInChildren<Graphic>());
        graphics.AddRange(MinimumLevel.GetComponentsInChildren<Graphic>());
        foreach (var graphic in graphics)
        {
            graphic.color = status == (int)GuildManager.RecruitmentStatus.Open ? Color.white : Color.grey;
        }
    }

    public void OnPlayerSearchNameUpdated(string name)
    {
        // A blank or whitespace-only name is stored as null, which makes OnSearch do nothing.
        if(string.IsNullOrWhiteSpace(name))
        {
            searchName = null;
        }
        else
        {
            searchName = name;
        }
    }

    public void OnGuildMessageUpdated(string message)
    {
        // Whitespace-only text becomes null, and RefreshMessage then writes that back into the
        // field, so the field clears and null is what gets saved.
        if(string.IsNullOrWhiteSpace(message))
        {
            guildMessage = null;
        }
        else
        {
            guildMessage = message;
        }

        RefreshMessage();
    }

    public void OnRecuitmentStatusNext()
    {
        // Wraps forward over the three statuses: with MODULUS 3, status 2 becomes (2+1)%3 = 0.
        status = (status + 1) % (int)GuildManager.RecruitmentStatus.MODULUS;
        RefreshStatus();
    }

    public void OnRecuitmentStatusPrev()
    {
        // MODULUS is added before % because C# % keeps the sign of a negative operand: from 0,
        // (0-1+3)%3 = 2 instead of -1.
        status = ((status - 1) + (int)GuildManager.RecruitmentStatus.MODULUS) % (int)GuildManager.RecruitmentStatus.MODULUS;
        RefreshStatus();
    }

    public void OnMinimumLevelSliderChanged(float value)
    {
        // RoundToInt rounds halves to the even integer, so 12.5 stores 12 and 13.5 stores 14.
        minimumLevel = Mathf.RoundToInt(value);
    }

    public void OnMinimumStrengthSliderChanged(float value)
    {
        minimumStrength = Mathf.RoundToInt(value);
    }

    public void OnSearch()
    {
        // With no usable name there is no request, and the loading label does not appear.
        if (!string.IsNullOrWhiteSpace(searchName))
        {
            PrepSearchResultsForLoading();
            Managers.Guild.RequestRecruits(searchName, LoadRecruits);
        }
    }

    public void OnRevokeInvite(GuildMemberElement potentialMemberElement)
    {
        // Hides the row at once instead of waiting for the server; Refresh then rebuilds the
        // invite list from GuildData.
        potentialMemberElement.gameObject.SetActive(false);
        Managers.Guild.RevokeInvite(potentialMemberElement.GuildMemberData.UserID, Refresh);
    }

    public void OnSendInvite(GuildMemberElement potentialMemberElement)
    {
        potentialMemberElement.gameObject.SetActive(false);
        Managers.Guild.SendInvite(potentialMemberElement.GuildMemberData.UserID, Refresh);
    }

    public void OnSaveSettings()
    {
        // Sends the local working copies, not GuildData, then re-reads GuildData through Refresh.
        Managers.Guild.SaveGuildSettings(guildMessage, minimumLevel, minimumStrength, status, Refresh);
    }

    void LoadRecruits(List<ServiceGuildMemberData> recruits)
    {
        // Switches the label from the loading text to the no-results text, and shows it only when
        // the list is null or empty.
        SearchResultLabel.LocalizationKey = LocalizationKeys.NO_RESULTS;
        SearchResultLabel.gameObject.SetActive(recruits.IsNullOrEmpty());
        SearchResults.Populate(recruits);

        // Scrolls only when both references are assigned in the inspector.
        if (ListScrollRect != null
        && SearchResultsHeader != null)
        {
            ListScrollRect.JumpToTransform(SearchResultsHeader.transform,
                                           0.5f, 0.5f);
        }
    }

    void PrepSearchResultsForLoading()
    {
        SearchResultLabel.LocalizationKey = LocalizationKeys.LOADING;
        SearchResultLabel.gameObject.SetActive(true);
        SearchResults.Populate(new List<ServiceGuildMemberData>());
    }

    public void OnViewMember(GuildMemberElement element)
    {
        // Returns quietly when the profile popup could not be loaded and opened.
        var playerProfilPopup = ResourcePopup.StaticLoadAndOpenPopup<PlayerProfilePopup>();
        if (playerProfilPopup == null)
            return;

        playerProfilPopup.Populate(element.GuildMemberData);

    }
}
