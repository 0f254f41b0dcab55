/*
 * Holds one research prerequisite, a research ID and a minimum level, loaded from JSON or given
 * directly, and checks it against the player's research progress.
 */
using DorvaDex.Data;

/// <summary>
/// Class to wrap research requirements in terms of research and
/// research level.
/// </summary>
public class ServiceResearchRequirementDefinition : ServiceData, ICostRequirement
{

	public readonly int ResearchID;
	public readonly int RequiredLevel;

	#region ServiceData

	public ServiceResearchRequirementDefinition() : base()
	{
		ResearchID = -1;
		RequiredLevel = -1;
	}

	public ServiceResearchRequirementDefinition(JSONObject json)
	{
		json.FieldValue("id", out ResearchID, 0);
		json.FieldValue("level_req", out RequiredLevel, 0);
	}

	public ServiceResearchRequirementDefinition(int id, int level) {
		ResearchID = id;
		RequiredLevel = level;
	}
	#endregion

	#region ServiceData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceResearchRequirementDefinition(json);
	}

	#endregion

	#region ICostRequirement

	public bool IsRequirementMet()
	{
		ServiceUserResearchableData researchData = Managers.Research.GetUserResearch(ResearchID);
		// Research with no user record counts as unmet; otherwise its level must reach
		// RequiredLevel, e.g. level 3 meets a requirement of 3.
		return (researchData != null) ? (researchData.Level >= RequiredLevel) : false;
	}

	#endregion
}
