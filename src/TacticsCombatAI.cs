/*
 * Drives an AI player's action phase. Each entity with actions picks a random reachable attack,
 * moving first if needed, or else steps toward the opposing commander, then locks in its move.
 * After each entity the coroutine waits for the controller's effect queue to empty and one second
 * more, then ends the player's action phase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TacticsCombatAI {

	#region Constructor

	public TacticsCombatAI() {}

	public TacticsCombatAI(TacticsCombatPlayer player) {
		this.player = player;
	}

	#endregion

	private const float DEFAULT_WAIT_TIME = 1.0f;

	private TacticsCombatPlayer player;

	private List<TacticsCombatAIAction> possibleActions = new List<TacticsCombatAIAction>();


	#region Public Methods

	public IEnumerator DoActionPhase() {
		List<TacticsCombatEntity> entities = player.GetEntitiesWithActions();

		// Indexed, as the battle controller ends the phase (clearing the list) once the match is decided.
		for (int i = 0; i < entities.Count; i++) {
			TacticsCombatEntity entity = entities[i];
			DoEntityActionPhase(entity);

			while (entity.Controller.HasCombatEffectsInQueue()) {
				yield return 0;
			}

			yield return new WaitForSeconds(DEFAULT_WAIT_TIME);
		}

		player.EndActionPhase();

		yield return 0;
	}

	#endregion

	#region Private Methods

	private void DoEntityActionPhase(TacticsCombatEntity entity) {
		possibleActions.Clear();

		entity.UpdateValidMoveTiles();

		TacticsCombatAIAction action = default(TacticsCombatAIAction);

		foreach (TacticsCombatFieldSlot slot in player.Controller.CombatField.SlotMap.Values) {
			// Every field slot is tried as an attack target; CanMoveAndAttack also reports the
			// slot to move to, and the uniform random pick below treats all such pairs equally.
			if (entity.CanMoveAndAttack(slot, out action.moveSlot)) {
				action.attackSlot = slot;
				possibleActions.Add(action);
			}
		}

		if (possibleActions.Count > 0) {

			int randIndex = UnityEngine.Random.Range (0, possibleActions.Count);

			TacticsCombatAIAction selectedAction = possibleActions[randIndex];

			if (selectedAction.moveSlot != null && selectedAction.moveSlot != entity.FieldSlot) {
				entity.MoveToSlot(selectedAction.moveSlot);
			}

			if (selectedAction.attackSlot != null) {
				entity.AttackTarget(selectedAction.attackSlot.ActiveEntity);
			}

		} else {

			TacticsCombatFieldSlot bestMoveSlot = GetBestMoveSlot(entity);

			if (bestMoveSlot != null) {
				entity.MoveToSlot(bestMoveSlot);
			}
		}

		// As for the player's units, the turn ends (EndTurn skills) after the unit has acted.
		entity.LockInMove();
	}

	private TacticsCombatFieldSlot GetBestMoveSlot(TacticsCombatEntity entity) {

		float farthestDist = 0.0f;

		TacticsCombatFieldSlot bestSlot = null;

		TacticsCombatPlayer opponent = player.Controller.GetPlayer(!entity.IsActivePlayer);

		foreach(TacticsCombatFieldSlot slot in entity.validMoveTiles) {
			// Score is 100 minus the distance to the opposing commander, so the nearest slot wins:
			// distances 3 and 5 score 97 and 95; ties keep the earlier slot, and a slot at
			// distance 100 or more is never chosen.
			float dist = 100.0f - slot.GetDistanceTo(opponent.Commander.FieldSlot);
			if (dist > farthestDist) {
				bestSlot = slot;
				farthestDist = dist;
			}
		}

		return bestSlot;
	}

	#endregion
}
