/*
 * Describes a hideout building boost: a boost type and the list of items it affects, both read
 * from JSON.
 */
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Extends ServiceData to provide a consistent API for interacting
/// with hideout building bonuses.
/// </summary>
public class ServiceHideoutBoostDefinition : ServiceData
{
	//=========================================================================
	// Private Data
	//=========================================================================

	public BoostType type;
	public List<ServiceUserItemData> boostedItems = new List<ServiceUserItemData>();

	#region ServiceData

	public ServiceHideoutBoostDefinition() : base() { }

	public ServiceHideoutBoostDefinition(JSONObject json)
	{
		boostedItems = new List<ServiceUserItemData>();
		json.FieldValue<ServiceUserItemData>("items", ref boostedItems);
		int value = 0;
		// The "type" field is read as an int and cast straight to BoostType, so a missing field
		// gives the enum value 0 and an unknown number is kept as is.
		json.FieldValue("type", out value, 0);
		this.type = (BoostType) value;
	}


	#endregion

	#region ServiceData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHideoutBoostDefinition(json);
	}

	#endregion
}
