/*
 * Records one combat action: the acting entity, the status it applies, and a target list the
 * constructor starts with one target.
 */
using UnityEngine;
using System.Collections.Generic;
using DorvaDex.Data;

public class TacticsCombatAction : DataObject {

	public TacticsCombatEntity ActingEntity;
	public CombatStatus SkillEffect;
	public List<TacticsCombatEntity> Targets = new List<TacticsCombatEntity>();

	public TacticsCombatAction(TacticsCombatEntity actor, CombatStatus effect, TacticsCombatEntity target) {
		ActingEntity = actor;
		SkillEffect = effect;
		Targets.Add(target);
	}
}
