/*
 * Acts as a drop target for objects that carry an IDraggable component. Entering the zone during a
 * drag makes it the draggable's pending parent, leaving restores the return parent, and a drop
 * reports this zone to the draggable. The BaseEventData overloads pass only pointer events on to
 * the typed handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableDropzone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(BaseEventData eventData)
    {
        if (eventData is PointerEventData)
        {
            OnPointerEnter(eventData as PointerEventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Plain hovering with nothing dragged is ignored.
        if (eventData.pointerDrag == null)
        {
            return;
        }

        IDraggable d = eventData.pointerDrag.GetComponent<IDraggable>();
        if (d != null)
        {
            d.ParentIfDropped = transform;
            d.EnteredZone(this);
        }
    }

    public void OnPointerExit(BaseEventData eventData)
    {
        if (eventData is PointerEventData)
        {
            OnPointerExit(eventData as PointerEventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
        {
            return;
        }

        IDraggable d = eventData.pointerDrag.GetComponent<IDraggable>();
        // Only resets when this zone is still the pending parent, so leaving a zone after entering
        // another one does not undo the newer choice.
        if (d != null && d.ParentIfDropped == transform)
        {
            d.ParentIfDropped = d.ParentToReturnTo;
            d.ExitedZone(this);
        }
    }

    public void OnDrop(BaseEventData eventData)
    {
        if (eventData is PointerEventData)
        {
            OnDrop(eventData as PointerEventData);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerDrag.name + " dropped on " + gameObject.name);

        IDraggable d = eventData.pointerDrag.GetComponent<IDraggable>();
        if (d != null)
        {
            d.DroppedInZone(this);
        }
    }
}
