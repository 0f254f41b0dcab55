using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero sheet: the card, its 3D model, level, power and shards, and the actions that upgrade it
/// (level up with hero XP, feed XP items, rank up or unlock). After an upgrade the upgrade pane
/// shows the stats before and after.
/// </summary>
public class CardDetail : MonoBehaviour
{
	[SerializeField] private CardUI CardView;
	[SerializeField] private GameObject ArtSlot;
	[SerializeField] private SynTextMeshPro LevelLabel;
	[SerializeField] private SynTextMeshPro PowerLabel;
	[SerializeField] private SynTextMeshPro ShardLabel;
	[SerializeField] private GameObject LevelDataGroup;
	[SerializeField] private Button LevelUpButton;
	[SerializeField] private Button XPItemsButton;
	[SerializeField] private Button RankUpButton;
	[SerializeField] private SynTextMeshPro RankUpLabel;
	[SerializeField] private CardDetailUpgradePane UpgradePane;

	private bool levelDataVisible = true;

	public ServiceCardData CardData { get; private set; }

	public void Populate(ServiceCardData card)
	{
		CardData = card;
		if (UpgradePane)
		{
			UpgradePane.gameObject.SetActive(false);
		}
		if (CardView)
		{
			CardView.Load(card, false);
		}
		if (ArtSlot && card.Definition != null)
		{
			Managers.Card.LoadHeroModel(ArtSlot, card.UnitID);
		}
		if (LevelLabel)
		{
			LevelLabel.text = card.Level.ToString();
		}
		if (PowerLabel)
		{
			PowerLabel.text = card.GetValueWithCardMods(100).ToString();
		}

		int? nextRankShards = Managers.Card.GetShardCostForRank(card.Rank + 1);
		if (ShardLabel)
		{
			ShardLabel.text = nextRankShards.HasValue ? string.Format("{0}/{1}", card.Shards, nextRankShards.Value) : card.Shards.ToString();
		}

		bool canLevel = card.IsUsable && card.Level < Managers.User.GetMaxHeroLevel();
		if (LevelUpButton)
		{
			LevelUpButton.interactable = canLevel;
		}
		if (XPItemsButton)
		{
			XPItemsButton.interactable = canLevel;
		}
		if (RankUpButton)
		{
			RankUpButton.gameObject.SetActive(nextRankShards.HasValue);
		}
		if (RankUpLabel)
		{
			RankUpLabel.LocalizationKey = card.IsUsable ? LocalizationKeys.POWER_UP : LocalizationKeys.UNLOCK;
		}
		SetLevelDataVisible(levelDataVisible);
	}

	/// <summary>
	/// Hides the progress and upgrade actions, e.g. for a unit seen in battle.
	/// </summary>
	public void SetLevelDataVisible(bool visible)
	{
		levelDataVisible = visible;
		if (LevelDataGroup)
		{
			LevelDataGroup.SetActive(visible);
		}
	}

	/// <summary>
	/// Called once a reply has upgraded the shown unit (the managers have already read it): the
	/// sheet moves to the unit's new copy and the pane compares it with the old one. When the sheet
	/// already showed the new copy, the old one is rebuilt one step back for each upgrade kind.
	/// </summary>
	public void OpenWithModification(JSONObject resp, CardDetailUpgradePane.UpgradeType type)
	{
		ServiceCardData pre = CardData;
		ServiceCardData post = Managers.Deck.GetCardFromID(pre.UnitID) ?? pre;
		if (post.Level == pre.Level && post.Rank == pre.Rank && post.Mastery == pre.Mastery)
		{
			pre = new ServiceCardData(post.UnitID,
				post.Level - ((type & CardDetailUpgradePane.UpgradeType.LevelUp) != 0 ? 1 : 0),
				post.Rank - ((type & CardDetailUpgradePane.UpgradeType.RankUp) != 0 ? 1 : 0),
				post.Mastery - ((type & CardDetailUpgradePane.UpgradeType.MasteryUp) != 0 ? 1 : 0),
				post.XP, post.Shards);
		}

		Populate(post);
		if (UpgradePane)
		{
			UpgradePane.gameObject.SetActive(true);
			UpgradePane.Populate(pre, post, type);
		}
	}

	public void CloseUpgradePane()
	{
		if (UpgradePane)
		{
			UpgradePane.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Levels the hero to a chosen level, paid with hero XP and cash.
	/// </summary>
	public void OnLevelUpTapped()
	{
		HeroXPPopup popup = ResourcePopup.StaticLoadAndOpenPopup<HeroXPPopup>();
		if (popup)
		{
			popup.Populate(CardData, this);
		}
	}

	/// <summary>
	/// Feeds XP items to the hero.
	/// </summary>
	public void OnXPItemsTapped()
	{
		XPLevelUpPopup popup = ResourcePopup.StaticLoadAndOpenPopup<XPLevelUpPopup>();
		if (popup)
		{
			popup.Populate(CardData, this);
		}
	}

	/// <summary>
	/// Ranks the hero up, or unlocks it at rank 0. Short of shards or items, a message lists what
	/// is missing and nothing is sent.
	/// </summary>
	public void OnRankUpTapped()
	{
		CardsManager.ServiceRankCostData cost = Managers.Card.GetRankCost(CardData.Rank + 1);
		if (cost == null)
		{
			return;
		}
		if (!CardData.CanRankUp())
		{
			ShowMissing(cost);
			return;
		}

		ServiceCardData pre = CardData;
		Managers.Card.RankUp(CardData, resp => {
			ServiceCardData post = Managers.Deck.GetCardFromID(pre.UnitID);
			if (this == null || post == null || post.Rank <= pre.Rank)
			{
				return;
			}
			OpenWithModification(resp, CardDetailUpgradePane.UpgradeType.RankUp);
			if (!pre.IsUsable && !Managers.Deck.UnlockedHeroes.IsNullOrEmpty())
			{
				HeroUnlockedPopup unlocked = ResourcePopup.StaticLoadAndOpenPopup<HeroUnlockedPopup>();
				if (unlocked)
				{
					unlocked.Populate();
				}
			}
		});
	}

	private void ShowMissing(CardsManager.ServiceRankCostData cost)
	{
		string message = string.Empty;
		if (CardData.Shards < cost.Shards)
		{
			message += string.Format("\nShards {0}/{1}", CardData.Shards, cost.Shards);
		}
		foreach (ServiceUserItemData item in cost.Items)
		{
			long owned = Managers.Inventory.GetNumUserItem(item.ItemID);
			if (owned < item.Quantity)
			{
				ServiceItemDefinition definition = Managers.Inventory.GetItem(item.ItemID);
				message += string.Format("\n{0} {1}/{2}", definition != null ? definition.GetTitle() : item.ItemID.ToString(), owned, item.Quantity);
			}
		}

		MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
		if (popup)
		{
			popup.ShowMessage(Managers.Localization.Lookup(LocalizationKeys.MISSING_REQUIREMENTS), message.TrimStart(), Managers.Localization.Lookup(LocalizationKeys.OK));
		}
	}
}
