/*
 * Lets the player rearrange the active deck by swapping cards between the fixed deck slots and the
 * inventory list. Populate copies the saved active deck into the slots. Refresh then rebuilds the
 * inventory from whatever the slots currently hold, so edits show before they are saved. Slot taps
 * arrive through SelectSlot and drive a three-state machine: a first tap highlights a card,
 * UseSelectionToSwap arms a swap, and the next valid tap exchanges the two slots and animates
 * them. Closing goes through OnAttemptClose, which may refuse with a message; otherwise
 * CompleteClose writes the slots back with UpdateDeck, but only after a swap has happened.
 */
using DorvaDex;
using DorvaDex.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditDeckPopup : MonoBehaviour, IDeckEditingPopup, IPopupCloseHandler
{
	[Header("Cards")]
	[SerializeField] protected EditDeckSlot[] Deck;
	
	[SerializeField] protected DataList InventoryList;
	[SerializeField] protected DataList LockedList;
	[SerializeField] protected SelectedEditDeckSlot SelectedSlot;
	
	[Header("Containers")]
	[SerializeField] protected CanvasGroup InventoryGroup;
	[SerializeField] protected ScrollRect PageScrollRect;
	[SerializeField] protected Transform PreviewSlot;
	[SerializeField] protected Transform SoloViewSlot;
	
	[Header("Labels")]
	[SerializeField] protected SynTextMeshPro SquadNameLabel;
	[SerializeField] protected SynTextMeshPro PortalHealthLabel;
	[SerializeField] protected SynTextMeshPro SquadStrengthLabel;
	[SerializeField] protected SynTextMeshPro CardNumberLabel;
	
	/// <summary>
	/// Slot whose card is shown in SelectedSlot; only SelectionChanged assigns it, and null means
	/// nothing is highlighted.
	/// </summary>
	protected EditDeckSlot highlightedSelection;
	/// <summary>
	/// Set by Swap and cleared once CompleteClose saves; while it is set, OnEnable skips Populate
	/// so unsaved swaps survive the popup being re-enabled.
	/// </summary>
	protected bool IsDirty;

	public static string ResourcePath
	{
		get { return "Edit Deck Popup"; }
	}

	/// <summary>
	/// Returns 0 when no inventory list is assigned.
	/// </summary>
	public int InventoryCount
	{
		get { return InventoryList ? InventoryList.Count : 0; }
	}

	/// <summary>
	/// Idle has no selection, Highlight has one card picked, and Swap waits for a second slot to
	/// exchange with the highlighted one; Deselect always returns to Idle.
	/// </summary>
	private enum DeckEditState
	{
		Idle,
		Highlight,
		Swap
	}

	private DeckEditState currentState;
	/// <summary>
	/// Handle to the running swap tween, kept so a new swap or selection can stop it before it
	/// keeps writing the same rects.
	/// </summary>
	private Coroutine transferCoroutine;
	private RectTransform transferTo;
	private RectTransform transferFrom;
	/// <summary>
	/// Scroll position captured on entering Swap; ScrollValueToCallback lerps from it toward the
	/// top.
	/// </summary>
	private Vector2 oldScrollRectVal;

	void Start()
	{
		// Starts with no reference slot and moves the selected view into PreviewSlot with a zero
		// duration, so the move is immediate.
		SelectedSlot.ReturnReferenceSlot();
		SelectedSlot.TransferViewTo(PreviewSlot, 0f);
    }

	void OnEnable()
	{
		Messenger.AddListener("UPDATED_DATA_DECK", Populate);
		Messenger.AddListener("UPDATED_DATA_UNITS", Populate);

		// Skipped while dirty so that re-enabling does not reload the saved deck over pending
		// swaps.
		if (!IsDirty)
		{
			Populate();
		}
	}

	void OnDisable()
	{
		Messenger.RemoveListener("UPDATED_DATA_DECK", Populate);
		Messenger.RemoveListener("UPDATED_DATA_UNITS", Populate);
	}

	/// <summary>
	/// Collects the unit of each filled slot in slot order, so the count equals the number of
	/// filled slots and empty slots leave no gaps.
	/// </summary>
	List<ServiceCardData> GetActiveDeckAsList()
	{
		List<ServiceCardData> returnVal = new List<ServiceCardData>();
		foreach (EditDeckSlot slot in Deck)
		{
			if (slot.Unit != null)
			{
				returnVal.Add(slot.Unit);
			}
		}

		return returnVal;
	}

	void Populate()
	{
		// Deck must hold at least DECK_SIZE slots. Slots past the saved deck's unit count are
		// emptied; for example, with 3 saved units, slot 3 onward shows empty.
		for (int deckItr = 0; deckItr < Managers.Deck.DECK_SIZE; deckItr++)
		{
			Deck[deckItr].Populate(deckItr < Managers.Deck.ActiveDeck.Units.Count ? Managers.Deck.ActiveDeck.Units[deckItr] : null);
		}
        
		SquadNameLabel.LocalizationKey = Managers.Localization.Lookup(LocalizationKeys.SQUAD);
		PortalHealthLabel.LocalizationKey = Managers.Localization.FormatLookup(LocalizationKeys.FMT_BUILDING_RESULTS_CHAMPION_HEALTH, Managers.Deck.ActiveDeck.Health);

		Refresh();
	}

	void Refresh()
	{
		// Built from the slots rather than the saved deck, so after a swap the card that left the
		// deck reappears here and the one that entered disappears; the list is sorted by ascending
		// UnitID.
		List<ServiceCardData> remainingCards = Managers.Deck.GetInventoryWithout(GetActiveDeckAsList());
		remainingCards.Sort((x, y) => { return x.UnitID.CompareTo(y.UnitID); });
		InventoryList.Populate(remainingCards);
		LockedList.gameObject.SetActive(false);

		SquadStrengthLabel.LocalizationKey = Managers.Localization.FormatLookup(LocalizationKeys.FMT_SQUAD_STRENGTH, Managers.Deck.GetDeckPower(GetActiveDeckAsList()));
		// Counts only the cards left outside the deck, not the whole inventory.
		CardNumberLabel.LocalizationKey = Managers.Localization.FormatLookup(LocalizationKeys.FMT_TOTAL_val, remainingCards.Count);
	}

	public void SelectSlot(EditDeckSlot selection)
	{
		switch (currentState)
		{
			// Tapping an empty slot while idle does nothing.
			case DeckEditState.Idle:
				if (selection.Unit != null)
				{
					currentState = DeckEditState.Highlight;
					SelectionChanged(selection);
				}
				break;

			case DeckEditState.Highlight:
				// Tapping the highlighted slot again, or an empty one, clears the highlight;
				// tapping another filled slot moves it.
				if (highlightedSelection == selection || selection?.Unit == null)
                {
					Deselect();
                }
                else
                {
					SelectionChanged(selection);
                }
				break;

			case DeckEditState.Swap:
				// An invalid target is ignored, and the popup stays in Swap until a valid slot is
				// tapped or Deselect runs.
				if (CanSwap(selection, highlightedSelection))
				{
					Swap(selection, highlightedSelection);
				}
				break;
		}
	}

	//This is so the passive highlights/disables work correctly
	void SelectionChanged(EditDeckSlot selection)
    {
		// Each deck slot compares its affinities against the newly highlighted card, or resets
		// them when the highlight is cleared.
		highlightedSelection = selection;
		foreach (EditDeckSlot slot in Deck)
		{
			if (selection != null)
				slot.MatchAffinitiesToCard(selection.Unit);
			else
				slot.RefreshAffinities();
		}
			
		if (highlightedSelection == null)
		{
			SelectedSlot.ReturnReferenceSlot();
			return;
		}

		// Stopping the tween midway would leave the swapped rects offset, so they are snapped to
		// the zero offsets the tween ends on.
		if (transferCoroutine != null)
		{
			StopCoroutine(transferCoroutine);
			ResetTransferSlots();
		}

		SelectedSlot.Populate(highlightedSelection);
		PageScrollRect.ScrollToTransform(SelectedSlot.transform, 0.5f, iTween.EaseType.easeOutQuad, 0.5f, 0.5f);
	}
    
	/// <summary>
	/// A side is valid if it holds a usable unit or is a deck slot, so empty deck slots accept
	/// cards while unusable inventory cards are refused. At least one side must be in the deck: an
	/// empty deck slot and a usable inventory card pass, but two inventory slots fail.
	/// </summary>
	bool CanSwap(EditDeckSlot to, EditDeckSlot from)
	{
		if (to == from)
			return false;

		bool swappingWithDeck = false;
		bool validToSwap = (to.Unit != null && to.Unit.IsUsable);
		bool validFromSwap = (from.Unit != null && from.Unit.IsUsable);
		for (int deckItr = 0; deckItr < Deck.Length; deckItr++)
		{
			if (Deck[deckItr] == to)
				validToSwap = true;

			if (Deck[deckItr] == from)
				validFromSwap = true;

			swappingWithDeck |= Deck[deckItr] == to || Deck[deckItr] == from;
		}

		return swappingWithDeck && validToSwap && validFromSwap;
	}

	void Swap(EditDeckSlot to, EditDeckSlot from)
	{
		// Exchanging through Populate lets an empty slot hand its null to the other slot, which
		// empties it.
		ServiceCardData toData = to.Unit;
		to.Populate(from.Unit);
		from.Populate(toData);
		IsDirty = true;

		if (transferCoroutine != null)
		{
			StopCoroutine(transferCoroutine);
		}
		transferTo = to.transform as RectTransform;
		transferFrom = from.transform as RectTransform;
		// Animates each rect from the other slot's old place back to its own rest position.
		transferCoroutine = StartCoroutine(
			TransferTweenValueTo(to.transform as RectTransform,
			                     from.transform as RectTransform));

		// Deselect leaves Swap mode, and Refresh rebuilds the inventory and labels from the new
		// slot contents.
		Deselect();
		Refresh();
	}

	/// <summary>
	/// Snaps both rects from the last swap to the zero offsets the tween ends on; destroyed rects
	/// are skipped.
	/// </summary>
	private void ResetTransferSlots()
	{
		if (transferTo)
		{
			transferTo.anchoredPosition = Vector2.zero;
			transferTo.sizeDelta = Vector2.zero;
		}

		if (transferFrom)
		{
			transferFrom.anchoredPosition = Vector2.zero;
			transferFrom.sizeDelta = Vector2.zero;
		}
	}

	/// <summary>
	/// The rects first swap parents using SetParent's default of keeping world position, and each
	/// takes the other's original offsets. Each is then moved back to its own parent and sibling
	/// index. This leaves each rect with offsets that place it where the other one stood, and the
	/// loop lerps those offsets to zero over time seconds.
	/// </summary>
	IEnumerator TransferTweenValueTo(RectTransform to, RectTransform from, float time = 5f)
	{
		Vector2 toOriginalAP = to.anchoredPosition;
		Vector2 toOriginalSD = to.sizeDelta;
		
		Vector2 fromOriginalAP = from.anchoredPosition;
		Vector2 fromOriginalSD = from.sizeDelta;

		int toSiblingIndex = to.GetSiblingIndex();
		int fromSiblingIndex = from.GetSiblingIndex();

		Transform toParent = to.parent;

		to.SetParent(from.parent);
		from.SetParent(toParent);
		
		to.anchoredPosition = fromOriginalAP;
		to.sizeDelta = fromOriginalSD;
		
		from.anchoredPosition = toOriginalAP;
		from.sizeDelta = toOriginalSD;
        
		toParent = to.parent;
        
		to.SetParent(from.parent);
		to.SetSiblingIndex(toSiblingIndex);

		from.SetParent(toParent);
		from.SetSiblingIndex(fromSiblingIndex);

		toOriginalAP = to.anchoredPosition;
		toOriginalSD = to.sizeDelta;
		
		fromOriginalAP = from.anchoredPosition;
		fromOriginalSD = from.sizeDelta;

		// percent is clamped to 1, so the last frame writes exactly zero before the break. With
		// the default 5 seconds at about 60 frames per second, the loop runs roughly 300 frames.
		float percent = 0f;
		while (percent <= 1f)
		{	
			// Unity's null checks skip rects destroyed during the tween.
			if (to)
			{
				to.anchoredPosition = Vector2.Lerp(toOriginalAP, Vector2.zero, percent); 
				to.sizeDelta = Vector2.Lerp(toOriginalSD, Vector2.zero, percent);
			}
            
			if (from)
			{
				from.anchoredPosition = Vector2.Lerp(fromOriginalAP, Vector2.zero, percent);
				from.sizeDelta = Vector2.Lerp(fromOriginalSD, Vector2.zero, percent);
			}

			if (percent >= 1f)
				break;
			
			percent = Mathf.Clamp01(percent + Time.deltaTime / time);

			yield return null;
		}
	}

	public void UseSelectionToSwap()
	{
		// Entering Swap saves the scroll position and moves the selected view into SoloViewSlot
		// over 0.33 seconds. It also fades out and blocks the inventory, scrolls to the top over
		// the same time, and jiggles every deck slot; Deselect from Swap undoes these steps.
		currentState = DeckEditState.Swap;

		float changeTime = 0.33f;

		oldScrollRectVal = PageScrollRect.normalizedPosition;
		SelectedSlot.TransferViewTo(SoloViewSlot, changeTime);

		//Fade out
		InventoryGroup.blocksRaycasts = false;
		// iTween calls the onupdate method by name on this gameObject, so the callback method
		// names must match these strings.
		iTween.ValueTo(gameObject, new Hashtable() {
			{"from", InventoryGroup.alpha},
			{"to", 0},
			{"time", 0.1f},
			{"onupdate", "FadeValueToCallback"}}
		);

		//Scroll
		iTween.ValueTo(gameObject, new Hashtable() {
			{"from", 0},
			{"to", 1},
			{"time", changeTime},
			{"easetype", iTween.EaseType.easeOutQuart},
			{"onupdate", "ScrollValueToCallback"}}
		);

		for (int itr = 0; itr < Deck.Length; itr++)
		{
			Deck[itr].Jiggle(true);
		}
	}

	public void Deselect()
	{
		// Only leaving Swap has extra work to undo; from Highlight, resetting the state and
		// highlight is enough.
		DeckEditState oldState = currentState;

		currentState = DeckEditState.Idle;
		SelectionChanged(null);

		switch (oldState)
		{
			case DeckEditState.Swap:
                // The preview move is immediate, while the fade back takes 0.1 seconds.
                SelectedSlot.TransferViewTo(PreviewSlot, 0f);
                    
                //Fade in
				InventoryGroup.blocksRaycasts = true;
				iTween.ValueTo(gameObject, new Hashtable() {
					{"from", InventoryGroup.alpha},
					{"to", 1},
					{"time", 0.1f},
					{"easetype", iTween.EaseType.easeOutQuad},
					{"onupdate", "FadeValueToCallback"}}
				);

				for (int itr = 0; itr < Deck.Length; itr++)
				{
					Deck[itr].Jiggle(false);
				}
				break;	
		}
	}

	void FadeValueToCallback(float value)
	{
		InventoryGroup.alpha = value;
	}

	void ScrollValueToCallback(float value)
	{
		// A value of 0 gives the saved position and 1 gives Vector2.up, the top of a vertical
		// scroll view.
		PageScrollRect.normalizedPosition = Vector2.Lerp(oldScrollRectVal, Vector2.up, value);
	}

	public void OnAttemptClose()
	{
		int cardsRequired = GetActiveDeckAsList().Count;

		// The deck must be filled up to the smaller of inventory size and DECK_SIZE, but only
		// while a usable card is left outside it. With a deck size of 5, owning 3 cards and
		// placing 2 gives the not-using-potential-cards message; owning 10 and placing 4 gives the
		// not-full message.
		if (cardsRequired < Mathf.Min(Managers.Deck.Inventory.Count, Managers.Deck.DECK_SIZE))
		{
			List<ServiceCardData> remainingCards = Managers.Deck.GetInventoryWithout(GetActiveDeckAsList());

			if (!remainingCards.FindAll(unit => unit.IsUsable).IsNullOrEmpty())
			{
				string errorKey = null;
				if (Managers.Deck.Inventory.Count < Managers.Deck.DECK_SIZE)
				{
					errorKey = LocalizationKeys.ERROR_DECK_NOT_USING_POTENTIAL_CARDS;
				}
				else
				{
					errorKey = LocalizationKeys.ERROR_DECK_NOT_FULL;
				}

				if (!string.IsNullOrEmpty(errorKey))
				{
					MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
					if (popup)
					{
						popup.ShowMessage(Managers.Localization.Lookup(LocalizationKeys.DECK_SIZE),
										  Managers.Localization.Lookup(errorKey),
										  Managers.Localization.Lookup(LocalizationKeys.OK));
					}
					// Returns even if the message popup failed to open, so the deck popup stays
					// open either way.
					return;
				}
			}
		}

		CompleteClose();
	}

	public void CompleteClose()
	{
		// An unchanged deck is not written back.
		if (IsDirty)
		{
			Managers.Deck.UpdateDeck(GetActiveDeckAsList());
			IsDirty = false;
		}

		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup)
		{
			popup.TriggerClosePopup();
		}

		// Scrolls to the top and clears the highlight so the next opening starts fresh.
		PageScrollRect.normalizedPosition = Vector2.up;
		ClearSelection();
	}

	private void ClearSelection()
	{
		SelectionChanged(null);
	}

	/// <summary>
	/// The close button goes through validation rather than straight to CompleteClose.
	/// </summary>
	public void OnClose() { OnAttemptClose(); }
	/// <summary>
	/// Called from EditDeckSlot.OnTapped through IDeckEditingPopup.
	/// </summary>
	public void ShowSelection(EditDeckSlot deckSlot)
	{
		SelectSlot(deckSlot);
	}
}
