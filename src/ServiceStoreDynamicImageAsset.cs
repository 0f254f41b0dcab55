/*
 * Describes a composite store image: a main asset plus slots, each pointing to a hero unit or an
 * inventory item whose picture is loaded on request.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;

public class ServiceStoreDynamicImageAsset : ServiceData
{
    public readonly ServiceAssetPrefabData MainAsset;
    public readonly List<ServiceStoreDynamicImageAssetSlot> Slots;

    public ServiceStoreDynamicImageAsset() { }
    public ServiceStoreDynamicImageAsset(JSONObject json) {
        json.FieldValue("main_asset", out MainAsset);

        // slot is read only when present, so Slots stays null rather than empty when the reply
        // omits it.
        if (json.HasField("slot")) {
        	json.FieldValue("slot", ref Slots);
		}
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceStoreDynamicImageAsset(json);
    }
}

public class ServiceStoreDynamicImageAssetSlot : ServiceData
{
    public readonly int SlotID;
    public readonly int UnitID;
    public readonly int ItemID;

    public ServiceStoreDynamicImageAssetSlot() { }
    public ServiceStoreDynamicImageAssetSlot(JSONObject json) {
        json.FieldValue("id", out SlotID);
        json.FieldValue("unit_id", out UnitID, -1);
        json.FieldValue("item_id", out ItemID, -1);
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceStoreDynamicImageAssetSlot(json);
    }

    /// <summary>
    /// A unit reference wins over an item, and with both at -1 the callback is never called; for
    /// example unit_id 12 with item_id 5 loads the portrait of card 12.
    /// </summary>
    public void GetAssetSprite(Action<Sprite> onLoaded) {
        if (UnitID != -1) {
            Managers.Card.LoadCardPortrait(UnitID, onLoaded);
        } else if (ItemID != -1) {
            AssetUtils.Load<Sprite>(Managers.Inventory.GetItem(ItemID).icon, onLoaded, "ItemIcons/");
        }
    }
}
