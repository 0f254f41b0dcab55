using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// A squad: its ID, name, the champion's health and its units in slot order. "units" lists unit
/// IDs (the player's own squads, whose units DeckManager links to its roster) or whole unit rows
/// (another player's squad).
/// </summary>
public class ServiceDeckData : ServiceData
{
	public readonly int DeckID;
	public readonly string Name;
	public readonly int Health;
	public List<ServiceCardData> Units = new List<ServiceCardData>();

	public ServiceDeckData() { }

	public ServiceDeckData(JSONObject json)
	{
		json.FieldValue("id", out DeckID, 0);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("health", out Health, 0);

		JSONObject units;
		if (json.TryGetField("units", out units))
		{
			foreach (JSONObject unit in units.list)
			{
				JSONObject row = unit;
				if (unit.type == JSONObject.Type.NUMBER || unit.type == JSONObject.Type.STRING)
				{
					row = new JSONObject(JSONObject.Type.OBJECT);
					row.AddField("unit_id", unit.IntValue);
				}
				Units.Add(new ServiceCardData(row));
			}
		}
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceDeckData(json);
	}
}
