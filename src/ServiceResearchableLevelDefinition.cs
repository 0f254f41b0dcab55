/*
 * One level of a research item: its ID, its bonuses from the boost field, and its cost built from
 * the same JSON as a research task. The research tree reads prerequisites from Cost.ResearchReqs.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaDex.Data;

public class ServiceResearchableLevelDefinition : ServiceData
{
    public readonly int LevelID;

    public readonly ServiceCostRequirementSetData Cost;

    public readonly List<ServiceResearchBonusData> Bonuses;

    public ServiceResearchableLevelDefinition()
    {
    }

    public ServiceResearchableLevelDefinition(JSONObject json)
    {
        json.FieldValue("level_id", out this.LevelID, 0);
        json.FieldValue<ServiceResearchBonusData>("boost", ref this.Bonuses);

        this.Cost = new ServiceCostRequirementSetData(json, ServiceTaskData.TaskType.Research);
    }

    public object[] BonusValuesAsParams
    {
        get
        {
            // Bonus values scaled by 100, e.g. 0.15 becomes 15, boxed for use as format arguments.
            return this.Bonuses.ConvertAll<object>(input => input.Value * 100f).ToArray();
        }
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceResearchableLevelDefinition(json);
    }
}
