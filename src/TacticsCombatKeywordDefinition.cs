/*
 * Holds a keyword's definition read from the JSON fields id, name, desc, scales_with_power and
 * icon. It formats the name, and optionally the description, as rich-text strings with the
 * keyword's value inserted.
 */
using UnityEngine;
using DorvaDex.Data;
using DorvaDex.UIHelper;

/// <summary>
/// The definition for each keyword, that serves the individual as the Resource prefab file for the keywords
/// </summary>
public class TacticsCombatKeywordDefinition : ServiceData
{
	public string KeywordID;
	public string Name;
	public string Description;
    public readonly ServiceAssetPrefabData Icon;
    public readonly bool ScalesWithPower;

	#region Constructors

	public TacticsCombatKeywordDefinition() {}

	public TacticsCombatKeywordDefinition(JSONObject json) {
		json.FieldValue("id", out KeywordID, string.Empty);
		json.FieldValue("name", out Name, string.Empty);
		json.FieldValue("desc", out Description, string.Empty);
        json.FieldValue("scales_with_power", out ScalesWithPower);
        json.FieldValue ("icon", out Icon);
	}

	#endregion

	#region Public Methods

	public override IServiceData Create(JSONObject json) {
		return new TacticsCombatKeywordDefinition(json);
	}

    /// <summary>
    /// Name and Description act as format strings, so a {0} in them receives the colored value:
    /// Name "Armor {0}" with value 3 gives "&lt;color=green&gt;Armor
    /// &lt;color=white&gt;3&lt;/color&gt;&lt;/color&gt;".
    /// </summary>
    public string GetFormattedDescription(int value, string color = "white", bool includeKeywordHints = false) {

        // Always show the keyword name
        string description = string.Format("<color=green>" + Name, "<color=" + color + ">" + value + "</color>") + "</color>";
    
        // Show the description
        if (includeKeywordHints == true) {
            // The hint goes on a new line in grey italics at 75% size.
            description += "\n" + string.Format("<color=#CCC><i><size=75%>" + Description, "<color=" + color + ">" + value + "</color>") + "</size></i></color>";
        }

        return description;
    }

    #endregion
}
