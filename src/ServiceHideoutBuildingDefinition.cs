/*
 * Defines a hideout building type loaded from JSON: identity and text, display assets, hero
 * assignment settings, the popup class to open, and a table of upgrade levels keyed by level ID.
 * The popup class is looked up by a server key through a map built lazily, on first lookup, by
 * scanning every loaded assembly for classes carrying BuildingPopupAttribute. MaxLevel and
 * IsGenerator are derived from the level table during construction, and GetLevel gives callers one
 * level's data or null.
 */
using DorvaDex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingPopupAttribute : Attribute
{
	public readonly string ServerKey;

	/// <summary>
	/// Builds the map on first call; an unknown or null key lands in the catch and yields null
	/// instead of throwing.
	/// </summary>
	public static Type GetPopupType(string key)
	{
		if (map == null)
		{
			InitializePopupMap();
		}

		try
		{
			return map[key];
		}
		catch
		{
			return null;
		}
	}

	static Dictionary<string, Type> map = null;

	static void InitializePopupMap()
	{
		var assemblys = AppDomain.CurrentDomain.GetAssemblies();
		// A class registers under its attribute's ServerKey, or under its own type name when that
		// key is null.
		var nameTypePaire = assemblys.SelectMany(assembly => assembly.GetTypes()).Where(a => a.IsClass).Select(a => new { type = a, attribute = a.GetCustomAttribute<BuildingPopupAttribute>(true) })
		            .Where(a => a.attribute != null).Select(a => new KeyValuePair<string, Type>(a.attribute.ServerKey ?? a.type.Name, a.type));

		map = new System.Collections.Generic.Dictionary<string, Type>();
		foreach (var item in nameTypePaire)
		{
			// Keys must be unique, since Dictionary.Add throws on a repeated key.
			map.Add(item.Key, item.Value);
		}
		
	}
}

public static class TypeExtensions
{
	public static T GetCustomAttribute<T>(this Type t, bool inherit) where T : Attribute
	{
		// Returns the single matching attribute, or null when there is none, and throws when more
		// than one is found.
		object[] customAttributes = t.GetCustomAttributes(typeof(T), inherit);
		if (customAttributes.Length > 1)
		{
			throw new Exception(string.Format("Expected only one attribute of Type {0}", typeof(T)));
		}
		return customAttributes.Length > 0 ? (T)customAttributes[0] : default(T);
	}
}

public class ServiceHideoutBuildingDefinition : ServiceData
{

	//=========================================================================
	// Public Variables
	//=========================================================================

	public const int EMPTY_LOT_ID = 0;
	public const int LOCKED_LOT_ID = -1;
	public enum BuildingTypeID { EMPTY = EMPTY_LOT_ID }

	public const int MASTERY_BUILDING_ID = 201;
	public const int VEHICLE_YARD_BUILDING_ID = 301;
	public const int CHARGE_BAY_BUILDING_ID = 302;
	public const int RESEARCH_LAB_BUILDING_ID = 401;

	public readonly int ID;
	public readonly BuildingSizeCategory Category;
	public readonly bool IsUnique;
	public readonly bool Hidden;
	public readonly string Name;
	public readonly string Desc;
	public readonly string ShortDesc;
	public readonly string PopupButtonName;
	public readonly ServiceAssetPrefabData PrefabData;
	public readonly ServiceAssetPrefabData PopupButtonSprite;
	public readonly ServiceAssetPrefabData ProductionIcon;
	public readonly HideoutSpaceType eType;
	public readonly int MaxLevel;
	public readonly int AssignableHeroes;
	public readonly long AssignmentTime;
	public readonly string AssignmentName;
	public readonly Type PopupType;

	public readonly bool IsGenerator;  

	public readonly bool IsArena; 

	public readonly bool IsChampionThrone;

	public readonly bool IsRift;

	private readonly Dictionary<int, ServiceBuildingUpgradeDefinition> Levels;

	#region ServiceData Lifecycle

	public ServiceHideoutBuildingDefinition() { }

	public ServiceHideoutBuildingDefinition(JSONObject json)
	{
		json.FieldValue("id", out ID, 0);
		Category = (BuildingSizeCategory)json.ToJSONInt("slot_type", 0);
		json.FieldValue("unique", ref IsUnique, false);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("desc", out Desc, string.Empty);
		json.FieldValue("desc_short", out ShortDesc, string.Empty);
		json.FieldValue("assign_hero", out AssignableHeroes, 0);
		float time = 0f;
		json.FieldValue("assignment_time", out time, 0f);
		// The value is scaled by 60 and rounded to a whole number, e.g. 2.5 becomes 150.
		AssignmentTime = Mathf.RoundToInt(time * 60f);
		json.FieldValue("popup_text", out PopupButtonName, string.Empty);
		json.FieldValue("popup_type", BuildingPopupAttribute.GetPopupType, ref PopupType);
		json.FieldValue("hidden", ref Hidden, false);
		json.FieldValue<ServiceAssetPrefabData>("prefab", ref PrefabData, new ServiceAssetPrefabData());
		json.FieldValue<ServiceAssetPrefabData>("production_icon", ref ProductionIcon, new ServiceAssetPrefabData());
		json.FieldValue<ServiceAssetPrefabData>("popup_button", ref PopupButtonSprite, new ServiceAssetPrefabData());
		// Level entries are keyed by their cost set's LevelID.
		json.FieldValue<int, ServiceBuildingUpgradeDefinition>("level", ref this.Levels, value => value.CostSet.LevelID);
		// MaxLevel ends as the highest LevelID in the table; IsGenerator turns true once any level
		// has item generation data.
		foreach (var level in Levels)
		{
			MaxLevel = Math.Max(level.Value.CostSet.LevelID, MaxLevel);
			IsGenerator = level.Value.ItemGen != null || IsGenerator;
		}

		// These three flags come from an exact, case-sensitive match on the building name.
		if(Name.Equals("Arena"))
		{
			IsArena = true;
		}

		if(Name.Equals("Champion Throne"))
		{
			IsChampionThrone = true;
		}
		
		if(Name.Equals("The Rift"))
		{
			IsRift = true;
		}
	}

	/// <summary>
	/// Callers must handle null: it comes back for the empty-lot ID and for any level not in the
	/// table.
	/// </summary>
	public ServiceBuildingUpgradeDefinition GetLevel(int level)
	{
		// Represents an empty element
		if (ID == EMPTY_LOT_ID)
		{
			return null;
		}
		
		// An unknown level, such as the one past the maximum, gives null.
		ServiceBuildingUpgradeDefinition upgrade;
		return Levels.TryGetValue(level, out upgrade) ? upgrade : null;
	}

	#endregion

	#region ServiceData Factory

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHideoutBuildingDefinition(json);
	}

	#endregion

	public bool PopupEnabled
	{
		get
		{
			// Always true for every building; nothing in the definition changes it.
			return true;
		}
	}

}
