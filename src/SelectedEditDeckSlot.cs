/*
 * Shows a selected deck slot as an overlay. Populate moves the chosen EditDeckSlot under the
 * DeckSlot container and leaves a "Temp Placement Holder" in its old parent, with the same sibling
 * index, anchors, offsets and LayoutElement values, so the layout keeps its space. Every
 * LateUpdate the overlay follows the holder's position. ReturnReferenceSlot puts the slot back at
 * the holder's index and parks the holder under DeckSlot. TransferViewTo reparents the slot into
 * another container, either snapping it to fill or tweening it there with iTween.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using Cute.Evveza.UI;

public class SelectedEditDeckSlot : MonoBehaviour {
	[SerializeField]
	protected RectTransform Background;
	[SerializeField]
	protected GameObject UseButton;
	[SerializeField]
	protected GameObject DetailsButton;
	[SerializeField]
	protected CanvasGroup canvasGroup;

	/// <summary>
	/// This is Background's lower anchor when the use button is hidden, so the background starts
	/// 20% up from the bottom.
	/// </summary>
	Vector2 bgAnchorMin = new Vector2 (0, .2f);

	[HideInInspector]
	public EditDeckSlot RefSlot;
	IDeckEditingPopup EDPopup;
	RectTransform temp;
	Transform DeckSlot;
	RectTransform tempTransform;

	public void Populate (EditDeckSlot selectedSlot) {
		if(EDPopup == null) {
			EDPopup = GetComponentInParent<IDeckEditingPopup>();
		}
		// The previous slot is returned and any running tween stopped first, so only one slot is
		// displaced at a time.
		ReturnReferenceSlot ();

		CancelTransfer ();

		// A null selection hides the overlay and stops it taking raycasts, then returns with
		// RefSlot cleared.
		canvasGroup.alpha = selectedSlot != null ? 1 : 0;
		canvasGroup.blocksRaycasts = selectedSlot != null;
		RefSlot = selectedSlot;
		if (RefSlot == null) {
			return;
		}

		// Create a temporary reference object to hold a stable spot for the 
		// layout groups.
		if (temp == null) {
			var tempObj = new GameObject("Temp Placement Holder");
			temp = tempObj.GetOrAddComponent<RectTransform>();
		}
		var le = RefSlot.GetComponent<LayoutElement>();
		if(le){
			var me = temp.GetOrAddComponent<LayoutElement>();
			me.SetValues(le.GetValues());
		}
		var t = RefSlot.transform as RectTransform;

		// The holder takes the slot's place and layout, so siblings do not shift when the slot
		// moves out.
		temp.SetParent(t.parent);
		temp.SetSiblingIndex(t.GetSiblingIndex());
		temp.localPosition = t.localPosition;
		temp.pivot = t.pivot;
		temp.anchorMin = t.anchorMin;
		temp.anchorMax = t.anchorMax;
		temp.offsetMin = t.offsetMin;
		temp.offsetMax = t.offsetMax;

		// Zero-to-one anchors with a zero sizeDelta make the slot fill DeckSlot.
		t.SetParent(DeckSlot);
		t.anchorMin = Vector2.zero;
		t.anchorMax = Vector2.one;
		t.sizeDelta = Vector2.zero;
		t.Identity();

		RefreshPosition();
		// The use button and full-height background appear only for a usable unit that is in the
		// inventory; otherwise the background starts at bgAnchorMin.
		bool fullDisplay = RefSlot.isInInventory && RefSlot.Unit.IsUsable;

		if (Background) {
			Background.anchorMin = fullDisplay
				? Vector2.zero
					: bgAnchorMin;
		}

		if (UseButton) {
			UseButton.SetActive(fullDisplay);
		}
		if(DetailsButton) {
			DetailsButton.SetActive(true);
		}
	}
	public void OnDetailsTapped() {
		var popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
		if(popup) {
			popup.Populate(RefSlot.Unit, Managers.Deck.GetInventory());
		}
	}

	public void OnTapped() {
		EDPopup.ShowSelection(null);
	}

	public void ReturnReferenceSlot() {
		if (RefSlot) {
			RefSlot.transform.SetParent(temp.parent);
			RefSlot.transform.SetSiblingIndex(temp.GetSiblingIndex());
			RefSlot.transform.Identity();
			RefSlot = null;
		}
		canvasGroup.alpha = 0;
		canvasGroup.blocksRaycasts = false;
		// The cast makes this a plain reference check, so only a holder that was never created
		// returns early.
		if ((object)temp == null) {
			return;
		}
		temp.SetParent(DeckSlot);
	}
	
	void LateUpdate () {
		RefreshPosition();
	}
		
	private void RefreshPosition(){
        if (!temp) return;
        
        // The holder's world position is mapped into this object's parent space, and zeroing z
        // keeps the overlay on the canvas plane.
        Vector3 localPosition = transform.parent.InverseTransformPoint (temp.position);
        localPosition.z = 0f;
        transform.localPosition = localPosition;
	}

	public void TransferViewTo (Transform slot, float time = 0) {
		var oldDeckSlot = DeckSlot;
		// DeckSlot changes even with no selection, so the next Populate reparents into the new
		// container.
		DeckSlot = slot;

		if (RefSlot == null) {
			return;
		}

		var t = RefSlot.transform as RectTransform;
		t.SetParent(DeckSlot);
		t.anchorMin = Vector2.zero;
		t.anchorMax = Vector2.one;
		canvasGroup.alpha = 0;
		canvasGroup.blocksRaycasts = false;
		// A time of about zero snaps the slot to fill the new container with no tween.
		if(Mathf.Approximately(0, time)) {
			t.transform.Identity();
			t.anchoredPosition = Vector2.zero;
			t.sizeDelta = Vector2.zero;
			return;
		}

		// This object holds the starting anchoredPosition and sizeDelta, under the new container,
		// that the tween interpolates from.
		var tempObj = new GameObject("Temporary Settings Reference", typeof(RectTransform));
		tempTransform = tempObj.GetOrAddComponent<RectTransform>();
		tempTransform.SetParent(oldDeckSlot);
		tempTransform.SetParent(DeckSlot);
		tempTransform.Identity();
		tempTransform.pivot = Vector2.one * .5f;
		tempTransform.anchorMin = Vector2.zero;
		tempTransform.anchorMax = Vector2.one;
		tempTransform.anchoredPosition = t.anchoredPosition;
		tempTransform.sizeDelta = t.sizeDelta;

		CancelTransfer();
		// iTween calls TransferTweenValueTo by name each frame with a value running from 0 to 1
		// over the given time, using ease-out quart.
		iTween.ValueTo (gameObject, 
						new Hashtable {
			{"from", 0},
			{"to", 1},
			{"time", time},
			{"easetype", iTween.EaseType.easeOutQuart},
			{"onupdate", "TransferTweenValueTo"}
		});
	}

	public void CancelTransfer() {
		iTween.Stop (gameObject);
	}

	private void TransferTweenValueTo(float percent) {
		var t = RefSlot.transform as RectTransform;
		if (t) {
			// At percent 0.5, a start anchoredPosition of (100, 40) gives (50, 20). At 1, position
			// and size reach zero, so the slot fills the container.
			t.anchoredPosition = Vector2.Lerp (tempTransform.anchoredPosition, Vector2.zero, percent);
			t.sizeDelta = Vector2.Lerp (tempTransform.sizeDelta, Vector2.zero, percent);
		}
	}
}
