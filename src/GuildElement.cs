/*
 * Shows a guild's name, its member count against the guild cap and its total rating. The guild
 * data is exposed in a public field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class GuildElement : MonoBehaviour, IDataElement
{
	[ SerializeField ] SynTextMeshPro NameLabel;
	[ SerializeField ] SynTextMeshPro MembersLabel;
	[ SerializeField ] SynTextMeshPro StrengthLabel;
    
	public ServiceGuildData GuildData;

	public void Populate(DataObject data)
	{
		GuildData = data as ServiceGuildData;
        
		NameLabel.text = GuildData.Name;
		// The member count and Managers.Guild.MaxMembers, for example 12 and 30, fill the
		// localized value-of-cap format.
		MembersLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_val_OF_cap, GuildData.NumMembers, Managers.Guild.MaxMembers);
		StrengthLabel.text = GuildData.TotalRating.ToString();
	}

	GameObject IDataElement.gameObject { get{ return gameObject; } }
}
