using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Values are compile-time constants, copied into each caller. Each should stay distinct, since an
/// event is told apart only by its string.
/// </summary>
public static class GameEvent
{
    // SCENES
    public const string ASSET_LOADING_PROGRESS = "ASSET_LOADING_PROGRESS";

    // RAID
    public const string CELL_SELECTED = "CELL_SELECTED"; //Data is ServiceCellData
    public const string CELL_SELECTION_ATTEMPT = "CELL_SELECTION_ATTEMPT"; //_Data is a table with ServiceCellData Cell, Bool IsSelected, and Bool ShouldPan
    public const string PAN_TO_CELL = "PAN_TO_CELL"; //Data is the cell id

    // HIDEOUT
    public const string HERO_ASSIGNED = "HERO_ASSIGNED"; // Hero data is passed with the event.

    //RECIPES
    public const string RECIPE_COMPLETED = "RECIPE_COMPLETED";

    //KONGREGATE
    public const string CREDENTIALS_UPDATED = "CREDENTIALS_UPDATED"; // Data does not update yet.
    public const string KONGREGATE_ACCOUNT_CHANGE = "KONGREGATE_ACCOUNT_CHANGE";


    /// <summary>
    /// MAP_POI_SELECTION and MAP_POINT_SELECTION are separate events with distinct strings despite
    /// similar names.
    /// </summary>
    public const string MAP_POI_SELECTION = "MAP_POI_SELECTION";
    public const string MAP_POINT_SELECTION = "MAP_POINT_SELECTION";
    public const string MAP_ATTEMPT_MISSION_SELECTION = "MAP_ATTEMPT_MISSION_SELECTION"; //_Data a table with European or ServiceHideoutMission Mission
    public const string MAP_CREATE_HUD_ELEMENT = "MAP_CREATE_HUD_ELEMENT";
    /// <summary>
    /// Name and value share this spelling, and the string is what identifies the event.
    /// </summary>
    public const string MAP_CREATE_WTC_FOLOWER = "MAP_CREATE_WTC_FOLOWER";

    // VEHICLES
    public const string VEHICLE_SELECTED = "VEHICLE_SELECTED"; //Data (ServiceUserVehicleData)

    // GENERAL
    public const string PREPARING_SCENE_CHANGE = "PREPARING_SCENE_CHANGE";
    /// <summary>
    /// The value is SCENES_CHANGED, plural, unlike the constant name; code using the literal must
    /// match this exact text.
    /// </summary>
    public const string SCENE_CHANGED = "SCENES_CHANGED";

    // COMMON EVENTS
    public const string UPDATED_DATA_DECK = "UPDATED_DATA_DECK"; // Data
    /// <summary>
    /// Throughout this group, each value equals its constant name exactly.
    /// </summary>
    public const string UPDATED_DATA_UNITS = "UPDATED_DATA_UNITS"; // Data
    public const string UPDATED_DATA_TASKS = "UPDATED_DATA_TASKS"; // Data
    public const string UPDATED_DATA_INVENTORY = "UPDATED_DATA_INVENTORY"; // Data
    public const string UPDATED_DATA_BUILDINGS = "UPDATED_DATA_BUILDINGS"; // Data
    public const string UPDATED_DATA_QUESTS = "UPDATED_DATA_QUESTS"; // Data
    public const string UPDATED_DATA_BATTLES = "UPDATED_DATA_BATTLES"; // Data
    public const string UPDATED_DATA_USER = "UPDATED_DATA_USER"; // Does not update yet.
    public const string UPDATED_DATA_MAIL = "UPDATED_DATA_MAIL";
    public const string UPDATED_DATA_CHAMPION = "UPDATED_DATA_CHAMPION"; // Data
    public const string UPDATED_DATA_IAP = "UPDATED_DATA_IAP";
    public const string UPDATED_DATA_STORE = "UPDATED_DATA_STORE"; // Store Data
    public const string UPDATED_DATA_EQUIPMENT = "UPDATED_DATA_EQUIPMENT"; // Equip Data
    public const string UPDATED_DATA_USER_VEHICLES = "UPDATED_DATA_USER_VEHICLES"; // Data
    public const string UPDATED_DATA_RESEARCH = "UPDATED_DATA_RESEARCH"; // Research Data
    public const string UPDATED_DATA_GUILD = "UPDATED_DATA_GUILD"; // Guild Data

