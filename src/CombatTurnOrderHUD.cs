using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the combat turn order list, enlarges the entry of whoever is acting, and places one
/// reusable preview element for a card, either pinned on its live slot's entry or inserted by speed
/// among this object's children.
/// </summary>
public class CombatTurnOrderHUD : MonoBehaviour
{
	[SerializeField]
	private DataList TurnOrderList;

	[SerializeField]
	private CombatTurnOrderElement TurnOrderPreviewElement;

	/// <summary>
	/// Optional background Image, shown only while there is an order or a preview to display.
	/// </summary>
	private Image frame;

	/// <summary>
	/// Last order given to Populate; slot lookups use its indices to pick entries in
	/// TurnOrderList.Elements.
	/// </summary>
	private List<CombatTurnOrderElement.SpeedData> _speedOrder;

	private void Start()
	{
		// Hidden at start until Populate or a preview gives it content.
		frame = GetComponent<Image>();
		if ((bool)frame)
		{
			frame.enabled = false;
		}
	}

	private void OnEnable()
	{
		// Each subscription is removed in OnDisable, so a disabled HUD gets no combat messages.
		Messenger.AddListener("COMBAT_TURN_END", RefreshCombatSize);
		Messenger<CombatAction>.AddListener("COMBAT_ACTION_STARTED", SetActiveSlot);
		Messenger<ServiceCombatCardData, IFieldSlot>.AddListener("COMBAT_PREVIEW_TURN_ORDER", PopulatePreview);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("COMBAT_TURN_END", RefreshCombatSize);
		Messenger<CombatAction>.RemoveListener("COMBAT_ACTION_STARTED", SetActiveSlot);
		Messenger<ServiceCombatCardData, IFieldSlot>.RemoveListener("COMBAT_PREVIEW_TURN_ORDER", PopulatePreview);
	}

	public void Populate(List<CombatTurnOrderElement.SpeedData> speedOrder)
	{
		_speedOrder = speedOrder;
		TurnOrderList.Populate(_speedOrder);
		if ((bool)frame)
		{
			frame.enabled = !_speedOrder.IsNullOrEmpty();
		}
	}

	public void PopulatePreview(ServiceCombatCardData cardData, IFieldSlot slot)
	{
		CombatFieldSlot comboSlot = (CombatFieldSlot)slot;
		// A null card clears the preview instead of showing one.
		if (cardData == null)
		{
			ClearPreview();
			return;
		}
		if ((bool)frame)
		{
			frame.enabled = true;
		}
		if (TurnOrderPreviewElement == null)
		{
			return;
		}
		CombatTurnOrderElement.SpeedData populationData = new CombatTurnOrderElement.SpeedData(cardData);
		TurnOrderPreviewElement.gameObject.SetActive(true);
		TurnOrderPreviewElement.Populate(populationData);
		// A live card already has an entry, so the preview sits on that entry; otherwise it is
		// placed as a new one.
		bool isSlotAlive = comboSlot != null && comboSlot.IsCardAlive;
		LayoutElement layoutElement = TurnOrderPreviewElement.GetOrAddComponent<LayoutElement>();
		if ((bool)layoutElement)
		{
			// ignoreLayout stops a pinned preview from taking a place in the layout group.
			layoutElement.ignoreLayout = isSlotAlive;
		}
		if (isSlotAlive)
		{
			TurnOrderPreviewElement.transform.SetAsLastSibling();
			int index = _speedOrder.FindIndex((CombatTurnOrderElement.SpeedData s) => s.CombatUID == comboSlot.CombatUID);
			Transform anchor = TurnOrderList.Elements[index].gameObject.transform;
			if ((bool)anchor)
			{
				TurnOrderPreviewElement.transform.position = anchor.position;
				// worldPositionStays true keeps the position just copied from the anchor.
				TurnOrderPreviewElement.transform.SetParent(anchor, true);
			}
		}
		else
		{
			// Inserts before the first entry that compares greater; with A, B, C where only C is
			// greater, the index is 2. No greater entry gives -1, which puts the preview last.
			int insertIndex = (_speedOrder.IsNullOrEmpty() ? 0 : _speedOrder.FindIndex((CombatTurnOrderElement.SpeedData s) => s.CompareTo(populationData) > 0));
			// worldPositionStays false lets the layout position it.
			TurnOrderPreviewElement.transform.SetParent(base.transform, false);
			if (insertIndex < 0)
			{
				TurnOrderPreviewElement.transform.SetAsLastSibling();
			}
			else
			{
				TurnOrderPreviewElement.transform.SetSiblingIndex(insertIndex);
			}
		}
	}

	public void SetActiveSlot(CombatAction slot)
	{
		// Every entry goes back to normal scale before the acting one grows.
		for (int i = 0; i < TurnOrderList.Elements.Count; i++)
		{
			iTween.ScaleTo(TurnOrderList.Elements[i].gameObject, Vector3.one, 0.2f);
		}
		CombatFieldSlot comboSlot = (CombatFieldSlot)slot.ActingEntity;
		int index = _speedOrder.FindIndex((CombatTurnOrderElement.SpeedData s) => s.CombatUID == comboSlot.CombatUID);
		GameObject activeElement = TurnOrderList.Elements[index].gameObject;
		// The acting entry grows to 1.2 times over half a second.
		iTween.ScaleTo(activeElement, Vector3.one * 1.2f, 0.5f);
	}

	public void RefreshCombatSize()
	{
		for (int i = 0; i < TurnOrderList.Elements.Count; i++)
		{
			iTween.ScaleTo(TurnOrderList.Elements[i].gameObject, Vector3.one, 0.2f);
		}
	}

	public void ClearPreview()
	{
		if (TurnOrderPreviewElement != null)
		{
			// Hidden, not destroyed, so the next preview reuses it.
			TurnOrderPreviewElement.gameObject.SetActive(false);
		}
		if ((bool)frame)
		{
			frame.enabled = !_speedOrder.IsNullOrEmpty();
		}
	}
}
