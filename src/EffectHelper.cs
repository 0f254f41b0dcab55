using UnityEngine;

/// <summary>
/// Sits on effect prefabs that need the battle context. A projectile effect flies in from the
/// acting unit to where it was spawned, over the effect's duration.
/// </summary>
public class EffectHelper : MonoBehaviour {
	public EffectData Data { get; private set; }

	public void Populate(EffectData data) {
		Data = data;
		if (data == null || data.effect == null || !data.effect.isProjectile || data.actor == null) {
			return;
		}
		if (data.actor.transform == transform.parent) {
			return;
		}
		iTween.MoveFrom(gameObject, iTween.Hash(
			"position", data.actor.transform.position,
			"time", data.effect.duration,
			"easetype", iTween.EaseType.linear
		));
	}
}
