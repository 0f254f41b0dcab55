/*
 * Holds one unit card's definition, built from a service JSON object with a default for each
 * field. Create lets the ServiceData loading path make cards from JSON, and GetRarityOpenSFX maps
 * a rarity number to its reveal sound key.
 */
using DorvaDex.Data;
using System.Collections.Generic;
public class Card : ServiceData
{
	public enum CardRange
	{
		Melee = 0,
		Ranged = 1
	}
	public readonly ServiceAssetPrefabData ArtAsset;
	public readonly string Name;
	public readonly string Desc;
	public readonly string World;
	public readonly int UnitID;
	public readonly int Health;
	public readonly int Attack;
	public readonly int CardSet;
	public readonly int Rarity;
	public readonly int Speed;
	public readonly bool IsVisible;
	public readonly CardRange Range;
	public readonly int Movement;
	public readonly int ManaCost;
	/// <summary>
	/// AffinityIDs, Keywords and Skills start as empty lists, so the default constructor leaves
	/// them non-null.
	/// </summary>
	public readonly List<string> AffinityIDs = new List<string>();

	public List<TacticsCombatKeyword> Keywords = new List<TacticsCombatKeyword>();

	public List<CombatSkill> Skills = new List<CombatSkill>();

	public Card()
	{
		Name = string.Empty;
		IsVisible = true;
	}

	public Card(JSONObject json)
	{
		json.FieldValue("id", out UnitID, 0);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("desc", out Desc, string.Empty);
		json.FieldValue("world_type", out World, string.Empty);
		json.FieldValue("health", out Health, 0);
		json.FieldValue("attack", out Attack, 0);
		json.FieldValue("set", out CardSet, 0);
		json.FieldValue("rarity", out Rarity, 0);
		json.FieldValue("speed", out Speed, 0);
		// A missing movement defaults to 2 and a missing mana_cost to 5, while the other numbers
		// default to 0; visible defaults to true.
		json.FieldValue("movement", out Movement, 2);
		json.FieldValueEnum("range", ref Range, CardRange.Melee);
		json.FieldValue("mana_cost", out ManaCost, 5);
		json.FieldValue("visible", ref IsVisible, true);
		json.FieldValue("prefab", out ArtAsset);
		// Each child of keywords becomes one keyword whose ID is the child's key and whose value
		// is its integer, so a child keyed armor holding 3 gives KeywordID armor and Value 3.
		if (json.HasField("keywords"))
		{
			JSONObject field = json.GetField("keywords");
			for (int i = 0; i < field.numChildren; i++)
			{
				TacticsCombatKeyword item = new TacticsCombatKeyword();
				JSONObject jSONObject = field[i];
				item.KeywordID = jSONObject.Key;
				item.Value = jSONObject.IntValue;
				Keywords.Add(item);
			}
		}
		json.FieldValue("skill", ref Skills);
		// Skills are numbered from 1 in list order and tagged with this card's UnitID, so three
		// skills get Index 1, 2 and 3.
		int num = 1;
		foreach (CombatSkill skill in Skills)
		{
			skill.Index = num++;
			skill.UnitID = UnitID;
		}
		JSONObject value = null;
		// Affinity IDs sit one level down, in the affinity field of an affinities object; without
		// that object the list stays empty.
		if (json.TryGetField("affinities", out value))
		{
			value.FieldValue("affinity", ref AffinityIDs);
		}
	}

	public static string GetRarityOpenSFX(int rarity)
	{
		// Any value that matches none of the four cases, including an out-of-range integer, gets
		// the common reveal sound.
		switch ((CardsManager.Rarity)rarity)
		{
			default:
				return AudioKeys.RARITY_REVEAL_COMMON;
			case CardsManager.Rarity.Rare:
				return AudioKeys.RARITY_REVEAL_RARE;
			case CardsManager.Rarity.Epic:
				return AudioKeys.RARITY_REVEAL_EPIC;
			case CardsManager.Rarity.Legendary:
				return AudioKeys.RARITY_REVEAL_LEGENDARY;
            case CardsManager.Rarity.Mythic:
                return AudioKeys.RARITY_REVEAL_MYTHIC;
        }
    }

    public override IServiceData Create(JSONObject json)
	{
		return new Card(json);
	}
}
