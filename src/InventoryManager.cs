/*
 * Keeps the item definitions and the player's item quantities, both replaced from server
 * responses, and broadcasts an inventory update when either arrives or items are added. Quantity
 * lookups go through GetUserItem, which adds a zero-quantity entry for any unknown item, so reads
 * can grow the user item list. Adding respects the player's resource capacity unless told to
 * overflow, and removal is all-or-nothing per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class InventoryManager : AbstractManager
{	
	private List<ServiceItemDefinition> _Items = new List<ServiceItemDefinition>();
	public ReadOnlyCollection<ServiceItemDefinition> Items { get { return _Items.AsReadOnly(); } }
    private List<ServiceUserItemData> _UserItems = new List<ServiceUserItemData>();
	public ReadOnlyCollection<ServiceUserItemData> UserItems { get { return _UserItems.AsReadOnly(); } }


    public override void PreInit() { }
    public override void Startup() { _status = TManagerStatus.Started; }
    public override void Shutdown() { _status = TManagerStatus.Shutdown; }
	
	public override void OnAPIResponse(JSONObject json)
	{
		base.OnAPIResponse(json);
		
		bool res = false;
		if (json.HasField("user_items"))
		{
			json.FieldValue("user_items", ref _UserItems);
			res = true;
		}
		
		if (json.HasField("item_data"))
		{
			json.FieldValue("item_data", ref _Items);
			res = true;
		}
		
		if (res)
		{
			Messenger.Broadcast(Messages.UPDATED_DATA_INVENTORY);
		}
	}

	public ServiceItemDefinition GetItem(int itemID)
	{
		return _Items.Find(item => item.ItemID == itemID);
	}

	/// <summary>
	/// Never returns null: a missing item gets a new entry of quantity 0 appended to the list, so
	/// later lookups find that same entry.
	/// </summary>
	public ServiceUserItemData GetUserItem(int itemID)
	{
		ServiceUserItemData userItem = _UserItems.Find(item => item.ItemID == itemID);
		if (userItem == null)
		{
			userItem = new ServiceUserItemData(itemID, 0);
			_UserItems.Add(userItem);
		}
		return userItem;
	}

	/// <summary>
	/// Items never held return 0 through the entry GetUserItem creates.
	/// </summary>
	public long GetNumUserItem(int itemID)
	{
		ServiceUserItemData item = GetUserItem(itemID);
		if (item == null)
		{
			return 0;
		}
		return item.Quantity;
	}

	/// <summary>
	/// Returns how much was actually added. Example: capacity 100, holding 90 and adding 25 adds
	/// 10. When capacity applies, itemID needs a definition from item_data, since the capacity
	/// lookup reads its ItemID.
	/// </summary>
	public long AddUserItem(int itemID, long quantity, bool overflowCapacity = false)
	{
		ServiceItemDefinition itemDef = GetItem(itemID);
		ServiceUserItemData userItem = GetUserItem(itemID);
		long numAdded = quantity;
		if (! overflowCapacity)
		{
			// A negative capacity means unlimited; otherwise the amount added is capped at the
			// free space, so a full store, or one already over capacity, adds 0.
			long userCapacity = Managers.User.GetResourceCapacity(itemDef.ItemID);
			numAdded = (userCapacity >= 0) ? Math.Max(0L, Math.Min(quantity, userCapacity - userItem.Quantity)) : quantity;
		}
			
        if (userItem == null)
		{
			userItem = new ServiceUserItemData(itemID, numAdded);
		}
		else
		{
            userItem.Quantity += numAdded;
		}
		// Broadcasts even when nothing was added.
		Messenger.Broadcast(Messages.UPDATED_DATA_INVENTORY);
		return numAdded;
	}

	public bool RemoveUserItem(ServiceUserItemData userItem)
	{
		return RemoveUserItem(userItem.ItemID, userItem.Quantity);
	}
	
	/// <summary>
	/// All-or-nothing: when holding 5, removing 7 leaves 5 and returns false. No update is
	/// broadcast here.
	/// </summary>
	public bool RemoveUserItem(int itemID, long quantity)
	{
		ServiceUserItemData userItem = GetUserItem(itemID);
		bool res = (quantity <= userItem.Quantity);
		if (res)
		{
			userItem.Quantity -= quantity;
		}
		return res;
	}

	public List<ServiceItemDefinition> GetItems(Predicate<ServiceItemDefinition> match)
	{
		return _Items.FindAll(match);
	}
	
	public List<ServiceUserItemData> GetUserItems(Predicate<ServiceUserItemData> match)
	{
		return _UserItems.FindAll(match);
	}

	/// <summary>
	/// Searches without creating entries, so an item never held fails its requirement, even one of
	/// 0. An empty list returns true.
	/// </summary>
	public bool CanCreateFrom(List<ServiceUserItemData> items) {
		return items.TrueForAll(item =>
		{
			ServiceUserItemData userItem = _UserItems.Find(i => i.ItemID == item.ItemID);
			return (userItem != null) && ! (userItem.Quantity < item.Quantity);
		});
		
	}


	public long GetUserCashAmount() {
		return GetUserItem(3).Quantity;
	}

	/// <summary>
	/// Both overloads only start the matching server request.
	/// </summary>
	public void UseItem(List<ServiceUserItemData> items, ServiceTaskData task) {
		StartCoroutine(ServerAPI.SpeedUpTask(items, task));
	}

	public void UseItem(List<ServiceUserItemData> items, ServiceUserChestData chest) {
		StartCoroutine(ServerAPI.UseItem(items, chest));
	}
}
