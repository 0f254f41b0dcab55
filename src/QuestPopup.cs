/*
 * Shows grouped quests under three tabs and a reward panel for the selected quest. While enabled,
 * it rebuilds on every UPDATED_DATA_QUESTS broadcast. RefreshQuestList builds the groups for the
 * current tab, fills the list, updates the completion badge and clears the reward panel. It then
 * selects the first quest of the first group, which fills the XP and item rewards and highlights
 * that row.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class QuestPopup : MonoBehaviour
{
    [SerializeField] private DataList	RewardsList;
    [SerializeField] private ItemInvElement	XPReward;

    [SerializeField] private DataList	QuestGroupsList;

    [SerializeField] private ToggleButton[] Buttons;

	[SerializeField] private TextMeshProUGUI CompletionNotifLabel;
	[SerializeField] private GameObject CompletionNotif;
	[SerializeField] private GameObject DailyNotif;

    private int tabSelected = 0;

	public static string ResourcePath
	{
		get { return "Quest Popup"; }
	}

    void OnEnable()
    {
        // The list also refreshes immediately, so it is current on open; OnDisable removes the
        // listener.
        Messenger.AddListener( "UPDATED_DATA_QUESTS", RefreshQuestList );
		RefreshQuestList();
	}

    void OnDisable()
    {
        Messenger.RemoveListener( "UPDATED_DATA_QUESTS", RefreshQuestList );
	}

	public void OnQuestSelected(QuestElement element)
	{
		if (element == null)
		{
			return;
		}

		if ( XPReward )
		{
			// The XP element is hidden for a zero reward but is still populated.
			XPReward.gameObject.SetActive( element.QuestData.XPReward != 0 );
			XPReward.Populate( new ServiceUserItemData( ServiceItemDefinition.PlayerXPID, element.QuestData.XPReward ) );
		}

		if ( RewardsList )
		{
			RewardsList.Populate( element.QuestData.ItemRewards );
		}

		// Every row in every group is unhighlighted first, so only the chosen row stays
		// highlighted.
		foreach (IDataElement e in QuestGroupsList.Elements)
		{
			(e as QuestGroupElement).DeselectElements();
		}

		element.OnSelected(true);
    }

    public void OnTabSelected(int index)
	{
        foreach ( ToggleButton b in Buttons )
		{
			b.SetSelected( false );
        }

        tabSelected = index;
        RefreshQuestList();
    }

    private QuestGroupElement.ServiceQuestGroupsData CreateGroup(int questType, List<ServiceQuestData> exclusions )
    {
        QuestGroupElement.ServiceQuestGroupsData result = null;

		// Picks open, untimed quests of one type that no earlier group already shows.
		List<ServiceQuestData> quests = Managers.Quests.GetQuests( quest => (	quest.EndTime <= 0 && 
                                                                                quest.Status == ServiceQuestData.QUEST_STATUS_OPEN && 
                                                                                quest.Type == questType &&
                                                                                !exclusions.Contains( quest ) ));
		if (quests.Count > 0)
		{
			quests.Sort( (x, y) => x.Order.CompareTo( y.Order ) );
			// Caps the group; for example, 8 matches with a cap of 5 keep the 5 with the lowest
			// Order.
			quests = quests.GetRange( 0, Mathf.Min( quests.Count, Managers.Quests.MaxQuestsPerCategory ) );
            result = new QuestGroupElement.ServiceQuestGroupsData( ServiceQuestData.GetTypeName( questType ), quests );
		}

        return result;
    }

    private void RefreshQuestList()
    {
		List<ServiceQuestData> quests = null;
		List<ServiceQuestData> completionQuests = Managers.Quests.GetQuests( quest => (quest.EndTime <= 0 && quest.Status == ServiceQuestData.QUEST_STATUS_COMPLETE ));
		List<ServiceQuestData> includedQuests = new List<ServiceQuestData>();
		List<QuestGroupElement.ServiceQuestGroupsData> data = new List<QuestGroupElement.ServiceQuestGroupsData>();

		QuestGroupElement.ServiceQuestGroupsData element = null;

		switch (tabSelected)
		{
			case 0:
                                                                    // Tab 0 shows a single "Recommended" quest chosen by
                                                                    // QuestSort, then all completed untimed quests, then
                                                                    // one group per type.
                                                                    quests = Managers.Quests.GetQuests( quest => (quest.EndTime <= 0 && quest.Status == ServiceQuestData.QUEST_STATUS_OPEN ));
            if (quests.Count > 0)
            {
                quests.Sort( Managers.Quests.QuestSort );
				element = new QuestGroupElement.ServiceQuestGroupsData("Recommended", quests.GetRange( 0, 1 ));
				data.Add( element );
				includedQuests.AddRange( element.Quests );
			}

			quests = new List<ServiceQuestData>( completionQuests );
			if (quests.Count > 0)
			{
				quests.Sort( Managers.Quests.QuestSort );
				element = new QuestGroupElement.ServiceQuestGroupsData("Completed", quests);
				data.Add( element );
				includedQuests.AddRange( element.Quests );
			}

			// Types 1 to 9 are tried in order, and includedQuests keeps growing, so a quest
			// already shown under Recommended or an earlier type does not appear again.
			for( int i = 1; i <= 9; i++)
			{
                element = CreateGroup( i, includedQuests );
				if (element != null)
				{
					data.Add( element );
					includedQuests.AddRange( element.Quests );
				}
            }  

			break;

		case 1:
			// Tab 1 takes timed quests of any status; the group timer uses the earliest end time,
			// so end times 500 and 300 give 300.
			quests = Managers.Quests.GetQuests(quest => quest.EndTime > 0);
			if (quests.Count > 0)
			{
				long endTime = quests[0].EndTime;
				for (int i = 0; i < quests.Count; i++)
				{
					endTime = quests[i].EndTime < endTime ? quests[i].EndTime : endTime;
				}

				quests.Sort(Managers.Quests.QuestSort);

				data.Add(new QuestGroupElement.ServiceQuestGroupsData("Daily", quests, endTime ));
			}
			break;

		case 2:
			// Tab 2 lists every quest unfiltered.
			data.Add(new QuestGroupElement.ServiceQuestGroupsData("Debug Full Active List", new List<ServiceQuestData>(Managers.Quests.Quests)));
			break;
		}
        
		if (QuestGroupsList)
		{
			QuestGroupsList.Populate(data);
		}

		if (CompletionNotifLabel)
		{
			// The badge counts completed untimed quests whichever tab is open, and it is blank and
			// hidden when there are none.
			CompletionNotifLabel.text = AssetUtils.IsNullOrEmpty(completionQuests) ? string.Empty : completionQuests.Count.ToString();
		}

		if (CompletionNotif)
		{
			CompletionNotif.SetActive(!AssetUtils.IsNullOrEmpty(completionQuests));
		}

		if (DailyNotif)
		{
			DailyNotif.SetActive(false);
		}

		if ( XPReward )
		{
			XPReward.gameObject.SetActive( false );
		}

		if ( RewardsList )
		{
			// The reward panel is emptied here; the selection step below may fill it again.
			RewardsList.Populate( new List<ServiceUserItemData>() );
		}

		// An empty tab has no group to select.
		if (QuestGroupsList != null && QuestGroupsList.Elements.Count > 0 && (QuestGroupsList.Elements[0] as QuestGroupElement) != null)
		{
			// If the first group has no rows, for example because it is collapsed, the element is
			// null and OnQuestSelected returns, leaving the panel empty.
			OnQuestSelected((QuestGroupsList.Elements[0] as QuestGroupElement).GetSelectableElement());
		}
    }
}
