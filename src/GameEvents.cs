/// <summary>
/// Event names under the spellings some scripts use; each equals the GameEvent constant of the
/// same name.
/// </summary>
public static class GameEvents {
	public const string COST_DETAIL_ACTION_BUTTON_PRESSED = GameEvent.COST_DETAIL_ACTION_BUTTON_PRESSED;
	public const string COST_DETAIL_FINISH_BUTTON_PRESSED = GameEvent.COST_DETAIL_FINISH_BUTTON_PRESSED;
	public const string RESOURCES_PURCHASED = GameEvent.RESOURCES_PURCHASED;
	public const string SELECTED_BUILDING_ELEMENT = GameEvent.SELECTED_BUILDING_ELEMENT;
	public const string UPDATED_DATA_QUESTS = GameEvent.UPDATED_DATA_QUESTS;
}

/// <summary>
/// Event names; each equals the GameEvent constant of the same name.
/// </summary>
public static class MessengerEvents {
	public const string COST_DETAIL_ACTION_BUTTON_PRESSED = GameEvent.COST_DETAIL_ACTION_BUTTON_PRESSED;
	public const string COST_DETAIL_FINISH_BUTTON_PRESSED = GameEvent.COST_DETAIL_FINISH_BUTTON_PRESSED;
	public const string UPDATED_DATA_BUILDINGS = GameEvent.UPDATED_DATA_BUILDINGS;
	public const string UPDATED_DATA_INVENTORY = GameEvent.UPDATED_DATA_INVENTORY;
	public const string UPDATED_DATA_RESEARCH = GameEvent.UPDATED_DATA_RESEARCH;
	public const string UPDATED_DATA_TASKS = GameEvent.UPDATED_DATA_TASKS;
}

/// <summary>
/// Map event names; each equals the GameEvent constant of the same name (spelling kept).
/// </summary>
public static class MsgConst {
	public const string MAP_ATTEMPT_MISSION_SELECTION = GameEvent.MAP_ATTEMPT_MISSION_SELECTION;
	public const string MAP_CREATE_HUD_ELEMENT = GameEvent.MAP_CREATE_HUD_ELEMENT;
	public const string MAP_CREATE_WTC_FOLOWER = GameEvent.MAP_CREATE_WTC_FOLOWER;
	public const string MAP_POINT_SELECTION = GameEvent.MAP_POINT_SELECTION;
	public const string UPDATED_DATA_QUESTS = GameEvent.UPDATED_DATA_QUESTS;
}

/// <summary>
/// Event names; SERVER_REVISION_CHANGED is sent by InitializationManager when a reply carries a new
/// server_revision.
/// </summary>
public static class Messages {
	public const string SERVER_REVISION_CHANGED = "SERVER_REVISION_CHANGED";
	public const string UPDATED_DATA_BUILDINGS = GameEvent.UPDATED_DATA_BUILDINGS;
	public const string UPDATED_DATA_INVENTORY = GameEvent.UPDATED_DATA_INVENTORY;
}
