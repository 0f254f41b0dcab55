/*
 * Delegate type for handlers that receive a parsed JSON response object.
 */
using DorvaDex.Data;

public delegate void APICallback(JSONObject jsonResponse);
