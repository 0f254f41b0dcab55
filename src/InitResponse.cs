/*
 * Adds a ban flag and the latest client version to the common reply fields, read from is_banned
 * and version with defaults of false and 0.
 */
using DorvaDex.Data;

public class InitResponse : GameServiceResponse {
    public bool IsBanned { get; private set; }
    public int LatestClientVersion { get; private set; }

    public InitResponse() { }

    public InitResponse(JSONObject json) : base(json) {
        IsBanned = JSONUtils.ToJSONBool(json, "is_banned", false);
        LatestClientVersion = JSONUtils.ToJSONInt(json, "version", 0);
    }
}
