/*
 * Shows a collapsible group of quests under a header, with an optional countdown. The nested data
 * class carries a title, the quest list and an end time, where -1 means no timer. Populate stores
 * the group, and Refresh sets the header art, tints the rows, fills the child DataList and sets
 * the toggle icon. Update redraws the countdown every frame. Each time the group is enabled it
 * starts expanded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class QuestGroupElement : MonoBehaviour, IDataElement
{
	public class ServiceQuestGroupsData : DorvaDex.Data.ServiceData
	{
		public readonly string Title;
		public readonly List<ServiceQuestData> Quests;
		public readonly long EndTime;

		/// <summary>
		/// Create ignores its JSON and uses this constructor, so the result has null Title and
		/// Quests and an EndTime of 0.
		/// </summary>
		private ServiceQuestGroupsData()
		{

		}

		public ServiceQuestGroupsData(string name, List<ServiceQuestData> list)
		{
			Title = name;
			Quests = list;
			// -1 is the marker that makes Update hide the timer.
			EndTime = -1;
		}

		public ServiceQuestGroupsData(string name, List<ServiceQuestData> list, long endTime )
		{
			Title = name;
			Quests = list;
			EndTime = endTime;
		}

		public override DorvaDex.Data.IServiceData Create(DorvaDex.Data.JSONObject json)
		{
			return new ServiceQuestGroupsData();
		}
	}

	[SerializeField] private TextMeshProUGUI	Title;
	[SerializeField] private TextMeshProUGUI	Timer;

    [SerializeField] private DataList			QuestsList;

    [SerializeField] private Image				Toggle;
    [SerializeField] private Sprite				ToggleOn;
    [SerializeField] private Sprite				ToggleOff;

	[SerializeField] private Sprite 			bgRed;
	[SerializeField] private Sprite				bgBlue;

	[SerializeField] private Sprite 			headerRed;
	[SerializeField] private Sprite				headerBlue;

	[SerializeField] private Image 				headerBG;

	private ServiceQuestGroupsData				_questGroup;

	private bool								isExpanded = true;
	
	private void OnEnable()
	{
		isExpanded = true;
	}

	public void Populate(DorvaDex.Data.DataObject data)
	{
		_questGroup = data as ServiceQuestGroupsData;
        Refresh();
    }

    private void Refresh()
    {
        if (Title)
        {
			Title.text = _questGroup.Title;
        }

		// Header art depends on the literal title: "Recommended" (as built by QuestPopup) gets
		// red, and every other title gets blue.
		if(Title.text == "Recommended")
		{
			headerBG.sprite = headerRed;
		}else{
			headerBG.sprite = headerBlue;
		}

		foreach (IDataElement element in QuestsList.Elements)
 		{
 			var image = (element as Component).GetComponent<Image>();
	        if(image != null)
	        {
		        if(Title.text == "Recommended")
				{
					image.sprite = bgRed;
				}
				else
				{
					image.sprite = bgBlue;
				}
	        }
		}


        if (QuestsList)
		{
			// Collapsing passes an empty list, which clears the rows but keeps _questGroup, so
			// expanding again restores them.
			QuestsList.Populate(isExpanded ? _questGroup.Quests : new List<ServiceQuestData>());
		}

		if(Toggle)
		{
			Toggle.sprite = isExpanded ? ToggleOn : ToggleOff;
		}
    }

	void Update()
	{
		if (!Timer || _questGroup.EndTime == -1)
		{
			if (Timer)
			{
				Timer.gameObject.SetActive(false);
			}
			return;
		}

		Timer.gameObject.SetActive(true);
		// Remaining seconds are EndTime minus game time; for example, EndTime 1000 at time 940
		// formats 60 seconds.
		Timer.text = FormatUtils.TimeDigital(_questGroup.EndTime - DorvaDex.AbstractManagers.GameTime.seconds);
	}

	public QuestElement GetSelectableElement()
	{
		// The first row is the default selection; the result is null when the list is missing, has
		// no elements or its first element is not a QuestElement.
		return QuestsList != null && QuestsList.Elements != null && QuestsList.Elements.Count > 0 ? QuestsList.Elements[ 0 ] as QuestElement : null;
	}

	public void DeselectElements()
	{
		foreach (IDataElement element in QuestsList.Elements)
		{
			(element as QuestElement).OnSelected(false);
		}
	}

	public void OnToggleTapped()
	{
		// Flips the state and rebuilds the rows so the list and toggle icon follow it.
		isExpanded = !isExpanded;
		Refresh();
	}
	
	GameObject IDataElement.gameObject {	get { return gameObject; }	}
}
