using RealtimeBattle;
using UnityEngine;

/// <summary>
/// Drives one realtime unit: it walks toward the controller's best target for it and attacks once
/// in range, one hit per AttackInterval; when the unit's health is gone it reports the death to the
/// controller and stops.
/// </summary>
public class EntityBrain : MonoBehaviour {
	[SerializeField] private float MoveSpeed = 20f;
	[SerializeField] private float MeleeRange = 15f;
	[SerializeField] private float RangedRange = 60f;
	[SerializeField] private float AttackInterval = 1f;

	private RealtimeBattleEntity entity;
	private float cooldown;

	public bool AiActive { get; set; }

	public void Setup(RealtimeBattleEntity owner) {
		entity = owner;
		cooldown = 0f;
		AiActive = true;
	}

	private void Update() {
		if (!AiActive || entity == null || entity.BattleController == null) {
			return;
		}
		RealtimeBattleController controller = entity.BattleController;
		if (!entity.IsAlive) {
			AiActive = false;
			controller.EntityDied(entity.CombatUID);
			return;
		}
		if (controller.IsMatchComplete) {
			return;
		}
		IEntityTarget target = controller.GetBestTargetFor(entity);
		if (target == null || !target.IsAlive) {
			return;
		}
		cooldown -= Time.deltaTime;
		Vector3 targetPosition = target.transform.position;
		float range = entity.Stats.IsRanged ? RangedRange : MeleeRange;
		if (Vector3.Distance(transform.position, targetPosition) > range) {
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, MoveSpeed * Time.deltaTime);
		} else if (cooldown <= 0f) {
			cooldown = AttackInterval;
			entity.Attack(target);
		}
	}
}
