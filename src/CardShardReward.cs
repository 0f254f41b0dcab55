/*
 * Displays one reward entry, either shards of a specific unit or a quantity of random units,
 * chosen by the runtime type of the data. For shards it looks up the player's owned card and the
 * cost of its next rank. It then animates the count and fill bar from the current shard total to
 * the total after the reward, and attaches a tooltip naming the card.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardShardReward : MonoBehaviour, IDataElement
{
    [SerializeField]
    private Image portrait;
    [SerializeField]
    private TextMeshProUGUI nameLabel;
    [SerializeField]
    private TextMeshProUGUI countLabel;
    [SerializeField]
    private Image fill;
    [SerializeField]
    private Sprite barFillComplete;
    [SerializeField]
    private Sprite barFill;
    [SerializeField]
    private GameObject arrow;
    [SerializeField]
    private GameObject barRoot;

    private ServiceCardData cardData;
    private CardsManager.ServiceRankCostData rankCost;

    public void Populate(DorvaDex.Data.DataObject data)
    {
        ServiceUnitShardData shardData = data as ServiceUnitShardData;
        ServiceRandomUnitData randomUnitData = data as ServiceRandomUnitData;
        // Data of any other type leaves the element untouched.
        if (shardData != null)
        {
            PopulateShards(shardData);
        }
        else if (randomUnitData != null)
        {
            PopulateRandom(randomUnitData);
        }
    }

    private void PopulateRandom(ServiceRandomUnitData randomUnitData)
    {
        if(countLabel)
        {
            countLabel.gameObject.SetActive(true);
            countLabel.text = randomUnitData.Quantity.ToString();
        }

        if (portrait)
        {
            Managers.Card.LoadRandomCardPortrait((x) => portrait.sprite = x, CardsManager.CardPortraitStyle.Shard);
        }

        if (nameLabel)
        {
            nameLabel.text = string.Empty;
        }
    }

    private void PopulateShards(ServiceUnitShardData shardData)
    {
        Card cardDef = Managers.Card.GetCard(shardData.UnitID);
        cardData = Managers.Deck.GetCardFromID(shardData.UnitID);
        if (cardData)
        {
            // The cost of the next rank, Rank + 1, which UpdateShardQuantityVisual measures
            // progress against.
            rankCost = Managers.Card.GetRankCost(cardData.Rank + 1);
        }

        if (barRoot)
        {
            barRoot.gameObject.SetActive(true);
        }

        if (fill && cardData)
        {
            // Tweens from the owned shards to the owned plus rewarded shards; with 3 owned and 5
            // rewarded it runs from 3 to 8, calling UpdateShardQuantityVisual by name with each
            // value.
            iTween.ValueTo(
                base.gameObject,
				iTween.Hash(
					"to", (int)(cardData.Shards + shardData.Quantity),
					"from", cardData.Shards,
					"time", 1.0f,
					"onupdate", "UpdateShardQuantityVisual",
					"onupdatetarget", gameObject
				)
			);
        }
        else if (countLabel)
        {
            countLabel.text = shardData.Quantity.ToString();
        }
        countLabel.text = shardData.Quantity.ToString();

        if (portrait)
        {
            Managers.Card.LoadCardPortrait(shardData.UnitID, (x) => portrait.sprite = x, CardsManager.CardPortraitStyle.Shard);
        }

        if (nameLabel)
        {
            nameLabel.text = cardDef.Name;
        }
        shardData.Title = cardDef.Name;
        // The tooltip description takes the label's current text, which is the reward quantity
        // just written.
        shardData.Desc = countLabel.text;
        UtilitiesUI.MakeInfoToolTip(gameObject, shardData, 0.3f);
    }

    /// <summary>
    /// Against a cost of 10, a value of 8 shows 8/10, fills the bar to 0.8 and keeps the arrow
    /// hidden; at 10 or more, the bar switches to the complete sprite and the arrow appears.
    /// </summary>
    private void UpdateShardQuantityVisual(int value)
    {
        if (countLabel)
        {
            countLabel.text = value.ToString() + "/" + rankCost.Shards.ToString();
        }
        if (fill)
        {
            fill.fillAmount = (float)value / (float)rankCost.Shards;
        }

        fill.sprite = value >= rankCost.Shards ? barFillComplete : barFill;
        arrow.SetActive(value >= rankCost.Shards);
    }

    GameObject IDataElement.gameObject => this.gameObject;
}
