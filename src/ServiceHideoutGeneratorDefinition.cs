using System;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Extends ServiceData to provide a consistent API for interacting
/// with hideout building generation.
/// </summary>
public class ServiceHideoutGeneratorDefinition : ServiceData
{

	//=========================================================================
	// Private Data
	//=========================================================================

	public int itemID = -1;

	private long quantityPerHour;
	public int buildingCap;

	#region ServiceData

	public ServiceHideoutGeneratorDefinition() : base() { }

	public ServiceHideoutGeneratorDefinition(JSONObject json)
	{
		itemID = -1;
		json.FieldValue("item_id", out itemID, 0);
		// The base rate before any research bonus; GetQuantityPerHour applies it.
		json.FieldValue("rate_per_hour", ref quantityPerHour, 0);
		json.FieldValue("building_cap", out buildingCap, 0);
	}

	/// <summary>
	/// Gets the quantity produced this hour by this generator.
	/// </summary>
	/// <returns>The number of items produced this hour.</returns>
	public long GetQuantityPerHour()
	{
		// Handle research bonus because we are using it
		string researchKey = null;
		// Items 2 and 3 get research speed bonuses; every other item uses the base rate.
		if (itemID == 2)
		{
			researchKey = "wood_speed";
		}
		else if (itemID == 3)
		{
			researchKey = "gold_speed";
		}

		if (!String.IsNullOrEmpty(researchKey))
		{
			// Apply the research bonus to the base rate
			float researchBonus = 1 + Managers.Research.GetResearchBonus(researchKey);
			// The bonus is a fraction added to 1 and the result rounds up. Example: 100 per hour
			// with a 0.25 bonus gives 125, and with a 0.251 bonus gives 126.
			return (long)Mathf.Ceil(quantityPerHour * researchBonus);
		}

		return quantityPerHour;
	}

	#endregion

	#region ServiceData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHideoutGeneratorDefinition(json);
	}

	#endregion

}
