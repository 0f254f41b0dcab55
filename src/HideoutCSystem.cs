/*
 * Keeps the hideout buildings in one singleton that is created on demand. Every frame it matches
 * each building's cell to its construction task and updates both the building and its UI widget.
 * Register creates the host GameObject and the list on its first call.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Analytics;
using DorvaDex;

public class HideoutCSystem : SynapseBehaviourSingleton<HideoutCSystem>
{
    List<HideoutBuilding> buildings;

    #region Singleton?
	public static void Register(HideoutBuilding building)
    {
        if (!HasInstance)
        {
            var obj = new GameObject("HideoutCSystem");
            obj.AddComponent<HideoutCSystem>();

            HideoutCSystem.Instance.buildings = new List<HideoutBuilding>();
        }

        HideoutCSystem.Instance.buildings.Add(building);
    }
    #endregion

    void Update()
    {
        int numTasks = Managers.Task.Count;
        long time = AbstractManagers.GameTime.seconds;
		
        foreach (var building in buildings)
        {
            if (building.Cell == null)
                continue;

            building.BuildingUI.UpdateBuildingUI(building.Cell);


            long taskEndTime = 0;
            long taskSeconds = 0;
			
            // The first Construction task whose TaskID1 equals this cell's ID is used. With no
            // match, taskEndTime stays 0, so timeRemaining is negative and the building shows as
            // not under construction.
            for(int t = 0; t < numTasks; t++)
            {
                var task = Managers.Task[t];

                if (task.Category != ServiceTaskData.TaskType.Construction)
                    continue;

                if(task.TaskID1 != building.Cell.CellID)
                    continue;

                taskEndTime = task.EndTime;
                taskSeconds = task.EndTime - task.StartTime;
                break;
            }

			// Example: a task running from 400 to 1000, checked at 700, gives 300 seconds
			// remaining out of 600.
			long timeRemaining = taskEndTime - time;

			building.SetConstructionStatus(timeRemaining > 0);
            building.BuildingUI.SetConstructionStatus(timeRemaining, taskSeconds);

			if(building.IsGenerator)
				building.UpdateGeneratorStatus();
        }
    }
}
