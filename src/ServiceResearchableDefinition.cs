/*
 * Research item definition parsed from JSON, with its levels keyed by each level's LevelID.
 * MaxLevel is the number of parsed levels, which the research tree uses as the upper clamp for the
 * next level, so it equals the highest level only when IDs run 1 to N.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceResearchableDefinition : ServiceData
{
    public readonly int ResearchID;

    public readonly int MaxLevel;

    public readonly string Name;
    public readonly string Desc;

    public readonly string Category;

    public readonly ServiceAssetPrefabData Icon;

    public Dictionary<int, ServiceResearchableLevelDefinition> Levels;

    public ServiceResearchableDefinition()
    {
    }

    public ServiceResearchableDefinition(JSONObject json)
    {
        json.FieldValue("id", out this.ResearchID, 0);
        json.FieldValue("name", out this.Name, string.Empty);
        json.FieldValue("desc", out this.Desc, string.Empty);
        json.FieldValue("category", out this.Category, "uncategorized");
        json.FieldValue<ServiceAssetPrefabData>("icon_asset", out this.Icon);

        json.FieldValue<int, ServiceResearchableLevelDefinition>("level", ref this.Levels, delegate(ServiceResearchableLevelDefinition data)
        {
            return data.LevelID;
        });

        this.MaxLevel = this.Levels.Count; 
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceResearchableDefinition(json);
    }
}
