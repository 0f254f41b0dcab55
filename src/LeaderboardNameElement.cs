/*
 * Shows one leaderboard row: a medal sprite for ranks 1 to 3 or the rank as text otherwise, then
 * the name and floored score. Populate always resets the text colors, and SetToBlue recolors them
 * afterwards to mark the current player.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardNameElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    Sprite Rank1Sprite;

    [SerializeField]
    Sprite Rank2Sprite;

    [SerializeField]
    Sprite Rank3Sprite;

    [SerializeField]
    Image RankIcon;

    [SerializeField]
    SynTextMeshPro RankLabel;

    [SerializeField]
    SynTextMeshPro Name;

    [SerializeField]
    SynTextMeshPro Value;

    [SerializeField]
    Color defaultColor;

    [SerializeField]
    Color blueColor;

    ServiceLeaderboardUserData _userData;

    public ServiceLeaderboardUserData UserData => _userData;

	public void Populate( DataObject ud )
	{
        _userData = ud as ServiceLeaderboardUserData;

        // Ranks 1, 2 and 3 get their medal sprite and hide the number; any other rank, including 0
        // or a negative one, shows the number as text.
        if (_userData.Rank == 1)
        {
            RankIcon.gameObject.SetActive(true);
            RankLabel.gameObject.SetActive(false);
            RankIcon.sprite = Rank1Sprite;
        }
        else if (_userData.Rank == 2)
        {
            RankIcon.gameObject.SetActive(true);
            RankLabel.gameObject.SetActive(false);
            RankIcon.sprite = Rank2Sprite;
        }
        else if (_userData.Rank == 3)
        {
            RankIcon.gameObject.SetActive(true);
            RankLabel.gameObject.SetActive(false);
            RankIcon.sprite = Rank3Sprite;
        }
        else
        {
            RankIcon.gameObject.SetActive(false);
            RankLabel.gameObject.SetActive(true);
            RankLabel.text = string.Format("{0}", _userData.Rank);
        }

        if (Name)
        {
            Name.text = string.Format("{0}", _userData.Name);
            // Resetting the color on every populate means an element reused for another row loses
            // an earlier blue tint.
            Name.color = defaultColor;
        }

        if (Value)
        {
            // A value string such as "87.6" is shown as 87.
            Value.text = string.Format("{0}", Mathf.FloorToInt(_userData.Value.ToFloat()));
            Value.color = defaultColor;
        }
    }

    /// <summary>
    /// LeaderboardPopup calls this for the current player's row.
    /// </summary>
    public void SetToBlue()
    {
        if (Name)
        {
            Name.color = blueColor;
        }

        if (Value)
        {
            Value.color = blueColor;
        }
    }

    GameObject IDataElement.gameObject { get { return this.gameObject; } }
}
