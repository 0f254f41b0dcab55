/*
 * Drives a settings popup: when it is enabled, it loads the audio volumes into two scrollbars,
 * builds the service button list and shows the user's name and ID. Volume changes go straight to
 * the audio manager and are saved when the popup is disabled. The combat-mode and targeting
 * toggles write their new state and then rebuild the button list so it matches. Other handlers
 * open support, delete the saved data and restart, or quit.
 */
using System;
using System.Collections.Generic;
using SynciLib;
using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField]
    private DataList GeneralButtons;

    [SerializeField]
    private Scrollbar MusicScrollbar;
    [SerializeField]
    private Scrollbar SFXScrollbar;

    [SerializeField]
    private SynTextMeshPro NameLabel;

    [SerializeField]
    private SynTextMeshPro ManualTargetLabel;

    [SerializeField]
    private GameObject KongAccountButton;

    [SerializeField]
    private Sprite LeaderboardIcon;
    [SerializeField]
    private Sprite GuideIcon;
    [SerializeField]
    private Sprite ChampionIcon;
    [SerializeField]
    private Sprite MailIcon;
    [SerializeField]
    private Sprite AffinityIcon;
    [SerializeField]
    private Sprite RiftMapIcon;

    #endregion

    #region Properties

    public static string ResourcePath
    {
        get { return "Settings Popup"; }
    }

    #endregion

    #region MonoBehavior

    void OnEnable()
    {
        // Scrollbars start from the audio manager's current volumes, so the popup shows the live
        // values.
        MusicScrollbar.value = Managers.Audio.MusicVolume;
        SFXScrollbar.value = Managers.Audio.SFXVolume;

        LoadButtons();

        if (NameLabel != null)
        {
            // Shown as name, a '#', then the user ID.
            NameLabel.text = String.Format("{0}#{1}", Managers.User.UserName, Managers.User.UserData.UserID);
        }

        if(KongAccountButton)
        {
            // Moving the button to the end of its parent's child order puts it after its siblings
            // each time the popup opens.
            KongAccountButton.transform.SetAsLastSibling();
        }
    }

    void OnDisable()
    {
        // Volume edits are only written to the audio manager while the popup is open, and they are
        // saved here when it is disabled.
        Managers.Audio.SaveAudioSettings();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the whole button list fresh on each call, in a fixed order: Leaderboard, Affinity
    /// List (only in Tactics mode), Guide, Mailbox and Support. The toggle handlers call it again
    /// so the list stays in line with the current settings.
    /// </summary>
    private void LoadButtons()
    {
        List<ServiceMenuItemData> buttons = new List<ServiceMenuItemData>();
        CombatMode combatMode = Managers.Combat.GetCombatMode();

        buttons.Add(new ServiceMenuItemData
        {
            Name = "Leaderboard",
            Icon = LeaderboardIcon,

            OnTap = () =>
            {
               ResourcePopup.StaticLoadAndOpenPopup<LeaderboardPopup>();
            }
        });

        //GENERAL BUTTONS
        if (combatMode == CombatMode.Tactics)
        {
            buttons.Add(new ServiceMenuItemData
            {
                Name = "Affinity List",
                Icon = AffinityIcon,

                OnTap = () =>
                {
                    ResourcePopup.StaticLoadAndOpenPopup<AffinityPopup>();
                }
            });
        }

        // Populate runs only if a popup was actually opened.
        buttons.Add(new ServiceMenuItemData
        {
            Name = "Guide",
            Icon = GuideIcon, 
            OnTap = () =>
            {
                GuidePopup popup = ResourcePopup.StaticLoadAndOpenPopup<GuidePopup>();

                if (popup)
                {
                    popup.Populate();
                }
            }
        });

        // UnreadMailCount is passed as the notification source, so this item can show unread mail.
        buttons.Add(new ServiceMenuItemData
        {
            Name = "Mailbox",
            Icon = MailIcon,
            NotifUpdate = Managers.Mailbox.UnreadMailCount,
            OnTap = () =>
            {
                ResourcePopup.StaticLoadAndOpenPopup<MailboxPopup>();
            }
        });

        // Has no icon and no notification source. Tapping it does nothing if GetAPI returns null.
        buttons.Add(new ServiceMenuItemData
        {
            Name = "Support",
            Icon = null,
            NotifUpdate = null,
            OnTap = () =>
            {
                KongregateAPI api = KongregateAPI.GetAPI();

                if (api != null)
                {
                    api.Mobile.OpenKongregateWindow("support");
                }
            }
        });

        // With no list assigned, the buttons are built but never shown.
        if (GeneralButtons)
        {
            GeneralButtons.Populate(buttons);
        }
    }

    public string GetSupportPlatform()
    {
        return "google";
    }

    public void OnDeleteAccountTapped()
    {
        ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
        if (popup)
        {
            popup.PopulateConfirmation("Delete this account and start again?", () =>
            {
                // Wipes every PlayerPrefs key, including the account, manual targeting and the
                // audio settings, before the restart.
                PlayerPrefs.DeleteAll();
                Managers.RestartGame();
            });
        }
    }

    public void OnToggleTargetingTapped()
    {
        // An unset key counts as 0 (off). Any nonzero value counts as on, and the toggle always
        // writes back exactly 0 or 1.
        bool targetingEnabled = PlayerPrefs.GetInt("manual_targeting", 0) != 0;
        PlayerPrefs.SetInt("manual_targeting", targetingEnabled ? 0 : 1);

        LoadButtons();
    }

    public void OnToggleTacticsCombatTapped()
    {
        // Tactics switches to Affinity. Affinity, and any other mode, switches to Tactics. For
        // example, leaving Tactics drops the Affinity List button when the list is rebuilt.
        CombatMode toggled = Managers.Combat.GetCombatMode();

        switch (toggled)
        {
            case CombatMode.Tactics:
                toggled = CombatMode.Affinity;
                break;
            case CombatMode.Affinity:
            default:
                toggled = CombatMode.Tactics;
                break;
        }

        Managers.Combat.SetCombatMode(toggled);
        LoadButtons();
    }

    public void QuitApp()
    {
        Application.Quit();
    }

    public void OnMusicVolumeChanged(float value)
    {
        // Writes the value straight through. It is saved to storage only in OnDisable.
        Managers.Audio.MusicVolume = value;
    }

    public void OnSFXVolumeChanged(float value)
    {
        Managers.Audio.SFXVolume = value;
    }

    public void OnKongAccountTapped()
    {
        KongregateGameObject.OnButtonSelected();
    }
    #endregion
}
