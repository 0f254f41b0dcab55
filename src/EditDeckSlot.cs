/*
 * One card slot in the deck-editing popup, holding a unit shown through a CardUI child. Populate
 * reuses a single CardUI created on first use and hides it with its CanvasGroup when the slot is
 * emptied. Taps go to the parent IDeckEditingPopup, and Jiggle runs the Animator only while the
 * replaceable state is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using System.Collections;

public class EditDeckSlot : MonoBehaviour, IDataElement
{
	public bool isInInventory;

	[SerializeField] Transform CardSlot;
	[SerializeField] CardUI CardPrefab;

	[SerializeField] Image EmptySlotImage;

	[SerializeField] Transform DragParent;

	[SerializeField] GameObject UseButton;
	[SerializeField] GameObject DetailsButton;
	[SerializeField] GameObject RankUpButton;
    
	[SerializeField] HeroUpgradeNotification UpgradeNotification;

	public DraggableDropzone ParentDropzone;
	[SerializeField] protected ScrollRect inventoryScrollRect;
	[SerializeField] Button CardButton;

	public Transform ParentIfDropped { get; set; }
	public Transform ParentToReturnTo { get; set; }
	public ServiceCardData Unit { get; protected set; }
	protected CardUI _card;

	private IDeckEditingPopup EDPopup;
	private GameObject _placeHolder;
	private Animator animator;
	private CanvasGroup cardCanvas;

	private const float DRAGGED_OUT_VERTICAL_DISTANCE_THRESHOLD = 0.02f;
    
	void Awake()
	{
		// Found once here; OnTapped depends on it being present.
		EDPopup = GetComponentInParent<IDeckEditingPopup>();
		animator = GetComponent<Animator>();
	}

	void OnEnable()
	{
		// Rewinds to the start of idle, applies that pose with a zero-time update, then stops the
		// Animator until Jiggle(true) turns it back on.
		if (animator != null)
		{
			animator.Play("idle", 0, 0f);
			animator.Update(0);
			animator.enabled = false;
		}
	}

	public virtual void Populate(DataObject data)
	{
		// Non-card data leaves Unit null because the cast uses as. An emptied slot keeps its
		// CardUI at alpha 0 rather than destroying it.
		if (data != null)
		{
			Unit = data as ServiceCardData;
            
			if (_card == null)
			{
				_card = CardSlot.CreateChild(CardPrefab);
				cardCanvas = _card.gameObject.GetOrAddComponent<CanvasGroup>();
			}
            
			if (cardCanvas)
			{
				cardCanvas.alpha = 1f;
			}
			
			_card.Load(Unit, true);
		
			if (EmptySlotImage != null)
				EmptySlotImage.enabled = false;
		}
		else
		{
			if (cardCanvas)
			{
				cardCanvas.alpha = 0f;
			}
			
			if (_card)
			{
				_card.Load((Card)null);
			}
		
			Unit = null;
			EmptySlotImage.enabled = true;
		}

        if (UpgradeNotification != null)
        {
            // Evaluated for empty slots too, with a null Unit.
            UpgradeNotification.gameObject.SetActive(Managers.Deck.CanUpgradeCard(Unit));
        }
	}

	public virtual void OnTapped()
	{
		EDPopup.ShowSelection(this);
	}
    public void RefreshAffinities()
    {
        if (_card)
        {
            _card.Refresh(false);
        }
    }
    public void MatchAffinitiesToCard(ServiceCardData cardData)
    {
        if (_card)
        {
            _card.MatchAffinitiesTo(cardData);
        }
    }
	
	public void Jiggle(bool isJiggly)
	{
		if (animator != null)
		{
			animator.SetBool("is_replaceable", isJiggly);
			if (isJiggly)
			{
				animator.enabled = true;
			}
			else
			{
				// Turning the Animator off at once would freeze the slot mid-jiggle, so it keeps
				// running until the transition back ends.
				StartCoroutine(DisableWhenIdleComplete());
			}
		}
	}

	IEnumerator DisableWhenIdleComplete()
	{
		// Waiting one frame lets the Animator start the transition the bool change triggers before
		// IsInTransition is checked.
		yield return null;

		while (animator.IsInTransition(0))
		{
			yield return null;
		}

		animator.enabled = false;
	}

	public void OnDetailsTapped()
	{
		CardDetailPopup popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
		if (popup)
		{
			popup.Populate(Unit, null);
		}
	}

	GameObject IDataElement.gameObject { get { return base.gameObject; } }
}
