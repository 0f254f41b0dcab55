/*
 * Holds one building prerequisite, a building ID and a minimum level, loaded from JSON or given
 * directly, and tests it against the player's hideout.
 */
using DorvaDex.Data;

/// <summary>
/// Class to wrap where requirements in terms of building and
/// building level.
/// </summary>
public class ServiceBuildRequirementDefinition : ServiceData, ICostRequirement
{
	public readonly int BuildingID;
	public readonly int RequiredLevel;

	#region ServiceData

	public ServiceBuildRequirementDefinition() : base()
	{
		BuildingID = -1;
		RequiredLevel = -1;
	}

	public ServiceBuildRequirementDefinition(JSONObject json)
	{
		// Missing "id" or "level_req" fields become 0, unlike the -1 set by the parameterless
		// constructor.
		json.FieldValue("id", out BuildingID, 0);
		json.FieldValue("level_req", out RequiredLevel, 0);
	}

	public ServiceBuildRequirementDefinition(int id, int level)
	{
		BuildingID = id;
		RequiredLevel = level;
	}
	#endregion

	#region ServiceData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceBuildRequirementDefinition(json);
	}

	#endregion

	#region ICostRequirement

	public bool IsRequirementMet()
	{
		// Met as soon as one building of this ID reaches RequiredLevel; extra copies add nothing.
		return Managers.Hideout.GetNumBuildingsAtOrAboveLevel(BuildingID, RequiredLevel) >= 1;
	}

	#endregion
}
