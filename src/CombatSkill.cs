/*
 * Holds a skill's trigger, status checks, description and list of statuses. A skill is built from
 * JSON or copied from another skill, with optional overrides. The JSON constructor numbers the
 * statuses in list order. GetFormattedDescription fills the description template using the first
 * status's value.
 */
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class CombatSkill : DorvaDex.Data.ServiceData
{
    public int UnitID
    {
        get;
        set;
    }

    public readonly CardSkillTrigger Trigger;

    public int Index
    {
        get;
        set;
    }

    public readonly string SelfStatusCheck;

    public readonly string EnemyStatusCheck;

    public readonly string Description;

    public readonly bool IsQuiet;

    public readonly List<CombatStatus> Statuses;

    public CombatSkill() {}

    /// <summary>
    /// This copies every field. Statuses becomes a new list holding the same status objects, unless
    /// an override list is passed, which is used as it is. A null isQuiet keeps the original's
    /// value.
    /// </summary>
    public CombatSkill(CombatSkill original, List<CombatStatus> statusesOverride = null, bool? isQuiet = null)
    {

        UnitID = original.UnitID;
        Trigger = original.Trigger;
        SelfStatusCheck = original.SelfStatusCheck;
        EnemyStatusCheck = original.EnemyStatusCheck;
        Description = original.Description;
        Index = original.Index;
        IsQuiet = isQuiet.HasValue ? isQuiet.Value : original.IsQuiet;
        Statuses = statusesOverride != null ? statusesOverride : new List<CombatStatus>(original.Statuses);
    }

    public CombatSkill(JSONObject json)
    {
        Index = 0;
        json.FieldValue("desc", out Description, string.Empty);
        json.FieldValue("self_status_check", out SelfStatusCheck, null);
        json.FieldValue("enemy_status_check", out EnemyStatusCheck, null);
        json.FieldValue("is_quiet", ref IsQuiet, false);
        string triggerText;
        json.FieldValue("trigger", out triggerText, string.Empty);
        Trigger = CombatUtils.GetTriggerFromString(triggerText);
        Statuses = new List<CombatStatus>();
        JSONObjectExtension_ServiceData.FieldValue(json, "status", ref Statuses);
        // Renumbers the statuses 0, 1, 2 and so on in JSON order. This replaces any status_index
        // that each status read from its own JSON.
        int index = 0;
        Statuses.ForEach(delegate(CombatStatus status)
        {
            status.StatusIndex = index++;
        });
    }

    public override IServiceData Create(JSONObject json)
    {
        return new CombatSkill(json);
    }

    public string GetFormattedDescription(ServiceCardData cardData, int multiplier = 1)
    {
        string text = Description;
        // Formatting happens only when the skill has statuses and a non-empty template; otherwise
        // the raw description is returned.
        if (Statuses != null && Statuses.Count > 0 && !string.IsNullOrEmpty(text))
        {
            // In classic PVP, turn-action skills keep the bare description. Every other case gets
            // a green trigger-title prefix.
            if (Managers.Combat.GetCombatMode() == CombatManager.CombatMode.ClassicPVP && Trigger == CardSkillTrigger.TurnAction)
            {
            }
            else
            {
                text = string.Concat(new string[]
                {
                    "<color=green>",
                    CombatUtils.GetTriggerTitle(Trigger),
                    ": <color=white>",
                    text
                });
            }
            string text2 = string.Empty;
            // Placeholder {1} gets the card's name only when the first status names a unit;
            // otherwise it is empty.
            if (Statuses[0].UnitID > 0)
            {
                text2 = cardData.Definition.Name;
            }
            // Placeholder {0} gets the first status's X after card mods, times the multiplier, and
            // it is green when the multiplier is not 1. For example, if the mods give 3 and the
            // multiplier is 2, the text shows a green 6.
            text = string.Format(text, string.Format((multiplier != 1) ? "<color=green>{0}</color>" : "{0}", (cardData.GetValueWithCardMods(Statuses[0].X) * multiplier)), text2);
        }
        return text;
    }
}
