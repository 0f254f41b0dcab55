/*
 * Shows the requirements of a cost set, with buttons to act on it or to finish it at once by
 * spending item 4. Populate stores the set and calls Refresh, which fills the DataList with any
 * active task, the build time and the set's own requirements. Refresh then tints the action button
 * label and sets up the finish group. The button handlers either broadcast a message when the
 * player can go ahead, or open a popup for whatever is missing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using DorvaDex.Data;

public class CostDetail : MonoBehaviour {

	[SerializeField] private DataList costList = null;
	[SerializeField] private Button actionButton = null;
	[SerializeField] private GameObject finishGroup = null;
	[SerializeField] private Button finishButton = null;
	[SerializeField] private ItemElement finishCost = null;

	private ServiceCostRequirementSetData costData = null;
	private long instantCost = 0;
	private bool reqsMet = true;
	private long multiplier = 1;

	/// <summary>
	/// Populate resets the multiplier to 1, and Refresh repopulates every element, which also
	/// resets each element's own multiplier, so SetMultiplier only takes effect when called after
	/// Populate.
	/// </summary>
	public void Populate( ServiceCostRequirementSetData cost ) {
		costData = cost;
		finishGroup.SetActive( false );
		actionButton.gameObject.SetActive( false );
		multiplier = 1;
		Refresh();
	}

	public void SetMultiplier( long multiplier ) {
		this.multiplier = multiplier;
		foreach ( IDataElement element in costList.Elements ) {
			if ( element is CostElement ) { 
				((CostElement)element).SetMultiplier( this.multiplier );
			}
		}
	}

	private void Refresh() {
		if ( costData == null ) {
			if ( costList != null )
				costList.Populate<DorvaDex.Data.DataObject>( new List<DorvaDex.Data.DataObject>() );
			actionButton.gameObject.SetActive( false );
			return;
		}
		reqsMet = costData.MeetsRequirements();

		if ( costList ) {
			List<DorvaDex.Data.ServiceData> reqs = costData.GetRequirements();
			// append build time data
	        if ( costData.BuildTimeData != null && costData.BuildTimeData.BuildTime > 0) {
	        	reqs.Insert( 0, costData.BuildTimeData );
	        }
	        // Check the active tasks set by the same Cost
			ServiceTaskData task = Managers.Task.GetTask( t => t.Category == costData.TaskSlotType );
			// The task is inserted after the build time, so it ends up first: requirements [A, B]
			// with build time T and task K become [K, T, A, B].
			if ( task != null ) {
				reqs.Insert( 0, task );
			}

			costList.Populate<DorvaDex.Data.ServiceData>( reqs );
		}

		if ( actionButton ) {
			actionButton.GetComponentInChildren<SynTextMeshPro>(true).color = reqsMet? Color.white: Color.red;
		}

		HandleButtons();
	}

	void HandleButtons() {
		actionButton.gameObject.SetActive( true );

		// instantCost is cached here and reused by OnFinishButtonPressed, so that check compares
		// the player's item 4 count against the cost from the last Refresh.
		instantCost = costData.GetInstantFinishCost();
		if ( finishGroup ) {
			finishGroup.SetActive( costData.CanInstantFinish() );
			finishCost.Populate( new ServiceUserItemData( 4, instantCost ) );
		}
	}

	public void OnActionButtonPressed() {
		if ( reqsMet ) {
			Messenger.Broadcast( "COST_DETAIL_ACTION_BUTTON_PRESSED" );
		} else {
			ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
			if ( popup ) {
				popup.PopulateRequirementAction( costData );
			}
		}
	}

	public void OnFinishButtonPressed() {
		if ( instantCost > Managers.Inventory.GetNumUserItem( 4 ) ) {
			PurchaseResourcesPopup popup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
			if ( popup != null ) {
				ServiceUserItemData dorvaDexItemData = Managers.Inventory.GetUserItem( 4 );
				List<ServiceUserItemData> items = new List<ServiceUserItemData> ();
				items.Add (dorvaDexItemData);
				popup.Populate (items);
			}
		} else {
			Managers.Inventory.RemoveUserItem( 4, instantCost );
			Messenger.Broadcast( "COST_DETAIL_FINISH_BUTTON_PRESSED" );
		}
	}
}
