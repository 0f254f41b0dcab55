/*
 * Two service data records, each with a blank constructor and a Create override that builds a
 * filled instance from a JSON object.
 */
using DorvaDex.Data;

public class ServiceHeroDropRateData : ServiceData
{
    public int Rarity { get; set; }
    public int Quantity { get; set; }

    public ServiceHeroDropRateData() { }
    /// <summary>
    /// Reads nothing from the JSON, so Rarity and Quantity keep 0 until set through their setters.
    /// </summary>
    public ServiceHeroDropRateData(JSONObject json)
    {
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceHeroDropRateData(json);
    }
}

public class ServiceHeroDropRangeData : ServiceData
{
    public int id;
    public int min;
    public int max;

    public int ID { get { return id; } }
    public int Min { get { return min; } }
    public int Max { get { return max; } }

    public ServiceHeroDropRangeData() { }
    public ServiceHeroDropRangeData(JSONObject json)
    {
        json.FieldValue("id", out id);
		// min and max fall back to 1 when the field is absent.
		json.FieldValue("min", out min, 1);
        json.FieldValue("max", out max, 1);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceHeroDropRangeData(json);
    }
}
