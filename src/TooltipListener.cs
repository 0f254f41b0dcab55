/*
 * Holds one tooltip source at a time: each Initialize overload goes through Set, which clears all
 * four sources, so the last call wins. A pointer press starts ShowAfterWait. After wait real-time
 * seconds (none for skill lists and unit data), it builds a title and description from that source
 * and opens the shared tooltip. Release, pointer exit or disabling runs Cancel, which stops a
 * pending wait and, if this listener opened the tooltip, hides it again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Put on a UI element by UtilitiesUI: pressing and holding it for wait seconds shows
/// Managers.Display.Tooltip with the source's text; releasing it (or moving off it) hides the
/// tooltip again.
/// </summary>
public class TooltipListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	private ITooltipInfoSource infoSource;
	private ITooltipItemListSource itemListSource;
	private List<CombatSkill> skills;
	private CombatUnitTooltipData unitData;
	private float wait;
	private WidgetTooltip.Options options;

	/// <summary>
	/// The running wait between a press and the show; Cancel stops it so a short press never opens
	/// the tooltip.
	/// </summary>
	private Coroutine pending;
	/// <summary>
	/// Set only after tooltip.Show ran, so Cancel hides and calls UtilitiesUI.HideTooltip once per
	/// show and not at all for a press released before the wait ended.
	/// </summary>
	private bool showing;

	public void Initialize(ITooltipInfoSource source, float wait, WidgetTooltip.Options options)
	{
		Set(wait, options);
		infoSource = source;
	}

	public void Initialize(ITooltipItemListSource source, float wait, WidgetTooltip.Options options)
	{
		Set(wait, options);
		itemListSource = source;
	}

	public void Initialize(List<CombatSkill> source, WidgetTooltip.Options options)
	{
		Set(0f, options);
		skills = source;
	}

	public void Initialize(CombatUnitTooltipData source, WidgetTooltip.Options options)
	{
		Set(0f, options);
		unitData = source;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Stops an earlier wait and hides an open tooltip first, so a second press restarts the
		// full wait instead of running two coroutines side by side.
		Cancel();
		pending = StartCoroutine(ShowAfterWait());
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Cancel();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Cancel();
	}

	private void OnDisable()
	{
		Cancel();
	}

	private void Set(float wait, WidgetTooltip.Options options)
	{
		// Runs before the sources are swapped, so a tooltip opened from the old source is hidden
		// rather than left up.
		Cancel();
		infoSource = null;
		itemListSource = null;
		skills = null;
		unitData = null;
		this.wait = wait;
		this.options = options;
	}

	private IEnumerator ShowAfterWait()
	{
		if (wait > 0f) {
			// Real-time wait, so a Time.timeScale of 0 does not hold the tooltip back.
			yield return new WaitForSecondsRealtime(wait);
		}
		pending = null;
		Show();
	}

	private void Show()
	{
		WidgetTooltip tooltip = Managers.Display != null ? Managers.Display.Tooltip : null;
		if (tooltip == null) {
			return;
		}

		string title = string.Empty;
		string desc = string.Empty;
		// Set leaves at most one source non-null, so at most one branch applies; with none set, or
		// unit data without CardData, nothing is shown and showing stays false.
		if (infoSource != null) {
			title = infoSource.GetTitle();
			desc = infoSource.GetDesc();
		} else if (itemListSource != null) {
			desc = DescribeItems(itemListSource.GetItemList());
		} else if (unitData != null && unitData.CardData != null) {
			title = unitData.CardData.Definition.Name;
			desc = unitData.CardData.GetTooltipDescription(unitData.ShowStats, unitData.ShowTeamUp);
		} else if (skills != null) {
			desc = DescribeSkills(skills);
		} else {
			return;
		}

		// The listener's own transform is passed as owner, and Cancel passes it to Hide, so a
		// tooltip since taken over by another element is left alone.
		tooltip.Show(transform, title, desc, transform as RectTransform, options);
		showing = true;
		UtilitiesUI.ShowTooltip();
	}

	private void Cancel()
	{
		if (pending != null) {
			StopCoroutine(pending);
			pending = null;
		}
		if (!showing) {
			return;
		}

		showing = false;
		WidgetTooltip tooltip = Managers.Display != null ? Managers.Display.Tooltip : null;
		if (tooltip != null) {
			tooltip.Hide(transform);
		}
		UtilitiesUI.HideTooltip();
	}

	/// <summary>
	/// One "Name xQuantity" line per item.
	/// </summary>
	private static string DescribeItems(List<ServiceUserItemData> items)
	{
		StringBuilder text = new StringBuilder();
		if (items == null) {
			return string.Empty;
		}
		foreach (ServiceUserItemData item in items) {
			if (item == null) {
				continue;
			}
			ServiceItemDefinition def = Managers.Inventory.GetItem(item.ItemID);
			if (text.Length > 0) {
				text.Append('\n');
			}
			// Null entries are skipped, an item with no definition in Managers.Inventory shows its
			// ItemID instead of a name, and lines are joined by '\n' with no trailing newline.
			text.Append(def != null ? def.Name : item.ItemID.ToString()).Append(" x").Append(FormatUtils.FormatLargeNumberAsString(item.Quantity, false, 1));
		}
		return text.ToString();
	}

	private static string DescribeSkills(List<CombatSkill> skills)
	{
		StringBuilder text = new StringBuilder();
		foreach (CombatSkill skill in skills) {
			// Null skills and skills without a description add nothing, so a list of only such
			// skills gives an empty description.
			if (skill == null || string.IsNullOrEmpty(skill.Description)) {
				continue;
			}
			if (text.Length > 0) {
				text.Append('\n');
			}
			text.Append(skill.Description);
		}
		return text.ToString();
	}
}
