/*
 * Shows a card's shard progress toward its next rank, with a portrait, a name and a bar filled to
 * current shards over the rank's shard cost. The two-argument Populate also reveals a +N Shards
 * label, which the one-argument Populate hides.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardShardElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    private Image portrait;
    [SerializeField]
    private Image progressBar;
    [SerializeField]
    private TextMeshProUGUI nameLabel;
    [SerializeField]
    private TextMeshProUGUI countLabel;

    protected ServiceCardData cardData;

    public void Populate(DorvaDex.Data.DataObject data, int shardsAdded)
    {
        Populate(data);
        if (countLabel)
        {
            countLabel.gameObject.SetActive(true);
            countLabel.text = $"+{shardsAdded} Shards";
        }
    }

    public void Populate(DorvaDex.Data.DataObject data)
    {
        cardData = data as ServiceCardData;

        Card cardDef = Managers.Card.GetCard(cardData.UnitID);
        int? shardsRemaining = Managers.Card.GetShardCostForRank(cardData.Rank);
        if (portrait)
        {
            Managers.Card.LoadCardPortrait(cardData.UnitID, x => portrait.sprite = x, CardsManager.CardPortraitStyle.Shard);
        }
        if (progressBar)
        {
            // Float division gives the fraction, so 6 shards against a cost of 12 fill half the
            // bar; a rank with no cost leaves the bar empty.
            progressBar.fillAmount = shardsRemaining.HasValue ? (float)cardData.Shards / (float)shardsRemaining.Value : 0f;
        }
        if (nameLabel)
        {
            nameLabel.text = cardDef.Name;
        }

        if (countLabel)
        {
            countLabel.gameObject.SetActive(false);
        }
    }

    GameObject IDataElement.gameObject => this.gameObject;
}
