/*
 * Shows a card in the UI: portrait, name, a colour-coded health line, power, skill text, level
 * pips, shard and XP bars, a rank-based frame and background, and affinities. Refresh blanks the
 * text fields when there is no data or definition. Otherwise it loads the portrait asynchronously,
 * dims images for unusable cards, then fills in stats and affinities. Stats come from card data
 * scaled by its mods, or from the stat handler when one is set. GainXP animates XP and level-ups
 * on the bar without writing to the card data.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardUI : CardVisual
{
	[SerializeField] protected Image Art;
	[SerializeField] protected TextMeshProUGUI NameLabel;
	[SerializeField] protected bool ShowMaxHealth = true;
	[SerializeField] protected TextMeshProUGUI HealthLabel;
	[SerializeField] protected TextMeshProUGUI AltLabel;
	[SerializeField] protected ProgressBar XPBar;
	[SerializeField] protected ProgressBar ShardsBar;
	[SerializeField] protected DataList skills;
	[SerializeField] protected TextMeshProUGUI SkillsLabel;
	[SerializeField] protected List<Image> levels;
	[SerializeField] protected GameObject[] HiddenWhenUnaquiredObjects;
	[SerializeField] private Image cardFrame;
	[SerializeField] private Image cardBG;
	[SerializeField] private Sprite[] frames;
	[SerializeField] private Sprite[] BGs;
	[SerializeField] protected AffinityList Affinities;
	[SerializeField] private string HealthFormatString = "Health <color={2}>{0}<color={4}><sub>/<color={3}>{1}";
	[SerializeField] private string CombatFormatString = "Power {0}";
	public GameObject ComboEffect;

	[SerializeField] protected Sprite levelOn;
	[SerializeField] protected Sprite levelOff;

	public override bool IsFlipped
	{
		get
		{
			return false;
		}
	}
	public override void FlipArt(bool value)
	{
		var scale = Art.transform.localScale;
		// Passing true negates the portrait's X scale, mirroring it; false leaves it unchanged, so
		// two calls with true restore the original.
		scale.x *= value ? -1 : 1;
		Art.transform.localScale = scale;
	}

	public override void SetRotation(float rotation)
	{
	}

	public override void Refresh(bool Jump = false)
	{
		if (CardData == null || CardData.Definition == null)
		{
			if (NameLabel)
				NameLabel.text = string.Empty;
			if (HealthLabel)
				HealthLabel.text = string.Empty;
			if (AltLabel)
				AltLabel.text = string.Empty;
			if (SkillsLabel)
				SkillsLabel.text = string.Empty;
			if (Affinities)
				Affinities.Clear();
			return;
		}

		if (Art != null)
		{
			Managers.Card.LoadCardPortrait(CardData.UnitID, (Sprite x) => { this.Art.sprite = x; }, CardsManager.CardPortraitStyle.Shard);
		}

		if (NameLabel != null)
		{
			NameLabel.text = CardData.Definition.Name;
		}

		AdjustImagesColor();

		RefreshStatsDisplay();
		RefreshAffinities();
	}

	public override void RefreshStatsDisplay()
	{
		int level = CardData == null ? 1 : CardData.Level;
		int health = CardData.GetValueWithCardMods(CardData.Definition.Health);
		int attack = CardData.GetValueWithCardMods(CardData.Definition.Attack);
		int currentHealth = handler == null ? health : handler.GetHealth();
		int maxHealth = handler == null ? health : handler.GetMaxHealth();
		float healthRatio = (float)currentHealth / (float)maxHealth;
		if (HealthLabel != null)
		{
			string colorString = "\"white\"";
			// Thresholds: exactly full is white, above full is green, at least half is yellow, at
			// least a quarter is orange, and anything lower is red. For example, 30 of 80 gives
			// 0.375, which is orange.
			string healthColor = Mathf.Approximately(healthRatio, 1.0f) ? colorString :
				healthRatio > 1.0f ? "\"green\"" :
				healthRatio >= 0.5f ? "\"yellow\"" :
				healthRatio >= 0.25f ? "#FF9900" : "\"red\"";
			// Compares the current maximum with the card-mod health, so a handler maximum of 120
			// against 100 gives 1.2, which is green.
			float maxRatio = (float)maxHealth / (float)health;
			string maxColor = Mathf.Approximately(maxRatio, 1.0f) ? colorString :
				maxRatio > 1.0f ? "\"green\"" :
				maxRatio >= 0.5f ? "\"yellow\"" :
				maxRatio >= 0.25f ? "#FF9900" : "\"red\"";
			// The format arguments are current health, max health, health colour, max colour and
			// the white reset colour; the named colours carry their own quotes for the rich-text
			// tags.
			HealthLabel.text = string.Format(HealthFormatString, currentHealth, maxHealth, healthColor, maxColor, colorString);
		}

		if (AltLabel)
		{
			AltLabel.text = string.Format(CombatFormatString, attack);
		}

		if (SkillsLabel)
			SkillsLabel.text = CardData.GetSkillText();

		if (levels != null)
			for (int i = 0; i < levels.Count; i++)
			{
				// The first `level` pips use levelOn: level 3 with five pips lights pips 0 to 2.
				levels[i].sprite = i < level ? levelOn : levelOff;
			}

		if (ShardsBar != null)
		{
			// The shard bar appears only for rank-0 cards that hold shards and have a defined
			// rank-1 shard cost; it shows shards against that cost.
			if (CardData == null || CardData.Rank >= 1
				 || CardData.Shards == 0)
			{
				ShardsBar.gameObject.SetActive(false);
			}
			else
			{
				var next = Managers.Card.GetShardCostForRank(CardData.Rank + 1);
				if (next.HasValue)
				{
					ShardsBar.gameObject.SetActive(true);
					ShardsBar.SetValue(CardData.Shards, next.Value);
				}
				else
				{
					ShardsBar.gameObject.SetActive(false);
				}
			}
		}

		if (XPBar != null)
		{
			if (CardData != null)
			{
				XPBar.gameObject.SetActive(true);
				// Shows progress as XP against the requirement for the current level.
				XPBar.SetValue(CardData.XP, Managers.Card.GetXPReqForLevel(level));
			}
			else
			{
				XPBar.gameObject.SetActive(false);
			}
		}

		if (cardFrame != null && frames.Length > 0)
			cardFrame.sprite = frames[Mathf.Clamp(CardData.Rank - 1, 0, frames.Length - 1)];
		if (cardBG != null && BGs.Length > 0)
			cardBG.sprite = BGs[Mathf.Clamp(CardData.Rank - 1, 0, BGs.Length - 1)];

		//Hide when this card is unaquired.
		if (HiddenWhenUnaquiredObjects != null)
			foreach (var go in HiddenWhenUnaquiredObjects)
				go.SetActive(CardData.Rank > 0);
	}

	Image[] images;
	Dictionary<Image, Color> imageMap = new Dictionary<Image, Color>();
	public void AdjustImagesColor()
	{
		// Children are rescanned on every call. Each image's colour is recorded the first time it
		// is seen, so dimming always starts from the original colour instead of compounding.
		images = this.gameObject.GetComponentsInChildren<Image>();
		for (int i = 0; i < images.Length; i++)
		{
			if (!imageMap.ContainsKey(images[i]))
			{
				imageMap.Add(images[i], images[i].color);
			}

			// Unusable (rank 0) cards get a quarter of each channel with alpha forced to 1, so
			// white becomes (0.25, 0.25, 0.25, 1).
			images[i].color = CardData.IsUsable ? imageMap[images[i]] : (imageMap[images[i]] * 0.25f).WithAlpha(1.0f);
		}
	}

	public void GainXP(int val, System.Action levelUp = null)
	{
		int newXP = CardData.XP + val;
		int level = CardData.Level;
		int xpReq = Managers.Card.GetXPReqForLevel(level);
		// Simulates the end state first. For example, 80 XP plus a gain of 50 against a
		// requirement of 100 gives 130, so one level is gained and 30 XP carries toward the next
		// requirement.
		while (newXP > xpReq)
		{
			newXP -= xpReq;
			level++;
			xpReq = Managers.Card.GetXPReqForLevel(level);
		}
		int levelUps = 0;
		// Each time the bar fills, the callback counts one level-up, lights pips for the original
		// level plus the gains so far, and calls levelUp.
		XPBar.SetMaxOutCallback(() =>
		{
			++levelUps;
			if (levels != null)
				for (int i = 0; i < levels.Count; i++)
				{
					levels[i].sprite = i < CardData.Level + levelUps ? levelOn : levelOff;
				}
			if (levelUp != null)
				levelUp();
		});
		// Animates from the card's current XP and requirement to the simulated XP and requirement,
		// passing the number of level-ups; CardData is only read here.
		XPBar.SetValueOverfill(CardData.XP, Managers.Card.GetXPReqForLevel(CardData.Level), newXP, xpReq, level - CardData.Level);
	}

	public void RefreshAffinities()
	{
		if (Affinities)
			Affinities.SetAffinities(CardData);
	}

	/// <summary>
	/// These overloads pass a field slot or another card so the affinity list can compare against
	/// it.
	/// </summary>
	public void MatchAffinitiesTo(CombatFieldSlot slot)
	{
		if (Affinities)
			Affinities.SetAffinities(slot, CardData);
	}

	public void MatchAffinitiesTo(ServiceCardData toMatch)
	{
		if (Affinities)
			Affinities.SetAffinities(toMatch, CardData);
	}
}
