/*
 * Shows the details popup for one selected map point. The public Populate accepts only mission
 * definitions and ignores a repeat of the stored one. The private Populate then fills either the
 * arena view (rank, rating progress, tier icons, PVP chests) or the mission view (text, portrait,
 * dialogue, buttons by completion, difficulty controls, rewards). Update rewrites the lantern
 * energy and refill labels each frame for missions. The action handlers start battles, step the
 * selection to the next or previous mission by broadcast, and refresh the reward list whenever the
 * difficulty stars change.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;
using TMPro;
using UnityEngine;

public class MapLocationDetailsPopup : MonoBehaviour
{
	#region Inspector Properties

	[Header("Labels")]
	[SerializeField]
	private TextMeshProUGUI nameLabel;
	[SerializeField]
	private TextMeshProUGUI levelLabel;
	[SerializeField]
	private TextMeshProUGUI descLabel;
	[SerializeField]
	private TextMeshProUGUI buttonLabel;
	[SerializeField]
	private TextMeshProUGUI statusLabel;
	[SerializeField]
	private TextMeshProUGUI squadLabel;
	[SerializeField]
	private TextMeshProUGUI rewardsLabel;
	[SerializeField]
	private TextMeshProUGUI lanternsLabel;
	[SerializeField]
	private TextMeshProUGUI lanternRefreshLabel;

	[Header("Groups")]
	[SerializeField]
	private GameObject missionGroup;
	[SerializeField]
	private GameObject lanternGroup;
	// Arena Group
	[SerializeField]
	private GameObject arenaGroup;
	[SerializeField]
	private GameObject missionInfoGroup;
	[SerializeField]
	private GameObject attackButton;
	[SerializeField]
	private GameObject squadButton;
	[SerializeField]
	private GameObject replayButton;
	[SerializeField]
	private UnityEngine.UI.Button exploreButton;
	[SerializeField]
	private GameObject itemRewardsScrollRect;
	[SerializeField]
	private HeroUpgradeNotification squadUpgradeNotification;

	[Header("Resources")]
	[SerializeField]
	private UnityEngine.UI.Image headerImage;
	[SerializeField]
	private Safe safeReward;
	[SerializeField]
	private DataList RewardsList;

	[Header("Difficulty")]
	[SerializeField]
	private StarRating difficultyStars;
	[SerializeField]
	private GameObject difficultyLabel;
	[SerializeField]
	private GameObject difficultyButtonLeft;
	[SerializeField]
	private GameObject difficultyButtonRight;

	[Header("Arena References")]
	[SerializeField]
	private UnityEngine.UI.Image rankProgressFill;
	[SerializeField]
	private SynTextMeshPro rankProgressLabel;
	[SerializeField]
	private SynTextMeshPro currentRankLabel;
	[SerializeField]
	private UnityEngine.UI.Image currentRankIcon;
	[SerializeField]
	private UnityEngine.UI.Image nextRankIcon;
	[SerializeField]
	private DataList pvpSafes;

	[Header("Arena Icons")]
	[SerializeField]
	private List<Sprite> rankSprites;

	[SerializeField]
	private GameObject exploreBanner;

	[SerializeField]
	private GameObject dialogue;
	[SerializeField]
	private SynTextMeshPro dialogueText;

	[SerializeField]
	private GuideLinkButton guideLink;
	#endregion

	/// <summary>
	/// The mission currently shown; set only through the public Populate and read by Update and the
	/// action handlers.
	/// </summary>
	private ServiceMissionDefinition _missionData;

	public static string ResourcePath { get { return "Map Location Details Popup"; } }

	/// <summary>
	/// Re-enabling redraws the stored mission through the private overload, which skips the repeat
	/// check in the public Populate.
	/// </summary>
	private void OnEnable()
	{
		if (_missionData != null)
		{
			this.Populate(_missionData);
		}
		UpdateUpgradeNotification();
	}

	public void Populate(ServiceData data)
	{
		// Null or non-mission data, and the same mission object already shown, leave the popup
		// unchanged.
		if (!(data is ServiceMissionDefinition) || (data as ServiceMissionDefinition) == _missionData)
			return;

		this._missionData = data as ServiceMissionDefinition;
		Populate(_missionData);
		UpdateUpgradeNotification();
	}

	void UpdateUpgradeNotification()
	{
		// Shown only while the deck manager reports a hero in the deck that can be upgraded.
		squadUpgradeNotification.gameObject.SetActive(Managers.Deck.CanUpgradeHeroInDeck());
	}
	private void Populate(ServiceMissionDefinition missionData)
	{
		switch (missionData.BattleType)
		{
			case MapManager.MapPointType.Arena:
				this.arenaGroup.SetActive(true);
				this.missionGroup.SetActive(false);
				if (this.currentRankLabel)
					this.currentRankLabel.text = Managers.Arena.Rank > 0 ? string.Format("Rank #{0}", Managers.Arena.Rank) : string.Empty;
				if (this.rankProgressFill)
					this.rankProgressFill.fillAmount = Managers.Arena.Rating * 1.0f / Managers.Arena.NextRating;
				if (this.rankProgressLabel)
					this.rankProgressLabel.text = string.Format("{0}/{1}", Managers.Arena.Rating, Managers.Arena.NextRating);
				int currIndex = Managers.Arena.GetCurrentTierIndex();
				// Icons are set only when the index lies inside rankSprites; otherwise the
				// previous sprite stays.
				if (this.currentRankIcon && currIndex >= 0 && rankSprites.Count > currIndex)
					this.currentRankIcon.sprite = rankSprites[currIndex];

				// The next tier's icon is the following sprite: tier index 2 shows sprite 2 as
				// current and sprite 3 as next when at least four sprites exist.
				currIndex++;
				if (this.nextRankIcon && currIndex >= 0 && rankSprites.Count > currIndex)
					this.nextRankIcon.sprite = rankSprites[currIndex];
				if (guideLink != null)
					guideLink.SetID("arena");
				PopulatePVPChests(Managers.Safes.ServerPVPChests);
				break;
			case MapManager.MapPointType.Mission:
				this.arenaGroup.SetActive(false);
				this.missionGroup.SetActive(true);
				// Reads the stored field, which both callers also pass as the argument.
				this.nameLabel.text = this._missionData.Name;
				this.levelLabel.text = string.Empty;
				// Turns literal backslash-n and backslash-t sequences in the description into real
				// newline and tab characters.
				this.descLabel.text = _missionData.Desc.Replace("\\n", "\n").Replace("\\t", "\t");
				this.squadLabel.text = "Squad: " + Managers.Deck.ActiveDeck.Name;
				Managers.Card.LoadCardPortrait(_missionData.PortraitID, (x) =>
				{
					headerImage.sprite = x;
				}, CardsManager.CardPortraitStyle.Standard);

				if (!string.IsNullOrEmpty(_missionData.Dialogue))
				{
					dialogue.SetActive(true);
					dialogueText.text = _missionData.Dialogue;
				}
				else
				{
					dialogue.SetActive(false);
				}
				// Completion splits the buttons: an uncompleted mission offers squad and attack,
				// while a completed one offers replay, explore, the explore banner and the lantern
				// group.
				this.squadButton.SetActive(!this._missionData.IsCompleted);
				this.attackButton.SetActive(!this._missionData.IsCompleted);
				this.replayButton.SetActive(this._missionData.IsCompleted);
				this.exploreButton.gameObject.SetActive(this._missionData.IsCompleted);
				this.exploreBanner.SetActive(this._missionData.IsCompleted);
				this.lanternGroup.SetActive(this._missionData.IsCompleted);
				this.safeReward.gameObject.SetActive(true);

				//Slide bar
				if(Managers.Missions.MaxMissionDifficulty <= 1)
				{
					this.difficultyStars.Reset(Managers.Missions.MaxMissionDifficulty);
					this.difficultyStars.gameObject.SetActive(false);
					this.difficultyLabel.gameObject.SetActive(false);
					this.difficultyButtonLeft.gameObject.SetActive(false);
					this.difficultyButtonRight.gameObject.SetActive(false);
				}
				else
				{
					this.difficultyStars.Reset(Managers.Missions.MaxMissionDifficulty);
					this.difficultyStars.gameObject.SetActive(true);
					this.difficultyLabel.gameObject.SetActive(true);
					this.difficultyButtonLeft.gameObject.SetActive(true);
					this.difficultyButtonRight.gameObject.SetActive(true);
				}
				if (guideLink != null)
					guideLink.SetID(_missionData.IsCompleted ? "outpost" : "adventure");
				// Runs last, after the stars are reset, since the reward shown depends on the
				// selected star count.
				RefreshRewardsList();
				break;
			default:
				break;
		}
	}

	private void Update()
	{
		if (_missionData == null)
			return;

		switch (_missionData.BattleType)
		{
			case MapManager.MapPointType.Arena:
				break;
			case MapManager.MapPointType.Mission:
				// Rebuilt every frame so the energy count and refill countdown stay current while
				// the popup is open; the count turns red at zero energy or below.
				this.lanternsLabel.text = DorvaDex.AbstractManagers.Localization.FormatLookup(LocalizationKeys.FMT_val_OF_cap, new object[] { Managers.Missions.userMissionData.CurrentEnergy, Managers.Missions.userMissionData.MaxValue });
				this.lanternsLabel.color = Managers.Missions.userMissionData.CurrentEnergy > 0 ? UnityEngine.Color.white : UnityEngine.Color.red;
				this.lanternRefreshLabel.text = DorvaDex.AbstractManagers.Localization.FormatLookup(LocalizationKeys.FMT_REFILL_IN, new object[] { FormatUtils.TimeDigital(Managers.Missions.userMissionData.TimeUntilRefresh) });
				break;
			default:
				break;
		}
	}

	#region Actions

	public void OnActionTapped()
	{
		// When the PVP chest store is full, the player is asked to confirm first, and the battle
		// starts only from the popup's confirm callback, using the star count at that moment.
		if (_missionData.BattleType == MapManager.MapPointType.Arena && Managers.Safes.ServerPVPChestsFull)
		{
			MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
			if (popup)
				popup.ShowMessage("Chests Full", "You are currently full on chests, play anyway?", string.Empty, true, true, () => Managers.Combat.StartBattle(TCombatType.Mission, _missionData.BattleID, this.difficultyStars.GetStars()));
		}
		else if (_missionData != null)
			Managers.Combat.StartBattle(TCombatType.Mission, _missionData.BattleID, this.difficultyStars.GetStars());
	}

	public void OnSkipTapped()
	{
	}

	public void OnSquadTapped()
	{
		ResourcePopup.StaticLoadAndOpenPopup<EditDeckPopup>();
	}

	public void OnNextTapped()
	{
		// The selection moves by broadcasting the neighbouring mission's location as a point
		// selection, not by refilling this popup directly.
		Messenger<string>.Broadcast("MAP_POINT_SELECTION", Managers.Missions.GetNextMissionLocation(_missionData));
	}

	public void OnPrevTapped()
	{
		Messenger<string>.Broadcast("MAP_POINT_SELECTION", Managers.Missions.GetPrevMissionLocation(_missionData));
	}

	public void OnLeaderboardButtonTapped()
	{
		ResourcePopup.StaticLoadAndOpenPopup<LeaderboardPopup>();
	}

	public void OnSafeTapped()
	{
		SafePossibleRewardsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<SafePossibleRewardsPopup>();

		if (popup != null)
			popup.Populate(this._missionData, this.difficultyStars.GetStars());
	}

	public void OnDifficultyLeftPressed()
	{
		// Each change of difficulty refreshes the first-completion rewards to match.
		this.difficultyStars.Decrement();
		this.RefreshRewardsList();
	}

	public void OnDifficultyRightPressed()
	{
		this.difficultyStars.Increment();
		this.RefreshRewardsList();
	}

	public void OnExploreTapped()
	{
		if (this._missionData != null)
		{
			// The button stays disabled until the explore request's callback runs, so further taps
			// do nothing in the meantime.
			this.exploreButton.interactable = false;
			Managers.Missions.ExploreMission(this._missionData.MissionID, 1, (x) => { this.exploreButton.interactable = true; });
		}
	}

	private void RefreshRewardsList()
	{
		// Completed missions show the safe as their reward and hide the item list; uncompleted
		// ones show the first-completion items for the selected difficulty and hide the safe.
		if (_missionData.IsCompleted)
		{
			rewardsLabel.text = "Reward:";

			if (RewardsList)
				itemRewardsScrollRect.SetActive(false);


			if (safeReward)
			{
				safeReward.Populate(_missionData);
				safeReward.gameObject.SetActive(true);
			}
		}
		else
		{
			rewardsLabel.text = "First Completion:";

			if (RewardsList)
			{
				itemRewardsScrollRect.SetActive(true);

				if (_missionData.Difficulty != null && _missionData.Difficulty.Count > 0)
				{
					// Star counts start at 1, so one star reads Difficulty[0] and three stars read
					// Difficulty[2].
					ServiceRewardSetData reward = _missionData.Difficulty[difficultyStars.GetStars() - 1].RewardData;
					RewardsList.Populate<DataObject>(reward.GetAsRewardList());
				}
				else
				{
					// A mission with no difficulty entries shows an empty list.
					RewardsList.Clear();
				}
			}

			if (safeReward)
				safeReward.gameObject.SetActive(false);
		}
	}

	public void PopulatePVPChests(List<ServiceUserChestData> pvpChests)
	{
		if(pvpSafes)
		{
			pvpSafes.Populate(pvpChests);
		}
	}
	#endregion
}
