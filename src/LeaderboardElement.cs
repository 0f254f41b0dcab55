/*
 * Displays one leaderboard summary in a data list: its name, the top entry's name and floored
 * value, and a background sprite that reflects selection. Populate fills it from a
 * ServiceLeaderboardData and attaches a tooltip sourced from the same data. OnSelected only swaps
 * the background.
 */
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardElement : MonoBehaviour, IDataElement
{
    [SerializeField]
    SynTextMeshPro Title;

    [SerializeField]
    SynTextMeshPro DisplayedName;

    [SerializeField]
    SynTextMeshPro DisplayedValue;

    [SerializeField]
    Sprite SelectedBGSprite;

    [SerializeField]
    Sprite NotSelectedBGSprite;

    [SerializeField]
    Image BG;

    ServiceLeaderboardData _leaderboardData; 

    public ServiceLeaderboardData LeaderboardData => _leaderboardData;

    private void ClosePopup()
    {
        var popup = gameObject.GetComponentInParent<SynapsePopup>();
        if (popup)
        {
            popup.TriggerClosePopup();
        }
    }

	public void Populate( DataObject data )
	{
        // The cast gives null for any other data type, and the reads below need a leaderboard with
        // at least one entry.
        _leaderboardData = data as ServiceLeaderboardData;

        if (Title)
        {
            Title.text = _leaderboardData.Name;
        }

        if (DisplayedName)
        {
            // _leaderboardData.Leaderboard is sorted by value.
            DisplayedName.text = string.Format("Top: {0}", _leaderboardData.Leaderboard[0].Name);
        }

        if (DisplayedValue)
        { 
            // _leaderboardData.Leaderboard is sorted by value.
            DisplayedValue.text = string.Format("{0}", Mathf.FloorToInt(_leaderboardData.Leaderboard[0].Value.ToFloat()));
        }

        if (BG)
        {
            // Each populate starts unselected; LeaderboardPopup then marks one element selected.
            BG.sprite = NotSelectedBGSprite;
        }

        UtilitiesUI.MakeInfoToolTip(this.gameObject, this.LeaderboardData, 0.3f);
    }

    public void OnSelected(bool s)
    { 
        if (BG)
        {
            BG.sprite = s ? SelectedBGSprite : NotSelectedBGSprite;
        }
    }

    GameObject IDataElement.gameObject { get { return this.gameObject; } }
}
