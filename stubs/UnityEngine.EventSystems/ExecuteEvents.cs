// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (engine not available here): sends an event
// to every active and enabled component of a GameObject that implements the handler interface.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class {
			if (!(data is T)) {
				throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
			}
			return data as T;
		}

		public static EventFunction<IPointerMoveHandler> pointerMoveHandler { get; } = (h, d) => h.OnPointerMove(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);
		public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
		public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
		public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
		public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

		static bool ShouldSendToComponent<T>(Component component) where T : IEventSystemHandler {
			if (!(component is T)) {
				return false;
			}
			var behaviour = component as Behaviour;
			return behaviour == null || behaviour.isActiveAndEnabled;
		}

		static List<IEventSystemHandler> GetEventList<T>(GameObject go) where T : IEventSystemHandler {
			var results = new List<IEventSystemHandler>();
			if (go == null || !go.activeInHierarchy) {
				return results;
			}
			foreach (Component c in go.GetComponents<Component>()) {
				if (ShouldSendToComponent<T>(c)) {
					results.Add(c as IEventSystemHandler);
				}
			}
			return results;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			List<IEventSystemHandler> handlers = GetEventList<T>(target);
			foreach (IEventSystemHandler h in handlers) {
				T arg;
				try {
					arg = (T)h;
				} catch (Exception e) {
					Debug.LogException(new Exception(string.Format("Type {0} expected {1} received.", typeof(T).Name, h.GetType().Name), e));
					continue;
				}
				try {
					functor(arg, eventData);
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler {
			// Each parent is read only after the handlers on the child have run, so reparenting
			// inside a handler changes the rest of the walk. Unity collects the whole chain before
			// it executes anything.
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent) {
				if (Execute(t.gameObject, eventData, callbackFunction)) {
					return t.gameObject;
				}
			}
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler {
			return GetEventList<T>(go).Count != 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler {
			if (root == null) {
				return null;
			}
			for (Transform t = root.transform; t != null; t = t.parent) {
				if (CanHandleEvent<T>(t.gameObject)) {
					return t.gameObject;
				}
			}
			return null;
		}
	}
}
