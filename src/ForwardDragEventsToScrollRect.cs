/*
 * Lets a pointer over this object scroll a parent ScrollRect by passing begin, drag and end drag
 * events on to it. While forwarding, it also sends pointer up and pointer exit to handlers on this
 * object and its children, so they drop any pressed or hover state. _isDragging decides whether a
 * later pointer up is passed on or consumed so that no click fires.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ForwardDragEventsToScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
{
    [SerializeField]
    private ScrollRect _scrollRect;
    private IPointerExitHandler[] _pointerExitHandler;
    private IPointerUpHandler[] _pointerUpHandler;

    private bool _isDragging;

    public ScrollRect scrollRect
    {
        get
        {
            return _scrollRect;
        }
        set
        {
            _scrollRect = value;
        }
    }

    /// <summary>
    /// The handler arrays are found once on first use and cached, so components added later are not
    /// included.
    /// </summary>
    private IPointerExitHandler[] pointerExitHandlers
    {
        get
        {
            return
                _pointerExitHandler
                ?? (_pointerExitHandler = gameObject.GetComponentsInChildren<IPointerExitHandler>());
        }
    }

    private IPointerUpHandler[] pointerUpHandlers
    {
        get
        {
            return
                _pointerUpHandler
                ?? (_pointerUpHandler = gameObject.GetComponentsInChildren<IPointerUpHandler>());
        }
    }

    void Start()
    {
        if (!scrollRect)
        {
            // Searching starts at the parent, which itself is checked, so the ScrollRect is found
            // above this object.
            _scrollRect = transform.parent.GetComponentInParent<ScrollRect>();
        }
    }

    private void OnDisable()
    {
        // Clears the flag so a drag cut short by disabling does not block later pointer-up events.
        _isDragging = false;
    }

    #region IPointerUpHandler Implementation

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_isDragging)
        {
            InvokePointerUp(eventData);
        }
        else
        {
            // After a drag, the release is consumed and made ineligible for a click, so a button
            // under the pointer does not fire.
            eventData.Use();
            eventData.eligibleForClick = false;
        }
    }

    #endregion

    #region IBeginDragHandler, IDragHandler, IEndDragHandler Implementations

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            eventData.Use();
            ExecuteEvents.beginDragHandler(scrollRect, eventData);
            InvokePointerUpAndExit(eventData);
        }

        _isDragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            eventData.Use();
            ExecuteEvents.dragHandler(scrollRect, eventData);
            InvokePointerUpAndExit(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            eventData.Use();
            ExecuteEvents.endDragHandler(scrollRect, eventData);
            InvokePointerExit(eventData);
        }

        _isDragging = false;
    }

    private void InvokePointerUp(PointerEventData eventData)
    {
        if (pointerUpHandlers != null)
        {
            for (int iPointerUp = 0; iPointerUp < pointerUpHandlers.Length; iPointerUp++)
            {
                // GetComponentsInChildren also returns this component, so it is skipped to avoid
                // calling itself again.
                if (pointerUpHandlers[iPointerUp] != (IPointerUpHandler)this)
                {
                    pointerUpHandlers[iPointerUp].OnPointerUp(eventData);
                }
            }
        }
    }

    private void InvokePointerExit(PointerEventData eventData)
    {
        if (pointerExitHandlers != null)
        {
            for (int iPointerExit = 0; iPointerExit < pointerExitHandlers.Length; iPointerExit++)
            {
                pointerExitHandlers[iPointerExit].OnPointerExit(eventData);
            }
        }
    }

    private void InvokePointerUpAndExit(PointerEventData eventData)
    {
        InvokePointerUp(eventData);
        InvokePointerExit(eventData);
    }

    #endregion
}
