/*
 * Shows one running task in the in-progress list. Populate binds the task, and Update recalculates
 * the timer text, fill and the free and claim buttons from the game time every frame. Tapping asks
 * the task manager to speed the task up.
 */
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HideoutProgressElement : MonoBehaviour, IDataElement 
{
	[SerializeField]
	protected TextMeshProUGUI title;
	[SerializeField]
	protected TextMeshProUGUI timer;
	[SerializeField]
	protected Image icon;
	[SerializeField]
	protected Image fill;
	[SerializeField]
	protected GameObject freeButton;
	[SerializeField]
	protected GameObject claimButton;

	GameObject IDataElement.gameObject { get { return this.gameObject; } }
	ServiceTaskData taskData;

	public void Populate(DataObject data)
	{
		taskData = data as ServiceTaskData;
		title.text = taskData.Title;
		taskData.SetSprite(icon);
	}

	public void Tapped()
	{
		Managers.Task.SpeedUp(taskData);
	}

	// Update is called once per frame
	void Update () {

		long remainingTime = taskData.EndTime - AbstractManagers.GameTime.seconds;
		// From the end time onward, the timer shows the localized completed text instead of a
		// countdown.
		if (remainingTime <= 0)
        {
			timer.text = AbstractManagers.Localization.Lookup(LocalizationKeys.COMPLETED);
		}
		else
		{
        	timer.text = FormatUtils.TimeDigital(taskData.EndTime - AbstractManagers.GameTime.seconds);
		}
        // The fill is the elapsed fraction: start 100, end 400 and now 250 give 1 − 150/300 = 0.5.
        fill.fillAmount = 1 - ((float)(taskData.EndTime - AbstractManagers.GameTime.seconds) / (float)(taskData.EndTime - taskData.StartTime));
        
        if(freeButton)
            freeButton.SetActive(taskData.EndTime - AbstractManagers.GameTime.seconds <= (taskData.UsesFreeTime ? Managers.Task.FreeTime : 0));

        if(claimButton)
            claimButton.SetActive(taskData.EndTime - AbstractManagers.GameTime.seconds <= 0);
	}
}
