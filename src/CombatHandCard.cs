/*
 * A single hand card that lazily builds its visual, handles drag-and-drop through Unity's
 * EventSystem, reacts to drop zones, and tweens its visual up or down. OnBeginDrag leaves a
 * placeholder with the same LayoutElement values at the card's position in the hand, moves the
 * card under DragParent and stops it blocking raycasts so zones under the pointer get events.
 * OnDrag follows the pointer and reorders the placeholder. DroppedInZone either parents the card
 * to an accepting zone or calls ForceReturn, which restores it at the placeholder's index. The
 * owner learns of drops, zone entry and exit, and drags through the delegate fields, and other
 * systems learn of them through Messenger broadcasts.
 */
using AsmodeeNet.Foundation;
using Midgard.Events;
using Midgard.Feathers;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// RequireComponent attributes ensure that this component
// does not get added to an object without the needed additional components
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(LayoutElement))]
public class CombatHandCard : MonoBehaviour, IDraggable, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The card is moved under this while dragged, so it leaves the hand while the placeholder
    /// holds its spot.
    /// </summary>
    [SerializeField] Transform DragParent;
    [SerializeField] CardUI CardPrefab;
    [SerializeField] GameObject cardDropEffect;
    [SerializeField] GameObject cardInHandEffect;
    /// <summary>
    /// Passed as the iTween "speed" for the elevation tween toward 100 or 0.
    /// </summary>
    [SerializeField] float ElevationSpeed = 500f;

    private CardUI _visual;
    private LayoutElement _layout;
    private RectTransform visualRectTransform;
    private RectTransform effectRectTransform;

    public ServiceCombatCardData CardData { get; set; }
    public Func<CombatHandCard, IFieldSlot, bool> OnDropNotifier;
    public Action<CombatHandCard, IFieldSlot, bool> OnTriggerZoneNotifier;
    public Action<CombatHandCard, bool> OnDragNotifier;

    /// <summary>
    /// Reused across zone entries; its flags are reset on each entry to a CombatFieldSlot.
    /// </summary>
    CombatUnitTooltipData tooltipData = new CombatUnitTooltipData();

    public Button.ButtonClickedEvent OnDrop;

    private CanvasGroup _canvasGroup;
    /// <summary>
    /// False from drag start until an accepted drop or ForceReturn. OnEndDrag returns the card only
    /// while it is still false.
    /// </summary>
    private bool isDropHandled;

    GameObject placeHolder;

    /// <summary>
    /// Tilt easing in OnDrag measures elapsed time from this.
    /// </summary>
    float dragStartTime;

    const string ELEVATION_TWEENS = "elevation_tween";

    void Start()
    {
        _layout = GetComponent<LayoutElement>();
        effectRectTransform = cardInHandEffect.transform as RectTransform;
    }

    void Update()
    {
        // Keeps the layout width equal to the card's height each frame; a height of 180 gives a
        // preferred width of 180.
        _layout.preferredWidth = (transform as RectTransform).sizeDelta.y;
    }

    public virtual void LoadCard(ServiceCombatCardData cardData)
    {
        // The visual is made once per card and then reloaded with new data when the card is
        // reused.
        if (_visual == null)
        {
            _visual = AssetUtils.CreateChild(transform, CardPrefab);
            visualRectTransform = _visual.transform as RectTransform;

            if (visualRectTransform != null)
            {
                // A zero sizeDelta makes the visual exactly the size its anchors define within the
                // card.
                visualRectTransform.sizeDelta = Vector2.zero;
            }
        }

        CardData = cardData;

        if (_visual)
        {
            _visual.Load(cardData);
            _visual.gameObject.SetActive(true);
        }
    }

    public void ClearCard()
    {
        CardData = null;
        ForceReturn();

        if (_visual)
        {
            _visual.gameObject.SetActive(false);
        }
    }

    private CanvasGroup CanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    public Transform ParentToReturnTo { get; set; }
    public Transform ParentIfDropped { get; set; }

    /// <summary>
    /// With raycastTarget off, pointer events miss this Graphic, so drags and taps cannot start. A
    /// Graphic must be on the same object.
    /// </summary>
    public void SetDraggable(bool isDraggable)
    {
        Graphic image = GetComponent<Graphic>();
        image.raycastTarget = isDraggable;
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        cardInHandEffect.SetActive(false);

        // The placeholder copies the card's layout values and sibling index, so the hand keeps a
        // gap where the card was.
        placeHolder = new GameObject("Draggable Placeholder: " + gameObject.name);
        placeHolder.transform.SetParent(transform.parent);
        LayoutElement placeHolderLayoutElement = placeHolder.AddComponent<LayoutElement>();
        placeHolderLayoutElement.SetValues(new LayoutElementValues(_layout));
        placeHolder.transform.SetSiblingIndex(transform.GetSiblingIndex());

        ParentToReturnTo = transform.parent;
        // OnDrag reorders the placeholder only while its parent still equals ParentIfDropped.
        ParentIfDropped = ParentToReturnTo;

        transform.SetParent(DragParent);

        // Lets drop zones under the dragged card receive pointer events.
        CanvasGroup.blocksRaycasts = false;

        isDropHandled = false;

        TriggerPlayPreview();
        // Map cameras are turned off so the drag does not also move the map.
        SetCameraEnabled(false);

        dragStartTime = Time.time;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        // Converts the pointer to world space through the canvas camera at the card's depth, then
        // flattens z in parent space so the card stays on the canvas plane.
        Vector3 pos = new Vector3(eventData.position.x, eventData.position.y, transform.position.z);
        pos = canvas.worldCamera.ScreenToWorldPoint(pos);
        pos = transform.parent.InverseTransformPoint(pos);
        pos.z = 0;
        transform.position = transform.parent.TransformPoint(pos);

        iTween.EasingFunction easingFunction = iTween.GetEasingFunction(iTween.EaseType.easeOutExpo);
        // The tilt eases out from 0 to 30 degrees over the first second of the drag.
        Vector3 newRot = new Vector3(0, 0, easingFunction(0, 30, (Time.time - dragStartTime) / 1f));

        transform.localRotation = Quaternion.Euler(newRot);

        if (placeHolder.transform.parent == ParentIfDropped)
        {
            // Uses the first hand child to the right of the card. If the placeholder sits before
            // that index, the index drops by one because moving the placeholder shifts it. With [A
            // x0, P x100, B x200], a card at x -10 moves P to index 0, and a card at x 150 yields
            // 2-1=1, so P stays put.
            int newSiblingIndex = ParentToReturnTo.childCount;

            for (int i = 0; i < ParentToReturnTo.childCount; i++)
            {
                if (transform.position.x < ParentToReturnTo.GetChild(i).position.x)
                {
                    newSiblingIndex = i;

                    if (placeHolder.transform.GetSiblingIndex() < newSiblingIndex)
                        newSiblingIndex--;

                    break;
                }
            }

            placeHolder.transform.SetSiblingIndex(newSiblingIndex);
        }

        // Sent every drag frame; ForceReturn sends false.
        Messenger<bool>.Broadcast("COMBAT_CARD_DRAGGING", true);
    }

    public void DroppedInZone(DraggableDropzone zone)
    {
        // Any grid highlight or combo display left from EnteredZone is cleared before the drop is
        // judged.
        Transform fieldGrid = zone.transform.parent.FindInHierarchy("Grid");

        var comboAnimator = fieldGrid != null ? fieldGrid.GetComponent<Animator>() : null;

        if (comboAnimator && comboAnimator.gameObject.activeSelf)
        {
            comboAnimator.SetBool("highlight", false);
            comboAnimator.SetBool("combo", false);
        }

        _visual.ComboEffect.SetActive(false);

        IFieldSlot slot = zone.GetComponent<IFieldSlot>();

        if (slot != null && OnDropNotifier != null)
        {
            if (OnDropNotifier(this, slot))
            {
                // Accepted: the card becomes a 75-unit child of the zone, stretched by its
                // anchors.
                transform.SetParent(zone.transform);

                if ((transform as RectTransform) != null)
                {
                    (transform as RectTransform).anchorMin = Vector3.zero;
                    (transform as RectTransform).anchorMax = Vector3.one;
                    (transform as RectTransform).sizeDelta = Vector3.one * 75;
                }


                // The effect is placed via Identity under the card, then handed to the zone so it
                // does not move with the card.
                GameObject particle = Instantiate(cardDropEffect);
                particle.transform.SetParent(transform);
                particle.transform.Identity();

                particle.transform.SetParent(transform.parent);
                transform.Identity();

                DestroyImmediate(placeHolder);

                // Marks the drop as done so OnEndDrag leaves the card in the zone.
                isDropHandled = true;
                SetDraggable(false);
                CanvasGroup.blocksRaycasts = true;
            }
            else
            {
                ForceReturn();
            }
        }
        else
        {
            ForceReturn();
        }
    }

    public void EnteredZone(DraggableDropzone zone)
    {
        IFieldSlot slot = zone.GetComponent<IFieldSlot>();
        Transform fieldGrid = zone.transform.parent.FindInHierarchy("Grid");
        var comboAnimator = fieldGrid != null ? fieldGrid.GetComponent<Animator>() : null;
        bool shouldNotify = false;

        // Grid effects apply only when the zone's parent hierarchy holds a "Grid" with an
        // Animator.
        if (zone != null && zone.transform != null && zone.transform.parent != null && zone.transform.parent.FindInHierarchy("Grid") != null && comboAnimator != null)
        {
            if (slot is CombatFieldSlot)
            {
                tooltipData.CardData = CardData;
                tooltipData.ShowStats = false;
                tooltipData.ShowTeamUp = false;

                CombatFieldSlot combatFieldSlot = (CombatFieldSlot)slot;

                // A living occupant makes this a possible team-up: the combo state follows
                // CanTeamUp, and the owner is notified only if a team-up is possible.
                if (combatFieldSlot && combatFieldSlot.IsCardAlive)
                {

                    if (comboAnimator.gameObject.activeSelf)
                    {

                        comboAnimator.SetBool("combo", combatFieldSlot.CanTeamUp);
                    }


                    if (combatFieldSlot.CanTeamUp)
                    {
                        _visual.ComboEffect.SetActive(true);

                        if (CardData.Definition.Skills.FindAll(x => x.Trigger == CardSkillTrigger.TeamUp).Count > 0)
                        {
                            tooltipData.ShowTeamUp = true;
                        }

                        shouldNotify = true;
                    }
                }
                else
                {
                    // Empty slot, or dead occupant: highlight the grid, preview the card in the
                    // slot, match affinities and show the tooltip for that slot.
                    if (comboAnimator.gameObject.activeSelf)
                    {
                        comboAnimator.SetBool("highlight", true);
                    }


                    if (CardData.Definition.Skills.FindAll(x => x.Trigger != CardSkillTrigger.TeamUp).Count > 0)
                    {
                        tooltipData.ShowStats = true;
                    }

                    if (combatFieldSlot)
                    {
                        combatFieldSlot.PreviewCardInSlot(CardData);

                        if (_visual)
                        {
                            _visual.MatchAffinitiesTo(combatFieldSlot);
                        }

                        Messenger<int, CombatFieldSlot>.Broadcast("SHOW_CARD_TOOLTIP", CardData.CombatUID, combatFieldSlot);
                    }

                    shouldNotify = true;

                    if (OnTriggerZoneNotifier != null && slot != null)
                    {
                        OnTriggerZoneNotifier(this, slot, true);
                    }
                }
            }
            else
            {
                // A zone under a grid that is not a CombatFieldSlot still gets owner notification
                // and a turn-order preview.
                shouldNotify = true;
            }
        }

        // Tactics slots switch their play effect on whether or not a grid was found.
        if (slot is TacticsCombatFieldSlot)
        {
            ((TacticsCombatFieldSlot)slot).SetPlayEffectEnabled(true);
        }

        if (shouldNotify)
        {
            if (OnTriggerZoneNotifier != null && slot != null)
            {
                OnTriggerZoneNotifier(this, slot, true);
            }

            // The turn-order preview is given both card and slot; ExitedZone later sends the card
            // alone.
            Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", CardData, slot);
        }
    }

    public void ExitedZone(DraggableDropzone zone)
    {
        Transform fieldGrid = zone.transform.parent.FindInHierarchy("Grid");

        var comboAnimator = fieldGrid != null ? fieldGrid.GetComponent<Animator>() : null;
        IFieldSlot slot = zone.GetComponent<IFieldSlot>();

        // Reverses the grid effects of EnteredZone and refreshes affinities on the panel owning
        // the slot, player or enemy.
        if (zone != null && zone.transform != null && zone.transform.parent != null && zone.transform.parent.FindInHierarchy("Grid") != null && comboAnimator != null && comboAnimator.gameObject.activeSelf)
        {
            comboAnimator.SetBool("highlight", false);
            _visual.ComboEffect.SetActive(false);
            comboAnimator.SetBool("combo", false);

            CombatFieldSlot ownerSlot = zone.GetComponentInParent<CombatFieldSlot>();

            if (ownerSlot)
            {
                CombatPanel combatPanel = ownerSlot.IsPlayerSlot ? ownerSlot.Controller.PlayerPanel : ownerSlot.Controller.EnemyPanel;

                if (combatPanel)
                {
                    combatPanel.UpdateAffinities();
                }
            }

            if (_visual)
            {
                _visual.Refresh();
            }
        }

        if (slot is TacticsCombatFieldSlot)
        {
            ((TacticsCombatFieldSlot)slot).SetPlayEffectEnabled(false);
        }

        CombatFieldSlot combatslot = zone.GetComponent<CombatFieldSlot>();

        // Exits are reported only for CombatFieldSlot zones; CombatHand also ignores exits from
        // any slot other than the last one entered.
        if (OnTriggerZoneNotifier != null && combatslot != null)
        {
            OnTriggerZoneNotifier(this, combatslot, false);
        }

        Messenger<int, CombatFieldSlot>.Broadcast("SHOW_CARD_TOOLTIP", CardData.CombatUID, null);

        if (_visual)
        {
            _visual.RefreshAffinities();
        }

        Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", CardData, null);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        SetCameraEnabled(true);

        // No zone accepted the drop, so the card goes back and the turn-order preview is cleared.
        if (!isDropHandled)
        {
            ForceReturn();

            Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);
        }

        // Sent after every drag, accepted or not; CombatHand shows the hand again if a choice is
        // still pending.
        if (OnDragNotifier != null)
        {
            OnDragNotifier(this, false);
        }
    }

    public void ForceReturn()
    {
        cardInHandEffect.SetActive(true);

        SetCameraEnabled(true);
        iTween.Stop(gameObject, "RotateTo");
        // A zero duration makes the rotation reset immediately.
        iTween.RotateTo(gameObject, new Vector3(0, 0, 0), 0);

        transform.SetParent(ParentToReturnTo);
        transform.Identity();
        // Also used by ClearCard, which leaves even a freed card draggable.
        SetDraggable(true);

        if (placeHolder != null)
        {
            // Taking the placeholder's index restores the card where OnDrag last left the gap.
            transform.SetSiblingIndex(placeHolder.transform.GetSiblingIndex());
            Destroy(placeHolder);
        }

        // Invoked without a null check, so the owner must have set OnDropNotifier first; a null
        // slot signals a return rather than a drop.
        OnDropNotifier(this, null);
        CanvasGroup.blocksRaycasts = true;
        isDropHandled = true;

        Messenger<bool>.Broadcast("COMBAT_CARD_DRAGGING", false);
    }

    private void SetCameraEnabled(bool isEnabled)
    {
        // Finds every MapCameraController in the scene on each call, whether enabling or
        // disabling.
        MapCameraController[] cameraControllers = GameObject.FindObjectsOfType<MapCameraController>();

        foreach (var controller in cameraControllers)
        {
            controller.enabled = isEnabled;
        }
    }

    public void TriggerPlayPreview()
    {
        Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", CardData, null);
        Messenger<int, CombatFieldSlot>.Broadcast("SHOW_CARD_TOOLTIP", CardData.CombatUID, null);
        // CombatHand listens for this and records the card as selected, enabling a later slot tap
        // to confirm it.
        Messenger<int>.Broadcast("COMBAT_CARD_PLAY_CARD_STARTED", CardData.CombatUID);

        if (OnDragNotifier != null)
        {
            OnDragNotifier(this, true);
        }

        Elevate(true);

    }

    /// <summary>
    /// A tap starts the same preview and selection as a drag, without moving the card.
    /// </summary>
    public void OnTapped()
    {
        TriggerPlayPreview();
    }

    public void Elevate(bool isElevated)
    {
        // Realtime combat keeps cards at rest, so neither raising nor lowering runs.
        if (Managers.Combat.GetCombatMode() == CombatMode.Realtime)
        {
            return;
        }

        // Stopping the named tween first keeps raise and lower from running together.
        iTween.StopByName(gameObject, ELEVATION_TWEENS);

        if (isElevated)
        {
            iTween.ValueTo(gameObject, new Hashtable
            {
                { "name", ELEVATION_TWEENS },
                { "from", visualRectTransform.anchoredPosition.y },
                { "to", 100f },
                { "speed", ElevationSpeed },
                { "islocal", true },
                { "easetype", iTween.EaseType.easeOutQuad },
                { "onupdate", "MoveToCallback" }
            });
        }
        else
        {
            // Reset state of card
            iTween.Stop(gameObject, "RotateTo");
            // Lowering also snaps any drag tilt back to zero.
            iTween.RotateTo(gameObject, new Vector3(0, 0, 0), 0);

            iTween.ValueTo(gameObject, new Hashtable
            {
                { "name", ELEVATION_TWEENS },
                { "from", visualRectTransform.anchoredPosition.y },
                { "to", 0f },
                { "speed", ElevationSpeed },
                { "islocal", true },
                { "easetype", iTween.EaseType.easeOutQuad },
                { "onupdate", "MoveToCallback" }
            });
        }
    }

    /// <summary>
    /// iTween calls this by name through the "onupdate" entry, so renaming it stops elevation. The
    /// visual and the in-hand effect move together to the same y.
    /// </summary>
    public void MoveToCallback(float value)
    {
        Vector3 pos = visualRectTransform.anchoredPosition;
        pos.y = value;
        visualRectTransform.anchoredPosition = pos;

        pos = effectRectTransform.anchoredPosition;
        pos.y = value;
        effectRectTransform.anchoredPosition = pos;
    }
}
