/*
 * Drives one hideout room's view. Populate takes a cell record and looks up its building
 * definition, which Update and the selection handlers then read, so Populate must run first.
 * ToggleCloseUp sets a fade target, and the Refocus coroutine moves toward it frame by frame,
 * cross-fading the near and far canvas groups. For generator buildings, Update creates one item
 * child on first use and refreshes its amount every frame, and highlighting, deselecting or
 * opening the popup claims resources.
 */
using System.Collections;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;

public class HideoutRoom : MonoBehaviour
{
	protected ServiceHideoutCellData cellData;
	protected ServiceHideoutBuildingDefinition buildingData;

	protected Transform visualSlot;

	public CanvasGroup NearUI;
	public CanvasGroup FarUI;

	public virtual void Populate(DataObject data)
	{
		cellData = (ServiceHideoutCellData)data;
		buildingData = Managers.Hideout.GetBuilding(cellData.BuildingID);
	}

	public virtual void ToggleCloseUp(bool isActive)
	{
		// A value of 1 shows the near UI and 0 shows the far one. A running Refocus reads this
		// every frame, so a call in the middle of a fade just reverses it.
		NearToFar = isActive ? 1 : 0;
		if(transition == null)
		{
			if(NearUI != null || FarUI != null)
			{
				transition = StartCoroutine(Refocus());
			}
		}
	}
	private HideoutGeneratorItem item;
	[SerializeField] private HideoutGeneratorItem hideoutGeneratorItemPrefab;
	[SerializeField] private Transform itemSlot;
	private Coroutine transition;
	public float TransitionSpeed = 4;
	private float NearToFar = 1;
	protected virtual IEnumerator Refocus()
	{
		// Starts from the current alpha, so no fade jumps. At speed 4 a full fade takes a quarter
		// second.
		float tracking = NearUI ? NearUI.alpha :FarUI? 1 - FarUI.alpha : 0;
		while(!Mathf.Approximately(tracking, NearToFar))
		{
			tracking = Mathf.MoveTowards(tracking, NearToFar, TransitionSpeed * Time.deltaTime);
			if(NearUI)
			{
				NearUI.alpha = tracking;
			}
			if (FarUI)
			{
				FarUI.alpha = 1 - tracking;
			}
			yield return null;
		}
		transition = null;
	}


	public virtual void OnHighlighted()
	{
		if(buildingData.IsGenerator)
		{
			Claim();
		}
	}

	public virtual void OnDeselected()
	{
		if(buildingData.IsGenerator)
		{
			Claim();
		}
	}

	public virtual void OnShowPopup()
	{
		if(buildingData.PopupType != null)
		{
			SynapsePopup popup;
			ResourcePopup.LoadPopup(buildingData.PopupType, out popup);
			if (popup)
			{
				IPopulateFromCell PopulatePopup = popup.GetComponent<IPopulateFromCell>();
				if(PopulatePopup != null)
				{
					PopulatePopup.Populate(cellData);
				}
			}
			Popup.OpenPopup(popup);
		}
		if(buildingData.IsGenerator)
		{
			Claim();
		}
	}

	/// <summary>
	/// Claims through the manager before regenerating items, then tells the item to play its
	/// reward.
	/// </summary>
	public virtual void Claim()
	{
		Managers.Hideout.ClaimResources(cellData);
		cellData.GenerateItems();
		OnResourcesClaimed();
	}

	private void OnResourcesClaimed()
	{
		if(item != null)
		{
			item.ClaimReward(transform);
		}
	}
	private void Update()
	{
		if(buildingData.IsGenerator)
		{
			long currentAmount = cellData.GetCurrentItemAmount();
			if(item == null)
			{
				item = AssetUtils.CreateChild(itemSlot, hideoutGeneratorItemPrefab, true, Vector2.zero);
			}
			item.Refresh(currentAmount);
		}
	}
}
