/*
 * Shows one guild feed entry with its message and the time that has passed since it was posted.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class GuildActivityElement : MonoBehaviour, IDataElement
{
	[ SerializeField ] SynTextMeshPro MessageLabel;
	[ SerializeField ] SynTextMeshPro TimeLabel;
	
	public void Populate(DataObject data)
	{
		ServiceGuildFeedMessageData activity = data as ServiceGuildFeedMessageData;

		MessageLabel.text = activity.GetMessage();
		// Elapsed seconds are the current game time minus FeedTime. TimeConcise shortens them,
		// with 2 as its second argument, and the result goes into the localized "ago" format.
		TimeLabel.text = Localization.FormatLookup(
			LocalizationKeys.FMT_time_AGO, 
			FormatUtils.TimeConcise(DorvaDex.AbstractManagers.GameTime.seconds - activity.FeedTime, 2)
		);
	}

	GameObject IDataElement.gameObject { get{ return gameObject; } }
}
