/*
 * Presents the end-of-battle result and, after a defeat, one improvement tip. Populate switches
 * between the victory and defeat visuals, labels the claim button and starts the matching music.
 * On a defeat it calls ShowCombatTips, which walks a fixed priority chain over the active deck,
 * the inventory, the missions and the hideout to pick one tip, then hands that tip's text and
 * action to PopulateTips. A tap on the go-to button navigates to the tip's screen and runs its
 * action, while ContinueButtonPressed leads to the world map instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DorvaDex.Data;

public class CombatResultsPopup : MonoBehaviour, IPopupCloseHandler
{
    /// <summary>
    /// Pairs an XP amount with the card that earned it; HeroXPElement reads both when it is
    /// populated.
    /// </summary>
    public class HeroXPData : DataObject
    {
        public int XP;
        public ServiceCardData CardData;
    }

    public static string ResourcePath { get { return "Combat Result Popup"; } }

    [SerializeField]
    private GameObject Victory;
    [SerializeField]
    private GameObject Defeat;
    [SerializeField]
    private Image Spokes;
    [SerializeField]
    private string VictoryButtonText = "Continue";

    [SerializeField]
    private Image splash;

    [SerializeField]
    private TextMeshProUGUI ClaimButtonLabel;
    [SerializeField]
    private string DefeatButtonText = "Continue";

    [SerializeField]
    private GameObject ClaimButton;

    [SerializeField]
    private AnimationCurve ac;

    [Header("Combat Tips")]
    [SerializeField] private GameObject CombatTipGroup;
    [SerializeField] private SynTextMeshPro MainText;
    [SerializeField] private SynTextMeshPro BodyText;
    [SerializeField] private Button GoToButton;

    private float timer;

    private ServiceMissionDefinition mission;
    private List<HeroXPData> xpList;
    private int closeAttempts;
    /// <summary>
    /// Hides the tip group on every enable, so a popup shown again after a defeat does not keep the
    /// previous tip; ShowCombatTips turns the group back on once a tip has been filled in.
    /// </summary>
    private void OnEnable()
    {
        if (CombatTipGroup)
        {
            CombatTipGroup.SetActive(false);
        }
    }
    public void Populate(bool isWinner)
    {
        
        closeAttempts = 0;
        this.Victory.SetActive(isWinner);
        this.Defeat.SetActive(!isWinner);
        // Spokes and splash may be left unassigned and are then skipped, but the claim label and
        // claim button have no such check and must be set in the inspector.
        if ((bool)this.Spokes)
        {
            this.Spokes.enabled = isWinner;
        }
        if ((bool)this.splash)
        {
            this.splash.color = (isWinner ? Color.white : Color.black);
        }
        this.ClaimButtonLabel.text = (isWinner ? this.VictoryButtonText : this.DefeatButtonText);
        this.ClaimButton.SetActive(true);
        if (isWinner)
		{
			Managers.Audio.PlayMusic(AudioKeys.MUSIC_COMBAT_VICTORY, false);
        }
        else
        {
            Managers.Audio.PlayMusic(AudioKeys.MUSIC_COMBAT_DEFEAT, false);

            // Tips appear only after a defeat; after a victory the group stays hidden from
            // OnEnable.
            ShowCombatTips();
        }
    }

    private void ShowItems()
    {
        
        this.ClaimButton.SetActive(false);
    }

    private void ShowCards()
    {
        this.ClaimButton.SetActive(true);
        this.closeAttempts++;
        this.ClaimButton.SetActive(true);

    }

    private void ShowCombatTips()
    {
        // The chain below stops at the first branch that matches, so only one tip is shown.
        // totalXPGain is HeroXP times quantity summed over every owned XP item, which is all the
        // item XP the player could still spend.
        List<ServiceCardData> inventory = Managers.Deck.ActiveDeck.Units;

        long totalXPGain = 0;
        foreach (var item in Managers.Inventory.UserItems)
        {
            ServiceItemDefinition itemDef = Managers.Inventory.GetItem(item.ItemID);
            if (itemDef.IsXPItem())
            {
                totalXPGain += (itemDef.HeroXP * item.Quantity);
            }
        }

        // First choice: some hero below the level cap could level up using its own XP plus all
        // spare item XP. The tip then targets the hero furthest below the cap, and the strict
        // comparison keeps the earliest one on ties. For example, with cap 30 and levels 10, 25
        // and 10, the first card (gap 20) wins over the third.
        if (inventory.Find(
        card => { return (card.Level < Managers.User.GetMaxHeroLevel()) && (card.XP + totalXPGain > Managers.Card.GetXPReqForLevel(card.Level)); }) != null)
        {
            int num = 0;
            ServiceCardData currentBestCard = inventory[0];
            foreach (var card in inventory)
            {
                if (num < Managers.User.GetMaxHeroLevel() - card.Level)
                {
                    num = Managers.User.GetMaxHeroLevel() - card.Level;
                    currentBestCard = card;
                }
            }

            PopulateTips("Your squad needs more [power]!", "Use XP Items to level up your heroes!",
               () =>
               {
                   CardDetailPopup popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
                   if (popup)
                   {
                       popup.Populate(currentBestCard);
                       popup.GoToLevelUpCard();
                   }
               });
        }
        else if (!Managers.Task.IsHeroAssigned() &&
            inventory.Find(
        card => { return (card.Mastery < Managers.User.GetMaxMasteryLevel()); }) != null)
        {
            // Second choice, reached only when no hero is assigned to a task: the hero with the
            // largest mastery gap, picked the same way as in the level case.
            int num = 0;
            ServiceCardData currentBestCard = inventory[0];
            foreach (var card in inventory)
            {
                if (num < Managers.User.GetMaxMasteryLevel() - card.Mastery)
                {
                    num = Managers.User.GetMaxMasteryLevel() - card.Mastery;
                    currentBestCard = card;
                }
            }

            PopulateTips("Your heroes need more [training]!", "Assign one of your heroes to the training grounds!",
               () =>
               {
                   AssignWorkerPopup popup = ResourcePopup.StaticLoadAndOpenPopup<AssignWorkerPopup>();
                   if (popup)
                   {
                       popup.Populate(Managers.Hideout.GetHighestLevelCellFromBuildingID(ServiceHideoutBuildingDefinition.MASTERY_BUILDING_ID), currentBestCard);
                   }
               }, TScreen.Hideout);
        }
        else if (totalXPGain < Managers.Card.GetXPReqForLevel(Managers.User.GetMaxHeroLevel()))
        {
            //farm for more XP items
            if (Managers.Missions.userMissionData.currentEnergy > 0 && Managers.Missions.GetMissions(mission => { return mission.IsCompleted; }).Count > 0)
            {
                // Third choice, when spare item XP is below the requirement at the level cap. With
                // energy left and at least one completed mission, the tip selects the last
                // completed mission in the list on the world map; otherwise it opens the store's
                // heroes tab.
                PopulateTips("Farm more [XP Items]!", "Use XP Items to level up your heroes!",
                () =>
                {
                    List<ServiceMissionDefinition> missions = Managers.Missions.GetMissions(mission => { return mission.IsCompleted; });
                    ServiceMissionDefinition mostRecentMission = missions[missions.Count - 1];
                    if (mostRecentMission != null)
                    {
                        Messenger<string>.Broadcast("MAP_POINT_SELECTION", mostRecentMission.MissionPlacement);
                    }
                }, TScreen.WorldMap);
            }
            else
            {
                //Purchase more XP items
                PopulateTips("Get more [XP Items]!", "Use XP Items to level up your heroes!",
                () =>
                {
                    StorePopup popup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
                    if (popup) popup.OnTabSelected(ServiceStoreCategoryData.HEROES_TAB);
                }, TScreen.Hideout);
            }
        }
        else
        {
            //Do hall of heroes
            ServiceHideoutCellData hallofheroesCell = Managers.Hideout.GetHighestLevelCellFromBuildingID(204);
            // Last choice: if every hero is exactly at the cap and the cell's next level can be
            // built, suggest that upgrade; otherwise suggest hero packs from the store.
            if (inventory.TrueForAll(card => { return card.Level == (Managers.User.GetMaxHeroLevel()); }) &&
                Managers.Hideout.CanBuild(Managers.Hideout.GetBuilding(hallofheroesCell.BuildingID), hallofheroesCell.Level + 1, false))
            {
                PopulateTips("Increase the [maximum hero level]!", "Upgrade the hall of heroes to increase the level capacity!",
                () =>
                {
                    BuildingUpgradePopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
                    if (popup) popup.Populate(hallofheroesCell);
                }, TScreen.Hideout);
            }
            else
            {
                //get more heroes
                PopulateTips("Get more [hero packs]!", "Get new heroes and hero shards for your squad!",
                () =>
                {
                    StorePopup popup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
                    if (popup) popup.OnTabSelected(ServiceStoreCategoryData.HEROES_TAB);
                }, TScreen.Hideout);
            }

        }


        // Turned on only here, after one of the branches has set the title, the body and the
        // button.
        if (CombatTipGroup)
        {
            CombatTipGroup.SetActive(true);
        }

    }

    /// <summary>
    /// Each element is null-checked, so a layout without the button or without a text field still
    /// gets the rest filled in.
    /// </summary>
    private void PopulateTips(string title, string body, Action goToAction, TScreen screen = TScreen.Hideout)
    {

        if (GoToButton)
        {
            // AddListener stacks, so each call adds another listener to this button; earlier
            // listeners are removed first.
            GoToButton.onClick.RemoveAllListeners();
            // screen and goToAction are captured by the listener, so a tap navigates with the
            // action handed to NavigateTo and then switches from the victory or defeat track back
            // to main music.
            GoToButton.onClick.AddListener(() => {
                Managers.Display.NavigateTo(screen, goToAction);
                Managers.Audio.PlayMusic(AudioKeys.MUSIC_MAIN, false);

            });
        }

        if (MainText)
        {
            // Title and body are localized first, so the English tip strings act as lookup keys;
            // the localized text then gets green emphasis formatting.
            MainText.text = FormatUtils.FormatStringWithEmphasis(Managers.Localization.Lookup(title), "green", true);
        }

        if (BodyText)
        {
            BodyText.text = FormatUtils.FormatStringWithEmphasis(Managers.Localization.Lookup(body), "green", true);
        }

    }


    /// <summary>
    /// The back key leaves the results open: the battle is over, and Continue leads on.
    /// </summary>
    public void OnClose()
    {
    }

    /// <summary>
    /// Goes to the world map with no follow-up action and then hides the claim button.
    /// </summary>
    public void ContinueButtonPressed()
    {
        Managers.Display.NavigateTo(TScreen.WorldMap, null);
        this.ClaimButton.SetActive(false);
    }
}
