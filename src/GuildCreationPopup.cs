using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GuildCreationPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Guild Creation Popup"; } }

	[ SerializeField ] public Button CreateGroup;

	string guildName;

	/// <summary>
	/// The name is cleared every time the popup opens, which also turns the create button off until
	/// a name is typed.
	/// </summary>
	void OnEnable()
	{
		OnGuildNameSet(string.Empty);
	}

	public void OnGuildNameSet(string name)
	{
		guildName = name;
		// A name made only of spaces keeps the button off; CreateGuild refuses it too.
		CreateGroup.interactable = !string.IsNullOrWhiteSpace(guildName);
	}

	public void CreateGuild()
	{
		if(!string.IsNullOrWhiteSpace(guildName))
		{
			Managers.Guild.CreateGuild(guildName);
		}
	}
}
