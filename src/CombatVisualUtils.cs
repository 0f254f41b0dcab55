using System.Collections;
using DorvaDex;
using UnityEngine;

/// <summary>
/// The tactics scene's visual helpers: queued action effects, floating status texts over units and
/// the camera shake.
/// </summary>
public class CombatVisualUtils : SynapseBehaviourSingleton<CombatVisualUtils> {
	[SerializeField] private Camera combatCamera = null;
	[SerializeField] private Canvas canvas = null;
	[SerializeField] private GameObject effectTextTemplate = null;

	private Vector3? origPos;

	/// <summary>
	/// Each action gets its own effect object under this one; skipAnimation applies the statuses
	/// without loading or playing the skill's visuals.
	/// </summary>
	public TacticsCombatVisualEffect CreateVisualEffectFromCombatAction(TacticsCombatAction action, bool skipAnimation) {
		GameObject effectObject = new GameObject("Combat Visual Effect");
		effectObject.transform.SetParent(transform, false);
		TacticsCombatVisualEffect visualEffect = effectObject.AddComponent<TacticsCombatVisualEffect>();
		visualEffect.Populate(action, skipAnimation);
		return visualEffect;
	}

	/// <summary>
	/// The text is parented next to the template and placed 350 canvas units above the unit.
	/// </summary>
	public FloatingCombatText SpawnStatusEffectText(TacticsCombatEntity target, Sprite icon, string statusText) {
		Transform text = AssetUtils.CreateChild<Transform>(effectTextTemplate.transform.parent, effectTextTemplate.transform);
		text.gameObject.SetActive(true);
		Vector3 position = canvas.WorldToCanvasPosition(target.StatusTextSpawnPoint.position, combatCamera);
		text.position = new Vector3(position.x, position.y + 350, position.z);
		FloatingCombatText floatingText = text.GetComponent<FloatingCombatText>();
		floatingText.Initialize(statusText);
		if (icon != null && floatingText.icon != null) {
			floatingText.icon.sprite = icon;
		}
		return floatingText;
	}

	public void ShakeScreen(float amount, float time) {
		if (!origPos.HasValue) {
			origPos = combatCamera.transform.position;
		}
		Hashtable hash = new Hashtable();
		hash.Add("amount", Vector3.one * amount);
		hash.Add("time", time);
		hash.Add("oncomplete", "ShakeScreenComplete");
		hash.Add("oncompletetarget", gameObject);
		iTween.ShakePosition(combatCamera.gameObject, hash);
	}

	/// <summary>
	/// The camera returns to its resting place only when no other shake is still running on it.
	/// </summary>
	public void ShakeScreenComplete() {
		iTween[] tweens = combatCamera.GetComponents<iTween>();
		if ((tweens == null || tweens.Length == 1) && origPos.HasValue) {
			combatCamera.transform.position = origPos.Value;
		}
	}

	public IEnumerator WaitToDestroyObject(GameObject target, float time) {
		yield return new WaitForSeconds(time);
		Destroy(target);
	}
}
