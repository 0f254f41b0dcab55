/*
 * Keeps the store's server data and runs purchases. OnAPIResponse is where the state is filled:
 * config replies set the random hero pool, the tab list and the resource price curve; store
 * replies replace the offer list, pass in-app offers to the purchase manager and broadcast
 * UPDATED_DATA_STORE, which StorePopup listens for; reward replies open a rewards popup. Most
 * query methods read the cached offers, so store data must have arrived before they are called.
 * Purchase routes an offer by cost type to the purchase manager, a server buy, a shortage popup, a
 * direct buy or a confirmation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System;
using DorvaDex;
using DorvaDex.Data;

public class StoreManager : AbstractManager
{
    /// <summary>
    /// Price curve parameters for bought resources, used by GetCostOfCount and replaced from
    /// config.
    /// </summary>
    private double resourseCostBase = 0.1f;
    private double resourseCostCoef = 0.5f;

    private List<int> _allowedRandomHeroes = new List<int>();	// cached list of unit IDs that can be acquired via random card pack drops
    private List<ServiceStoreItemData> _storeItems;	// Cached store items
    private List<ServiceStoreCategoryData> _storeCategories; // Cached store categories

    /// <summary>
    /// _storeCategories is null until a config reply sets it, so reading this earlier fails.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<ServiceStoreCategoryData> StoreCategories {
        get { return _storeCategories.AsReadOnly(); }
    }

    public override void PreInit()
    {
    }

    public override void Startup()
    {
        LoadData();

        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    void LoadData()
    {
    }

    public override void OnAPIResponse(JSONObject json)
    {
        base.OnAPIResponse(json);

        JSONObject configJson;
        if (json.TryGetField("config_data", out configJson)) {
            // Reset only when new config arrives, so other replies keep the random heroes.
            _allowedRandomHeroes = new List<int>();
            configJson.Path("store_heroes").FieldValue("hero", ref _allowedRandomHeroes);
            configJson.FieldValue("store_category", ref _storeCategories);
            configJson.FieldValue("resource_cost_base", ref resourseCostBase, 0.1f);
            configJson.FieldValue("resource_cost_coefficient", ref resourseCostCoef, 0.5f);
        }

        if (json.HasField("store_data")) {
            json.FieldValue("store_data", ref _storeItems);

            // send IAP items to PurchaseManager
            List<ServiceStoreItemData> iapItemList = _storeItems.FindAll(item => (item.Cost.Type == ServiceStoreItemCostData.TYPE_IAP));
            Managers.Purchase.SetIAPItems(iapItemList.ConvertAll<IAPPurchaseItem>(item => item));

            Messenger.Broadcast("UPDATED_DATA_STORE");
        }

        if (json.HasField("reward_data")) {
            ServiceRewardSetData rewardData;
            json.FieldValue("reward_data", out rewardData);

            // Rewards marked DelayDisplay are not shown here.
            if (!rewardData.DelayDisplay) {
				RewardsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();

                if (popup) {
					popup.Populate(rewardData, null, false);
                }
            }
        }
    }

    /// <summary>
    /// Each offer ID is its own PlayerPrefs key; the first time an ID is seen it is recorded and
    /// StoreNotif is raised to 1, which StorePopup clears when it lists items.
    /// </summary>
    public void CheckNewItems() {
        if (_storeItems == null) {
            return;
        }

        foreach (ServiceStoreItemData item in _storeItems) {
            if (!PlayerPrefs.HasKey(item.ID.ToString())) {
                PlayerPrefs.SetInt(item.ID.ToString(), 0);
                PlayerPrefs.SetInt("StoreNotif", 1);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// An offer is added once per matching entry in its CategoryIDs, and the result keeps the
    /// server order; StorePopup sorts it.
    /// </summary>
    public List<ServiceStoreItemData> GetItemsForCategory(int category) {
        List<ServiceStoreItemData> items = new List<ServiceStoreItemData>();

        foreach (ServiceStoreItemData item in _storeItems) {
            foreach (int id in item.CategoryIDs) {
                if (id == category) {
                    items.Add(item);
                }
                
            }
        }

        return items;
    }

    /// <summary>
    /// Picks the highlighted offer with the highest Priority; the strict comparison keeps the
    /// earliest on ties, so priorities 5, 9, 9 return the first 9.
    /// </summary>
    public ServiceStoreItemData GetStoreHighlightItem() {
        List<ServiceStoreItemData> highlightItems = _storeItems.FindAll(x => x.HudHighlight == true);
        if(AssetUtils.IsNullOrEmpty(highlightItems)) {
            return null;
        }

        ServiceStoreItemData highestPriorityItem = highlightItems[0];
        for(int i = 1; i < highlightItems.Count; i++) {
            if(highlightItems[i].Priority > highestPriorityItem.Priority) {
                highestPriorityItem = highlightItems[i];
            }
        }

        return highestPriorityItem;
    }

    /// <summary>
    /// The pool must be non-empty: Random.Range(0, 0) returns 0 and indexing an empty list throws.
    /// </summary>
    public int GetRandomCardID()
    {
        return _allowedRandomHeroes[UnityEngine.Random.Range(0, _allowedRandomHeroes.Count)];
    }

    /// <summary>
    /// Item costs compare the held quantity with the price; in-app costs always pass, and time or
    /// unknown types return false.
    /// </summary>
    public bool CanAffordItem(ServiceStoreItemData storeItem) {
        switch (storeItem.Cost.Type) {
            case ServiceStoreItemCostData.TYPE_ITEM:
                    ServiceUserItemData storeUserItem = Managers.Inventory.GetUserItem(storeItem.Cost.ItemID);
                    return (storeUserItem.Quantity >= storeItem.Cost.Quantity);

            case ServiceStoreItemCostData.TYPE_IAP:
                    return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Only item costs are deducted locally; other cost types change nothing here.
    /// </summary>
    public void RemoveItemCost(ServiceStoreItemData storeItem)
    {
        switch (storeItem.Cost.Type) {
			case ServiceStoreItemCostData.TYPE_ITEM:
				Managers.Inventory.RemoveUserItem(storeItem.Cost.ItemID, storeItem.Cost.Quantity);
                break;
        }
    }

    public void Purchase(ServiceStoreItemData storeItem) {
        if (storeItem == null || storeItem.Cost == null) {
            return;
        }

        if (storeItem.Cost.Type == ServiceStoreItemCostData.TYPE_IAP) {
            Managers.Purchase.Purchase(storeItem.ID, storeItem.ProductID);
        } else if (storeItem.Cost.Type == ServiceStoreItemCostData.TYPE_TIME) {
            Managers.Display.StartLoading();
            StartCoroutine(ServerAPI.BuyStoreItem(storeItem.ID, callback: (JSONObject json) => {
                Managers.Display.StopLoading();
            }));
        } else {
            // Reached for item costs and any unrecognised type; since CanAffordItem is false for
            // unknown types, those open the shortage popup.
            if (!CanAffordItem(storeItem)) {
                PurchaseResourcesPopup popup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();

                if (popup != null) {
                    ServiceUserItemData item = Managers.Inventory.GetUserItem(4);
                    List<ServiceUserItemData> itemList = new List<ServiceUserItemData>();
                    itemList.Add(item);
                    popup.Populate(itemList);
                }
            } else {
                if (PlayerPrefs.HasKey("skipStoreConfirmation") && PlayerPrefs.GetInt("skipStoreConfirmation") == 1) {
                    PurchaseGemStoreItem(storeItem);
                } else {
                    ConfirmPurchasePopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPurchasePopup>();

                    if (popup != null) {
                        popup.Populate(storeItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deducts the cost from the local inventory before the server call, and the callback only
    /// hides the loading indicator.
    /// </summary>
    public void PurchaseGemStoreItem(ServiceStoreItemData storeItem) {
        RemoveItemCost(storeItem);
        Managers.Display.StartLoading();
        StartCoroutine(ServerAPI.BuyStoreItem(storeItem.ID, callback: (JSONObject json) => {
            Managers.Display.StopLoading();
        }));
    }

    /// <summary>
    /// Sorts descending by Priority: comparing y with x puts 9 before 5.
    /// </summary>
    public int StoreItemSort(ServiceStoreItemData x, ServiceStoreItemData y) {
        return y.Priority.CompareTo(x.Priority);
    }

    /// <summary>
    /// callback runs before the loading indicator is hidden, whatever the reply contains.
    /// </summary>
    public void BuyResources(List<ServiceUserItemData> itemList, Action callback = null) {
        Managers.Display.StartLoading();
        StartCoroutine(ServerAPI.BuyResources(itemList, (JSONObject json) => {
            if (callback != null)
                {
                    callback();
                }

            Managers.Display.StopLoading();
        }));
    }

    /// <summary>
    /// Prices each entry separately and sums, so with a square-root curve two lots of 500 cost 3 +
    /// 3 = 6 while one lot of 1000 costs 4.
    /// </summary>
    public long GetItemsCost(List<ServiceUserItemData> items) {
        long totalCost = 0;

        foreach (ServiceUserItemData item in items) {
            totalCost += GetCostOfCount(item.Quantity);
        }

        return totalCost;
    }

    /// <summary>
    /// Cost is the ceiling of base times count to the coefficient; with 0.1 and 0.5, 1000 units
    /// give ceil(0.1 × 31.62) = 4, and zero or negative counts cost 0.
    /// </summary>
    public long GetCostOfCount(long itemCount) {
        if (itemCount <= 0) {
            return 0;
        }

        return (long)Math.Ceiling(resourseCostBase * Math.Pow(itemCount, resourseCostCoef));
    }

    public void GetStoreData() {
        StartCoroutine(ServerAPI.GetStoreData());
    }
}
