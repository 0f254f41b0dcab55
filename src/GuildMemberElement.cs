using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row for a guild member, an invited player or a player found by a recruit search: name, level,
/// squad power, office (name, colour and icon) and how recently the player was active. Its buttons
/// pass the row to the popup that lists it (view, invite, revoke).
/// </summary>
public class GuildMemberElement : MonoBehaviour, IDataElement
{
	[SerializeField] SynTextMeshPro NameLabel = null;
	[SerializeField] SynTextMeshPro LevelLabel = null;
	[SerializeField] SynTextMeshPro PowerLabel = null;
	[SerializeField] SynTextMeshPro RankLabel = null;
	[SerializeField] Image RankIcon = null;
	[SerializeField] SynTextMeshPro ActivityLabel = null;
	[SerializeField] Image ActivityIcon = null;

	public ServiceGuildMemberData GuildMemberData { get; private set; }

	public void Populate(DataObject data)
	{
		GuildMemberData = data as ServiceGuildMemberData;

		NameLabel.text = GuildMemberData.Name;
		LevelLabel.text = Localization.FormatLookup(LocalizationKeys.FMT_LEVEL_VAL, GuildMemberData.Level);
		PowerLabel.text = GuildMemberData.TotalSquadPower.ToString();

		ServiceGuildRankData rank;
		Managers.Guild.Ranks.TryGetValue(GuildMemberData.Office, out rank);
		RankLabel.gameObject.SetActive(rank != null && rank.PowerID != GuildManager.GuildOffice.NonMember);
		RankIcon.gameObject.SetActive(rank != null && rank.Icon != null);
		if (rank != null)
		{
			RankLabel.text = rank.Name;
			RankLabel.color = rank.Color;
			if (rank.Icon != null)
			{
				AssetUtils.Load<Sprite>(rank.Icon, sprite => RankIcon.sprite = sprite);
			}
		}

		ActivityLabel.text = Managers.Guild.GetActivityString(GuildMemberData.LastUpdateTime);
		AssetUtils.Load<Sprite>(Managers.Guild.GetActivityIconAsset(GuildMemberData.LastUpdateTime), sprite => ActivityIcon.sprite = sprite);
	}

	GameObject IDataElement.gameObject { get { return gameObject; } }
}
