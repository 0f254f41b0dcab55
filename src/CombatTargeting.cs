/*
 * Describes whom an effect aims at, as a team, a lane and a row, plus an effect range. A targeting
 * is read from JSON or XML, built directly, or taken from shared presets. StandardAttack is enemy,
 * own lane, frontmost row; StandardTrample is ally, own lane, the row behind.
 */
using System;
using System.Xml;
using DorvaDex;
using DorvaDex.Data;

public class CombatTargeting : DorvaDex.Data.ServiceData
{
    public readonly CombatTargetTeam Team;

    public readonly CombatTargetLane Lane;

    public readonly CombatTargetRow Row;

    public readonly float EffectRange;

    /// <summary>
    /// These preset instances are shared by every user, for example CombatStatus.CreateAttack and
    /// CombatAI.
    /// </summary>
    public static CombatTargeting AllyCommander = new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.commander, CombatTargetRow.commander);

    public static CombatTargeting EnemyCommander = new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.commander, CombatTargetRow.commander);

    public static CombatTargeting StandardAttack = new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.self, CombatTargetRow.frontmost);

    public static CombatTargeting StandardTrample = new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.self, CombatTargetRow.behind);

    public static CombatTargeting AllEnemies = new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.all, CombatTargetRow.all);

    public CombatTargeting() {}

    public CombatTargeting(JSONObject json)
    {
        string targetText;
        // Each JSON field is optional, and a missing one leaves its enum at the default value.
        // Present text must exactly match an enum member name, or Enum.Parse throws.
        if (json.HasField("target"))
        {
            json.FieldValue("target", out targetText, string.Empty);
            Team = (CombatTargetTeam)Enum.Parse(typeof(CombatTargetTeam), targetText);
        }
        if (json.HasField("target_lane"))
        {
            json.FieldValue("target_lane", out targetText, string.Empty);
            Lane = (CombatTargetLane)Enum.Parse(typeof(CombatTargetLane), targetText);
        }
        if (json.HasField("target_row"))
        {
            json.FieldValue("target_row", out targetText, string.Empty);
            Row = (CombatTargetRow)Enum.Parse(typeof(CombatTargetRow), targetText);
        }
        // A missing effect_range gives 0.
        json.FieldValue("effect_range", out EffectRange, 0f);
    }

    /// <summary>
    /// The XML form defaults to ally, self lane and self row, and it never sets EffectRange, so
    /// that stays 0.
    /// </summary>
    public CombatTargeting(XmlNode node)
    {
        Team = XMLExtensions.OwnAttributeToEnum(node, "target", CombatTargetTeam.ally);
        Lane = XMLExtensions.OwnAttributeToEnum(node, "target_lane", CombatTargetLane.self);
        Row = XMLExtensions.OwnAttributeToEnum(node, "target_row", CombatTargetRow.self);
    }

    public CombatTargeting(CombatTargetTeam team, CombatTargetLane lane, CombatTargetRow row)
    {
        Team = team;
        Lane = lane;
        Row = row;
    }

    /// <summary>
    /// This range-based form leaves Lane and Row at their enum defaults.
    /// </summary>
    public CombatTargeting(CombatTargetTeam team, float effectRange)
    {
        Team = team;
        EffectRange = effectRange;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new CombatTargeting(json);
    }
}
