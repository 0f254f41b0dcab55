using System;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to confirm: the confirm button runs the action, the cancel button does not,
/// and both close the popup.
/// </summary>
public class ConfirmPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Confirm Popup"; } }

	[SerializeField] TextMeshProUGUI MessageLabel = null;
	[SerializeField] TextMeshProUGUI ConfirmLabel = null;
	[SerializeField] Button ConfirmButton = null;
	[SerializeField] Button CancelButton = null;

	private Action onConfirm;
	private string defaultConfirmText;

	void Awake()
	{
		defaultConfirmText = ConfirmLabel ? ConfirmLabel.text : null;
		if (ConfirmButton)
		{
			ConfirmButton.onClick.AddListener(Confirm);
		}
		if (CancelButton)
		{
			CancelButton.onClick.AddListener(Cancel);
		}
	}

	/// <summary>
	/// With hideCancel the popup only informs: a single button (labelled confirmLabel if given)
	/// closes it.
	/// </summary>
	public void PopulateConfirmation(string message, Action onConfirm, bool hideCancel = false, string confirmLabel = null)
	{
		this.onConfirm = onConfirm;
		if (MessageLabel)
		{
			MessageLabel.text = message;
		}
		if (ConfirmLabel)
		{
			ConfirmLabel.text = confirmLabel ?? defaultConfirmText;
		}
		if (CancelButton)
		{
			CancelButton.gameObject.SetActive(!hideCancel);
		}
	}

	/// <summary>
	/// Tells the player the most important unmet requirement of the set; confirming takes them to
	/// where it can be met.
	/// </summary>
	public void PopulateRequirementAction(ServiceCostRequirementSetData requirements)
	{
		// A set whose stored requirement was cleared when it was gone to is checked again.
		if (requirements.GetMostImportantUnmetRequirement() == null)
		{
			requirements.MeetsRequirements();
		}
		string message = Localization.Lookup(LocalizationKeys.MISSING_REQUIREMENTS);
		string requirement = DescribeRequirement(requirements.GetMostImportantUnmetRequirement());
		if (!string.IsNullOrEmpty(requirement))
		{
			message += "\n" + requirement;
		}
		PopulateConfirmation(message, requirements.NavigateToFirstUnmetRequirement);
	}

	/// <summary>
	/// Closes the popup, then runs the action (which may open another popup).
	/// </summary>
	public void Confirm()
	{
		Action action = onConfirm;
		onConfirm = null;
		Close();
		if (action != null)
		{
			action();
		}
	}

	public void Cancel()
	{
		onConfirm = null;
		Close();
	}

	private void Close()
	{
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup)
		{
			popup.TriggerClosePopup();
		}
	}

	private static string DescribeRequirement(ServiceData requirement)
	{
		if (requirement is ServiceTaskData task)
		{
			return Localization.FormatLookup(LocalizationKeys.FMT_FINISH_task, task.Title);
		}
		if (requirement is ServiceBuildRequirementDefinition building)
		{
			ServiceHideoutBuildingDefinition def = Managers.Hideout.GetBuilding(building.BuildingID);
			return NameAndLevel(def != null ? def.Name : null, building.RequiredLevel);
		}
		if (requirement is ServiceResearchRequirementDefinition research)
		{
			ServiceResearchableDefinition def = Managers.Research.GetResearchDef(research.ResearchID);
			return NameAndLevel(def != null ? def.Name : null, research.RequiredLevel);
		}
		if (requirement is ServiceUserItemData item)
		{
			ServiceItemDefinition def = Managers.Inventory.GetItem(item.ItemID);
			string name = def != null ? Localization.Lookup(def.Name) : string.Empty;
			return (name + " " + Localization.FormatLookup(LocalizationKeys.FMT_val_NEEDED, FormatUtils.FormatLargeNumberAsString(item.Quantity))).Trim();
		}
		return null;
	}

	private static string NameAndLevel(string name, int level)
	{
		string levelText = Localization.FormatLookup(LocalizationKeys.FMT_LEVEL_VAL, level);
		return string.IsNullOrEmpty(name) ? levelText : Localization.Lookup(name) + " " + levelText;
	}
}
