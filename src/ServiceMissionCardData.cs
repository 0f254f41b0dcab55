/*
 * Parses one card of a mission deck from JSON, mapping "id" to UnitID. The numbers default to 0
 * and the start position defaults to an empty string. Create builds a fresh parsed instance.
 */
using DorvaDex.Data;

public class ServiceMissionCardData : ServiceData {
    public readonly int UnitID;
    public readonly int Power;
    public readonly int Rarity;
    public readonly string StartPosition;

    public ServiceMissionCardData() { }

    public ServiceMissionCardData(JSONObject json) {
        json.FieldValue("id", out UnitID, 0);
        json.FieldValue("power", out Power, 0);
        json.FieldValue("rarity", out Rarity, 0);
        json.FieldValue("start_position", out StartPosition, string.Empty);
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceMissionCardData(json);
    }
}