    // BUILDINGS
    public const string TAPPED_BUILDING = "TAPPED_BUILDING"; // ServiceHideoutRoomData / HIId
    public const string SELECTED_BUILDING = "SELECTED_BUILDING"; // ServiceHideoutRoomData
    public const string SELECTED_CELL_ID = "SELECTED_CELL_ID"; // CellID (int or string)
    public const string SELECTED_BUILDING_ELEMENT = "SELECTED_BUILDING_ELEMENT"; // ServiceHideoutBuildingElementData or ServiceHideoutBuildingDefinition

    // MAIL
    public const string SELECTED_MAIL = "SELECTED_MAIL"; // ServiceMailRecord

    //------------------------------
    // COMBAT EVENTS
    //------------------------------
    // GENERAL EVENTS
    public const string COMBAT_PREVIEW_TURN_ORDER = "COMBAT_PREVIEW_TURN_ORDER";
    public const string COMBAT_ACTION_STARTED = "COMBAT_ACTION_STARTED"; // Data CombatData;
    public const string COMBAT_DATA_LOADED = "COMBAT_DATA_LOADED"; // Data CombatPlayData
    public const string COMBAT_CARD_PLAY_CARD_STARTED = "COMBAT_CARD_PLAY_CARD_STARTED"; // ServiceCombatCardData CardData; Bool fromDeck; int playableCost
    public const string COMBAT_CARD_PLAY_CARD_ENDED = "COMBAT_CARD_PLAY_CARD_ENDED"; // Does not have any data. Sent when a player stops trying to play a card.
    public const string COMBAT_ENTITY_TAPPED = "COMBAT_ENTITY_TAPPED"; // Data: Unit Hit
    public const string COMBAT_FIELD_SLOT_TAPPED = "COMBAT_FIELD_SLOT_TAPPED"; // Data: TacticsCombatFieldSlot Hit
    public const string COMBAT_ACTION_ACTIVATED = "COMBAT_ACTION_ACTIVATED"; // Data: Button pressed
    public const string COMBAT_TURN_END = "COMBAT_TURN_END"; // Data: Bool True if pressed, false if auto
    /// <summary>
    /// Active and inactive are sent as the same event with a different bool, not as two event
    /// names.
    /// </summary>
    public const string COMBAT_CARD_DRAGGING = "COMBAT_CARD_DRAGGING"; // Data: Bool, True sends active, False sends inactive

    //CARD STUFF
    public const string SHOW_CARD_TOOLTIP = "SHOW_CARD_TOOLTIP";
    public const string VS_POPUP_FINISHED = "VS_POPUP_FINISHED";

    //PVP
    public const string PVP_CHESTS_UPDATED = "PVP_CHESTS_UPDATED";
    public const string LEADERBOARDS_UPDATED = "LEADERBOARDS_UPDATED";

    public const string CARD_DATA_UPDATED = "CARD_DATA_UPDATED";

    public const string RESOURCES_PURCHASED = "RESOURCES_PURCHASED";

    //COST DETAIL
    public const string COST_DETAIL_ACTION_BUTTON_PRESSED = "COST_DETAIL_ACTION_BUTTON_PRESSED"; 
    public const string COST_DETAIL_FINISH_BUTTON_PRESSED = "COST_DETAIL_FINISH_BUTTON_PRESSED"; 

    //OLD vvvv
    public const string PAN_IMMEDIATE_TO_RIFT_NODE = "PAN_IMMEDIATE_TO_RIFT_NODE";
    public const string PAN_TO_RIFT_NODE = "PAN_TO_RIFT_NODE";
    public const string MAP_CAMERA_BOUND_REACHED = "MAP_CAMERA_BOUND_REACHED";

    /// <summary>
    /// The value has a double underscore after MAP, which the constant name lacks.
    /// </summary>
    public const string RIFT_MAP_UPDATE_BOUNDARY = "RIFT_MAP__UPDATE_BOUNDARY";
    public const string RIFT_MAP_UPDATE_DATA = "RIFT_MAP_UPDATE_DATA";
    public const string RIFT_MAP_UPDATE_PATHS = "RIFT_MAP_UPDATE_PATHS";
    public const string RIFT_MAP_ADD_PATH = "RIFT_MAP_ADD_PATH";

    public const string DIALOGUE_POPUP_HIDDEN = "DIALOGUE_POPUP_HIDDEN";

    /// <summary>
    /// The value reads CHAT_ROOM_INF_UPDATED, shorter than the constant name; matching must use the
    /// value.
    /// </summary>
    public const string CHAT_ROOM_INFO_UPDATED = "CHAT_ROOM_INF_UPDATED";

    public const string HANDLE_QUALITY_TEST = "HANDLE_QUALITY_TEST";
}
