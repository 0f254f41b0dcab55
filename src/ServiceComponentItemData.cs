/*
 * Service data for a component item: a group number, the materials it needs as an item and
 * quantity, and icon-and-label attributes. Its JSON factory returns a ServiceUserItemData read
 * from the given JSON.
 */
using DorvaDex.Data;
using System.Collections.Generic;


public class ServiceComponentItemData: ServiceData
{
    public int Group;
    public ServiceUserItemData materials;
    public List<IconLabelDataPair> attributes;

    public ServiceComponentItemData()
    {
    }

    public ServiceComponentItemData(JSONObject json)
    {
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserItemData(json);
    }

    /// <summary>
    /// Pairs an icon asset reference with its caption text.
    /// </summary>
    public class IconLabelDataPair
    {
        public ServiceAssetPrefabData icon;
        public string label;

        public IconLabelDataPair(ServiceAssetPrefabData i, string l)
        {
            icon = i;
            label = l;
        }
    }
}
