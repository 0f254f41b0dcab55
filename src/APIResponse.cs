/*
 * Parses an API reply with exactly the same fields as a game service reply.
 */
using DorvaDex.Data;

public class APIResponse : GameServiceResponse {
    public APIResponse() { }

    public APIResponse(JSONObject json) : base(json) { }
}
