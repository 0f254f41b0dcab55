/*
 * Provides queries over the quest list, the sort order shared with the popup, local claiming
 * followed by a server request, and a check for whether a quest's building or hero requirement has
 * a running task.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.Purchasing;

///////////////////////////
// QuestManager
///////////////////////////
public partial class QuestManager : AbstractManager
{
	public ServiceQuestData GetQuest(int id)
	{
		return _quests.Find(quest => quest.QuestID == id);
	}

	public List<ServiceQuestData> GetQuests(Predicate<ServiceQuestData> predicate)
	{
		return _quests.FindAll(predicate);
	}

	public int QuestSort(ServiceQuestData x, ServiceQuestData y)
	{
		// Higher Status values come first, and ties go to lower Order; for example, two quests of
		// equal status with Order 2 and 5 sort 2 first.
		int result = y.Status.CompareTo(x.Status);
		if (result == 0)
		{
			result = x.Order.CompareTo(y.Order);
		}

		return result;
	}

	public ServiceQuestData GetToastedQuest()
	{
		List<ServiceQuestData> quests = new List<ServiceQuestData>(_quests);
		// Toast candidates exclude claimed quests and timed quests that are still open; the first
		// candidate after QuestSort is returned, or null if none remain.
		quests.RemoveAll(q => q.Status == ServiceQuestData.QUEST_STATUS_CLAIMED || ((q.EndTime > 0) && q.Status == ServiceQuestData.QUEST_STATUS_OPEN));
		quests.Sort(QuestSort);

		return quests != null && quests.Count > 0 ? quests[0] : null;
	}

	public bool IsAnyQuestComplete()
	{
		return Managers.Quests.GetQuests(quest => (quest.EndTime <= 0 && quest.Status == ServiceQuestData.QUEST_STATUS_COMPLETE)).Count > 0;
	}

	public void CompleteQuest(ServiceQuestData quest, APICallback callback = null)
	{
		// Marks the matching quest claimed and broadcasts before the server call, so the UI shows
		// the claim at once; the quest must be in _quests with the same QuestID.
		_quests.Find(q => (q.QuestID == quest.QuestID)).Status = ServiceQuestData.QUEST_STATUS_CLAIMED;
		Messenger.Broadcast("UPDATED_DATA_QUESTS");
		
		Managers.Audio.PlaySound( AudioKeys.QUEST_COMPLETE );

		StartCoroutine(ServerAPI.CompleteQuest(quest.QuestID, callback));
	}

	public bool IsQuestTaskInProgress(ServiceQuestData quest)
	{
		foreach (ServiceTaskData task in Managers.Task.GetAllTasks())
		{
			switch (task.Category)
			{
				case ServiceTaskData.TaskType.Construction:
					// The null-conditional chain makes a quest without a building requirement
					// compare unequal, so it never matches.
					if (quest.Type == ServiceQuestData.QUEST_TYPE_BUILDINGS && quest.BuildingReq?.Building?.BuildingID == task.TaskID2)
					{
						return true;
					}
					break;

				case ServiceTaskData.TaskType.HeroAssignment:
					if (quest.Type == ServiceQuestData.QUEST_TYPE_HERO && quest.HeroReq?.AssignHeroMastery == task.TaskID2)
					{
						return true;
					}
					break;
			}
		}

		return false;
	}
}
