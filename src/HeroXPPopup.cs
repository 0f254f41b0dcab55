/*
 * Shows a hero's level-up options: a slider picks a target level, and the popup shows the XP and
 * cash cost and the stats at that level next to the current ones. Populate sets the slider range
 * and defaults the target to the highest level the current XP resources reach; slider changes go
 * through OnSliderValueChanged to RefreshCost and RefreshStats. Pressing the cost detail's action
 * button sends the upgrade, and LevelUpComplete opens the card detail and closes the popup on
 * success.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using DorvaDex.Logging;
using UnityEngine.UI;
using TMPro;

public class HeroXPPopup :MonoBehaviour
{
    [SerializeField]
    private Image Portrait = null;
    
    [SerializeField]
    private CostDetail Cost = null;
    
    [SerializeField]
    private SynSlider LevelSelector = null;
        
    [SerializeField]
    private Button UpgradeButton = null;

    [SerializeField]
    private SynTextMeshPro NameLabel = null;

    [SerializeField]
    private SynTextMeshPro LevelLabel = null;

    [SerializeField]
    private SynTextMeshPro PowerLabel = null;
    
    [SerializeField]
    private SynTextMeshPro AttackLabel = null;
    
    [SerializeField]
    private SynTextMeshPro HealthLabel = null;
    
    [SerializeField]
    private DataList SkillList = null;
    
    // Selection and targeting info
    private CardDetail cardDetail;
    private ServiceCardData CardData;
    /// <summary>
    /// Level the player would reach; starts at 1 and is reset by each Populate to the highest
    /// affordable level.
    /// </summary>
    private int targetLevel = 1;
    
    public static string ResourcePath { get { return "Hero XP Popup"; } }

#region MonoBehaviour Methods

	void OnEnable ()
    {
        Messenger.AddListener("COST_DETAIL_ACTION_BUTTON_PRESSED", Upgrade);
        Messenger.AddListener("CARD_DATA_UPDATED", DataUpdated);
    }
    
    void OnDisable()
    {
        Messenger.RemoveListener("COST_DETAIL_ACTION_BUTTON_PRESSED", Upgrade);
        Messenger.RemoveListener("CARD_DATA_UPDATED", DataUpdated);
    }

#endregion
    
#region Public Methods
    
    private void DataUpdated()
    {
        // Re-reads the card by UnitID so the popup reflects the new data; this also resets
        // targetLevel to the highest affordable level.
        Populate(Managers.Deck.GetCardFromID(CardData.UnitID), cardDetail);
    }
    
    public void Populate(ServiceCardData data, CardDetail detail)
    {
        CardData = data;
        cardDetail = detail;
        
        Refresh();

        targetLevel = Managers.Card.GetMaxHeroXPLevelBasedOnCurrentXPResources(CardData.Level);

        if(LevelSelector != null)
        {
            // The slider holds a float, so it is compared approximately. Only when it already
            // shows targetLevel are cost and stats refreshed here; OnSliderValueChanged does both
            // refreshes for a changed value.
            if(!Mathf.Approximately(LevelSelector.Value, targetLevel))
            {
                LevelSelector.Value = targetLevel;
            }
            else
            {
                RefreshCost();
                RefreshStats();
            }
        }
    }

#endregion
    
#region Private Methods

    private void Refresh()
    {
        if (NameLabel != null)
        {
            NameLabel.text = CardData.Definition.Name;
        }

        if(Portrait != null)
        {
            Managers.Card.LoadCardPortrait(CardData.UnitID, sprite => { Portrait.sprite = sprite; }, CardsManager.CardPortraitStyle.Shard);
        }

        if (LevelSelector != null)
        {
            // The slider cannot go below the current level.
            LevelSelector.MinValue = CardData.Level;
            LevelSelector.MaxValue = Managers.User.GetMaxHeroLevel();
        }
    }

    private void RefreshCost()
    {
        int totalCost = Managers.Card.GetXPReqForLevels(CardData.Level, targetLevel);
        
        // Holds the full cash amount for all totalCost XP, rounded down; for example 250 XP at 0.4
        // cash per XP gives 100.
        int cashCostPerXP = Mathf.FloorToInt(totalCost * Managers.Card.GetCashCostPerXP());
        
        ServiceCostRequirementSetData costSet = null;
        // When both amounts are zero, costSet stays null and Cost is populated with null.
        if(totalCost > 0 || cashCostPerXP > 0)
        {
            costSet = new ServiceCostRequirementSetData();

            if (cashCostPerXP > 0)
            {
                costSet.ItemCostList.Add(new ServiceUserItemData() { ItemID = 3, Quantity = cashCostPerXP });
            }

            if(totalCost > 0)
            {
                costSet.ItemCostList.Add(new ServiceUserItemData() { ItemID = 5, Quantity = totalCost });
            }
        }

        if (Cost != null)
        {
            Cost.Populate(costSet);
        }
    }

    private void RefreshStats()
    {
        // Create a copy for future projection
        ServiceCardData copy = new ServiceCardData(CardData.UnitID, targetLevel, CardData.Rank, CardData.Mastery, CardData.XP, CardData.Shards);

        // Each label shows the current value against the projected one; the copy differs from
        // CardData only in its level.
        LoadStat(LevelLabel, CardData.Level, copy.Level);
        // Power is derived by passing a base of 100 through each card's modifiers.
        LoadStat(PowerLabel, CardData.GetValueWithCardMods(100), copy.GetValueWithCardMods(100));
        LoadStat(AttackLabel, CardData.GetValueWithCardMods(CardData.Definition.Attack), copy.GetValueWithCardMods(copy.Definition.Attack));
        LoadStat(HealthLabel, CardData.GetValueWithCardMods(CardData.Definition.Health), copy.GetValueWithCardMods(copy.Definition.Health));
        SkillList.Populate(copy.Definition.Skills);
    }

    private void LoadStat(SynTextMeshPro label, int stat1, int stat2)
    {
        if (label != null)
        {
            // Equal values print just the number; different values use the localized compare
            // format with both.
            string format = (stat1 == stat2) ? "{0}" : LocalizationKeys.FMT_UPGRADE_COMPARE;
            label.text = Localization.FormatLookup(format, stat1, stat2);
        }
    }
    
#endregion
    
#region Event Handlers

    public void OnSliderValueChanged(float value)
    {
        targetLevel = Mathf.RoundToInt(value);
        RefreshCost();
        RefreshStats();
    }

    // Upgrade the selected level.
    private void Upgrade()
    {
        // Runs when the cost detail action button message arrives, which this popup hears only
        // while enabled.
        Managers.Card.UpgradeUnitXP(CardData, targetLevel, LevelUpComplete);
    }

    private void LevelUpComplete(JSONObject resp)
    {
        if (resp.HasField("level_up"))
        {
            // The level-up sound plays only when a card detail was given to Populate.
            if (cardDetail)
            {
                cardDetail.OpenWithModification(resp, CardDetailUpgradePane.UpgradeType.LevelUp);
                
                Managers.Audio.PlaySound(AudioKeys.XP_LEVEL_UP);
            }
            SynapsePopup popup = this.GetComponent<SynapsePopup>();
            if (popup == null)
                return;
            
            popup.TriggerClosePopup();
        }
        else
        {
            // A response with neither level_up nor an error does nothing.
            string error;
            resp.FieldValue("error", out error);
            if (!string.IsNullOrEmpty(error))
            {
                Log.Warning("[HeroXPPopup] Error trying to level up: " + error);
                return;
            }
        }
    }

#endregion
}
