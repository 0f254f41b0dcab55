using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The statuses applied to one combat entity. Every status is kept (expired ones too, since the
/// entity's health is the sum of all health statuses); callers test IsStillActive where only live
/// ones count. A status that carries a triggered skill stays dormant, out of the list, until the
/// next ApplyDormantStatuses, so it never fires in the pass that granted it.
/// </summary>
public class SkillInstanceTracker : MonoBehaviour {
	private readonly List<CombatActionEffect> statuses = new List<CombatActionEffect>();
	private readonly List<CombatActionEffect> dormant = new List<CombatActionEffect>();
	private Func<int> turnFunc;
	private CardVisual visual;

	public int Turn { get { return turnFunc != null ? turnFunc() : 0; } }

	public void SetTurnFunc(Func<int> func) {
		turnFunc = func;
	}

	public void SetVisual(CardVisual cardVisual) {
		visual = cardVisual;
	}

	/// <summary>
	/// Stamps the status with the current turn. For a status whose definition overrides smaller
	/// values, only the strongest live instance of that status counts: weaker live ones are
	/// removed, and a new one weaker than a live one is dropped.
	/// </summary>
	public void AddStatus(CombatActionEffect actionEffect) {
		if (actionEffect == null || actionEffect.StatusDefinition == null) {
			return;
		}
		actionEffect.Turn = Turn;
		CombatStatusDefinition definition = actionEffect.StatusDefinition;
		if (definition.OverridesSmallerValues) {
			foreach (CombatActionEffect other in statuses) {
				if (other.StatusDefinition.StatusID == definition.StatusID && other.IsStillActive(Turn)) {
					if (Mathf.Abs(other.X) > Mathf.Abs(actionEffect.X)) {
						return;
					}
					other.HasBeenRemoved = true;
				}
			}
		}
		if (definition.Skill != null) {
			dormant.Add(actionEffect);
		} else {
			statuses.Add(actionEffect);
		}
		RefreshVisual();
	}

	public void ApplyDormantStatuses() {
		if (dormant.Count == 0) {
			return;
		}
		statuses.AddRange(dormant);
		dormant.Clear();
		RefreshVisual();
	}

	/// <summary>
	/// Visits the applied statuses in the order they were added (removed and expired ones
	/// included). The action may add statuses; those are not visited.
	/// </summary>
	public void ForEach(Action<CombatActionEffect> action) {
		int count = statuses.Count;
		for (int i = 0; i < count && i < statuses.Count; ++i) {
			action(statuses[i]);
		}
	}

	/// <summary>
	/// Ends the live statuses whose removal trigger is this trigger.
	/// </summary>
	public void TriggerStatuses(CardSkillTrigger trigger) {
		if (trigger == CardSkillTrigger.None) {
			return;
		}
		bool changed = false;
		foreach (CombatActionEffect status in statuses) {
			if (!status.HasBeenRemoved && status.StatusDefinition.RemovalTrigger == trigger) {
				status.HasBeenRemoved = true;
				changed = true;
			}
		}
		if (changed) {
			RefreshVisual();
		}
	}

	/// <summary>
	/// The sum of X over the live statuses acting on this attribute.
	/// </summary>
	public int GetModifierValues(CombatAttribute attribute) {
		int total = 0;
		int turn = Turn;
		foreach (CombatActionEffect status in statuses) {
			if (status.StatusDefinition.Attribute == attribute && status.IsStillActive(turn)) {
				total += status.X;
			}
		}
		return total;
	}

	public void ClearStatus() {
		statuses.Clear();
		dormant.Clear();
	}

	private void RefreshVisual() {
		if (visual != null && visual.CardData != null) {
			visual.RefreshStatsDisplay();
		}
	}
}
