using UnityEngine;
using DorvaDex.Data;
using DorvaDex.UIHelper;

/// <summary>
/// Describes combat statuses, and includes information like the visual effect sheet
/// to be used for the status
/// </summary>
public class TacticsCombatStatusDefinition : ServiceData
{
    public readonly string StatusID;
    public readonly ServiceAssetPrefabData Icon;
    public readonly ServiceAssetPrefabData EffectAssetPath;

	#region Constructors

	public TacticsCombatStatusDefinition() {}

	/// <summary>
	/// A missing id gives an empty StatusID; the icon and effect asset are read without defaults.
	/// </summary>
	public TacticsCombatStatusDefinition(JSONObject json) {
        json.FieldValue ("id", out StatusID, string.Empty);
        json.FieldValue ("icon", out Icon);
        json.FieldValue ("effect_asset", out EffectAssetPath);
	}

	#endregion

	#region Public Methods

	public override IServiceData Create(JSONObject json) {
		return new TacticsCombatStatusDefinition(json);
	}
    
	#endregion
}
