/*
 * Holds the player's timed tasks and the speed-up cost settings, both refreshed from server
 * responses. Lookups filter the task list by category and two IDs. SpeedUp either rushes a task
 * directly when its remaining time is covered by the free allowance, or opens a popup whose
 * confirmation calls the server. When a hero-assignment task succeeds, CompletedTaskCallback shows
 * the card's mastery change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

using DorvaDex.AbstractManagers;
using DorvaDex.Data;

using UnityEngine;
using UnityEngine.UI;

public class TaskManager : AbstractManager {
	/// <summary>
	/// Protected List of Tasks
	/// </summary>
	protected List<ServiceTaskData> _tasks = new List<ServiceTaskData>();
	/// <summary>
	/// Seconds of remaining time that can be skipped at no cost. Set from "speed_up_free_time".
	/// </summary>
	private long speedUpFreeTime = 0L;
	private double speedUpCostBase = 1.00f;
	private double speedUpCostCoef = 0.60f;

	public TaskManager() {
		
	}
	
	public long FreeTime {
		get { return speedUpFreeTime; }
	}

	/// <summary>
	/// Public Tasks List (read only)
	/// </summary>
	/// <value>The tasks.</value>
	public ReadOnlyCollection<ServiceTaskData> Tasks {get {return _tasks.AsReadOnly();}}

	public int Count {get {return _tasks.Count;}}
	public ServiceTaskData this[int index] {get { return _tasks[index];} }

	public override void PreInit () {
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	/// <summary>
	/// When "user_tasks" is present, the whole task list is replaced and an update message is
	/// broadcast. The speed-up settings change only when "config_data" is present, and each one
	/// falls back to its default when missing.
	/// </summary>
	public override void OnAPIResponse (JSONObject json)
	{
		if(json.HasField("user_tasks")) 
		{
			json.FieldValue("user_tasks", ref _tasks);
			Messenger.Broadcast(ServiceTaskData.SYN_MSG_UPDATE_DATA);
		}
		JSONObject configData;
		if(json.TryGetField("config_data", out configData)) 
		{
			configData.FieldValue("speed_up_base", ref speedUpCostBase, 1.00f);
			configData.FieldValue("speed_up_coefficient", ref speedUpCostCoef, 0.60f);
			configData.FieldValue("speed_up_free_time", ref speedUpFreeTime, 0L);
		}
	}

	void Update() { }

    /// <summary>
    /// A null ID matches any task. Returns the first task that matches, or null when none does.
    /// </summary>
    public ServiceTaskData GetTask(ServiceTaskData.TaskType category, int? id1 = null, int? id2 = null)
    {
        return _tasks.Find(task =>
        {
            return (
                task.Category == category
                && (id1.HasValue ? task.TaskID1 == id1.Value && id1.HasValue : true)
                && (id2.HasValue ? task.TaskID2 == id2.Value && id2.HasValue : true) );
        });
    }

    public ServiceTaskData GetTask(Predicate<ServiceTaskData> predicate)
    {
        return _tasks.Find(predicate);
    }

    /// <summary>
    /// Every filter is optional, so calling this with no arguments returns a copy of all tasks. It
    /// returns an empty list when nothing matches.
    /// </summary>
    public List<ServiceTaskData> GetAllTasks(ServiceTaskData.TaskType? category = null, int? id1 = null, int? id2 = null)
    {
        return _tasks.FindAll(task =>
        {
            return (
                (category.HasValue ? task.Category == category && category.HasValue : true)
                && (id1.HasValue ? task.TaskID1 == id1.Value && id1.HasValue : true)
                && (id2.HasValue ? task.TaskID2 == id2.Value && id2.HasValue : true));
        });
    }

	/// <summary>
	/// The remaining time is compared with the free allowance, or with 0 when the task does not use
	/// free time. Example: 240 seconds left with a 300-second allowance rushes at once, plays the
	/// completion sound and skips the popup.
	/// </summary>
	public void SpeedUp(ServiceTaskData task) {
		if((task.EndTime - GameTime.seconds) <= (task.UsesFreeTime ? FreeTime : 0)) {
			StartCoroutine( ServerAPI.RushTask(task.TaskIndex, (JSONObject json)=>{ CompletedTaskCallback(task, json); }) );
			Managers.Audio.PlaySound(AudioKeys.RUSHED_TIMER_COMPLETE);
			return;
		}

		SpeedUpPopup popup = ResourcePopup.StaticLoadAndOpenPopup<SpeedUpPopup>();
		popup.Populate(task, ( itemID, cost )=>{
			// The popup can stay open past the end time. The choice between completing and rushing
			// is therefore made when the confirmation runs.
			if(task.EndTime < GameTime.seconds) { // if the time is up, complete the task
				StartCoroutine( ServerAPI.CompleteTask(task.TaskIndex, (JSONObject json)=>{ CompletedTaskCallback(task, json); }) );
			} else {
				StartCoroutine( ServerAPI.RushTask(task.TaskIndex, (JSONObject json)=>{ CompletedTaskCallback(task, json); }) );
			}
		});
	}

	public bool IsHeroAssigned() {
		return !AssetUtils.IsNullOrEmpty(GetAllTasks(ServiceTaskData.TaskType.HeroAssignment));
	}
	
	/// <summary>
	/// Reads the first hero-assignment task, so there must be at least one. IsHeroAssigned can be
	/// checked first.
	/// </summary>
	public int GetHeroIDTraining()
	{
		return Managers.Task.GetAllTasks(ServiceTaskData.TaskType.HeroAssignment)[0].TaskID2;
	}

	/// <summary>
	/// Acts only on hero-assignment tasks whose response has "result" set to true. The card is
	/// looked up by TaskID2 and shown with its mastery-up change.
	/// </summary>
	void CompletedTaskCallback(ServiceTaskData task, JSONObject json)
	{
		// if it's a training task, then show what was changed in a popup
		if( task.Category == ServiceTaskData.TaskType.HeroAssignment )
		{
			bool result = false;
			json.FieldValue("result", ref result, false);
			if(result)
			{
				ServiceCardData card = Managers.Deck.GetCardFromID(task.TaskID2);
				if(card != null)
				{
					var popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
					if(popup)
					{
						popup.Populate(card);
						var detail = popup.GetComponentInChildren<CardDetail>();
						if(detail)
						{
							detail.OpenWithModification(json, CardDetailUpgradePane.UpgradeType.MasteryUp);
						}
					}
				}
			}

		}
	}

	/// <summary>
	/// Subtracts the free allowance when it applies. The rest is converted to hours, raised to the
	/// coefficient, multiplied by the base and rounded up. Example: 7200 s with base 1.0,
	/// coefficient 0.6 and no free time gives 2^0.6, about 1.52, which rounds up to 2. Anything at
	/// or below zero costs 0.
	/// </summary>
	public long GetCostForSpeedUp(long time, bool usesFreeTime = true) {
		if(usesFreeTime) {
			time -= speedUpFreeTime;
		}
		if(time <= 0) return 0;
		return (long)Math.Ceiling( speedUpCostBase * Math.Pow((time / 60.0) / 60.0, speedUpCostCoef) );
	}

	/// <summary>
	/// Does nothing unless the end time has passed. The server call has no callback, so no card
	/// popup follows.
	/// </summary>
	public void Complete(ServiceTaskData task)
	{
		if(task.EndTime < GameTime.seconds) { // only complete if the time is up
			StartCoroutine( ServerAPI.CompleteTask(task.TaskIndex, null) );
		}
	}
}
