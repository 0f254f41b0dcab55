/*
 * The user's progress on one research item, read from research_id and level; the research tree
 * treats Level as done and targets Level plus one.
 */
using DorvaDex.Data;

public class ServiceUserResearchableData : ServiceData
{
    public readonly int ResearchID;
    public readonly int Level;

    public ServiceUserResearchableData()
    {
    }

    public ServiceUserResearchableData(JSONObject json)
    {
        json.FieldValue("research_id", out this.ResearchID, 0);
        json.FieldValue("level", out this.Level, 0);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceUserResearchableData(json);
    }
}
