/*
 * Renders one row of a cost list for whatever requirement it is given: a running task, an item
 * quantity, a building level, a research level or a build duration. Populate casts the data
 * against each of the five types, keeps the results in fields, and fills the row from the first
 * match in that order. Those stored fields then decide what SetMultiplier redraws, which
 * requirement the go-to, add and speed-up handlers act on, and whether Update animates the task
 * progress bar each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class CostElement : MonoBehaviour, IDataElement {

	[SerializeField] private ItemImageLoader icon = null;
	[SerializeField] private SynTextMeshPro title = null;
	[SerializeField] private SynTextMeshPro value = null;

	[SerializeField] private GameObject detailsGroup = null;
	[SerializeField] private Button addButton = null;
	[SerializeField] private Button goToButton = null;
	[SerializeField] private SpeedUpButton speedUpButton = null;
	
	[SerializeField] private GameObject progressGroup = null;
	[SerializeField] private Image progressBarFill = null;
	[SerializeField] private SynTextMeshPro progressBarLabel = null;	
	[SerializeField] private SynTextMeshPro progressTimerLabel = null;
	
	[SerializeField] private Color RequirementMetColor;
	[SerializeField] private Color RequirementNotMetColor;

	[SerializeField] private Sprite TimerIcon = null;

	private ServiceTaskData taskReq = null;
	private ServiceUserItemData itemReq = null;
	private ServiceBuildRequirementDefinition buildingReq = null;
	private ServiceResearchRequirementDefinition researchReq = null;
	private ServiceCostTimeData timeReq = null;
	private long remainingTime = 0;

	/// <summary>
	/// Scales item quantities and the build time; Populate sets it back to 1, and item 1 ignores
	/// it.
	/// </summary>
	private long multiplier = 1;

	GameObject IDataElement.gameObject { get { return this.gameObject; } }

	/// <summary>
	/// Every requirement field is reassigned on each call, so a reused element drops its previous
	/// requirement; if the data matches none of the types, the row's widgets are left as they were.
	/// </summary>
	public void Populate( DataObject data ) {
		multiplier = 1;
		taskReq = data as ServiceTaskData;
		itemReq = data as ServiceUserItemData;
		buildingReq = data as ServiceBuildRequirementDefinition;
		researchReq = data as ServiceResearchRequirementDefinition;
		timeReq = data as ServiceCostTimeData;
		if ( taskReq != null ) {
			PopulateTask();
		} else if ( itemReq != null ) {
			PopulateItem();
		} else if ( buildingReq != null ) {
			PopulateBuilding();
		} else if ( researchReq != null ) {
			PopulateResearch();
		} else if ( timeReq != null ) {
			PopulateTime();
		}
	}

	/// <summary>
	/// Only item and time rows depend on the multiplier, so only those are redrawn; task, building
	/// and research rows keep their values.
	/// </summary>
	public void SetMultiplier( long multiplier ) {
		this.multiplier = multiplier;
		if ( itemReq != null ) {
			PopulateItem();
		}
		if ( timeReq != null ) {
			PopulateTime();
		}
	}

	private void PopulateTime() {
		progressGroup.SetActive( false );
		detailsGroup.SetActive( true );

		icon.Populate( TimerIcon );

		title.text = Localization.Lookup( LocalizationKeys.DURATION );
		// For example, a BuildTime of 600 with multiplier 3 formats 1800.
		value.text = FormatUtils.TimeDigital(timeReq.BuildTime * multiplier);

		if ( addButton != null )
			addButton.gameObject.SetActive( false );
		if ( goToButton != null )
			goToButton.gameObject.SetActive( false );
		if ( speedUpButton != null )
			speedUpButton.gameObject.SetActive( false );
	}

	private void PopulateTask() {
		progressGroup.SetActive( true );
		detailsGroup.SetActive( false );

		taskReq.SetSprite( icon );
		progressBarLabel.text = Localization.FormatLookup( LocalizationKeys.FMT_FINISH_task, taskReq.Title );

		if ( addButton )
			addButton.gameObject.SetActive( false );
		if ( goToButton )
			goToButton.gameObject.SetActive( false );
		if ( speedUpButton ) {
			speedUpButton.gameObject.SetActive( true );
			// The speed-up button gets the task's end time and its free-time flag, and
			// OnSpeedUpButtonPressed speeds up this same task.
			speedUpButton.SetSpeedUpEndTime( taskReq.EndTime, taskReq.UsesFreeTime );
		}
	}

	private void PopulateItem() {
		progressGroup.SetActive( false );
		detailsGroup.SetActive( true );

		ServiceItemDefinition def = Managers.Inventory.GetItem( itemReq.ItemID );
		ServiceUserItemData userData = Managers.Inventory.GetUserItem( itemReq.ItemID );
		long userAmount = 0;
		long currentAmount;
		// Item 1 is measured against spare power, capacity minus usage, and is never multiplied:
		// with quantity 30, capacity 100 and usage 80 the spare is 20, so the row shows 10 needed
		// and is tinted as not met.
		if ( def.ItemID == 1 ) {
			userAmount = Managers.User.GetPowerCapacity() - Managers.User.GetPowerUsage();
			currentAmount = itemReq.Quantity;
			title.text = Localization.Lookup( def.Name );

			if (itemReq.Quantity > userAmount) {
				long _value = itemReq.Quantity - userAmount;
				value.text = Localization.FormatLookup(LocalizationKeys.FMT_val_NEEDED, FormatUtils.FormatLargeNumberAsString(_value));
			} else {
				value.text = FormatUtils.FormatLargeNumberAsString(itemReq.Quantity);
			}
		} else {
			// Other items compare the owned quantity, 0 when the player has no record, against
			// quantity times multiplier: owning 10 of an item that needs 5, at multiplier 3, shows
			// 10 of 15 and is tinted as not met.
			userAmount = (userData != null) ? userData.Quantity : 0;
			currentAmount = itemReq.Quantity * multiplier;
			title.text = Localization.Lookup( def.Name );
			value.text = Localization.FormatLookup( LocalizationKeys.FMT_val_OF_cap, FormatUtils.FormatLargeNumberAsString(userAmount), FormatUtils.FormatLargeNumberAsString(currentAmount) );
		}

		icon.Populate( def );

		bool hasEnough = (userAmount >= currentAmount);
        value.color = hasEnough ? RequirementMetColor : RequirementNotMetColor;

        // Only resources offer the add button and only food offers the go-to button, each just
        // while the amount is short; every other reward type hides all three buttons.
        switch ( def.RewardType ) {

			case ServiceItemDefinition.ItemRewardType.resource: {	
				if ( addButton )
					addButton.gameObject.SetActive( !hasEnough );
				if ( goToButton )
					goToButton.gameObject.SetActive( false );
				if ( speedUpButton )
					speedUpButton.gameObject.SetActive( false );
				break;
			}

			case ServiceItemDefinition.ItemRewardType.food: {
				if ( addButton )
					addButton.gameObject.SetActive( false );
				if ( goToButton )
					goToButton.gameObject.SetActive( !hasEnough );
				if ( speedUpButton )
					speedUpButton.gameObject.SetActive( false );
				break;
			}

			default: {
				if ( addButton )
					addButton.gameObject.SetActive( false );
				if ( goToButton )
					goToButton.gameObject.SetActive( false );
				if ( speedUpButton )
					speedUpButton.gameObject.SetActive( false );
				break;
			}
		}
	}

	private void PopulateBuilding() {
		progressGroup.SetActive( false );
		detailsGroup.SetActive( true );

		ServiceHideoutBuildingDefinition def = Managers.Hideout.GetBuilding( buildingReq.BuildingID );
		// The building icon arrives through a load callback, so it may be set after this method
		// returns, while the text is filled at once.
		AssetUtils.Load<HideoutSpaceArtDefinition>( def.PrefabData, (art) => {
			icon.Populate( art.buildingIcon );
		}, "Hideout/RoomData/" );
		bool reqMet = buildingReq.IsRequirementMet();

		title.text = Localization.Lookup( def.Name );
		value.text = Localization.FormatLookup( LocalizationKeys.FMT_LEVEL_VAL, buildingReq.RequiredLevel );
        value.color = reqMet ? RequirementMetColor : RequirementNotMetColor;

        if ( goToButton )
			goToButton.gameObject.SetActive( !reqMet );
		if ( addButton )
			addButton.gameObject.SetActive( false );
		if ( speedUpButton )
			speedUpButton.gameObject.SetActive( false );
	}

	private void PopulateResearch() {
		progressGroup.SetActive( false );
		detailsGroup.SetActive( true );

		ServiceResearchableDefinition def = Managers.Research.GetResearchDef( researchReq.ResearchID );
		// A research with no icon leaves whatever sprite the icon loader already shows.
		if ( def.Icon != null ) {
			AssetUtils.Load<Sprite>( def.Icon, (sprite) => {
				icon.Populate( sprite );
			} );
		}
		bool reqMet = researchReq.IsRequirementMet();
			
		title.text = Localization.Lookup( def.Name );
		value.text = Localization.FormatLookup( LocalizationKeys.FMT_LEVEL_VAL, researchReq.RequiredLevel );
        value.color = reqMet ? RequirementMetColor : RequirementNotMetColor;

        if ( goToButton )
			goToButton.gameObject.SetActive( !reqMet );
		if ( addButton )
			addButton.gameObject.SetActive( false );
		if ( speedUpButton )
			speedUpButton.gameObject.SetActive( false );
	}

	/// <summary>
	/// Item 1 opens a confirm popup for a requirement set built from this single item. Buildings
	/// and research jump to their requirement, and a successful building jump closes the enclosing
	/// popup. Other item rows do nothing here.
	/// </summary>
	public void OnGoToButtonTapped() {
		if ( itemReq != null && itemReq.ItemID == 1 ) {
			ServiceCostRequirementSetData reqData = new ServiceCostRequirementSetData(itemReq);
			ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
			if ( popup ) {
				popup.PopulateRequirementAction( reqData );
			}
		}

		if ( buildingReq != null ) {
			if ( Managers.GoTo.BuildingRequirement( buildingReq ) ) {
				// Find a popup to close
				DorvaDex.SynapsePopup popup = gameObject?.GetComponentInParent<DorvaDex.SynapsePopup>();
				popup?.TriggerClosePopup();
			}
		}

		if ( researchReq != null ) {
			Managers.GoTo.ResearchRequirement( researchReq );
		}
	}

	public void OnSpeedUpButtonPressed() {
		Managers.Task.SpeedUp( taskReq );
	}

	public void OnAddButtonPressed() {
		ServiceItemDefinition def = Managers.Inventory.GetItem( itemReq.ItemID );

		switch ( def.RewardType ) {
			case ServiceItemDefinition.ItemRewardType.resource: {
				// This must match PopulateItem's rule: item 1 is not multiplied. The shortfall
				// sent is the needed amount minus the amount owned, or minus spare capacity for item 1.
				long currentAmount = itemReq.ItemID == 1 ? itemReq.Quantity : itemReq.Quantity * multiplier;			
				PurchaseResourcesPopup popup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
				if ( popup != null ) {
					ServiceUserItemData userData = Managers.Inventory.GetUserItem( itemReq.ItemID );
					long ownedAmount = itemReq.ItemID == 1 ? Managers.User.GetPowerCapacity() - Managers.User.GetPowerUsage() : ((userData != null) ? userData.Quantity : 0);
                    // Item Necessary
					List<ServiceUserItemData> items = new List<ServiceUserItemData> ();
					// With the numbers from PopulateItem, needing 15 and owning 10 sends a request
					// for 5 of the item.
					items.Add ( new ServiceUserItemData (itemReq.ItemID, currentAmount - ownedAmount ));
					popup.Populate (items);
				}
				break;
			}

			default: {
				break;
			}
		}
	}

	/// <summary>
	/// Progress is elapsed time over total task time: start 100, end 200 and game time 150 leave
	/// 50, so the bar is half full and the timer label shows the remaining 50.
	/// </summary>
	void Update() {
		if ( taskReq == null )
			return;

		remainingTime = taskReq.EndTime - GameTime.seconds;
		progressBarFill.fillAmount = 1f - (((float)remainingTime) / ((float)(taskReq.EndTime - taskReq.StartTime)));
		progressTimerLabel.text = FormatUtils.TimeDigital( remainingTime );
	}
	
}
