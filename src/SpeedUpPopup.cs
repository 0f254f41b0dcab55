/*
 * Drives a popup for rushing a timer, which can be a task, a chest or a bare end time. Each frame
 * it shows the remaining time, an animated progress bar and the speed-up cost, and it can list
 * owned items that shorten the time. Each Populate overload sets endTime, startTime and the
 * callback, then calls Refresh. Inventory and task messages keep the item list and the task
 * current while the popup is enabled. Finish either offers a purchase when the player holds too
 * little of item 4 or passes the item and cost to the callback, then closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;

public class SpeedUpPopup : MonoBehaviour
{
    [SerializeField]
    protected SynTextMeshPro ProgressLabel;
    [SerializeField]
    protected ProgressBar Progress;
    [SerializeField]
    protected float ProgressAnimationSpeed = 1.0f;
	[SerializeField]
	protected GameObject TimeBoostGroup;
	[SerializeField]
	protected DataList Items;

	[Header("Task")]
    [SerializeField]
    protected SynTextMeshPro Title;
    [SerializeField]
    protected Image Icon;

	[Header("Button")]
	[SerializeField]
	protected GameObject CostGroup;
	[SerializeField]
    protected SynTextMeshPro CostLabel;
    [SerializeField]
    protected GameObject ButtonLabel;

    /// <summary>
    /// Gets an item ID and a cost when Finish can pay. Each Populate overload sets it, and
    /// RefreshEmpty clears it.
    /// </summary>
    private System.Action<int, long> buyCallback;
    private long endTime;
	private long startTime;
    private ServiceItemDefinition coinItem;
    private ServiceTaskData task;
    private ServiceUserChestData chest;
    private long prevCost;
    private float currentProgress;
    /// <summary>
    /// The fraction that currentProgress animates toward. It starts at 1.
    /// </summary>
    private float targetProg = 1.0f;

    public static string ResourcePath
    {
        get
        {
            return "Speed Up Popup";
        }
    }

    private void OnEnable()
    {
        // Listening only while enabled pairs each AddListener with the RemoveListener in
        // OnDisable, so a disabled popup gets no refreshes.
        Messenger.AddListener("UPDATED_DATA_INVENTORY", Refresh);
        Messenger.AddListener("UPDATED_DATA_TASKS", RefreshTask);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_INVENTORY", Refresh);
        Messenger.RemoveListener("UPDATED_DATA_TASKS", RefreshTask);
    }

	public void Populate(long endTime, Action<int, long> callback, string title, string desc)
	{
        this.buyCallback = callback;
        this.endTime = endTime;
		// With startTime at 0, Update measures progress as the current time divided by endTime.
		startTime = 0;
        task = null;
        chest = null;
        coinItem = Managers.Inventory.GetItem(4);

		if (Title)
		{
			Title.text = title;
		}
		if (Icon)
		{
			Icon.sprite = null;
		}
		if (TimeBoostGroup)
		{
			TimeBoostGroup.SetActive(true);
		}

        // Refresh lists items only when a task is set, so this overload and the chest overload
        // leave Items as they are.
        Refresh();
	}

    public void Populate(ServiceUserChestData chest, Action<int, long> callback)
    {
        this.buyCallback = callback;
        this.endTime = chest.EndTime;
		this.startTime = chest.StartTime;
        this.chest = chest;
        task = null;
        coinItem = Managers.Inventory.GetItem(4);

        if (Title)
        {
            Title.text = chest.Title;
        }
        if (Icon)
        {
            chest.SetSprite(Icon);
        }
		if (TimeBoostGroup)
		{
			TimeBoostGroup.SetActive(true);
		}

        Refresh();
    }

    public void Populate(ServiceTaskData task, Action<int, long> callback)
    {
		if (task == null)
		{
			// A null task clears the state and hides the boost group, and no callback is stored.
			RefreshEmpty();
			return;
		}
		// SetTask computes targetProg, and copying it into currentProgress makes the bar start at
		// the current fraction instead of animating from an old value.
		SetTask (task);
        currentProgress = targetProg;
        this.buyCallback = callback;
        chest = null;
        coinItem = Managers.Inventory.GetItem(4);

        if (Title)
        {
            Title.text = task.Title;
        }
        if (Icon)
        {
            task.SetSprite(Icon);
        }
		if (TimeBoostGroup)
		{
			TimeBoostGroup.SetActive(true);
		}

        Refresh();
    }

	void SetTask(ServiceTaskData task)
	{
		endTime = task.EndTime;
		startTime = task.StartTime;
		// Example: a task started at 100 that ends at 200 gives 0.5 at time 150. The float cast
		// makes the division fractional.
		targetProg = (float)(GameTime.seconds - startTime) / (endTime - startTime);
		this.task = task;
	}

    public void RefreshTask()
    {
        if (task == null) return;
        // The task is looked up again by TaskIndex to hold the latest copy. If it is gone, the
        // popup resets and closes.
        task = Managers.Task.GetTask((t) => {
            return t.TaskIndex == task.TaskIndex;
            });
        if (task != null)
        {
			SetTask (task);
        }
        else
		{
			RefreshEmpty ();
            Close();
        }
    }

	public void RefreshEmpty()
	{
		buyCallback = null;
		endTime = 0;
		startTime = 0;
		task = null;
		chest = null;
		coinItem = Managers.Inventory.GetItem(4);

		if (TimeBoostGroup)
		{
			TimeBoostGroup.SetActive(false);
		}
	}

	public void Refresh()
	{
		// Items are listed only when the boost group is active and a task is set. The filter keeps
		// items the user holds more than zero of that have a non-zero SpeedUpTime.
		if (TimeBoostGroup.activeSelf && Items && task != null)
		{
			Items.Populate<ServiceUserItemData>(Managers.Inventory.GetUserItems((userItem) => {
				ServiceItemDefinition def = Managers.Inventory.GetItem(userItem.ItemID);
				return userItem.Quantity > 0 && def.SpeedUpTime != 0;
				}));
			// Each ItemElement's use action goes to UseItem.
			Items.ForEachElement((ele) => {
				ItemElement itemElement = ele as ItemElement;
				if (itemElement)
				{
					itemElement.SetUseCallback(UseItem);
				}
				}, false);
		}
	}

	private void Update()
	{
        // The cost falls as the remaining time shrinks. Without a task, usesFreeTime is passed as
        // false.
        bool usesFreeTime = task == null ? false : task.UsesFreeTime;
        long cost = Managers.Task.GetCostForSpeedUp(endTime - GameTime.seconds, usesFreeTime);

		if (CostGroup)
		{
			CostGroup.SetActive(cost > 0);
		}
		// The label is rewritten only when the cost differs from prevCost, which is stored at the
		// end of each Update.
		if (CostLabel && prevCost != cost)
		{
			CostLabel.text = cost.ToString();
		}
		if (ButtonLabel)
		{
			// At cost 0 the cost group hides and the plain button label shows instead.
			ButtonLabel.gameObject.SetActive(cost == 0);
		}

        if (Progress)
        {
            targetProg = (float)(GameTime.seconds - startTime) / (float)(endTime - startTime);

            // MoveTowards moves the bar by at most ProgressAnimationSpeed per second, so at speed
            // 1 it crosses at most a full bar each second.
            currentProgress = Mathf.MoveTowards(currentProgress, targetProg, Time.deltaTime * ProgressAnimationSpeed);

            Progress.SetValue(currentProgress, 1f);
        }

        if (ProgressLabel)
        {
            long timeLeft = endTime - GameTime.seconds;
            // Once the end time has passed, the label shows the localized completed text instead
            // of a countdown.
            ProgressLabel.text = timeLeft > 0 ? FormatUtils.TimeDigital(timeLeft) : Localization.Lookup(LocalizationKeys.COMPLETED);
        }

        prevCost = cost;
	}
    	
	public void Finish()
	{
        bool usesFreeTime = task == null ? false : task.UsesFreeTime;
        long cost = Managers.Task.GetCostForSpeedUp(endTime - GameTime.seconds, usesFreeTime);

		// When the cost exceeds the held amount of item 4, a purchase popup is offered for that
		// item and the callback is not called. In every case the sound plays and this popup
		// closes.
		if (cost > Managers.Inventory.GetNumUserItem(4))
		{
			var popup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
            if (popup != null)
            {
                ServiceUserItemData coinUserItem = Managers.Inventory.GetUserItem(4);
                List<ServiceUserItemData> buy = new List<ServiceUserItemData>();
                buy.Add(coinUserItem);
                popup.Populate(buy);
            }
		}
		else if (buyCallback != null)
		{
			buyCallback(coinItem.ItemID, cost);
		}

        Managers.Audio.PlaySound(AudioKeys.RUSHED_TIMER_COMPLETE);
        
        Close();
	}

	void UseItem(int itemID)
	{
		if (task != null)
		{
			// One unit of the item goes to the task, or to the chest when no task is set. With
			// neither set, nothing happens.
			Managers.Inventory.UseItem(new List<ServiceUserItemData>{ new ServiceUserItemData(itemID, 1) }, task);
		}
		else if (chest != null)
		{
			Managers.Inventory.UseItem(new List<ServiceUserItemData>{ new ServiceUserItemData(itemID, 1) }, chest);
		}
	}


    void Close()
    {
        // Without a SynapsePopup on this object, nothing happens.
        SynapsePopup popup = gameObject.GetComponent<SynapsePopup>();
        if (popup)
        {
            popup.TriggerClosePopup();
        }
    }

    public static float GetQuantityProducedOver(long seconds, int ratePerHour)
    {
        // Converts an hourly rate into the amount made over a span: 1800 seconds at 10 per hour
        // gives 1800 / 360 = 5.
        return seconds / (3600f / ratePerHour);
    }
}
