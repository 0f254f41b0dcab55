/*
 * Offers to buy a list of items. Populate shows the items and their store cost, or switches to the
 * other panel when item ID 4 is among them. OnBuyTapped buys only if the player's quantity of item
 * 4 covers the cost, and the server callback broadcasts RESOURCES_PURCHASED.
 * OnHardCurrencyButtonTapped closes every popup and opens the store on tab 5.
 */
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseResourcesPopup : MonoBehaviour
{
	[SerializeField]
	private GameObject ResourcesContainer;

	[SerializeField]
	private GameObject HardCurrencyContainer;

	[SerializeField]
	private DataList ItemList;

	[SerializeField]
	private Button BuyButton;

	[SerializeField]
	private SynTextMeshPro CostLabel;
	
	public static string ResourcePath { get { return "Resource Purchasing Popup"; } }

	List<ServiceUserItemData>	items;
	private long cost;

	public void Populate(List<ServiceUserItemData> items)
	{

		// When item 4 is itself requested, the list, the cost and the items field are left as they
		// were.
		if (items.Find(item => item.ItemID == 4) != null)
		{
			PopulateHardCurrency();
			return;
		}

		this.ResourcesContainer.SetActive(true);
		this.HardCurrencyContainer.SetActive(false);
		
		this.items = items;
		this.ItemList.Populate(items);
		
		this.cost = Managers.Store.GetItemsCost(items);
		this.CostLabel.text = this.cost.ToString();
	}

	public void PopulateHardCurrency()
	{
		this.ResourcesContainer.SetActive(false);
		this.HardCurrencyContainer.SetActive(true);		
	}

	// TAP HANDLER	
	public void OnBuyTapped()
	{
		// With a cost of 50 and 30 of item 4 held, the popup switches panels instead of buying; an
		// equal amount proceeds.
		if (cost > Managers.Inventory.GetUserItem(4).Quantity)
		{
			PopulateHardCurrency();
			return;
		}

		// The popup closes right after sending the request; the broadcast comes later, from the
		// callback.
		Managers.Store.BuyResources(this.items, OnServerResponseAfterBuy);
		
		SynapsePopup parentPopup = this.GetComponent<SynapsePopup>();
		if (parentPopup)
		{
			parentPopup.TriggerClosePopup();
		}
	}

	private void OnServerResponseAfterBuy()
	{
		Messenger.Broadcast("RESOURCES_PURCHASED");
	}

	public void OnHardCurrencyButtonTapped()
	{
		AbstractManagers.Popup.CloseAllPopups();
		
		StorePopup storePopup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
		
		if (storePopup != null)
		{
			storePopup.SelectTab(5);	
		}
	}
}
