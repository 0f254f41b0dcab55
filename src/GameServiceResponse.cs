/*
 * Builds the common part of every game service reply from JSON: the basic reply data, the nested
 * request object and a credentials flag.
 */
using DorvaDex.Data;

public class GameServiceResponse {
    public ServiceBasicData Response { get; set; }
    public ServiceRequestData Request { get; set; }
    public bool InvalidCredentials { get; set; }

    public GameServiceResponse() { }

    public GameServiceResponse(JSONObject json) {
        Response = new ServiceBasicData(json);
        Request = new ServiceRequestData(json.GetField("request"));
        // The flag is set by any value above zero; 0 is the default passed in for this field.
        InvalidCredentials = JSONUtils.ToJSONInt(json, "invalid_credentials", 0) > 0;
    }
}
