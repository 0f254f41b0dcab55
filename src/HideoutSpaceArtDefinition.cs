/*
 * Art asset for a hideout building: a portrait, an icon, a selection prefab and per-level prefabs,
 * with GetPrefabFor choosing among the per-level prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(menuName = "TMNT/HideoutSpaceArtDefinition")]
public class HideoutSpaceArtDefinition : ScriptableObject
{
	[System.Serializable]
	public class BuildingLevelDefinition
	{
		[SerializeField] public int level;
		[SerializeField] public BuildingSizeCategory size;
		[SerializeField] public Transform buildingPrefab;
		[SerializeField] public Vector3 colliderSize;
	}

	[SerializeField] public Sprite buildingPortrait;
	[SerializeField] public Sprite buildingIcon;
	[SerializeField] public List<BuildingLevelDefinition> levels;
	[SerializeField] public GameObject SelectionPrefab;

	/// <summary>
	/// Keeps entries whose size is None or the given size and whose level is at or below the
	/// requested one. It then keeps only the highest such level and picks randomly among ties. For
	/// example, entries 1, 3, 3, 5 at level 4 leave both level-3 entries. No match returns null.
	/// </summary>
	public Transform GetPrefabFor(int level, BuildingSizeCategory size)
	{

		var validLevels = levels.FindAll((BuildingLevelDefinition l) => { return (l.size == BuildingSizeCategory.None || l.size == size) && l.level <= level; });

		int highestFoundLevel = 0;

		validLevels.ForEach((BuildingLevelDefinition l) => { highestFoundLevel = Math.Max(l.level, highestFoundLevel); });

		validLevels.RemoveAll((BuildingLevelDefinition l) => { return l.level != highestFoundLevel; });

		return (AssetUtils.IsNullOrEmpty(validLevels) ? null : validLevels[UnityEngine.Random.Range(0, validLevels.Count)].buildingPrefab);
	}

}
