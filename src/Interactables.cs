/*
 * Wraps scene objects in element types that decide whether the auto runner may use them and how to
 * fire them. The base check needs an active object that one of AutoRunManager's cameras can see,
 * an enabled nearest canvas, and a nearest CanvasGroup that is visible and interactable. Each
 * subclass adds its own test and performs one action: a click, a toggle flip, a random scroll
 * position, or a drop onto a random usable drop zone. The path computed at construction is what
 * the manager records to avoid repeats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class InteractableUIElement : IInteractableUIElement {
    private GameObject uiObject;
    public GameObject UIObject { get { return uiObject; } } // the game object associated with this interactable UI element

    private string path;
    public string Path { get { return path; } }

    public InteractableUIElement(GameObject go) {
        uiObject = go;
        // Computed once, so it reflects the hierarchy at scan time; the manager compares it
        // against its per-state lists.
        path = Managers.AutoRun.GetPath(uiObject);
    }

    public virtual bool CanInteract() {
        if (!uiObject.activeInHierarchy) {
            return false;
        }

        if (!Managers.AutoRun.OnCurrentScreen(uiObject)) {
            return false;
        }

        // GetComponentInParent also checks the object itself, so the nearest canvas decides.
        Canvas c = uiObject.GetComponentInParent<Canvas>();
        if (c && !c.isActiveAndEnabled) {
            return false; // canvas onscreen is still not interactable
        }

        // Checks if the ui element or its parents have a canvas group || interactable
        CanvasGroup cg = uiObject.gameObject.GetComponentInParent<CanvasGroup>();

        // Only the nearest CanvasGroup is consulted, and only an alpha of exactly 0 counts as
        // hidden.
        if (cg) {
            if (cg.alpha == 0 || !cg.interactable) {
                return false; // allows for UiRoadblocks to work
            }
        }

        // fine to assume that the gameobject is interactable if the object and it's parent's canvas groups are interactable
        return true;
    }

    /// <summary>
    /// Empty, so subclass calls to base.Interact() add nothing.
    /// </summary>
    public virtual void Interact() {
    }
}

public class ButtonUIElement : InteractableUIElement {

    public readonly Button button;

    public ButtonUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        button = esh as Button;
    }

    public override bool CanInteract() {

        if (!base.CanInteract()) {
            return false;
        }

        if (!button.IsInteractable()) {
            return false;
        }

        // Skips a button named exactly "Close Button" while KeepPopupsOpen holds, so the runner
        // keeps working inside the popup while other candidates exist.
        if (button.name.Equals(closeButtonText) && Managers.AutoRun.KeepPopupsOpen) {
            return false;
        }
        return true;
    }

    public override void Interact() {
        base.Interact();
        // Invokes the listeners directly, so no pointer events or visual transitions run.
        button.onClick.Invoke();
    }

    private static string closeButtonText = "Close Button";
}

public class ToggleUIElement : InteractableUIElement {

    public readonly Toggle toggle;

    public ToggleUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        toggle = esh as Toggle;
    }

    public override bool CanInteract() {
        return base.CanInteract();
    }

    public override void Interact() {
        base.Interact();
        // Goes through the Toggle setter, which raises onValueChanged when the value changes.
        toggle.isOn = !toggle.isOn;
    }
}

public class PointerClickHandlerUIElement : InteractableUIElement {

    public readonly IPointerClickHandler eventSystemHandler;

    public PointerClickHandlerUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        eventSystemHandler = esh as IPointerClickHandler;
    }

    public override bool CanInteract() {
        if (!base.CanInteract()) {
            return false;
        }

        return true;
    }

    public override void Interact() {
        base.Interact();
        // The event carries no position, and Execute delivers the click only to handlers on
        // UIObject itself, not on its parents.
        BaseEventData eventData = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(UIObject, eventData, ExecuteEvents.pointerClickHandler);
    }
}

public class ScrollRectUIElement : InteractableUIElement {

    public readonly ScrollRect scrollRect;

    public ScrollRectUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        scrollRect = esh as ScrollRect;
    }

    public override bool CanInteract() {
        return base.CanInteract();
    }

    public override void Interact() {
        base.Interact();

        // Each enabled axis gets its own random position in 0..1, set through the linked scrollbar
        // when there is one and directly otherwise.
        if (scrollRect.horizontal) {
            if (scrollRect.horizontalScrollbar) {
                scrollRect.horizontalScrollbar.value = (float) Managers.AutoRun.NextRandomDouble();
            }
            else {
                scrollRect.horizontalNormalizedPosition = (float) Managers.AutoRun.NextRandomDouble();
            }
        }

        if (scrollRect.vertical) {
            if (scrollRect.verticalScrollbar) {
                scrollRect.verticalScrollbar.value = (float) Managers.AutoRun.NextRandomDouble();
            }
            else {
                scrollRect.verticalNormalizedPosition = (float) Managers.AutoRun.NextRandomDouble();
            }
        }
    }
}

public class ScrollBarUIElement : InteractableUIElement {

    public readonly Scrollbar scrollbar;

    public ScrollBarUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        scrollbar = esh as Scrollbar;
    }

    public override bool CanInteract() {

        if (!base.CanInteract()) {
            return false;
        }

        if (!scrollbar.enabled || scrollbar.size < 1) {
            return false;
        }
        return true;
    }

    // set Scrollbar value between 0..1
    public override void Interact() {
        base.Interact();
        // NextRandomDouble lies in [0,1), within Scrollbar.value's range.
        scrollbar.value = (float) Managers.AutoRun.NextRandomDouble();
    }
}

public class DraggableUIElement : InteractableUIElement {

    public readonly IDraggable draggable;
    private List<DraggableDropzone> dropZones;

    public DraggableUIElement(GameObject go, IEventSystemHandler esh) : base(go) {
        draggable = esh as IDraggable;
        dropZones = new List<DraggableDropzone>();
    }

    public override bool CanInteract() {
        if (!base.CanInteract()) {
            return false;
        }

        // Zones are searched on every check, and a zone counts only if it passes the same base
        // checks as any element, tested by wrapping it in a plain InteractableUIElement.
        DraggableDropzone[] zones = GameObject.FindObjectsOfType<DraggableDropzone>();

        foreach (DraggableDropzone zone in zones) {

            if (!zone.gameObject.activeInHierarchy) {
                continue;
            }

            if (new InteractableUIElement(zone.gameObject).CanInteract()) {
                dropZones.Add(zone);
            }
        }

        if (dropZones.IsNullOrEmpty()) {
            return false;
        }

        return true;
    }

    public override void Interact() {
        base.Interact();
        if (!dropZones.IsNullOrEmpty()) {
            // Uses the zones collected by CanInteract, which AutoRunner calls before Interact; the
            // index is drawn below Count.
            draggable.DroppedInZone(dropZones[Managers.AutoRun.NextRandomIntInRange(dropZones.Count)]);
        }
    }
}
