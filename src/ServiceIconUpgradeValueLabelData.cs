/*
 * Service data for an upgrade row: an icon given as a sprite or as an asset prefab with prefix, a
 * title, and current and next values. Each constructor fills only its own arguments and leaves the
 * other icon source null; the two-argument one also leaves values and prefix null. The JSON
 * constructor reads nothing, so Create yields all-null fields.
 */
using DorvaDex.Data;
using UnityEngine;

public class ServiceIconUpgradeValueLabelData : ServiceData
{
    public ServiceAssetPrefabData Asset;
    public string AssetPrefix;
    public Sprite Icon;
    public string Title;
    public string Value;
    public string NextValue;

    public ServiceIconUpgradeValueLabelData()
    {
    }

    public ServiceIconUpgradeValueLabelData(Sprite icon, string label)
    {
        this.Icon = icon;
        this.Title = label;
    }

    public ServiceIconUpgradeValueLabelData(Sprite icon, string label, string value, string nextValue, string prefix = "")
    {
        this.Icon = icon;
        this.AssetPrefix = prefix;
        this.Title = label;
        this.Value = value;
        this.NextValue = nextValue;
    }
    public ServiceIconUpgradeValueLabelData(ServiceAssetPrefabData asset, string label, string value, string nextValue, string prefix = "")
    {
        this.Asset = asset;
        this.AssetPrefix = prefix;
        this.Title = label;
        this.Value = value;
        this.NextValue = nextValue;
    }

    public ServiceIconUpgradeValueLabelData(JSONObject json)
    {
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceIconUpgradeValueLabelData(json);
    }
}
