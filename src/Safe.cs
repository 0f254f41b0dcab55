/*
 * UI element for one chest: shows its icon, countdown gauge and label, and handles taps and the
 * fast-forward button. The Populate overloads set chestData from user chest data, a mission, a
 * generic data-list item or a reward set; the mission and reward-set overloads build a placeholder
 * chest carrying only MissionID. Update ticks the countdown each frame while the progress group is
 * shown. A tap opens the possible-rewards popup during countdown, claims a complete chest, or
 * navigates away for an empty mission or arena chest.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Safe : MonoBehaviour, IDataElement
{
    public bool ShowProgress = true;

    [SerializeField] private Image safeIcon;
    [SerializeField] private GameObject progressGroup;
    [SerializeField] private Image progressGauge;
    [SerializeField] private TMPro.TextMeshProUGUI progressText;
    [SerializeField] private Button safeImageButton;
    [SerializeField] private Button fastForwardButton;
    [SerializeField] private SynTextMeshPro missionLabel;
    [SerializeField] private GameObject labelGroup;

    [Header("Resources")]
    [SerializeField]
    private Sprite filledSafe;
    [SerializeField]
    private Sprite emptySafe;

    private ServiceUserChestData chestData;

    private void Update()
    {
        // Nothing is redrawn while the progress group is hidden or the chest is missing or empty,
        // so ShowProgress false also stops this work.
        if (this.progressGroup == null || !this.progressGroup.activeSelf || this.chestData == null || this.chestData.IsEmpty)
        {
            return;
        }

        switch (this.chestData.GetStatus())
        {
            case ServiceUserChestData.ChestStatus.Countdown:

                var remaining = this.chestData.TimeToCompletion();
                var total = this.chestData.EndTime - this.chestData.StartTime;

                this.progressText.text = string.Format("{0}", FormatUtils.TimeDigital(remaining));
                // The gauge fills as time runs out; e.g. 300 of 1200 remaining gives 1 - 0.25 =
                // 0.75.
                this.progressGauge.fillAmount = 1 - (float)remaining / (float)total;

                break;
            case ServiceUserChestData.ChestStatus.Complete:
                // Completion also hides fast-forward and re-enables the tap button that the
                // Populate overloads disable.
                this.progressText.text = "READY!";
                this.progressGauge.fillAmount = 1;
                this.fastForwardButton.gameObject.SetActive(false);
                this.safeImageButton.enabled = true;
                break;
        }
    }

    public void Populate(ServiceUserChestData data)
    {
        this.chestData = data;
        this.safeImageButton.enabled = false;
        this.UpdateShowProgress();
        this.CreateToolTip();
    }

    public void Populate(ServiceMissionDefinition mission)
    {
        this.chestData = new ServiceUserChestData()
        {
            MissionID = mission.MissionID
        };

        this.UpdateShowProgress();

        if (this.safeImageButton != null)
        {
            this.safeImageButton.enabled = false;
        }

        this.CreateToolTip();
    }

    /// <summary>
    /// Entry point for data lists, expecting ServiceUserChestData. An empty chest shows the empty
    /// sprite with tapping enabled for navigation; an owned chest shows the filled sprite, progress
    /// and title, with tapping disabled until Update sees it Complete.
    /// </summary>
    public void Populate(DataObject data)
    {
        this.chestData = data as ServiceUserChestData;

        // Player doesn't have this chest/safe yet.
        if (this.chestData.IsEmpty)
        {
            this.SetSafeIcon(this.emptySafe);
            this.safeImageButton.enabled = true;
            this.progressGroup.SetActive(false);

            // If we have a label present, hide it
            if (this.labelGroup)
            {
                this.labelGroup.SetActive(false);
            }
        }
        // No, player has this chest.
        else
        {
            this.SetSafeIcon(this.filledSafe);
            this.safeImageButton.enabled = false;
            this.progressGroup.SetActive(true);
            this.fastForwardButton.gameObject.SetActive(true);

            // If we have a label present, write out the needed text and show.
            if (this.labelGroup && this.missionLabel)
            {
                this.labelGroup.SetActive(true);
                this.missionLabel.text = this.chestData.Title;
            }
        }

        // Runs after the branch so ShowProgress false overrides the progress group shown for owned
        // chests.
        this.UpdateShowProgress();
        this.CreateToolTip();
    }

    public void Populate(ServiceRewardSetData rewardSet)
    {
        this.chestData = new ServiceUserChestData()
        {
            MissionID = 0
        };

        this.UpdateShowProgress();

        if (this.safeImageButton != null)
        {
            this.safeImageButton.enabled = false;
        }

        this.CreateToolTip();
    }

    private void UpdateShowProgress()
    {
        // Only ever hides the group; it is shown again only by Populate(DataObject) or
        // SetProgressGroupActive.
        if (!this.ShowProgress && this.progressGroup != null)
        {
            this.progressGroup.SetActive(false);
        }
    }

    private void CreateToolTip()
    {
        UtilitiesUI.MakeItemListToolTip(this.gameObject, this.chestData, 0.3f);
    }

    public void SetSafeIcon(Sprite icon)
    {
        this.safeIcon.sprite = icon;
    }

    public void SetProgressGroupActive(bool isActive)
    {
        this.progressGroup.SetActive(isActive);
    }

    public void OnSafeClicked()
    {
        if (this.chestData == null)
        {
            return;
        }

        // An empty chest of any other type falls through to the status switch.
        if (this.chestData.IsEmpty)
        {
	        if (this.chestData.ChestType == (int)Chests.Types.Mission)
	        {
				AppUtil.NavigateTo(NavigationType.LatestCompleteMission);
				return;
	        }
			else if (this.chestData.ChestType == (int)Chests.Types.Arena)
	        {
		        AppUtil.NavigateTo(NavigationType.Arena);
		        return;
	        }
		}

        switch (this.chestData.GetStatus())
        {
            case ServiceUserChestData.ChestStatus.Countdown:

                var popup = ResourcePopup.StaticLoadAndOpenPopup<SafePossibleRewardsPopup>();

                if (popup != null)
                {
                    popup.Populate(this.chestData);
                }
                break;
            case ServiceUserChestData.ChestStatus.Complete:
                Managers.Safes.ClaimChest(this.chestData.ChestType, this.chestData.Slot);
                break;
            case ServiceUserChestData.ChestStatus.Dud:
                break;
        }
    }

    public void OnFastForwardPressed()
    {
        if(this.chestData != null)
        {
            Managers.Safes.SpeedUpChest(this.chestData);
        }
    }

    /// <summary>
    /// Exposes the MonoBehaviour's own gameObject through IDataElement.
    /// </summary>
    GameObject IDataElement.gameObject { get { return this.gameObject; } }
}
