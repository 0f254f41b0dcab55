using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "TMNT/CharacterArtDefinition")]
public class CharacterArtDefinition : ScriptableObject
{
	/// <summary>
	/// Spawned as the fighter model for this unit.
	/// </summary>
	public Transform Prefab;

	public Sprite Portrait;//1:1 ratio portrait for deck card icon.
	public Sprite SpeedPortrait;//8:3 ratio portrait showing the character and speed display
	public Sprite ShardPortrait;

	[System.Serializable]
	public struct SkillVFX
	{
		public SkillEffect Effect;
	}
	public List<SkillVFX> Skills;

	public AudioClip IntroSFX;
	public AudioClip HitSFX;
	public AudioClip DeathSFX;
}
