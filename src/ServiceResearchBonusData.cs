/*
 * A research bonus read from the JSON fields id, name and value, defaulting to empty strings and 0
 * when absent.
 */
using DorvaDex.Data;

public class ServiceResearchBonusData : ServiceData
{
    public readonly string ID;
    public readonly string Name;
    public readonly float Value;

    public ServiceResearchBonusData()
    {
    }

    public ServiceResearchBonusData(JSONObject json)
    {
        json.FieldValue("id", out this.ID, string.Empty);
        json.FieldValue("name", out this.Name, string.Empty);
        json.FieldValue("value", out this.Value, 0f);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceResearchBonusData(json);
    }
}
