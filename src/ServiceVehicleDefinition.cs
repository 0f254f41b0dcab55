/*
 * Describes one vehicle hull type, with its ID, name, description, icon and model prefab, read
 * from JSON with empty strings passed for name and description.
 */
using DorvaDex.Data;
using DorvaDex.Utility;

public class ServiceVehicleDefinition : ServiceData
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Desc;

    public readonly ServiceAssetPrefabData Icon;
    public readonly ServiceAssetPrefabData Prefab;

    public ServiceVehicleDefinition() : base() { }
    public ServiceVehicleDefinition(JSONObject json) : base()
    {
        json.FieldValue("id", out ID);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("desc", out Desc, string.Empty);

        json.FieldValue("icon_asset", out Icon);
        // ShipDetailPopup loads this prefab into its art slot after looking the definition up by
        // the user vehicle's TypeID.
        json.FieldValue("prefab", out Prefab);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceVehicleDefinition(json);
    }
}
