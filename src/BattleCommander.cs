/*
 * Shows a battle commander: the player's own champion, the opponent's champion found by combat
 * UID, or otherwise a hero model.
 */
using UnityEngine;

public class BattleCommander : MonoBehaviour
{
    [SerializeField]
	GameObject ArtSlot;
    [SerializeField]
    ChampionVisual ChampionVisual;

    Transform prefab;

	public void Populate(bool isPlayer, ServiceCombatCardData combatCardData)
	{
        var championData = isPlayer ? Managers.Champion.ChampionData : Managers.Champion.GetChampion(combatCardData.CombatUID);
        if(championData != null)
        {
            ChampionVisual.gameObject.SetActive(true);
            ChampionVisual.Populate(championData);
        }
        else if(ArtSlot != null)
    		Managers.Card.LoadHeroModel(this.ArtSlot, combatCardData.UnitID);
	}
}
