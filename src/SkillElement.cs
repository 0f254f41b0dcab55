/*
 * Fills a skill row from a CombatSkill. The icon sprite is set in a callback from the card manager
 * and cleared when no effect comes back. The description is formatted against the deck's card for
 * the skill's unit.
 */
using DorvaDex.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkillElement : MonoBehaviour, IDataElement
{
	[SerializeField]
	protected Image SkillIcon;
	[SerializeField]
	protected TMPro.TextMeshProUGUI DescLabel;

	public void Populate(DataObject data)
	{
		CombatSkill obj = data as CombatSkill;
		if (SkillIcon != null)
		{
			Managers.Card.LoadCardSkill(obj.UnitID, obj.Index, (effect) => {
				SkillIcon.sprite = effect == null ? null : effect.Icon;
				});
		}
		if (DescLabel != null)
		{
			// When the deck has no card for this unit, a default card for the same unit is built,
			// so the description can still be formatted.
			ServiceCardData card = Managers.Deck.GetCardFromID(obj.UnitID) ?? new ServiceCardData(obj.UnitID, 1, 0, 0, 0, 0);
			DescLabel.text = obj.GetFormattedDescription(card, 1);
		}
	}

	GameObject IDataElement.gameObject
	{
		get
		{
			return gameObject;
		}
	}
}
