/*
 * Fills a tooltip from a CombatSkill. The icon sprite is set in a callback from the card manager
 * and cleared when no effect arrives. The description is formatted against whatever card the deck
 * returns for the unit.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex.Data;

public class SkillElementToolTip : MonoBehaviour, IDataElement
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
			ServiceCardData card = Managers.Deck.GetCardFromID(obj.UnitID);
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
