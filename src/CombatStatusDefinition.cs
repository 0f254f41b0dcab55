/*
 * A status type read from JSON: its name, icon, duration, attribute, removal trigger and effect
 * asset. It can also carry a skill it grants and a targeting modifier. CombatActionEffect uses
 * Duration to decide how long an applied status stays active.
 */
using DorvaDex;
using DorvaDex.Data;

public class CombatStatusDefinition : ServiceData
{
    public readonly string StatusID;

    public readonly string Name;

    public readonly ServiceAssetPrefabData Icon;

    public readonly bool IsNegated;

    public readonly bool OverridesSmallerValues;

    public readonly int Duration;

    public readonly CombatAttribute Attribute;

    public readonly CombatSkill Skill;

    public readonly CombatTargeting TargetMod;

    public readonly CardSkillTrigger RemovalTrigger;

    public readonly ServiceAssetPrefabData EffectAssetPath;

    public CombatStatusDefinition() {}

    public CombatStatusDefinition(JSONObject json)
    {
        json.FieldValue("id", out StatusID, string.Empty);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("is_negated", ref IsNegated, false);
        json.FieldValue("override_smaller", ref OverridesSmallerValues, false);
        // A missing duration becomes 0. With CombatActionEffect's check, that keeps the status
        // active only on the turn it was applied.
        json.FieldValue("duration", out Duration, 0);

        JSONObjectExtension_ServiceData.FieldValue(json, "icon", out Icon);

        json.FieldValueEnum("attribute", ref Attribute, CombatAttribute.None);

        string triggerName = null;
        json.FieldValue("removal_trigger", out triggerName, string.Empty);
        RemovalTrigger = CombatUtils.GetTriggerFromString(triggerName);

        // The skill and targetMod fields are read only when present, so otherwise they stay null.
        if (json.HasField("skill"))
        {
            JSONObjectExtension_ServiceData.FieldValue(json, "skill", out Skill);
        }
        if (json.HasField("targetMod"))
        {
            JSONObjectExtension_ServiceData.FieldValue(json, "targetMod", out TargetMod);
        }
        JSONObjectExtension_ServiceData.FieldValue(json, "effect_asset", out EffectAssetPath);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new CombatStatusDefinition(json);
    }
}
