/*
 * Service data pairing a label with either a sprite or an asset prefab plus prefix. The JSON
 * constructor reads nothing, so Create returns an instance with every field left null.
 */
using DorvaDex.Data;
using UnityEngine;

public class ServiceIconLabelData : ServiceData
{
    public ServiceAssetPrefabData Asset;
    public string AssetPrefix;
    public Sprite Icon;
    public string Label;

    public ServiceIconLabelData()
    {
    }

    public ServiceIconLabelData(Sprite icon, string label)
    {
        this.Icon = icon;
        this.Label = label;
    }

    public ServiceIconLabelData(ServiceAssetPrefabData asset, string label, string prefix = "")
    {
        this.Asset = asset;
        this.AssetPrefix = prefix;
        this.Label = label;
    }

    public ServiceIconLabelData(JSONObject json) 
    {
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceIconLabelData(json);
    }
}
