/*
 * Parses one quest from a JSON object: its identity, status, type, progress, name, end time,
 * rewards and an optional set of requirement objects. Each nested class parses one requirement
 * kind from the "req" object, and each Create override builds a new instance of its own type from
 * JSON. The integer constants name the status and type values, and GetTypeName turns a type into a
 * display name.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceQuestData : ServiceData {
	/// <summary>
	/// Status holds one of these three values; it is the only instance field that is not readonly.
	/// </summary>
	public const int QUEST_STATUS_OPEN = 0;
	public const int QUEST_STATUS_COMPLETE = 1;
	public const int QUEST_STATUS_CLAIMED = 2;

	public const int	QUEST_TYPE_BUILDINGS = 1;
	public const int	QUEST_TYPE_HERO = 2;
	public const int	QUEST_TYPE_MISC = 3;
	public const int	QUEST_TYPE_VEHICLES = 4;
	public const int	QUEST_TYPE_MISSIONS = 5;
	public const int	QUEST_TYPE_QUESTS = 6;
	public const int	QUEST_TYPE_KITCHEN = 7;
	public const int	QUEST_TYPE_OUTPOST = 8;
	public const int	QUEST_TYPE_STORE = 9;
	/// <summary>
	/// Equals the highest type, so valid types run from 1 to QUEST_TYPE_MAX inclusive.
	/// </summary>
	public const int	QUEST_TYPE_MAX = 9;

	public readonly int QuestID;
	public readonly int TutorialID;
	public int Status;
	public readonly int Order;
	public readonly int Type;
	public readonly int Progress;
	public readonly int MaxProgress;
	public readonly int XPReward;
	public readonly int EndTime;
	public readonly string Name;

	public readonly ServiceAssetPrefabData Icon;
	public readonly List<ServiceUserItemData> ItemRewards;
	public readonly ServiceQuestRequirementBuildingData		BuildingReq;
	public readonly ServiceQuestRequirementHeroData			HeroReq;
	public readonly ServiceQuestRequirementMissionData		MissionReq;
	public readonly ServiceQuestRequirementVehicleData		VehicleReq;
	public readonly ServiceQuestRequirementEquipmentData	EquipmentReq;
	public readonly ServiceQuestRequirementOutpostData		OutpostReq;

	/// <summary>
	/// Leaves every field at its default; Create on such an instance parses a new quest from JSON.
	/// </summary>
	public ServiceQuestData() { }
	public ServiceQuestData(JSONObject json) {
		json.FieldValue("id", out QuestID);
		json.FieldValue("tutorial_id", out TutorialID);
		json.FieldValue("icon_asset", out Icon);
		// A quest without an icon asset gets a fixed fallback icon path.
		if(Icon == null)
			Icon = new ServiceAssetPrefabData("UI/train_icon");

		json.FieldValue("status", out Status);
		json.FieldValue("order", out Order);
		json.FieldValue("type", out Type);
		json.FieldValue("progress", out Progress);
		json.FieldValue("max_progress", out MaxProgress);
		// A missing name becomes an empty string instead of null.
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("end_time", out EndTime);

		JSONObject rewards;
		// Rewards are optional; without them, XPReward stays 0 and ItemRewards is not touched, so
		// it stays null.
		if(json.TryGetField("rewards", out rewards)) {
			rewards.FieldValue("xp", out XPReward);
			rewards.FieldValue("item", ref ItemRewards);
		}

		JSONObject req = json.GetField("req");
		// The check goes through JSONObject's bool conversion; without a "req" object, every
		// requirement field stays null.
		if(req) {
			req.FieldValue("building", out BuildingReq);
			req.FieldValue("heroes", out HeroReq);
			req.FieldValue("mission", out MissionReq);
			req.FieldValue("vehicles", out VehicleReq);
			req.FieldValue("equipment", out EquipmentReq);
			req.FieldValue("outpost", out OutpostReq);
		}
	}

	/// <summary>
	/// The literal cases match the QUEST_TYPE constants, with QUEST_TYPE_KITCHEN shown as
	/// "Cooking"; any other value gives "&lt;Unknown&gt;".
	/// </summary>
	public static string GetTypeName(int questType) {
		switch (questType) {
			case 1: return "Buildings";
			case 2: return "Heroes";
			case 3: return "Miscellaneous";
			case 4: return "Vehicles";
			case 5: return "Missions";
			case 6: return "Quests";
			case 7: return "Cooking";
			case 8: return "Outpost";
			case 9: return "Store";
		}
		return "<Unknown>";
	}

	/// <summary>
	/// Lets a generic parser build a quest from any ServiceQuestData instance.
	/// </summary>
	public override IServiceData Create(JSONObject json) {
		return new ServiceQuestData(json);
	}

	/// <summary>
	/// Parsed from the "building" field of "req".
	/// </summary>
	public class ServiceQuestRequirementBuildingData : ServiceData {
		public readonly ServiceBuildRequirementDefinition Building;
		public readonly int Quantity;

		public ServiceQuestRequirementBuildingData() : base() { }
		public ServiceQuestRequirementBuildingData(JSONObject json) : base() {
			int id		= -1;
			int level	= -1;
			json.FieldValue("id",		out id);
			json.FieldValue("level",	out level);
			// The building id and level are combined into one ServiceBuildRequirementDefinition.
			Building	= new ServiceBuildRequirementDefinition(id, level);
			json.FieldValue("quantity", out Quantity);
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementBuildingData(json);
		}

		/// <summary>
		/// Formats the building id, the required level and the quantity into one line.
		/// </summary>
		public override string ToString() {
            return string.Format("[ServiceQuestRequirementBuildingData ID={0}, Level={1}, Quantity={2}]", 
								 Building.BuildingID,
								 Building.RequiredLevel,
                                 Quantity);
        }
	}

	/// <summary>
	/// Parsed from "heroes"; the quantity, the XP level and the mastery are read independently.
	/// </summary>
	public class ServiceQuestRequirementHeroData : ServiceData {
		public readonly int Quantity;
		public readonly int XPLevel;
		public readonly int AssignHeroMastery;

		public ServiceQuestRequirementHeroData() : base() { }
		public ServiceQuestRequirementHeroData(JSONObject json) : base() {
			json.FieldValue("quantity",			out Quantity);
			json.FieldValue("xp_level",			out XPLevel);
			json.FieldValue("assign_hero_mastery",	out AssignHeroMastery);

		}

		/// <summary>
		/// True for a mastery requirement with no XP level: mastery 2 with XPLevel 0 gives true,
		/// while mastery 2 with XPLevel 5 gives false.
		/// </summary>
		public bool IsMasteryUpgradeRequirement() {
			return AssignHeroMastery > 0 && XPLevel <= 0;
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementHeroData(json);
		}
	}

	/// <summary>
	/// Parsed from the "mission" field of "req" and holds only the mission id.
	/// </summary>
	public class ServiceQuestRequirementMissionData : ServiceData {
		public readonly int MissionID;

		public ServiceQuestRequirementMissionData() : base() { }
		public ServiceQuestRequirementMissionData(JSONObject json) : base() {
			json.FieldValue("id", out MissionID);
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementMissionData(json);
		}
	}

	public class ServiceQuestRequirementVehicleData : ServiceData {
		public readonly int Level;
		public readonly int Quantity;

		public ServiceQuestRequirementVehicleData() : base() { }
		public ServiceQuestRequirementVehicleData(JSONObject json) : base() {
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementVehicleData(json);
		}
	}

	public class ServiceQuestRequirementEquipmentData : ServiceData {
		public readonly int EquipmentID;
		public readonly int Quantity;

		public ServiceQuestRequirementEquipmentData() : base() { }
		public ServiceQuestRequirementEquipmentData(JSONObject json) : base() {
		}

		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementEquipmentData(json);
		}
	}

	/// <summary>
	/// Parsed from the "outpost" field of "req".
	/// </summary>
	public class ServiceQuestRequirementOutpostData : ServiceData {
		public readonly int OutpostLevel;

		public ServiceQuestRequirementOutpostData() : base() { }
		public ServiceQuestRequirementOutpostData(JSONObject json) : base() {
			// The outpost level comes from the "max_level_victory" field.
			json.FieldValue("max_level_victory", out OutpostLevel);
		}
		public override IServiceData Create(JSONObject json) {
			return new ServiceQuestRequirementOutpostData(json);
		}
	}
}
