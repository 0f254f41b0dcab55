using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// One side of a battle (player_deck / enemy_deck): its health, its commander and its units.
/// JSON: {"health": n, "commander": {card}, "units": [{card}, ...]}. The commander has its own
/// uid and is not one of the units.
/// </summary>
public class ServiceCombatDeckData : ServiceData {
	public readonly int Health;
	public readonly ServiceCombatCardData Commander = new ServiceCombatCardData();
	public readonly List<ServiceCombatCardData> Units = new List<ServiceCombatCardData>();

	public ServiceCombatDeckData() {
	}

	public ServiceCombatDeckData(JSONObject json) {
		json.FieldValue("health", out Health, 0);
		if (json.HasField("commander")) {
			json.FieldValue("commander", out Commander);
		}
		json.FieldValue("units", ref Units);
	}

	public override IServiceData Create(JSONObject json) {
		return new ServiceCombatDeckData(json);
	}
}
