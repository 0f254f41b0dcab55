/*
 * Set of rewards made of items, unit shards, chests and random units, plus an image asset and a
 * delay-display flag. It is filled from JSON either by property attributes or through the
 * JSONObject constructor. It can report whether it holds any rewards and flatten its entries into
 * one DataObject list.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using Newtonsoft.Json;

public class ServiceRewardSetData : ServiceData
{
	[ JsonProperty( "item" ) ] public readonly List<ServiceUserItemData> Items;
	[ JsonProperty( "unit" ) ] public readonly List<ServiceUnitShardData> Units;
	[ JsonProperty( "chest" ) ] public readonly List<ServiceUserChestData> Chests;
	[ JsonProperty( "random_unit" ) ] public readonly List<ServiceRandomUnitData> RandomUnits;
	[ JsonProperty( "image_asset" ) ] public readonly ServiceAssetPrefabData ImageAsset;
	[ JsonProperty( "delay_display" ) ] public readonly bool DelayDisplay;

	/// <summary>
	/// This constructor leaves RandomUnits null, unlike the other three lists.
	/// </summary>
	public ServiceRewardSetData()
	{
		Items = new List<ServiceUserItemData>();
		Units = new List<ServiceUnitShardData>();
		Chests = new List<ServiceUserChestData>();
		ImageAsset = null;
		DelayDisplay = false;
	}

	public ServiceRewardSetData(DorvaDex.Data.JSONObject json)
	{
		// Each field is read from the same key that its JsonProperty names.
		json.FieldValue( "item", ref Items );
		json.FieldValue( "unit", ref Units );
		json.FieldValue( "chest", ref Chests );
		json.FieldValue( "random_unit", ref RandomUnits );
		json.FieldValue( "image_asset", out ImageAsset );
		json.FieldValue( "delay_display", ref DelayDisplay, false );
	}
    
	public bool IsEmpty
	{
		get
		{
			// The set is empty when items, units and chests total zero, or when every entry in
			// those three lists is null. For example, two null items and no units or chests count
			// as empty. RandomUnits is not considered.
			return((Items == null ? 0 : Items.Count) + (Units == null ? 0 : Units.Count) + (Chests == null ? 0 : Chests.Count) == 0
			|| (Items == null || Items.TrueForAll( delegate(ServiceUserItemData e) {return e == null;})) && (Units == null || Units.TrueForAll(delegate(ServiceUnitShardData e){return e == null; })) && (Chests == null || Chests.TrueForAll(delegate(ServiceUserChestData e) {return e == null;})));
		}
	}

	public List<DorvaDex.Data.DataObject> GetAsRewardList()
	{
		List<DorvaDex.Data.DataObject> rewardList = new List<DorvaDex.Data.DataObject>();

		// Entries are appended in the order items, units, chests, random units. Each list is added
		// only when AssetUtils.IsNullOrEmpty is false for it, and null entries inside a list are
		// kept.
		if(!AssetUtils.IsNullOrEmpty(Items))
		{
			// ConvertAll only upcasts each entry, so the result holds the same objects as the
			// source lists.
			rewardList.AddRange(Items.ConvertAll(input => (DorvaDex.Data.DataObject)input));
		}

		if(!AssetUtils.IsNullOrEmpty(Units))
		{
			rewardList.AddRange(Units.ConvertAll(input => (DorvaDex.Data.DataObject)input));
		}

		if(!AssetUtils.IsNullOrEmpty(Chests))
		{
			rewardList.AddRange(Chests.ConvertAll(input => (DorvaDex.Data.DataObject)input));
		}

		if(!AssetUtils.IsNullOrEmpty(RandomUnits))
		{
			rewardList.AddRange(RandomUnits.ConvertAll(input => (DorvaDex.Data.DataObject)input));
		}

		return rewardList;
	}
	
	public override IServiceData Create(JSONObject json)
	{
		return new ServiceRewardSetData(json);
	}
}
