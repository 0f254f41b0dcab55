using UnityEngine;

/// <summary>
/// A place on the realtime battlefield where units enter (the player's group has the SpawnID
/// "Player"; enemy cards name theirs in start_position). Each tracked card becomes a unit with its
/// own brain, placed in rows of three across the group.
/// </summary>
public class EntitySpawnGroup : MonoBehaviour {
	public string SpawnID = string.Empty;
	[SerializeField] private float Spacing = 10f;

	private RealtimeBattleController controller;
	private int spawnCount;

	public RealtimeBattleEntity TrackEntity(ServiceCombatCardData cardData) {
		if (cardData == null) {
			return null;
		}
		if (controller == null) {
			controller = FindObjectOfType<RealtimeBattleController>();
		}
		RealtimeBattleEntity entity = controller.CreateEntity(cardData);
		entity.BattleController = controller;
		entity.transform.position = transform.position + Vector3.right * (((spawnCount % 3) - 1) * Spacing);
		spawnCount++;
		EntityBrain brain = AssetUtils.GetOrAddComponent<EntityBrain>(entity.gameObject);
		entity.Brain = brain;
		brain.Setup(entity);
		return entity;
	}
}
