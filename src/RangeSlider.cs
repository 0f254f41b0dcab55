/*
 * A two-handle range slider whose Vector2 value holds a lower end in x and an upper end in y, both
 * limited by Extremes. A pointer press picks the handle under the pointer, and each drag turns the
 * pointer position inside the fill container into a 0..1 fraction that moves that handle without
 * letting it pass the other. Every value change goes through Set, which clamps, stores, redraws
 * the anchors through UpdateVisuals and fires onValueChanged. UpdateCachedReferences must run
 * before UpdateVisuals, because the container references it fills in decide which rects get
 * driven.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;
using System;

[AddComponentMenu("UI/Range Slider", 33)]
[RequireComponent(typeof(RectTransform))]
public class RangeSlider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement
{

    [Serializable]
    public class SliderEvent : UnityEvent<Vector2> { }

    enum Axis
    {
        Horizontal = 0,
        Vertical = 1
    }

    [SerializeField]
    private RectTransform fillRect;
    /// <summary>
    /// The setter refreshes the cached container and redraws only when SetPropertyUtility reports
    /// that the reference actually changed; the handle properties below work the same way.
    /// </summary>
    public RectTransform FillRect { get { return fillRect; } set { if (SetPropertyUtility.SetClass(ref fillRect, value)) { UpdateCachedReferences(); UpdateVisuals(); } } }

    [SerializeField]
    private RectTransform minHandleRect;
    public RectTransform MinHandleRect { get { return minHandleRect; } set { if (SetPropertyUtility.SetClass(ref minHandleRect, value)) { UpdateCachedReferences(); UpdateVisuals(); } } }

    [SerializeField]
    private RectTransform maxHandleRect;
    public RectTransform MaxHandleRect { get { return maxHandleRect; } set { if (SetPropertyUtility.SetClass(ref maxHandleRect, value)) { UpdateCachedReferences(); UpdateVisuals(); } } }

    [Space]

    [SerializeField]
    private Slider.Direction direction = Slider.Direction.LeftToRight;
    public Slider.Direction Direction { get { return direction; } set { if (SetPropertyUtility.SetStruct(ref direction, value)) UpdateVisuals(); } }

    [SerializeField]
    private Vector2 extremes = Vector2.up;
    /// <summary>
    /// Changing the limits re-runs Set on the current value, so a range outside the new limits is
    /// pulled in and onValueChanged fires if it moved.
    /// </summary>
    public Vector2 Extremes { get { return extremes; } set { if (SetPropertyUtility.SetStruct(ref extremes, value)) { Set(this.value); UpdateVisuals(); } } }

    [SerializeField]
    private bool wholeNumbers = false;
    /// <summary>
    /// Turning this on re-runs Set, so the stored value is rounded straight away rather than only
    /// on read.
    /// </summary>
    public bool WholeNumbers { get { return wholeNumbers; } set { if (SetPropertyUtility.SetStruct(ref wholeNumbers, value)) { Set(this.value); UpdateVisuals(); } } }

    [SerializeField]
    protected Vector2 value = Vector2.up;
    /// <summary>
    /// Set only allows 2 values at the moment, so it only forces the two main min and max numbers to be in the right order,
    /// it should really be cycling through a create list and forcing all the boundaries to be correct relation to eachother
    /// but in this case it's not needed
    /// </summary>
    public virtual Vector2 Value { get { if (WholeNumbers) return new Vector2(Mathf.Round(value.x), Mathf.Round(value.y)); return value; } set { Set(value); } }

    /// <summary>
    /// Maps Value to fractions of the Extremes span. With Extremes (0,10) and Value (2,5) the
    /// getter returns (0.2,0.5), and setting (0.2,0.5) goes back to (2,5) through Set.
    /// </summary>
    public Vector2 NormalizedValue
    {
        get
        {
            // Equal limits would make InverseLerp divide by a zero span, so both ends report zero
            // instead.
            if (Mathf.Approximately(Extremes.x, Extremes.y))
                return Vector2.zero;
            return new Vector2(Mathf.InverseLerp(Extremes.x, Extremes.y, Value.x), Mathf.InverseLerp(Extremes.x, Extremes.y, Value.y));
        }
        set
        {
            this.Value = new Vector2(Mathf.Lerp(Extremes.x, Extremes.y, value.x), Mathf.Lerp(Extremes.x, Extremes.y, value.y));
        }
    }

    [Space]

    [SerializeField]
    private SliderEvent onValueChanged = new SliderEvent();
    public SliderEvent OnValueChanged { get { return onValueChanged; } set { onValueChanged = value; } }

    // Private fields

    private Image m_FillImage;
    /// <summary>
    /// Parents of the fill and handle rects. They are non-null only when a usable rect was
    /// assigned, and UpdateVisuals and UpdateDrag test them before touching the rects.
    /// </summary>
    private RectTransform m_FillContainerRect;
    private Transform m_MinHandleTransform;
    private RectTransform m_MinHandleContainerRect;
    private Transform m_MaxHandleTransform;
    private RectTransform m_MaxHandleContainerRect;
    /// <summary>
    /// Records which anchors this component drives, so the editor locks those fields; it is cleared
    /// and refilled on each redraw.
    /// </summary>
    private DrivenRectTransformTracker m_Tracker;

    /// <summary>
    /// The handle chosen on pointer down. It is null when the press missed both handles, and
    /// UpdateDrag then moves neither end.
    /// </summary>
    private RectTransform clickTarget;

    // This "delta" is the difference from the pointer position
    // on the handle when you first click on it
    // to the center of that handle.
    // This is subtracted from the position
    // every time when dragging to guarantee that
    // the relative position of the pointer and handle is constant.
    private Vector2 offset = Vector2.zero;

    /// <summary>
    /// The amount the value changes by in one step
    /// </summary>
    private float StepSize
    {
        // With whole numbers a step is 1; otherwise it is a tenth of the span, so Extremes (0,50)
        // gives a step of 5.
        get
        {
            return WholeNumbers ? 1 : (Extremes.y - Extremes.x) * 0.1f;
        }
    }

    protected RangeSlider() { }

    /// <summary>
    /// Empty bodies that satisfy ICanvasElement; the slider does no work during canvas rebuilds.
    /// </summary>
    public virtual void Rebuild(CanvasUpdate executing)
    {
    }

    public virtual void LayoutComplete()
    {
    }

    public virtual void GraphicUpdateComplete()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateCachedReferences();
        // Set returns early when the clamped value equals the stored one, so the explicit
        // UpdateVisuals call that follows is what draws the slider the first time.
        Set(value, false); //No callback method, batch graphics updates
        UpdateVisuals();
    }

    protected override void OnDisable()
    {
        // Releases the driven anchors so they can be edited again while the component is off.
        m_Tracker.Clear();
        base.OnDisable();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        // An animation may have written an unclamped value straight into the field, so it is
        // clamped here before any comparison.
        value = ClampValue(value);

        // Rebuilds the fraction that is currently on screen from the fill anchors, or else from
        // the handle anchors, undoing the reversal, so it can be compared with the value the
        // animation set.
        Vector2 oldValue = NormalizedValue;
        if (m_FillContainerRect != null)
        {
            if (m_FillImage != null && m_FillImage.type == Image.Type.Filled)
            {
                oldValue = Vector2.right;
            }
            else
            {
                oldValue = reverseValue
                    ? new Vector2(1 - fillRect.anchorMax[(int)axis], 1 - fillRect.anchorMin[(int)axis])
                    : new Vector2(fillRect.anchorMin[(int)axis], fillRect.anchorMax[(int)axis]);
            }

        }
        else if (m_MinHandleContainerRect != null)
        {
            oldValue.x = reverseValue ? 1 - minHandleRect.anchorMin[(int)axis] : minHandleRect.anchorMin[(int)axis];
            if (m_MaxHandleContainerRect != null)
                oldValue.y = reverseValue ? 1 - maxHandleRect.anchorMin[(int)axis] : maxHandleRect.anchorMin[(int)axis];
        }

        UpdateVisuals();
        // The event fires only when the redrawn position differs from the one read back from the
        // anchors.
        if (oldValue != NormalizedValue)
        {
            UISystemProfilerApi.AddMarker("Slider.value", this);
            onValueChanged.Invoke(value);
        }
    }

    void UpdateCachedReferences()
    {

        // FillRect
        if (fillRect && fillRect != (RectTransform)transform)
        {
            m_FillImage = fillRect.GetComponent<Image>();
            if (fillRect.parent != null)
                m_FillContainerRect = fillRect.parent.GetComponent<RectTransform>();
        }
        else
        {
            fillRect = null;
            m_FillContainerRect = null;
            m_FillImage = null;
        }

        // MinHandleRect
        if (minHandleRect && minHandleRect != (RectTransform)transform)
        {
            m_MinHandleTransform = minHandleRect.transform;
            if (m_MinHandleTransform.parent != null)
                m_MinHandleContainerRect = m_MinHandleTransform.parent.GetComponent<RectTransform>();
        }
        else
        {
            minHandleRect = null;
            m_MinHandleContainerRect = null;
        }

        // MaxHandleRect
        if (maxHandleRect && maxHandleRect != (RectTransform)transform)
        {
            m_MaxHandleTransform = maxHandleRect.transform;
            if (m_MaxHandleTransform.parent != null)
                m_MaxHandleContainerRect = m_MaxHandleTransform.parent.GetComponent<RectTransform>();
        }
        else
        {
            maxHandleRect = null;
            m_MaxHandleContainerRect = null;
        }

    }

    Vector2 ClampValue(Vector2 input)
    {
        Vector2 newValue = input;


        if (WholeNumbers)
        {
            // With whole numbers the clamped result is rounded too, so Set compares and stores
            // rounded values.
            newValue = Vector2Extentions.Round(Vector2Extentions.Clamp(input, Extremes));
        }
        else
        {
            newValue = Vector2Extentions.Clamp(input, Extremes);
        }

        return newValue;
    }

    /// <summary>
    /// The public path always notifies listeners; OnEnable uses the overload directly to stay
    /// silent.
    /// </summary>
    private void Set(Vector2 input)
    {
        Set(input, true);
    }

    protected virtual void Set(Vector2 input, bool sendCallback)
    {
        //purposely not using utility class here
        Vector2 newValue = ClampValue(input);

        // If the stepped value doesn't match the last one, it's time to update
        if (value == newValue)
            return;

        value = newValue;
        UpdateVisuals();
        if (sendCallback)
        {
            UISystemProfilerApi.AddMarker("Slider.value", this);
            onValueChanged.Invoke(newValue);
        }
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();

        // This can be invoked before OnEnabled is called. So we shouldn't be accessing other objects, before OnEnable is called.
        if (!IsActive())
            return;

        UpdateVisuals();
    }

    /// <summary>
    /// depending on direction get if reversed or not as a boolean
    /// </summary>
    Axis axis { get { return (direction == Slider.Direction.LeftToRight || direction == Slider.Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical; } }
    /// <summary>
    /// Axis indexes a Vector2, with 0 as x and 1 as y. reverseValue is true for RightToLeft and
    /// TopToBottom, where a fraction of 0 sits at the far edge.
    /// </summary>
    bool reverseValue { get { return direction == Slider.Direction.RightToLeft || direction == Slider.Direction.TopToBottom; } }

    void UpdateVisuals()
    {

        // Clearing first drops drives on rects that are no longer assigned before the current ones
        // are added again.
        m_Tracker.Clear();

        //fill it out
        if (m_FillContainerRect != null)
        {
            m_Tracker.Add(this, fillRect, DrivenTransformProperties.Anchors);
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;
            if (reverseValue)
            {
                // When reversed, both ends are mirrored and swapped so the minimum anchor stays
                // below the maximum. For example, (0.2,0.7) becomes anchors 0.3..0.8.
                anchorMin[(int)axis] = 1 - NormalizedValue.y;
                anchorMax[(int)axis] = 1 - NormalizedValue.x;
            }
            else
            {
                anchorMin[(int)axis] = NormalizedValue.x;
                anchorMax[(int)axis] = NormalizedValue.y;
            }

            fillRect.anchorMin = anchorMin;
            fillRect.anchorMax = anchorMax;

        }

        if (m_MinHandleContainerRect != null)
        {
            //now get a reference and update the settings
            m_Tracker.Add(this, minHandleRect, DrivenTransformProperties.Anchors);
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;
            // Setting the same min and max anchor on the slider axis pins the handle to one point
            // at that fraction, while it spans the full 0..1 on the other axis.
            anchorMax[(int)axis] = anchorMin[(int)axis] = reverseValue ? 1 - NormalizedValue.x : NormalizedValue.x;
            minHandleRect.anchorMin = anchorMin;
            minHandleRect.anchorMax = anchorMax;
        }

        if (m_MaxHandleContainerRect != null)
        {
            m_Tracker.Add(this, maxHandleRect, DrivenTransformProperties.Anchors);
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.one;
            anchorMax[(int)axis] = anchorMin[(int)axis] = reverseValue ? 1 - NormalizedValue.y : NormalizedValue.y;
            maxHandleRect.anchorMin = anchorMin;
            maxHandleRect.anchorMax = anchorMax;
        }
    }

    void UpdateDrag(PointerEventData eventData, Camera cam)
    {
        // Without a container, or when its length along the axis is zero or less, there is nothing
        // to divide by, so the drag is ignored.
        if (m_FillContainerRect == null || m_FillContainerRect.rect.size[(int)axis] <= 0)
            return;     // Avoid divide by zero errors


        Vector2 localMousePos;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_FillContainerRect, eventData.position, cam, out localMousePos))
        {

            // get the position relative to the fill region
            localMousePos -= m_FillContainerRect.rect.position;

            // convert to percentage based on fill container
            float valueSwap = Mathf.Clamp01((localMousePos - offset)[(int)axis] / m_FillContainerRect.rect.size[(int)axis]);
            // With a width of 200, the pointer 150 in and a zero offset, the fraction is 0.75;
            // when reversed it becomes 0.25.
            if (reverseValue)
                valueSwap = 1 - valueSwap;

            Vector2 newValue = NormalizedValue;

            //now update the target handle
            if (clickTarget == maxHandleRect)
            {
                // The max handle may not go below the current min, and the min handle below may
                // not go above the current max, so the range never inverts while dragging.
                newValue.y = Mathf.Clamp(valueSwap, Mathf.Max(0, newValue.x), 1);

            }
            else if (clickTarget == minHandleRect)
            {
                newValue.x = Mathf.Clamp(valueSwap, 0, Mathf.Min(1, newValue.y));
            }

            newValue = reverseValue ? Vector2.one - newValue : newValue;

            this.NormalizedValue = reverseValue ? Vector2.one - newValue : newValue;
        }
    }

    bool IsDragging(RectTransform clickRect, PointerEventData eventData, Camera cam)
    {
        if (clickRect == null || clickRect.rect.size[(int)axis] <= 0)
            return false;     // Avoid divide by zero errors
        else
            return RectTransformUtility.RectangleContainsScreenPoint(clickRect, eventData.position, eventData.enterEventCamera);
    }

    private bool MayDrag(PointerEventData eventData)
    {
        // Only a left-button press on an active, interactable slider can start or continue a drag.
        return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!MayDrag(eventData))
            return;

        base.OnPointerDown(eventData);

        // The offset is reset so that a press outside the handles is measured from the exact
        // pointer position.
        offset = Vector2.zero;

        // Min Handle?
        if (RectTransformUtility.RectangleContainsScreenPoint(minHandleRect, eventData.position, eventData.enterEventCamera))
        {
            Vector2 localMousePos;
            // The offset is the pointer position relative to the handle's pivot. UpdateDrag
            // subtracts it so the handle keeps its grab point instead of snapping its centre to
            // the pointer.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(minHandleRect, eventData.position, eventData.pressEventCamera, out localMousePos))
                offset = localMousePos;
            clickTarget = minHandleRect;
        }
        // Max Handle?
        else if (RectTransformUtility.RectangleContainsScreenPoint(maxHandleRect, eventData.position, eventData.enterEventCamera))
        {
            Vector2 localMousePos;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(maxHandleRect, eventData.position, eventData.pressEventCamera, out localMousePos))
                offset = localMousePos;
            clickTarget = maxHandleRect;
        }
        else
        {
            clickTarget = null;
            UpdateDrag(eventData, eventData.pressEventCamera);//if you click in the center jump two handles to that position
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!MayDrag(eventData))
            return;

        UpdateDrag(eventData, eventData.pressEventCamera);

    }

    public override Selectable FindSelectableOnLeft()
    {
        // Under automatic navigation, moves along the slider's own axis return null, so focus does
        // not leave the slider in that direction; moves across the axis use the base lookup.
        if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal)
            return null;
        return base.FindSelectableOnLeft();
    }

    public override Selectable FindSelectableOnRight()
    {
        if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal)
            return null;
        return base.FindSelectableOnRight();
    }

    public override Selectable FindSelectableOnUp()
    {
        if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical)
            return null;
        return base.FindSelectableOnUp();
    }

    public override Selectable FindSelectableOnDown()
    {
        if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical)
            return null;
        return base.FindSelectableOnDown();
    }

    public virtual void OnInitializePotentialDrag(PointerEventData eventData)
    {
        // Turning off the drag threshold makes OnDrag fire from the first pointer movement, so the
        // handle follows at once.
        eventData.useDragThreshold = false;
    }

    public void SetDirection(Slider.Direction direction, bool includeRectLayouts)
    {
        // The old axis and direction are captured before the change, so the layout is flipped only
        // for what actually changed. Going from LeftToRight to BottomToTop swaps the axes only,
        // while going from LeftToRight to RightToLeft mirrors along x only.
        Axis oldAxis = axis;
        bool oldReverse = reverseValue;
        this.Direction = direction;

        if (!includeRectLayouts)
            return;

        if (axis != oldAxis)
            RectTransformUtility.FlipLayoutAxes(transform as RectTransform, true, true);

        if (reverseValue != oldReverse)
            RectTransformUtility.FlipLayoutOnAxis(transform as RectTransform, (int)axis, true, true);
    }

    /// <summary>
    /// Explicit ICanvasElement members that forward to the component's own transform and destroyed
    /// state.
    /// </summary>
    Transform ICanvasElement.transform
    {
        get { return transform; }
    }

    bool ICanvasElement.IsDestroyed()
    {
        return IsDestroyed();
    }
}
