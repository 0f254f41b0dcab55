/*
 * Turns combat actions into per-target effects and supplies the targeting, trigger-name, affinity
 * and animation helpers the battle flow uses. Actions come from CreateAttack, CreateTrample,
 * GetActionsFor or GetTriggeredStatuses. GetCombatActionTargetEffects then dispatches on the
 * action's kind to a builder, which resolves targets through FindTargetsFor and computes each
 * effect's X. ApplyActionEffect hands each effect to its target and collects whatever actions that
 * triggers into the caller's list. Attack damage is reduced by the target's tracked Protect,
 * Enfeeble and Health statuses, while skill values scale with card mods and with same-team
 * neighbours that share an affinity. JumpTo, FallTo and PlayEffect schedule iTween moves, sounds
 * and coroutines for the card visuals.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Services;
using UnityEngine.Serialization;

public static class CombatUtils
{
    /// <summary>
    /// Length in seconds of the return move at the end of JumpTo; the shadow's final dip and
    /// recovery (0.05 + 0.05) are timed to fit inside it.
    /// </summary>
    public const float JumpBackTime = 0.1f;

    public static List<CombatActionEffect> GetCombatActionTargetEffects(CombatAction action)
    {
        // Only attacks, skills and tramples produce effects; Death, Play and Alt actions fall
        // through to a null result, so callers must handle null as well as an empty list.
        switch (action.Kind)
        {
            case (CombatActionType.Attack):
                return GetCombatActionTargetEffectsForAttack(action);
            case (CombatActionType.Skill):
                return GetCombatActionTargetEffectsForSkill(action);
            case (CombatActionType.Trample):
                return GetCombatActionTargetEffectsForTrample(action);
            case CombatActionType.Death:
                break;
            case CombatActionType.Play:
                break;
            case CombatActionType.Alt:
                break;
        }

        return null;
    }

    /// <summary>
    /// Each tracked effect on the entity that is still active this turn, and whose status
    /// definition carries a skill with the requested trigger, becomes one Skill action. That
    /// action's statuses reuse the tracked effect's X and ignore affinity. The result is an empty
    /// list when nothing matches.
    /// </summary>
    public static List<CombatAction> GetTriggeredStatuses(IFieldEntity entity, CardSkillTrigger trigger)
    {
        List<CombatAction> actions=new List<CombatAction>();
        
        entity.Tracker.ForEach((actionEffect =>
        {
            // Expired effects are skipped before the definition is inspected, so a lapsed status
            // never fires its skill.
            if (!actionEffect.IsStillActive(entity.Tracker.Turn)) return;

            if(actionEffect.StatusDefinition.Skill==null) return;
            
            if(actionEffect.StatusDefinition.Skill.Trigger!=trigger) return;

            List<CombatStatus> statuses=new List<CombatStatus>();
            
            foreach (var status in actionEffect.StatusDefinition.Skill.Statuses)
            {
                // The strength comes from the tracked instance's X, not from the skill definition.
                // Setting IgnoreAffinity keeps GetCombatActionTargetEffectsForSkill from
                // multiplying it again by neighbour affinities.
                statuses.Add(new CombatStatus(status.StatusID,actionEffect.X,status.Targeting)
                {
                    UnitID = entity.CardData.CombatUID,
                    IgnoreAffinity = true,
                });
            }
            
            CombatSkill skill = new CombatSkill(actionEffect.StatusDefinition.Skill, statuses, true)
            {
                UnitID = entity.CardData.CombatUID,
                Index=-1,
            };

            actions.Add(new CombatAction {ActingEntity = entity, ActorData = entity.CardData, Skill = skill, Kind = CombatActionType.Skill});
            
        }));
        
        return actions;
    }

    /// <summary>
    /// Each status of the skill is resolved on its own. Its targets come from the acting slot, and
    /// its value is the status X, optionally passed through card mods, then multiplied by the
    /// affinity count and by the definition's sign. A status with no definition or no targets
    /// contributes nothing. If the actor is not a CombatFieldSlot, FindTargetsFor returns no
    /// targets, so every status is skipped.
    /// </summary>
    static List<CombatActionEffect> GetCombatActionTargetEffectsForSkill(CombatAction action)
    {
        CombatStatusDefinition definition = null;
        List<CombatActionEffect> actionEffects = new List<CombatActionEffect>();
        foreach (CombatStatus status in action.Skill.Statuses)
        {
            var targets = FindTargetsFor(action.ActingEntity as CombatFieldSlot, status.Targeting);
            
            definition = Managers.Card.GetCombatStatusDefinition(status.StatusID);

            if (definition == null || AssetUtils.IsNullOrEmpty(targets))
            {
                continue;
            }
            
            // For example, with two matching neighbour affinities the multiplier is 3. A status
            // with X 3 that card mods raise to 4 then yields 12, or -12 if the definition is
            // negated. Panels have no neighbours, so their count is 0 and the multiplier is 1.
            int affinityMultiplier = status.IgnoreAffinity ? 1 : 1 + GetMatchingCombatAffinityCountFor(action.ActingEntity);
            int value = (status.IgnorePower ? status.X : action.ActorData.GetValueWithCardMods(status.X)) * affinityMultiplier * (definition.IsNegated ? -1 : 1);
            foreach (var target in targets)
            {
                int finalX = value;
                
                var def = Managers.Card.GetCombatStatusDefinition(status.StatusID);
                // Positive healing on a slot is capped at the missing health. With value 12, max
                // health 10 and health 7, finalX is 3. A target already at full health gets 0 and
                // is dropped, so no empty heal effect is emitted. Non-slot targets such as a
                // commander panel receive the full value.
                if (def.Attribute == CombatAttribute.Health && !def.IsNegated && status.X > 0)
                {
                    var slot = target as CombatFieldSlot;
                    if (slot != null)
                    {
                        finalX = Mathf.Min(value, slot.GetMaxHealth() - slot.GetHealth());
                        if (finalX <= 0) continue;
                    }
                }
                
                var actionEffect = new CombatActionEffect
                {
                    Actor = target,
                    Target = target,
                    X = finalX,
                    StatusDefinition = definition,
                    StatusIndex = status.StatusIndex
                };
                actionEffects.Add(actionEffect);
            }
        }

        return actionEffects;
    }

    /// <summary>
    /// Builds one damage effect per target from the actor's attack value: card-modded base X plus
    /// the tracker's Attack modifiers, with the sign of the attack definition. After that, any
    /// vicarious attacks granted by the attacker's statuses are appended.
    /// </summary>
    static List<CombatActionEffect> GetCombatActionTargetEffectsForAttack(CombatAction action)
    {
        CombatStatus status = CombatStatus.CreateAttack(action.ActingEntity);
        var definition = Managers.Card.GetCombatStatusDefinition(status.StatusID);
        var actorAsSlot = action.ActingEntity as CombatFieldSlot;
        List<CombatActionEffect> actionEffects = new List<CombatActionEffect>();
        
        int value = (action.ActorData.GetValueWithCardMods(status.X) +
                     action.ActingEntity.Tracker.GetModifierValues(CombatAttribute.Attack)) * (definition.IsNegated ? -1 : 1);

        // Targets chosen ahead of time, for example a manual pick passed through CreateAttack,
        // take precedence over the status's own targeting.
        var targets = action.Targets ?? FindTargetsFor(actorAsSlot, status.Targeting);

        bool usingDefaultTargeting = false;
        
        // With nothing in range the attack falls back to the enemy commander. The
        // usingDefaultTargeting flag stays set, so replacementTarget is never assigned and no
        // vicarious attacks are added for that swing.
        if (AssetUtils.IsNullOrEmpty(targets))
        {
            usingDefaultTargeting = true;
            //Enemy commander is always targeted by default attack - does not prevent post attack actions
            targets = FindTargetsFor(actorAsSlot, CombatTargeting.EnemyCommander);
        }

        IFieldEntity replacementTarget = null;
        foreach (var target in targets)
        {
            if (target == null)
            {
                continue;
            }
            
            // replacementTarget only records that at least one non-null, normally chosen target
            // exists; its value serves as the gate for the vicarious pass below.
            if (!usingDefaultTargeting && replacementTarget == null)
            {
                replacementTarget = target;
            }

            int pr = 0;
            int en = 0;

            // Defence is read from the target's still-active statuses in tracker order: Protect
            // and Enfeeble X are summed. A negative Health entry, meaning damage already recorded,
            // resets Enfeeble to 0 and consumes Protect down to no less than 0. So only Protect
            // listed before a hit can be worn down by it; Protect listed after it counts in full.
            target.Tracker.ForEach((statusInstance =>
            {
                if (statusInstance.IsStillActive(target.Tracker.Turn))
                {
                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Protect)
                    {
                        pr += statusInstance.X;
                    }

                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Enfeeble)
                    {
                        en += statusInstance.X; //enfeeble stacks linearly
                    }

                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Health && statusInstance.X < 0)
                    {
                        en = 0;
                        pr = Mathf.Max(0, pr + statusInstance.X);
                    }
                }
            }));

            // The effect is clamped so it can never heal. With value -5, Protect 2 and Enfeeble -1
            // the result is -4. With Protect 7 the sum is 2, which clamps to 0.
            int effectValue = Mathf.Min(value + pr + en, 0);
            
            var actionEffect = new CombatActionEffect
            {
                Actor = action.ActingEntity,
                Target = target,
                X = effectValue,
                StatusDefinition = definition,
                StatusIndex = status.StatusIndex
            };
            actionEffects.Add(actionEffect);
        }

        List<string> statusesApplied = new List<string>();
        if (replacementTarget != null)
        {
            //APPLY VICARIOUS ATTACK
            action.ActingEntity.Tracker.ForEach((actionEffect) =>
            {
                // Each distinct vicarious status ID is expanded once, even when the attacker
                // carries several active instances of it. Expired instances are ignored.
                if (actionEffect.StatusDefinition.TargetMod != null &&
                    actionEffect.IsStillActive(action.ActingEntity.Tracker.Turn) &&
                    !statusesApplied.Contains(actionEffect.StatusDefinition.StatusID))
                {
                    statusesApplied.Add(actionEffect.StatusDefinition.StatusID); //Only do each unique vicarious status once
                    actionEffects.AddRange(GetCombatActionTargetEffectsForVicariousAttack(action, actionEffect.StatusDefinition));
                }
            });
        }

        return actionEffects;
    }

    /// <summary>
    /// Repeats the attack damage calculation, but against the targets named by the triggering
    /// status's TargetMod instead of the attack's normal targeting. It has no fallback: an empty
    /// target set yields no effects.
    /// </summary>
    static List<CombatActionEffect> GetCombatActionTargetEffectsForVicariousAttack(CombatAction action, CombatStatusDefinition triggeringStatusDef)
    {
        CombatStatus status = CombatStatus.CreateAttack(action.ActingEntity);
        var definition = Managers.Card.GetCombatStatusDefinition(status.StatusID);
        var actorAsSlot = action.ActingEntity as CombatFieldSlot;
        
        int value = (action.ActorData.GetValueWithCardMods(status.X) +
                     action.ActingEntity.Tracker.GetModifierValues(CombatAttribute.Attack)) * (definition.IsNegated ? -1 : 1);
        
        var targets = FindTargetsFor(actorAsSlot, triggeringStatusDef.TargetMod);

        List<CombatActionEffect> actionEffects = new List<CombatActionEffect>();
        
        foreach (var target in targets)
        {
            int pr = 0;
            int en = 0;

            // Same Protect, Enfeeble and Health accumulation as in the main attack, so a vicarious
            // hit is reduced by the same statuses a direct hit would be.
            target.Tracker.ForEach((statusInstance =>
            {
                if (statusInstance.IsStillActive(target.Tracker.Turn))
                {
                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Protect)
                    {
                        pr += statusInstance.X;
                    }

                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Enfeeble)
                    {
                        en += statusInstance.X; //enfeeble stacks linearly
                    }

                    if (statusInstance.StatusDefinition.Attribute == CombatAttribute.Health && statusInstance.X < 0)
                    {
                        en = 0;
                        pr = Mathf.Max(0, pr + statusInstance.X);
                    }
                }
            }));

            int effectValue = Mathf.Min(value + pr + en, 0);
            
            var actionEffect = new CombatActionEffect
            {
                Actor = action.ActingEntity,
                Target = target,
                X = effectValue,
                StatusDefinition = definition,
                StatusIndex = status.StatusIndex
            };
            actionEffects.Add(actionEffect);
        }
        return actionEffects;
    }

    /// <summary>
    /// The trample amount comes from the action's Value and is applied unchanged, with no Protect
    /// or Enfeeble reduction. If the trample status finds no targets, the effect goes to the
    /// actor's own commander. Actor is recorded as the slot, so it is null when the acting entity
    /// is not a CombatFieldSlot.
    /// </summary>
    static List<CombatActionEffect> GetCombatActionTargetEffectsForTrample(CombatAction action)
    {
        int value = action.Value;
        CombatStatus status = CombatStatus.CreateTrample(action.ActingEntity,value);
        var definition = Managers.Card.GetCombatStatusDefinition(status.StatusID);
        var actorAsSlot = action.ActingEntity as CombatFieldSlot;
        var targets = FindTargetsFor(actorAsSlot, status.Targeting);
        if (AssetUtils.IsNullOrEmpty(targets))
        {
            targets = FindTargetsFor(actorAsSlot, CombatTargeting.AllyCommander);
        }

        List<CombatActionEffect> actionEffects = new List<CombatActionEffect>();
        foreach (var target in targets)
        {
            var actionEffect = new CombatActionEffect
            {
                Actor = actorAsSlot,
                Target = target,
                X = value,
                StatusDefinition = definition,
                StatusIndex = status.StatusIndex
            };
            actionEffects.Add(actionEffect);
        }
        return actionEffects;
    }

    /// <summary>
    /// A null effect or an effect without a target is ignored. Any actions the target reports as
    /// triggered are appended to the caller's list, which must therefore be non-null whenever
    /// something can trigger.
    /// </summary>
    public static void ApplyActionEffect(CombatActionEffect targetEffect,ref List<CombatAction> triggeredActions)
    {
        List<CombatAction> newTriggeredActions=null;
        if (targetEffect != null && targetEffect.Target != null)
        {
            targetEffect.Target.ApplyStatus(targetEffect, out newTriggeredActions);
        }
        
        if (!AssetUtils.IsNullOrEmpty(newTriggeredActions))
        {
            triggeredActions.AddRange(newTriggeredActions);
        }
    }

    /// <summary>
    /// Lists the candidates for a manual attack on the opposing side. For each of the three lanes
    /// it takes the living card with the lowest RowID, and it adds the opposing commander panel
    /// once if any lane has no living card. For example, if only lanes 0 and 1 hold living cards,
    /// the result is the front card of lane 0, the front card of lane 1, then the panel.
    /// </summary>
    public static List<IFieldEntity> FindManualTargetsFor(CombatFieldSlot actor)
    {
        List<IFieldEntity> targets = new List<IFieldEntity>();
        BattleController controller = actor.Controller;
        CombatPanel victim = actor.IsPlayerSlot ? controller.EnemyPanel : controller.PlayerPanel;

        bool isAllCardsDead = false;
        CombatFieldSlot slot = null;
        for (int lane = 0; lane < 3; lane++)
        {
            slot = null;
            List<CombatFieldSlot> laneTeam = victim.GetSlots(laneSlot => laneSlot.LaneID == lane);

            foreach (CombatFieldSlot slotCheck in laneTeam)
            {
                if (slotCheck.IsCardAlive)
                {                
                    // The strict comparison keeps the first slot found when two living cards share
                    // the lowest row.
                    if (slot==null || slotCheck.RowID < slot.RowID)
                    {
                        slot = slotCheck;
                    }                
                }                                
            }
            
            if (slot == null)
            {
                isAllCardsDead = true;
            }else{          
                  targets.Add(slot);
            }
        }

        if (isAllCardsDead)
        {
            //Add commander if any lane has no living card
            targets.Add(victim);
        }

        return targets;
    }

    /// <summary>
    /// Targets are narrowed in stages. The team picks the side's panels and living slots, the lane
    /// filter is applied next, then the row filter. For example, enemy team with self lane and
    /// frontmost row gives the living enemy slots in the actor's lane that sit in the lowest
    /// occupied row. A null actor yields an empty list.
    /// </summary>
    public static List<IFieldEntity> FindTargetsFor(CombatFieldSlot actor, CombatTargeting targeting)
    {
        List<IFieldEntity> targets = new List<IFieldEntity>();

        List<IFieldEntity> teamScope = null;
        List<CombatFieldSlot> slotScope = null;

        if (actor == null)
        {
            return targets;
        }

        BattleController controller = actor.Controller;

        bool player = actor.IsPlayerSlot;

        switch (targeting.Team)
        {
            case CombatTargetTeam.ally:
                // Only living slots enter the scope, so every later filter works on living cards
                // alone. Whether ally or enemy is the player's side depends on which side the
                // actor sits on.
                teamScope = new List<IFieldEntity> {player ? controller.PlayerPanel : controller.EnemyPanel};
                slotScope = (player ? controller.PlayerPanel : controller.EnemyPanel).GetSlots(slot =>
                    slot.IsCardAlive); 
                break;
            case CombatTargetTeam.enemy:
                teamScope = new List<IFieldEntity> {player ? controller.EnemyPanel : controller.PlayerPanel};
                slotScope = (player ? controller.EnemyPanel : controller.PlayerPanel).GetSlots(slot =>
                    slot.IsCardAlive); 
                break;
            case CombatTargetTeam.both:
                teamScope = new List<IFieldEntity> {controller.PlayerPanel, controller.EnemyPanel};
                slotScope = controller.PlayerPanel.GetSlots(slot =>
                    slot.IsCardAlive); 
                slotScope.AddRange(controller.EnemyPanel.GetSlots(slot =>
                    slot.IsCardAlive)); 
                break;
            case CombatTargetTeam.played_enemy:
                break;
        }

        // Commander in both lane and row returns the team's panels instead of any slot. Commander
        // in only one of the two clears the slot scope and yields nothing.
        if (targeting.Lane == CombatTargetLane.commander && targeting.Row == CombatTargetRow.commander)
        {
            return teamScope.ConvertAll(slot => slot);
        }

        //Process scope
        switch (targeting.Lane)
        {
            case CombatTargetLane.self:
            case CombatTargetLane.partner:
            case CombatTargetLane.partner_lane:
                // Self, partner and partner_lane all keep every slot in the actor's lane. This
                // includes the actor itself when it is alive and on the chosen team.
                slotScope = slotScope.FindAll(slot => (slot.LaneID == actor.LaneID));

                break;
            case CombatTargetLane.other:
                slotScope = slotScope.FindAll(slot => slot.LaneID != actor.LaneID);
                break;
            case CombatTargetLane.commander:
                slotScope.Clear();
                break;
        }

        switch (targeting.Row)
        {
            case CombatTargetRow.self:
            case CombatTargetRow.partner:
            case CombatTargetRow.partner_row:
            {
                slotScope = slotScope.FindAll(slot => slot.RowID == actor.RowID);
            }
                break;
            case CombatTargetRow.other:
            {
                slotScope = slotScope.FindAll(slot => slot.RowID != actor.RowID);
            }
                break;
            case CombatTargetRow.front:
            {
                slotScope = slotScope.FindAll(slot => slot.RowID == 0);
            }
                break;
            case CombatTargetRow.back:
            {
                // The back row is taken as index NUM_COLUMNS - 1 of the service data, not as the
                // highest row that holds a card; backmost does the latter.
                slotScope = slotScope.FindAll(slot => slot.RowID == ServiceCombatData.NUM_COLUMNS - 1);
            }
                break;
            case CombatTargetRow.frontmost:
            {
                // On an empty scope the minimum stays int.MaxValue, so the following filter simply
                // returns an empty list.
                int frontmostID = int.MaxValue;
                
                slotScope.ForEach(slot => frontmostID = Mathf.Min(frontmostID, slot.RowID));
                slotScope = slotScope.FindAll(slot => slot.RowID == frontmostID);
            }
                break;
            case CombatTargetRow.backmost:
            {
                int backmostRowID = int.MinValue;
                                
                slotScope.ForEach(slot => backmostRowID = Mathf.Max(backmostRowID, slot.RowID));
                slotScope = slotScope.FindAll(slot => slot.RowID == backmostRowID);
            }
                break;
            case CombatTargetRow.commander:
            {
                slotScope.Clear();
            }
                break;
            case CombatTargetRow.behind:
            {
                // Row IDs grow from the front (row 0), so behind means a larger RowID and in front
                // means a smaller one.
                slotScope = slotScope.FindAll(slot => slot.RowID > actor.RowID);
            }
                break;
            case CombatTargetRow.infront:
            {
                slotScope = slotScope.FindAll(slot => slot.RowID < actor.RowID);
            }
                break;
        }

        if (!AssetUtils.IsNullOrEmpty(slotScope))
        {
            targets.AddRange(slotScope.ConvertAll(slot => slot));
        }

        return targets;
    }

    /// <summary>
    /// Maps the data file's trigger keywords to trigger values. Unknown text, and null, fall to the
    /// default case and give None.
    /// </summary>
    public static CardSkillTrigger GetTriggerFromString(string trigger)
    {
        CardSkillTrigger result = CardSkillTrigger.None;
        switch (trigger)
        {
            case "on_play":
                result = CardSkillTrigger.OnPlay;
                break;
            case "rally":
                result = CardSkillTrigger.OnAllyPlayLane;
                break;
            case "vanguard":
                result = CardSkillTrigger.OnAllyPlayRow;
                break;
            case "prepare":
                result = CardSkillTrigger.OnEnemyPlayLane;
                break;
            case "upkeep":
                result = CardSkillTrigger.TurnUpkeep;
                break;
            case "support":
                result = CardSkillTrigger.TurnPreAction;
                break;
            case "on_attack":
                result = CardSkillTrigger.TurnAction;
                break;
            case "resolve":
                result = CardSkillTrigger.TurnPostAction;
                break;
            case "assist":
                result = CardSkillTrigger.TeamUp;
                break;
            case "damage":
                result = CardSkillTrigger.OnDamage;
                break;
            case "damaged":
                result = CardSkillTrigger.OnDamaged;
                break;
            case "death":
                result = CardSkillTrigger.OnDeath;
                break;
            case "ally_combo":
                result = CardSkillTrigger.OnAllyTeamUp;
                break;
            case "enemy_combo":
                result = CardSkillTrigger.OnEnemyTeamUp;
                break;
            case "all_combo":
                result = CardSkillTrigger.OnAnyTeamUp;
                break;
            case "end_turn":
                result = CardSkillTrigger.EndTurn;
                break;
            case "unit_dies":
                result = CardSkillTrigger.OnUnitDies;
                break;
            case "unit_poisoned":
                result = CardSkillTrigger.OnUnitPoisoned;
                break;
            case "bond":
                result = CardSkillTrigger.Bond;
                break;
            case "attack_target":
                result = CardSkillTrigger.AttackTarget;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Gives the display name for a trigger. TeamUp reads differently in Tactics mode. Triggers
    /// with no entry here, such as None or OnEnemyPlayLane, give an empty string.
    /// </summary>
    public static string GetTriggerTitle(CardSkillTrigger trigger)
    {
        switch (trigger)
        {
            case CardSkillTrigger.OnPlay:
                return "Blitz";
            case CardSkillTrigger.TurnUpkeep:
                return "Upkeep";
            case CardSkillTrigger.TurnPreAction:
                return "Support";            
            case CardSkillTrigger.TurnPostAction:
                return "Post Attack";
            case CardSkillTrigger.TeamUp:
                if (Managers.Combat.GetCombatMode() == CombatMode.Tactics)
                {
                    return "Surge";
                }

                return "Team Up";
            case CardSkillTrigger.OnDamage:
                return "On Attacked";
            case CardSkillTrigger.TurnAction:
                return "Attacking";
            case CardSkillTrigger.OnDamaged:
                return "Counter";
            case CardSkillTrigger.OnDeath:
                return "Death";
            case CardSkillTrigger.OnAllyTeamUp:
                return "Ally Team Up";
            case CardSkillTrigger.OnEnemyTeamUp:
                return "Enemy Team Up";
            case CardSkillTrigger.OnAnyTeamUp:
                return "Any Team Up";
            case CardSkillTrigger.OnAllyPlayLane:
                return "Rally";
            case CardSkillTrigger.OnAllyPlayRow:
                return "Vanguard";
            case CardSkillTrigger.EndTurn:
                return "End Turn";
            case CardSkillTrigger.OnUnitDies:
                return "Death Chain";
            case CardSkillTrigger.OnUnitPoisoned:
                return "Poison Chain";
            case CardSkillTrigger.Bond:
                return "Bond";
            case CardSkillTrigger.AttackTarget:
                return "Target";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Schedules a complete hop and return. For delay 0.2, duration 0.4 and hold 0.3, the card
    /// reaches the target at 0.6 and starts back at 0.9. It is home at 1.0, after JumpBackTime.
    /// Meanwhile the shadow shrinks to half size and regrows across each leg so the card appears to
    /// leave the ground.
    /// </summary>
    public static void JumpTo(CardVisual visual, Vector3 to, float delay, float duration, float hold)
    {
        visual.SetAnimation("Jump");
        Managers.Audio.PlaySound(AudioKeys.PLACE_MOVE);
        var shadow = visual.transform.FindInHierarchy("shadow");
        if (shadow)
        {
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one * 0.5f, "time", duration / 2, "delay", delay, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one, "time", duration / 2, "delay", delay + duration / 2, "easetype", iTween.EaseType.linear));
        }
        iTween.MoveTo(visual.gameObject, iTween.Hash("position", to, "time", duration, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
        if (shadow)
        {
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one * 0.5f, "time", 0.05f, "delay", delay + duration + hold, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.05f, "delay", delay + duration + hold + 0.05f, "easetype", iTween.EaseType.linear));
        }
        visual.DelaySetAnimation("Jump", delay + duration + hold);
        Managers.Audio.PlaySound(AudioKeys.PLACE_RETURN, delay + duration + hold);
        // The return position is read now, before the delayed outward tween has moved anything, so
        // the card comes back to where it stood when the call was made.
        iTween.MoveTo(visual.gameObject, iTween.Hash("position", visual.transform.position, "time", JumpBackTime, "delay", delay + duration + hold, "easetype", iTween.EaseType.easeInOutQuad)); //hold
    }

    /// <summary>
    /// Same outward leg as JumpTo, with no sound and no return move, so the card stays at the
    /// destination.
    /// </summary>
    public static void FallTo(CardVisual visual, Vector3 to, float delay, float duration)
    {
        visual.SetAnimation("Jump");
        var shadow = visual.transform.FindInHierarchy("shadow");
        if (shadow)
        {
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one * 0.5f, "time", duration / 2, "delay", delay, "easetype", iTween.EaseType.linear));
            iTween.ScaleTo(shadow.gameObject, iTween.Hash("scale", Vector3.one, "time", duration / 2, "delay", delay + duration / 2, "easetype", iTween.EaseType.linear));
        }
        iTween.MoveTo(visual.gameObject, iTween.Hash("position", to, "time", duration, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// Collects the card's own skills whose trigger matches and whose status lists are non-empty. A
    /// skill must also pass its optional self and enemy status checks. The result is null for a
    /// dead slot (unless requireActorToBeAlive is false) or an empty slot, and otherwise a possibly
    /// empty list.
    /// </summary>
    public static List<CombatAction> GetActionsFor(CombatFieldSlot slot, CardSkillTrigger trigger, bool requireActorToBeAlive = true)
    {
        if ((requireActorToBeAlive&&!slot.IsCardAlive) || slot.CardData == null)
        {
            return null;
        }

        List<CombatAction> actions = new List<CombatAction>();

        foreach (var skill in slot.CardData.Definition.Skills)
        {
            bool meetsSelfStatusCheck = true;
            
            if (!String.IsNullOrEmpty(skill.SelfStatusCheck))
            {
                meetsSelfStatusCheck = false;
                // The self check passes if any tracked status, active or not, has the required ID.
                slot.Tracker.ForEach((cae =>
                {
                    meetsSelfStatusCheck |= cae.StatusDefinition!=null && String.Compare(cae.StatusDefinition.StatusID, skill.SelfStatusCheck) == 0;
                }));
            }
            
            
            bool meetsEnemyStatusCheck = true;

            if (!String.IsNullOrEmpty(skill.EnemyStatusCheck))
            {
                meetsEnemyStatusCheck = false;
                // The enemy check looks only at whatever StandardAttack targeting currently
                // reaches, and passes if any one of those targets carries the status.
                var enemies = FindTargetsFor(slot,CombatTargeting.StandardAttack);
                foreach (var enemy in enemies)
                {
                    enemy.Tracker.ForEach((cae =>
                    {
                        meetsEnemyStatusCheck |= cae.StatusDefinition!=null && String.Compare(cae.StatusDefinition.StatusID, skill.EnemyStatusCheck) == 0;
                    }));
                }
            }


            if (skill.Trigger == trigger && !AssetUtils.IsNullOrEmpty(skill.Statuses) && meetsSelfStatusCheck && meetsEnemyStatusCheck)
            {
                actions.Add(new CombatAction {ActingEntity = slot, ActorData = slot.CardData, Skill = skill, Kind = CombatActionType.Skill});
            }
        }

        return actions;
    }

    /// <summary>
    /// Unlike the slot overload, this one applies no alive check and no status checks. The card's
    /// data acts through the given target entity, so a card's skills can be run from an entity
    /// other than its own slot.
    /// </summary>
    public static List<CombatAction> GetActionsFor(ServiceCombatCardData cardData, CardSkillTrigger trigger, IFieldEntity target)
    {
        List<CombatAction> actions = new List<CombatAction>();

        foreach (var skill in cardData.Definition.Skills)
        {
            if (skill.Trigger == trigger && !AssetUtils.IsNullOrEmpty(skill.Statuses))
            {
                actions.Add(new CombatAction {ActingEntity = target, ActorData = cardData, Skill = skill, Kind = CombatActionType.Skill});
            }
        }

        return actions;
    }
    
    public static List<CombatAction> CreateGenericAttack(IFieldEntity entity)
    {
        // Targets are left null here, so GetCombatActionTargetEffectsForAttack resolves them from
        // the attack status's targeting when the action is processed.
        CombatStatus status = CombatStatus.CreateAttack(entity);

        return CreateAttack(entity, status, null);
        
    }
    
    /// <summary>
    /// The status is not used. This always returns one Attack action; given targets (a manual
    /// pick) are the ones it strikes, otherwise they are worked out when it resolves.
    /// </summary>
    public static List<CombatAction> CreateAttack(IFieldEntity entity, CombatStatus status, List<IFieldEntity> targets)
    {
        List<CombatAction> actions = new List<CombatAction>();
                
        // The list is empty at this point, so inserting at 0 is the same as adding.
        actions.Insert(0,new CombatAction {ActingEntity = entity, ActorData = entity.CardData, Skill = null, Kind = CombatActionType.Attack, Targets = targets});

        Debug.Log("CREATE ATTACK: "+actions.Count);

        return actions;
    }

    public static CombatAction CreateTrample(IFieldEntity entity, int value)
    {
        // The trample amount travels in Value and is read back by
        // GetCombatActionTargetEffectsForTrample.
        return new CombatAction {ActingEntity = entity, ActorData = entity.CardData, Skill = null, Kind = CombatActionType.Trample, Value = value};
    }

    public static CombatAction CreateVicariousAttack(IFieldEntity attacker, IFieldEntity entity,CombatStatusDefinition triggeringStatusDef)
    {
        // The effect plays on the given entity while the attacker's card data is carried as
        // ActorData. Its Kind is Alt, which GetCombatActionTargetEffects answers with null, so
        // this action holds the effect asset path and produces no target effects there.
        return new CombatAction {ActingEntity = entity, ActorData = attacker.CardData, Skill = null, Kind = CombatActionType.Alt, EffectAssetPath = triggeringStatusDef.EffectAssetPath }; ;
    }

    /// <summary>
    /// Extension method that creates the list on first use of a key, so callers can append without
    /// checking.
    /// </summary>
    public static void AddElement<TKey, TValue>(this Dictionary<TKey, List<TValue>> dic, TKey key, TValue value)
    {
        if (!dic.ContainsKey(key))
        {
            dic.Add(key, new List<TValue>());
        }

        dic[key].Add(value);
    }

    /// <summary>
    /// Coroutine that waits the description's delay, then spawns its prefab on the entity's visual.
    /// The visual is the card model for a slot or the status-text spawn point for a panel; any
    /// other entity gets no prefab. The coroutine then waits the duration unless DontWait is set,
    /// so a caller yielding on it is held for the whole effect.
    /// </summary>
    public static IEnumerator PlayEffect(IFieldEntity entity, EffectDescription desc, EffectData data)
    {
        if (desc == null)
        {
            yield break;
        }

        if (desc.delay > 0)
        {
            yield return new WaitForSeconds(desc.delay);
        }
        
        // The prefab is checked only after the delay, so a description without one still costs its
        // delay.
        if(desc.prefab==null)
        {
            yield break;
        }

        MonoBehaviour mono = entity as MonoBehaviour;
        CombatFieldSlot slot = entity as CombatFieldSlot;
        CombatPanel panel = entity as CombatPanel;
        
        Transform visual = slot ? slot._visual.transform : panel?panel.StatusTextSpawnPoint:null;
        
        // The material swap runs only for slots and in parallel, so the sequence does not wait on
        // it.
        if (data.effect != null && data.effect.mat != null && mono != null && slot != null)
        {
            mono.StartCoroutine(slot.MaterialSwap(data.effect.mat, desc.duration));
        }

        if (desc.prefab != null&&visual!=null)
        {
            var createdEffect = AssetUtils.CreateChild(visual, desc.prefab.transform);

            SkinnedMeshRenderer mesh = null;
            switch (desc.spawnPoint)
            {
                case (EffectDescription.EffectSpawnLocation.Top):
                    
                    mesh = visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (mesh != null)
                    {
                        // Top places the effect at the bounding box centre raised by its vertical
                        // half-extent, the top of the mesh bounds. Root and unknown locations keep
                        // the position given by CreateChild.
                        createdEffect.position = mesh.bounds.center + Vector3.Project(mesh.bounds.extents, Vector3.up);
                    }
                    break;
                case (EffectDescription.EffectSpawnLocation.Midpoint):
                    mesh = visual.GetComponentInChildren<SkinnedMeshRenderer>();
                    if (mesh != null)
                    {
                        createdEffect.position = mesh.bounds.center;
                    }
                    break;
                case (EffectDescription.EffectSpawnLocation.Weaponpoint):
                    Transform weaponpoint =visual.FindInHierarchy("weaponpoint");
                    if (weaponpoint)
                    {
                        createdEffect.position = weaponpoint.position;
                    }

                    break;
                case (EffectDescription.EffectSpawnLocation.Root):
                default:
                    break;
            }

            // 2D effects on slots get a follower that tracks the spawned world object on a canvas.
            if (desc.is2D && slot != null && visual != null)
            {
                var follower = AssetUtils.CreateChild<WorldToCanvasFollower>(visual, slot.FollowerPrefab);
                follower.follower = createdEffect;
                follower.Refresh();
                follower.transform.name = "Effect Follower";
            }
            
            var helperScript = createdEffect.GetComponent<EffectHelper>();
            
            if (helperScript != null)
            {
                helperScript.Populate(data);
            }

            // The spawned object is destroyed after the description's duration by a separate
            // coroutine, so cleanup happens even when DontWait lets this routine finish early.
            mono.StartCoroutine(WaitToDestroyObject(createdEffect.gameObject, desc.duration));
        }

        if (desc.duration > 0 && !desc.DontWait)
        {
            yield return new WaitForSeconds(desc.duration);
        }
    }

    /// <summary>
    /// Destroys the object once the given number of seconds has elapsed.
    /// </summary>
    public static IEnumerator WaitToDestroyObject(GameObject g, float time)
    {
        yield return new WaitForSeconds(time);
        UnityEngine.Object.Destroy(g);
    }

    public static int GetMatchingCombatAffinityCountFor(IFieldEntity entity)
    {
        return GetMatchingCombatAffinityCountFor(entity.CardData, entity);
    }

    /// <summary>
    /// Counts how many of the card's affinity IDs appear on at least one neighbour. Neighbours are
    /// living slots on the same team that share exactly one of lane or row with the slot: the whole
    /// column and the whole row, but neither the slot itself nor diagonal slots. For example, with
    /// affinities [A, B], a lane neighbour with A and a row neighbour with A and C give 1. Non-slot
    /// entities give 0.
    /// </summary>
    public static int GetMatchingCombatAffinityCountFor(ServiceCardData cardData, IFieldEntity entity)
    {
        var actor = entity as CombatFieldSlot;
        if (actor == null)
        {
            return 0;
        }

        BattleController controller = actor.Controller;

        CombatPanel sourcePanel = actor.IsPlayerSlot ? controller.PlayerPanel : controller.EnemyPanel;

        List<CombatFieldSlot> directional = sourcePanel.GetSlots(slot =>
            slot.IsCardAlive && (((slot.LaneID == actor.LaneID) ^ (slot.RowID == actor.RowID))));

        int matches = 0;

        foreach (string affinityID in cardData.Definition.AffinityIDs)
        {
            if (directional.Find(slot => slot.CardData.Definition.AffinityIDs.Contains(affinityID)))
            {
                matches++;
            }
        }

        return matches;
    }

    /// <summary>
    /// Uses the same lane-or-row neighbourhood as the affinity count, but only asks whether any
    /// neighbour carries the single given affinity. Non-slot entities always get false.
    /// </summary>
    public static bool HasAffinityMatch(IFieldEntity entity, string affinityID)
    {
        var actor = entity as CombatFieldSlot;
        if (actor == null)
        {
            return false;
        }

        BattleController controller = actor.Controller;

        CombatPanel sourcePanel = actor.IsPlayerSlot ? controller.PlayerPanel : controller.EnemyPanel;

        List<CombatFieldSlot> directional = sourcePanel.GetSlots(slot =>
            slot.IsCardAlive && (((slot.LaneID == actor.LaneID) ^ (slot.RowID == actor.RowID))));

        return directional.Find(slot => slot.CardData.Definition.AffinityIDs.Contains(affinityID)) != null;
    }
}
