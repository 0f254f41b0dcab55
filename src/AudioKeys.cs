/*
 * A static table of sound clip keys. Each field maps a game event to the clip name that callers
 * pass to the audio manager, as the button hookup does with UI_GENERAL. The fields are static and
 * not readonly, so any code can read them without an instance, and any code could also reassign
 * them.
 */
using UnityEngine;

public class AudioKeys : MonoBehaviour
{
	//Music
	public static string MUSIC_INTRO = "livetowin2";
	public static string MUSIC_MAIN = "voxel_overworld_v2";
	public static string MUSIC_BATTLE = "voxel_battle_v3";
	public static string MUSIC_KRANG_CUTSCENE = "music_cutscene_krang";
	public static string MUSIC_VEHICLE = "music_vehicle";
	public static string MUSIC_MISSION_MAP = "voxel_overworld_mission";
	public static string MUSIC_COMBAT_VICTORY = "voxel_victory_v1";
	public static string MUSIC_COMBAT_DEFEAT = "voxel_defeat";

	//sfx
	public static string CLAIM_GENERATOR = "resource_collect";
	public static string TRAIN_HERO = "trainHero";
	public static string BUILD_OR_UPGRADE_START = "construction_start";
	public static string ROOM_CONSTRUCTION_FINISH = "constructionFinish";
	/// <summary>
	/// The keys mix snake_case and camelCase, so a lookup depends on the exact string written here
	/// and not on any naming pattern.
	/// </summary>
	public static string UI_ON = "ui_on";
	public static string UI_EMPTY = "ui_off";
	public static string UI_GENERAL = "ui_general";
	public static string HIDEOUT_DOORS_OPEN = "scrape";
	public static string LEVEL_UP = "levelUp";
	public static string COMBAT_HAND_SLIDE = "cardHandSlideIn";
	public static string COMBAT_SUMMON = "summon";
	public static string COMBAT_CARD_PLAYED = "cardPlay";
	public static string COMBAT_DEFEAT = "voxel_loss";
	public static string COMBAT_TIMED_OUT = "combatTimedOut";
	public static string COMBAT_TEAM_UP = "teamUp";
	public static string COMBAT_XP_TICKER = "xpCounter";
	/// <summary>
	/// Named as a prefix and not as a whole clip key.
	/// </summary>
	public static string COMBAT_HITS_PREFIX = "hits_";
	/// <summary>
	/// Card.GetRarityOpenSFX picks one of these five reveal sounds from a card's rarity and falls
	/// back to the common one.
	/// </summary>
	public static string RARITY_REVEAL_COMMON = "CardDrop1";
	public static string RARITY_REVEAL_RARE = "CardDrop2";
	public static string RARITY_REVEAL_EPIC = "CardDrop3";
	public static string RARITY_REVEAL_LEGENDARY = "CardDrop4";
    public static string RARITY_REVEAL_MYTHIC = "CardDrop5";
    public static string QUEST_COMPLETE = "quest_complete";
	public static string QUEST_COLLECT = "quest_collect";
	public static string RUSHED_TIMER_COMPLETE = "rushed_timer_complete";
	public static string ATTACK_UP = "attack_up";
	public static string FIREBALL_TRHOWN = "fire_ball";
	public static string FORTRESS_DOWN = "fortress_down";
	public static string PLACE_MOVE = "place_move";
	public static string PLACE_RETURN = "place_return";
	public static string XP_LEVEL_UP = "level_up_xp_hero";
	public static string REWARD_GENERAL = "reward_gen";
}
