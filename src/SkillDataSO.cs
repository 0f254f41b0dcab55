/*
 * Asset holding attribute definitions and a pool of hero sprites, creatable from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "TMNT/SkillDataSO")]
public class SkillDataSO : UnityEngine.ScriptableObject
{
	public List<AttributeDefinition> AttributeDefinitions;
    public List<UnityEngine.Sprite> HeroSpritePool;
}
