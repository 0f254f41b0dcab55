using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popup holding a hero sheet (CardDetail). Given a browse list, its next and previous
/// buttons step through that list, wrapping at the ends.
/// </summary>
public class CardDetailPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Card Detail Popup"; } }

	[SerializeField] private CardDetail Detail;
	[SerializeField] private GameObject NextButton;
	[SerializeField] private GameObject PreviousButton;

	private List<ServiceCardData> browseList;
	private int browseIndex;

	public void Populate(ServiceCardData card, List<ServiceCardData> browseList = null)
	{
		this.browseList = browseList;
		browseIndex = browseList != null ? Mathf.Max(0, browseList.FindIndex(c => c.UnitID == card.UnitID)) : 0;
		bool canBrowse = browseList != null && browseList.Count > 1;
		if (NextButton)
		{
			NextButton.SetActive(canBrowse);
		}
		if (PreviousButton)
		{
			PreviousButton.SetActive(canBrowse);
		}
		Detail.Populate(card);
	}

	/// <summary>
	/// A unit on the battlefield: a battle snapshot, so the upgrade actions are hidden.
	/// </summary>
	public void Populate(CombatFieldSlot slot)
	{
		SetLevelDataVisible(false);
		Populate(slot.CardData);
	}

	public void SetLevelDataVisible(bool visible)
	{
		Detail.SetLevelDataVisible(visible);
	}

	/// <summary>
	/// Goes straight to feeding XP items to the shown hero.
	/// </summary>
	public void GoToLevelUpCard()
	{
		Detail.OnXPItemsTapped();
	}

	public void OnNextTapped()
	{
		Browse(1);
	}

	public void OnPreviousTapped()
	{
		Browse(-1);
	}

	private void Browse(int step)
	{
		if (browseList == null || browseList.Count == 0)
		{
			return;
		}
		browseIndex = (browseIndex + step + browseList.Count) % browseList.Count;
		Detail.Populate(browseList[browseIndex]);
	}
}
