/// <summary>
/// Holds the string keys that other code passes to Localization; FormatUtils.TimeDigital, for
/// example, passes FMT_TIME_DIGITAL or FMT_TIME_DIGITAL_DAYS with days, hours, minutes and seconds.
/// Each value equals its field name except two: OK holds "OKAY", and RECRUITMENT_STATUS_PREFIX
/// holds "RECRUITMENT_STATUS_". GUILD_FEED_ and RECRUITMENT_STATUS_PREFIX are the only values
/// ending in an underscore. The fields are static readonly rather than const, so callers in other
/// assemblies read the values at run time instead of compiling in copies.
/// </summary>
public static class LocalizationKeys
{
	public static readonly string POWER_UP = "POWER_UP";
	public static readonly string UNLOCK = "UNLOCK";
	public static readonly string FINISH = "FINISH";
	public static readonly string FREE = "FREE";
	public static readonly string COMPLETED = "COMPLETED";
	public static readonly string CHEST_ARENA_TITLE = "CHEST_ARENA_TITLE";
	public static readonly string CHEST_MISSION_TITLE = "CHEST_MISSION_TITLE";
	public static readonly string TASK_UPGRADING_TITLE = "TASK_UPGRADING_TITLE";
	public static readonly string TASK_CONSTRUCTION_TITLE = "TASK_CONSTRUCTION_TITLE";
	public static readonly string TASK_TRAINING_TITLE = "TASK_TRAINING_TITLE";
	public static readonly string MISSING_REQUIREMENTS = "MISSING_REQUIREMENTS";

	public static readonly string DECK_SIZE = "DECK_SIZE";
	public static readonly string OK = "OKAY";
	public static readonly string ERROR_DECK_NOT_FULL = "ERROR_DECK_NOT_FULL";
	public static readonly string ERROR_DECK_NOT_USING_POTENTIAL_CARDS = "ERROR_DECK_NOT_USING_POTENTIAL_CARDS";

	public static readonly string FMT_BUILDING_REQUIREMENT = "FMT_BUILDING_REQUIREMENT";    

	public static readonly string FMT_BUILDING_RESULTS_BUILDABLES =   "FMT_BUILDING_RESULTS_BUILDABLES";         
	public static readonly string FMT_BUILDING_RESULTS_CAPACITY =   "FMT_BUILDING_RESULTS_CAPACITY";         
	public static readonly string FMT_BUILDING_RESULTS_ITEM_GEN =   "FMT_BUILDING_RESULTS_ITEM_GEN";         
	public static readonly string FMT_BUILDING_RESULTS_MAX_LEVEL =   "FMT_BUILDING_RESULTS_MAX_LEVEL";         
	public static readonly string FMT_BUILDING_RESULTS_MAX_MASTERY =   "FMT_BUILDING_RESULTS_MAX_MASTERY";         
	public static readonly string FMT_BUILDING_RESULTS_CHAMPION_HEALTH =   "FMT_BUILDING_RESULTS_CHAMPION_HEALTH";         
	public static readonly string FMT_BUILDING_RESULTS_CHAMPION_POWER =   "FMT_BUILDING_RESULTS_CHAMPION_POWER";
	public static readonly string FMT_BUILDING_RESULTS_POWER_BOOST =   "FMT_BUILDING_RESULTS_POWER_BOOST";

	public static readonly string FMT_TIME_DIGITAL_DAYS = "FMT_TIME_DIGITAL_DAYS";
	public static readonly string FMT_TIME_DIGITAL = "FMT_TIME_DIGITAL";
	public static readonly string FMT_val_OF_cap = "FMT_val_OF_cap";
	public static readonly string FMT_LEVEL_VAL = "FMT_LEVEL_VAL";
	public static readonly string FMT_REFILL_IN = "FMT_REFILL_IN";
	public static readonly string FMT_SPEND_val_GEMS = "FMT_SPEND_val_GEMS";
	public static readonly string FMT_UNLOCKS_AT_LEVEL_val = "FMT_UNLOCKS_AT_LEVEL_val";
	public static readonly string FMT_val_NEEDED = "FMT_val_NEEDED";
	public static readonly string FMT_CONFIRM_LEAVE_GUILD = "FMT_CONFIRM_LEAVE_GUILD";
	public static readonly string FMT_time_AGO = "FMT_time_AGO";
	public static readonly string FMT_SQUAD_STRENGTH = "FMT_SQUAD_STRENGTH";
	public static readonly string FMT_FINISH_task = "FMT_FINISH_task";

	public static readonly string FMT_UPGRADE_COMPARE = "FMT_UPGRADE_COMPARE";

	public static readonly string FMT_TOTAL_val = "FMT_TOTAL_val";

	public static readonly string DURATION = "DURATION";
	public static readonly string USER_BASE = "USER_BASE";
	public static readonly string LAUNCH = "LAUNCH";
	public static readonly string UPGRADE = "UPGRADE";
	public static readonly string BUILD = "BUILD";
	public static readonly string EMPTY = "EMPTY";
	public static readonly string INFO = "INFO";
	public static readonly string LOCKED = "LOCKED";
	public static readonly string CLAIM = "CLAIM";
	public static readonly string VIEW_BATTLE = "VIEW_BATTLE";

	public static readonly string FMT_VEHICLE_MAX_LEVEL = "FMT_VEHICLE_MAX_LEVEL";

	public static readonly string GUILD_FEED_ = "GUILD_FEED_";
	public static readonly string KICK = "KICK";
	public static readonly string DEMOTE = "DEMOTE";
	public static readonly string PROMOTE = "PROMOTE";
	public static readonly string MAKE_LEADER = "MAKE_LEADER";
	public static readonly string LOADING = "LOADING";

	public static readonly string RECRUITMENT_STATUS_PREFIX = "RECRUITMENT_STATUS_";
	public static readonly string NO_RESULTS = "NO_RESULTS";

	public static readonly string SQUAD = "SQUAD";
	public static readonly string SQUAD_STRENGTH = "SQUAD_STRENGTH";

	public static readonly string GUILD = "GUILD";
	public static readonly string GLOBAL = "GLOBAL";

	public static readonly string ONLINE = "ONLINE";

	public static readonly string CONFIRM_PROMOTE_TO_LEADER = "CONFIRM_PROMOTE_TO_LEADER";
}
