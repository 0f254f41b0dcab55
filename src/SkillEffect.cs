/*
 * Asset data for how a skill is presented: an icon, an animation name with a trigger flag, a
 * movement style with delay and hold, an effect on the actor, and target effects each tied to a
 * status index. EffectDescription describes one spawned effect: its prefab, spawn point, timing,
 * audio and material.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "TMNT/SkillEffect")]
public class SkillEffect : ScriptableObject
{
	[Header("Icon")]
	public Sprite Icon;

	[Header("Animation")]
	public string AnimationName;
	public bool HasTrigger;

	public enum AttackStyle { NONE, JumpToCenter, JumpToTarget, FallToTargetRow};
	[Header("Movement")]
	public AttackStyle style;
	public float delay;
	public float hold;

	[Header("VFXs")]
	public EffectDescription actorEffect;

	[System.Serializable]
	public struct EffectVisual
	{
		public int StatusIndex;
		public EffectDescription effect;
	}
	public float duration = 1.0f;
	public List<SkillEffect.EffectVisual> targetEffects;
}

[System.Serializable]
public class EffectDescription
{
	
	public float delay;
	//Fx stuff
	public enum EffectSpawnLocation { Root, Midpoint, Top, Weaponpoint }
	public GameObject prefab;
	public string audioSFX;
	//2d aims horizontally and uses sprites, 3d aims vertically and uses objects.
	public bool is2D;
	public Material mat;
	
	public EffectSpawnLocation spawnPoint;
	public bool isProjectile;
	public bool DontWait;
	public float duration = 1.0f;
}
