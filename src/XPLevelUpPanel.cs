/*
 * Lets the player queue XP items from inventory onto a hero card and preview the resulting level,
 * either by clicking items or by picking a target level on a slider. XPItems holds what is still
 * available and SelectedXPItems what is queued; each selection moves one unit between them and
 * rolls SelectedLevel and SelectedXP forward or back through the per-level XP requirements from
 * Managers.Card. Refresh repopulates both lists, rewires their buttons and syncs the slider, while
 * UpdateXP tweens the level display between two cumulative XP totals with the slider locked.
 * Populate must run first, since the handlers read CardData and the lists. The use button hands
 * the queued items to the callback set with SetLevelUpCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DorvaDex.Extensions;
using DorvaDex.Data;

using SynapseUI;

using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;
using DorvaDex;

public class XPLevelUpPanel : MonoBehaviour
{
	// Data Lists
	[SerializeField] DataList inventoryList;
	[SerializeField] DataList selectedItemsList;
	/// <summary>
	/// Items still available to queue; their quantities drop as units are queued, so they show the
	/// inventory minus the queue.
	/// </summary>
	List<UpgradeHeroPopupItem> XPItems = null;
	/// <summary>
	/// Queued items, one entry per item ID with a running quantity; entries here are created with
	/// Selected true, which is how OnXPItemSelected tells a click in the queue from one in the
	/// inventory.
	/// </summary>
	List<UpgradeHeroPopupItem> SelectedXPItems = null;
	
	// Slider Header Data
	[Header("Level Slider References")]
	[SerializeField] SynSlider desiredLevelSlider;
	[SerializeField] SynTextMeshPro sliderCurrentLevelLabel = null;
	[SerializeField] SynTextMeshPro sliderMaxLevelLabel = null;
	[SerializeField] SynTextMeshPro sliderLabel = null;
	
	// Hero Info Data Union
	[Header("Hero Info")]
	[SerializeField] Image heroPortrait;
	[SerializeField] SynTextMeshPro levelLabel;
	[SerializeField] SynTextMeshPro levelNumberLabel;
	[SerializeField] SynTextMeshPro levelXPLabel;
	[SerializeField] Image levelXPFillBar;
	
	// Use and Cost Data Union
	[Header("Use Items")]
	[SerializeField] Button useButton;
	[SerializeField] ItemElement useCost;
	
	// Other References
	[Header("Other")]
	[SerializeField] private ItemElement cashElement;
	[SerializeField] GameObject glow = null;
	
	// Passthrough Data
	private ServiceCardData CardData = null;
	/// <summary>
	/// Level and in-level XP the card would reach with the queued items; -1 only until
	/// UpdateCardData first runs.
	/// </summary>
	private int SelectedLevel = -1;
	private int SelectedXP = -1;
	/// <summary>
	/// SelectedTotalXP and BeforeResetTotalXP are cumulative totals (all completed levels plus
	/// in-level XP) after and before the latest change; UpdateXP tweens between them.
	/// </summary>
	private int SelectedTotalXP = -1;
	private int BeforeResetTotalXP = 0;

	// Slider Data
	bool bypassSliderCalculation = true;
	/// <summary>
	/// True while the slider is dragged or lerped, so value changes only update the label;
	/// bypassSliderCalculation above marks a value set from code so its change event skips item
	/// selection.
	/// </summary>
	bool consumeSliderInput = false;

	// Passthrough Actions
	private System.Action<int, List<ServiceUserItemData>> LevelUpCallback = null;

	private void OnEnable()
	{
		// Inventory or unit updates from elsewhere re-run the list and card refresh while the
		// panel is active; OnDisable removes the same handlers.
		Messenger.AddListener("UPDATED_DATA_INVENTORY", UpdateItemData);
		Messenger.AddListener("UPDATED_DATA_UNITS", OnServerCardDataResponse);

	    // After a prior Populate the panel is rebuilt from the stored card; before it there is no
	    // card to show.
	    if (CardData != null)
	    {
		    UpdateItemData();
		    UpdateCardData(CardData);
	    }
	    
	    // A tween stopped in OnDisable never reaches OnXPUpdateTweenComplete, so the slider is
	    // re-enabled here instead of staying locked.
	    StopAllCoroutines();
		SetSliderEnabled(true);
	}
	
	private void OnDisable()
	{
		Messenger.RemoveListener("UPDATED_DATA_INVENTORY", UpdateItemData);
		Messenger.RemoveListener("UPDATED_DATA_UNITS", OnServerCardDataResponse);
		
		iTween.Stop(gameObject);
	}

	private void OnServerCardDataResponse()
	{
		// update hero with server data
		if ( CardData != null )
		{
			// Reloads the card by unit ID; UpdateCardData skips its recompute when unit, XP and
			// slider level still match.
			UpdateCardData( Managers.Deck.GetCardFromID( CardData.UnitID ) );
		}
	}

	#region Outside Calls
	/*************************************************************/
	/******************** OUTSIDE REFERENCES *********************/
	/*************************************************************/
	public void SetLevelUpCallback(System.Action<int, List<ServiceUserItemData>> callback)
	{
		// Receives the unit ID and the queued user items when the use button goes through.
		LevelUpCallback = callback;
	}
	
	public void Populate(ServiceCardData cardData)
	{
		// Order matters: UpdateCardData sums XP over both lists, so they must exist first.
		UpdateItemData();
		UpdateCardData(cardData);
	}
	
	private void UpdateItemData()
	{
		// initialize item lists
		if (XPItems.IsNullOrEmpty() && SelectedXPItems.IsNullOrEmpty())
		{
			// Lists are rebuilt from the user's XP items only when both test IsNullOrEmpty;
			// otherwise the current queue and remaining counts are kept, so an inventory update
			// does not undo selections.
			XPItems = new List<UpgradeHeroPopupItem>();
			SelectedXPItems = new List<UpgradeHeroPopupItem>();
			var xpItems = Managers.Inventory.GetUserItems(x => Managers.Inventory.GetItem(x.ItemID).IsXPItem());
			foreach (var item in xpItems)
			{
				// Each entry gets a new ServiceUserItemData with the same ID and quantity, because
				// the panel changes these quantities as items are queued.
				XPItems.Add(new UpgradeHeroPopupItem(new ServiceUserItemData(item.ItemID, item.Quantity), false));
			}
		}
		// Item ID 3 is the same ID used for the cost element and for the shortfall request in
		// OnUseButtonPressed.
		cashElement.Populate(Managers.Inventory.GetItem(3));
		inventoryList.Populate(XPItems);
		Refresh();
	}

	private void UpdateCardData(ServiceCardData cardData)
	{
		// Recomputes only for a new card, changed XP, or a slider not on the card's level;
		// cardData must be non-null since its fields are read directly.
		if (CardData == null
		    || CardData.UnitID != cardData.UnitID
			|| CardData.XP != cardData.XP
			|| desiredLevelSlider.value != cardData.Level)
		{
			CardData = cardData;

			Managers.Card.LoadCardPortrait(CardData.UnitID, (x) => heroPortrait.sprite = x, CardsManager.CardPortraitStyle.Standard);
			
			SelectedLevel = CardData.Level;
			SelectedXP = cardData.XP;
			// Queued items roll their XP over from the card's level, as selecting them did.
			var queuedXP = GetTotalXPValueFromItemsInList(SelectedXPItems);
			GetAddedValues(ref SelectedLevel, ref SelectedXP, queuedXP);
			
			// The slider's top is the level reachable with every queued and remaining item, e.g.
			// card XP 40, queued 100 and inventory 300 give 440 XP.
			var totalXP = cardData.XP + queuedXP + GetTotalXPValueFromItemsInList(XPItems);
			var maxXPLevel = Managers.Card.GetMaxXPLevelBasedOnCurrentXPItems(CardData.Level, totalXP);
			
			// The slider starts at the card's own level, so its minimum means an empty queue (see
			// OnSliderValueChanged).
			desiredLevelSlider.minValue = CardData.Level;
			desiredLevelSlider.maxValue = maxXPLevel;

			sliderCurrentLevelLabel.text = "" + CardData.Level;
			sliderMaxLevelLabel.text = "" + maxXPLevel;
			sliderLabel.text = ""+desiredLevelSlider.value;
			
			levelNumberLabel.text = String.Format("{0}", SelectedLevel);
			levelXPLabel.text = String.Format("{0}/{1}", SelectedXP,
				Managers.Card.GetXPReqForLevel(SelectedLevel));
			// Fill is the share of the current level's requirement, e.g. 90 of 150 gives 0.6.
			levelXPFillBar.fillAmount = (float) SelectedXP / Managers.Card.GetXPReqForLevel(SelectedLevel);
			
			UpdateLevelLabels();
		}

		// Runs even when nothing changed, so lists and slider follow the latest data.
		Refresh();
	}
	#endregion	
	
	#region Data Updates
	/*************************************************************/
	/******************* INTERNAL MANIPULATION *******************/
	/*************************************************************/
	public void OnXPItemSelected(UpgradeItemElement item)
	{
		// Selected is true only for queued entries, so this branch handles clicks in the queued
		// list and moves one unit back to the inventory.
		if (item.UpgradeItem.Selected)
		{
			// Totals are taken before and after the change so the tween animates from the old
			// display to the new one.
			BeforeResetTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			DeselectUpgradeItem(item);
			SelectedTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			
			var tempLevel = SelectedLevel;
			var tempXP = SelectedXP;
			CapLevelAndXPValues(ref tempLevel, ref tempXP);
			UpdateXP(BeforeResetTotalXP, SelectedTotalXP);
		}
		else if (item.IsUsable())
		{
			// Inventory clicks queue a unit only when the element is usable, which
			// RepopulateDataLists sets from CanAddXPItems.
			BeforeResetTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			SelectUpgradeItem(item);
			SelectedTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			
			var tempLevel = SelectedLevel;
			var tempXP = SelectedXP;
			CapLevelAndXPValues(ref tempLevel, ref tempXP);
			UpdateXP(BeforeResetTotalXP, SelectedTotalXP);
		}
		Refresh();
	}

	bool CanAddXPItems()
	{
		// Adding stops once the preview passes the max hero level or sits at it with a full bar;
		// e.g. max 30, level 30 with 500 of 500 gives false, while 499 gives true.
		var maxLevel = Managers.User.GetMaxHeroLevel();
		if (SelectedLevel > maxLevel)
		{
			return false;
		}

		bool isLevelAtMax = SelectedLevel == maxLevel;
		bool isSelectedXPAtXPReq = SelectedXP >= Managers.Card.GetXPReqForLevel(SelectedLevel);
		return !(isLevelAtMax && isSelectedXPAtXPReq);
	}

	void SelectUpgradeItem(UpgradeItemElement item = null)
	{
		// Remove from the available list, deselect also happens inside of the popup
		long quantity = 0;
		// Takes one unit from the inventory entry; an entry at quantity 1 is removed from XPItems
		// rather than kept at 0.
		var i = item.UpgradeItem;
		if (i != null)
		{
			quantity = i.UserItem.Quantity - 1;
			if (quantity <= 0)
			{
				quantity = 0;
				XPItems.Remove(i);
			}
			else
			{
				i.UserItem.Quantity = quantity;
			}
		}
		
		// Put it into the the item to upgrade list
		var itemToAdd = SelectedXPItems.Find(x => x.UserItem.ItemID == item.UpgradeItem.UserItem.ItemID);
		if (itemToAdd != null)
		{
			itemToAdd.UserItem.Quantity ++;
			OnXPAdded(itemToAdd.GetItem().HeroXP);
		}
		else
		{
			var newItem = new UpgradeHeroPopupItem(new ServiceUserItemData(item.UpgradeItem.UserItem.ItemID, 1), true);
			SelectedXPItems.Add(newItem);
			OnXPAdded(newItem.GetItem().HeroXP);
		}
	}
	
	void DeselectUpgradeItem(UpgradeItemElement item)
	{
		// Mirror of SelectUpgradeItem: one unit leaves the queue and its HeroXP is rolled back
		// through GetSubtractedValues.
		long resultingQuantity = 0;
		var i = item.UpgradeItem;
		if (i != null)
		{
			resultingQuantity = i.UserItem.Quantity - 1;
			if (resultingQuantity <= 0)
			{
				resultingQuantity = 0;
				SelectedXPItems.Remove(i);
			}
			else
			{
				i.UserItem.Quantity = resultingQuantity;
			}

			OnXPSubtracted(i.GetItem().HeroXP);
		}

		// The unit returns to the inventory, merging into an entry with the same ID or creating
		// one marked unselected.
		var itemToAdd = XPItems.Find(x => x.UserItem.ItemID == item.UpgradeItem.UserItem.ItemID);
		if (itemToAdd != null)
		{
			itemToAdd.UserItem.Quantity ++;
		}
		else
		{
			XPItems.Add(new UpgradeHeroPopupItem(new ServiceUserItemData(item.UpgradeItem.UserItem.ItemID, 1), false));
		}
	}
	#endregion
	
	#region UI Updating
	/*************************************************************/
	/********************* UI MANIPULATION ***********************/
	/*************************************************************/
	void Refresh()
	{
		RepopulateDataLists();
		RefreshSlider();
	}

	void RepopulateDataLists()
	{
		inventoryList.Populate(XPItems);
		selectedItemsList.Populate(SelectedXPItems);
		
		foreach (UpgradeItemElement item in inventoryList.Elements)
		{
			// Listeners added here are cleared first so they do not pile up across refreshes; each
			// lambda captures its own loop element.
			item.button.onClick.RemoveAllListeners();
			item.button.onClick.AddListener(() => { OnXPItemSelected(item); });
			// Usability is the same for every element, taken from the preview state at this
			// refresh.
			item.SetUsable(CanAddXPItems());
		}
		
		foreach (UpgradeItemElement item in selectedItemsList.Elements)
		{
			item.button.onClick.RemoveAllListeners();
			item.button.onClick.AddListener(() => { OnXPItemSelected(item); });
		}
		
		useCost.Populate(new ServiceUserItemData(3, GetCashCost()));
	}

	void RefreshSlider()
	{
		// Moves the slider to the preview level; the bypass flag stops OnSliderValueChanged from
		// clearing and re-picking the queue for this change made from code.
		if (SelectedLevel != (int)desiredLevelSlider.value)
		{
			bypassSliderCalculation = true;
			desiredLevelSlider.value = Mathf.Clamp(SelectedLevel, 0, Managers.User.GetMaxHeroLevel());
		}
	}
	
	/// <summary>
	/// Adds XP and carries whole levels while it covers the current requirement; e.g. level 5 with
	/// 80, requirements 100 and 150 for levels 5 and 6, adding 200 gives 280, level 6 with 180,
	/// then level 7 with 30.
	/// </summary>
	void GetAddedValues(ref int currentLevel, ref int currentXP, int addedXP)
	{
		currentXP += addedXP;
		
		for(var xpReq = Managers.Card.GetXPReqForLevel(currentLevel); currentXP >= xpReq; xpReq = Managers.Card.GetXPReqForLevel(currentLevel))
		{
			currentXP -= xpReq;
			currentLevel++;
		}
	}
	
	void OnXPAdded(int addedAmount)
	{
		GetAddedValues(ref SelectedLevel, ref SelectedXP, addedAmount);
		UpdateLevelLabels();
	}
	
	/// <summary>
	/// Inverse of GetAddedValues: e.g. level 7 with 30 minus 200 gives -170, level 6 gives -20,
	/// level 5 gives 80.
	/// </summary>
	void GetSubtractedValues(ref int currentLevel, ref int currentXP, int subtractedXP)
	{
		currentXP -= subtractedXP;

		while (currentXP < 0)
		{
			currentLevel--;
			currentXP += Managers.Card.GetXPReqForLevel(currentLevel);
		}
	}
	
	void OnXPSubtracted(int subtractedAmount)
	{
		GetSubtractedValues(ref SelectedLevel, ref SelectedXP, subtractedAmount);
		UpdateLevelLabels();
	}

	void UpdateLevelLabels()
	{
		// Green marks a preview level above the card's own; CardData must be set before this runs.
		if (SelectedLevel == CardData.Level)
		{
			levelLabel.color = Color.white;
			levelNumberLabel.color = Color.white;
		}
		else
		{
			levelLabel.color = Color.green;
			levelNumberLabel.color = Color.green;
		}
	}

	void RemoveAllSelectedXPItems()
	{
		// With an empty queue SelectedLevel and SelectedXP are left as they are.
		if (SelectedXPItems.IsNullOrEmpty())
		{
			return;
		}
		
		foreach (var item in SelectedXPItems)
		{
			// Every queued quantity goes back, merged by item ID, before the preview resets to the
			// card's level and XP.
			var itemToAdd = XPItems.Find(x => x.UserItem.ItemID == item.UserItem.ItemID);
			if (itemToAdd != null)
			{
				itemToAdd.UserItem.Quantity += item.UserItem.Quantity;
			}
			else
			{
				XPItems.Add(new UpgradeHeroPopupItem(new ServiceUserItemData(item.UserItem.ItemID, item.UserItem.Quantity), false));
			}
		}
		SelectedLevel = CardData.Level;
		SelectedXP = CardData.XP;
		SelectedXPItems.Clear();

		UpdateLevelLabels();
		Refresh();
	}

	int GetCashCost()
	{
		var selectedXP = GetTotalXPValueFromItemsInList(SelectedXPItems);
		// Rounded up from queued XP times the per-XP rate; e.g. 251 XP at 0.4 gives 100.4, charged
		// as 101.
		return Mathf.CeilToInt(selectedXP * Managers.Card.GetCashCostPerXP());
	}

	int GetTotalXPValueFromItemsInList(List<UpgradeHeroPopupItem> list)
	{
		int totalXP = 0;
		foreach (var item in list)
		{
			totalXP += (int)item.UserItem.Quantity * item.GetItem().HeroXP;
		}
		return totalXP;
	}

	/// <summary>
	/// List XP plus the requirements of every level below the card's plus its in-level XP; e.g.
	/// level 3 with 40, requirements 100 and 120 for levels 1 and 2, and a list worth 50 give 310.
	/// </summary>
	int GetCurrentXPTotalPlusListValue(List<UpgradeHeroPopupItem> list)
	{
		var totalXP = GetTotalXPValueFromItemsInList(list);
		
		// xp of all levels already completed
		for (var level = 1; level < CardData.Level; level++)
		{
			totalXP += Managers.Card.GetXPReqForLevel(level);
		}
		
		return totalXP + CardData.XP;
	}
	#endregion
	
	#region Slider Methods
	/*************************************************************/
	/********************** SLIDER METHODS ***********************/
	/*************************************************************/
	public void OnPlusButtonPressed()
	{
		var desiredValue = (int)desiredLevelSlider.value;
		// The level change is processed when LerpSliderToValue sets its final value.
		StartCoroutine(LerpSliderToValue((int)desiredLevelSlider.value + 1));
	}
	
	public void OnMinusButtonPressed()
	{
		var originalValue = (int) desiredLevelSlider.value;
		StartCoroutine(LerpSliderToValue(originalValue - 1));
	}
	#endregion
	
	#region Use Methods
	/*************************************************************/
	/***************************** USE ELEMENTS ******************/
	/*************************************************************/
	public void OnUseButtonPressed()
	{
		if (SelectedXPItems.IsNullOrEmpty())
		{
			return;
		}

		iTween.PunchScale(glow, new Vector3(0.5f,1,0.5f), 2f);
		var cost = GetCashCost();
		// If the cost exceeds the user's cash amount, a purchase popup asks for the difference
		// (cost 120 with 45 held requests 75) and the queue is kept.
		if (cost > Managers.Inventory.GetUserCashAmount())
		{
			var purchasePopup = ResourcePopup.StaticLoadAndOpenPopup<PurchaseResourcesPopup>();
			
			if (purchasePopup != null)
			{
				ServiceUserItemData cash = Managers.Inventory.GetUserItem(3);
				
				List<ServiceUserItemData> data = new List<ServiceUserItemData> { new ServiceUserItemData(3, cost - cash.Quantity) };
				purchasePopup.Populate(data);
			}
			return;
		}

		// Queued user items are handed over as they are and the queue cleared; XPItems keeps its
		// reduced counts and SelectedLevel is not reset here.
		var newList = new List<ServiceUserItemData>();
		foreach (var item in SelectedXPItems)
		{
			newList.Add(item.UserItem);
		}
		SelectedXPItems.Clear();
		
		LevelUpCallback?.Invoke(CardData.UnitID, newList);
	}

	void UpdateXP(int preTotalXP, int finalTotalXP)
	{
		// A new change replaces any running tween, starting from the clamped pre-change total
		// rather than the animated value.
		iTween.Stop(gameObject);
		CapTotalXPValue(ref preTotalXP);
		CapTotalXPValue(ref finalTotalXP);
		// iTween calls OnXPUpdated and OnXPUpdateTweenComplete by name on this GameObject, so
		// renaming them breaks the animation; at 0.01 s per XP point, 250 XP takes 2.5 s.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", (float)preTotalXP,
			"to", (float)finalTotalXP,
			"time", 0.01f * Mathf.Abs(finalTotalXP - preTotalXP),
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnXPUpdated",
			"oncomplete", "OnXPUpdateTweenComplete"
		));
		
		SetSliderEnabled(false);
	}
	
	void OnXPUpdated(float currentTotal)
	{
		// The float from the tween is truncated to whole XP.
		CalculateTweenValues((int)currentTotal);
		levelNumberLabel.LocalizationKey = String.Format("{0}", tweenLevel);
		levelXPLabel.text = String.Format("{0}/{1}",
			tweenXP, tweenXPReq);
		levelXPFillBar.fillAmount = (float) tweenXP / tweenXPReq;
	}
	
	/// <summary>
	/// Written by CalculateTweenValues and read right after by OnXPUpdated.
	/// </summary>
	int tweenLevel = 0;
	int tweenXP = 0;
	int tweenXPReq = 0;

	/// <summary>
	/// Converts a cumulative XP total back into a level, XP within that level and the requirement
	/// for it, counting levels from 1 like GetCurrentXPTotalPlusListValue.
	/// </summary>
	void CalculateTweenValues(int total)
	{
		tweenLevel = 1;
		tweenXPReq = Managers.Card.GetXPReqForLevel(tweenLevel);
		tweenXP = total;

		// E.g. 310 with requirements 100, 120 and 150 gives level 3 with 90 of 150, the card's 40
		// plus 50.
		while (tweenXP >= tweenXPReq)
		{
			tweenXP -= tweenXPReq;
			tweenLevel++;
			tweenXPReq = Managers.Card.GetXPReqForLevel(tweenLevel);
		}

		// Past the max hero level the display pins to that level with a full bar, so the
		// requirement is reread for the pinned level.
		CapLevelAndXPValues(ref tweenLevel, ref tweenXP);
		tweenXPReq = Managers.Card.GetXPReqForLevel(tweenLevel);
	}
	
	void OnXPUpdateTweenComplete()
	{
		SetSliderEnabled(true);
	}
	
	// Slider Listener
	public void OnSliderValueChanged()
	{
		// During a drag or lerp the value is fractional, so only the rounded label updates and no
		// items are chosen.
		if (consumeSliderInput)
		{
			tempDisplayValue = Mathf.RoundToInt(desiredLevelSlider.value);
			sliderLabel.text = ""+tempDisplayValue;
			return;
		}

		int level = (int)desiredLevelSlider.value;
		sliderLabel.text = ""+level;

		// A value set by RefreshSlider is skipped once here; the flag also starts true, so the
		// first non-drag change is skipped as well.
		if (bypassSliderCalculation)
		{
			bypassSliderCalculation = false;
			return;
		}
		// Returning to the card's level empties the queue and tweens the display back.
		if (level == CardData.Level)
		{
			BeforeResetTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			RemoveAllSelectedXPItems();
			SelectedTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);

			var tempLevel = level;
			var tempXP = SelectedXP;
			CapLevelAndXPValues(ref tempLevel, ref tempXP);
			UpdateXP(BeforeResetTotalXP, SelectedTotalXP);
		}
		else if (level > SelectedLevel || level < SelectedLevel)
		{
			// Any other level clears the queue and picks items from scratch; BeforeResetTotalXP is
			// taken first so the tween starts from the old total.
			BeforeResetTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
			RemoveAllSelectedXPItems();
			SelectBestItemsToGetToLevel(level);
		}
		
		Refresh();
	}

	public void OnSliderBeginDrag()
	{
		// Fractional values during the drag move smoothly; whole numbers return on release.
		consumeSliderInput = true;
		desiredLevelSlider.wholeNumbers = false;
	}
	
	public void OnSliderEndDrag()
	{
		consumeSliderInput = false;
		
		var tempValue = desiredLevelSlider.value;
		// At minValue or maxValue the released value is already whole, so rounding changes nothing
		// and the call below processes those releases.
		desiredLevelSlider.wholeNumbers = true;
		// if on edge value, call update
		if (tempValue == desiredLevelSlider.maxValue || tempValue == desiredLevelSlider.minValue)
		{
			OnSliderValueChanged();
		}
	}

	IEnumerator LerpSliderToValue(int value)
	{
		Debug.Log( "target value = " + value );
		consumeSliderInput = true;
		desiredLevelSlider.wholeNumbers = false;
		
		float startValue = desiredLevelSlider.value;
		float timer = 0;
		float totalTime = 0.15f;

		while (timer < totalTime)
		{
			desiredLevelSlider.value = Mathf.Lerp(startValue, value, (timer/totalTime));
			timer += Time.deltaTime;
			yield return null;
		}

		// The flag is cleared before the final assignment so it runs the full level calculation;
		// inside the loop timer/totalTime stays below 1, so the target is never reached there.
		consumeSliderInput = false;
		// overshooting 
		desiredLevelSlider.value = value;
		desiredLevelSlider.wholeNumbers = true;
		
		Debug.Log( "set value = " + desiredLevelSlider.value );
	}

	private int tempDisplayValue = 0;
	#endregion
	
	#region Math helpers
	/*************************************************************/
	/********************** HELPER METHODS ***********************/
	/*************************************************************/
	void SelectBestItemsToGetToLevel(int desiredLevel)
	{
		// Works up from the card's level to desiredLevel, queuing one unit at a time until
		// SelectedLevel passes each step; it reads XPItems[0], so XPItems must not be empty.
		for (var testLevel = CardData.Level; testLevel < desiredLevel; testLevel++)
		{
			// a little hack for now just to make sure we are at the right level
			while (SelectedLevel < (testLevel + 1))
			{
				// handle max next level to current level
				var tempLevel = testLevel; 
				var tempXP = 0;
				// First candidate is the item with the most HeroXP, ties keeping the earlier
				// entry; its simulated level from the current SelectedXP ends in tempLevel.
				var item = XPItems[0];
				while (tempLevel < testLevel + 1)
				{
					var temporaryXP = XPItems[0].GetItem().HeroXP;
					// select best item
					for (var i = 1; i < XPItems.Count; ++i)
					{
						if (temporaryXP < XPItems[i].GetItem().HeroXP)
						{
							temporaryXP = XPItems[i].GetItem().HeroXP;
							item = XPItems[i];
						}
					}

					tempXP = temporaryXP;

					// XP still needed is the requirement minus SelectedXP; after a level-up each
					// next full requirement applies.
					var newXP = (Managers.Card.GetXPReqForLevel(tempLevel) - SelectedXP);
					if (tempXP >= newXP)
					{
						while (tempXP >= newXP)
						{
							tempXP -= newXP;
							tempLevel++;
							newXP = Managers.Card.GetXPReqForLevel(tempLevel);
						}
					}
					else
					{
						break;
					}
				}
				
				// handle next level not equal to test level (reached max)
				if (tempLevel != (testLevel+1))
				{
					// If the biggest item overshoots or falls short of the next level, the item
					// whose HeroXP is closest to the XP still needed is simulated too.
					var tempLevel2 = testLevel;
					var expReq = Managers.Card.GetXPReqForLevel(tempLevel2) - SelectedXP;
					var tempXP2 = 0;
					var item2 = XPItems[0];
					
					while (tempLevel2 < testLevel + 1)
					{
						// select best item
						var temporaryXP = Mathf.Abs(expReq - XPItems[0].GetItem().HeroXP);
						for (var i = 1; i < XPItems.Count; ++i)
						{
							var newTempHighestValue = Mathf.Abs(expReq - XPItems[i].GetItem().HeroXP);
							if (newTempHighestValue < temporaryXP)
							{
								temporaryXP = newTempHighestValue;
								item2 = XPItems[i];
							}
						}

						tempXP2 = item2.GetItem().HeroXP;

						var newXP = (Managers.Card.GetXPReqForLevel(tempLevel2) - SelectedXP);
						if (tempXP2 >= newXP)
						{
							while (tempXP2 >= newXP)
							{
								tempXP2 -= newXP;
								tempLevel2++;
								newXP = Managers.Card.GetXPReqForLevel(tempLevel2);
							}
						}
						else
						{
							break;
						}
					}
					
					// just use lowest value possible
					if (tempLevel < tempLevel2)
					{
						// The closest item is queued unless the biggest ends on a lower level;
						// e.g. needing 60 with 50, 100 and 500, the 500 overshoots, 50 is closest
						// (off by 10 against 40) and is queued.
						SelectUpgradePopupItemFromList(inventoryList, item);
					}
					else
					{
						SelectUpgradePopupItemFromList(inventoryList, item2);
					}
				}
				else
				{
					// The biggest item lands exactly on the next level, so it is queued.
					SelectUpgradePopupItemFromList(inventoryList, item);
				}
			}
		}
		
		// BeforeResetTotalXP was set by the caller before the queue was cleared, so the tween runs
		// from the old total to the new one.
		SelectedTotalXP = GetCurrentXPTotalPlusListValue(SelectedXPItems);
		var serverLevel = desiredLevel;
		var serverXP = SelectedXP;
		CapLevelAndXPValues(ref serverLevel, ref serverXP);
		UpdateXP(BeforeResetTotalXP, SelectedTotalXP);
	}

	void SelectUpgradePopupItemFromList(DataList list, UpgradeHeroPopupItem item)
	{
		UpgradeItemElement itemElement = null;
		// Searches the elements shown at the last refresh; the last matching ID wins, and with no
		// match nothing is queued.
		foreach (IDataElement element in list.Elements)
		{
			var upgradeItemElement = element as UpgradeItemElement;
			// found it
			if (upgradeItemElement != null && item.UserItem.ItemID == upgradeItemElement.UpgradeItem.UserItem.ItemID)
			{
				itemElement = upgradeItemElement;
			}
		}


		if (itemElement != null)
		{
			SelectUpgradeItem(itemElement);
		}
	}
	
	// Utility Functions
	void CapLevelAndXPValues(ref int inLevel, ref int inXP)
	{
		// Only levels above the max hero level change: max 30 and level 32 give level 30 with XP
		// equal to its full requirement.
		if (inLevel > Managers.User.GetMaxHeroLevel())
		{
			inLevel = Managers.User.GetMaxHeroLevel();
			inXP = Managers.Card.GetXPReqForLevel(inLevel);
		}
	}

	/// <summary>
	/// Upper bound is the sum of the requirements for levels 1 through the max level, matching the
	/// counting in CalculateTweenValues.
	/// </summary>
	void CapTotalXPValue(ref int total)
	{
		var maxLevel = Managers.User.GetMaxHeroLevel();

		int sum = 0;
		for (var i = 1; i <= maxLevel; i++)
		{
			sum += Managers.Card.GetXPReqForLevel(i);
		}
		
		total = Mathf.Clamp(total, 0, sum);
	}
	
	void SetSliderEnabled(bool isEnabled)
	{
		desiredLevelSlider.interactable = isEnabled;
	}
	
	public void ClearXPSelections()
	{
		// Emptying both lists lets the next UpdateItemData rebuild them from inventory.
		XPItems.Clear();
		SelectedXPItems.Clear();
	}
	#endregion
}

/// <summary>
/// Pairs a user item with whether it sits in the queue; UserItem is a readonly reference, but the
/// panel changes its Quantity in place.
/// </summary>
public class UpgradeHeroPopupItem : DataObject
{
	public readonly ServiceUserItemData UserItem;
	public readonly bool Selected;
	
	public UpgradeHeroPopupItem(ServiceUserItemData item, bool selected)
	{
		UserItem = item;
		Selected = selected;
	}
	
	public ServiceItemDefinition GetItem()
	{
		// Looks up the definition by ID on every call; the panel reads HeroXP from it.
		return Managers.Inventory.GetItem(UserItem.ItemID);
	}
}
