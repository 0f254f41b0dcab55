/*
 * After the base card loads, sets the mana label to 5 and moves the cost group to last sibling, so
 * it draws above the others.
 */
using UnityEngine;

public class RealtimeCombatHandCard : CombatHandCard {

	[SerializeField] private SynTextMeshPro ManaCostLabel = null;
	[SerializeField] private Transform ManaCostGroup = null;

	public override void LoadCard(ServiceCombatCardData cardData)
	{
		base.LoadCard (cardData);

		if (this.ManaCostLabel)
		{
			this.ManaCostLabel.text = 5.ToString();
		}

		if (ManaCostGroup)
		{
			ManaCostGroup.SetSiblingIndex(ManaCostGroup.parent.childCount);
		}
	}

}
