// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule, PointerInputModule and StandaloneInputModule
// (engine not available here). The mouse path (press, release, click, enter/exit, drag, scroll) follows
// Unity's; it reads UnityEngine.Input and finds targets through EventSystem.RaycastAll. Touch and keyboard
// navigation are left out.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour {
		[NonSerialized] protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		private EventSystem m_EventSystem;
		private BaseEventData m_BaseEventData;
		private AxisEventData m_AxisEventData;

		protected EventSystem eventSystem => m_EventSystem;

		protected override void OnEnable() {
			base.OnEnable();
			m_EventSystem = GetComponent<EventSystem>();
			if (m_EventSystem != null) {
				m_EventSystem.UpdateModules();
			}
		}

		protected override void OnDisable() {
			if (m_EventSystem != null) {
				m_EventSystem.UpdateModules();
			}
			base.OnDisable();
		}

		public abstract void Process();

		protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates) {
			foreach (RaycastResult r in candidates) {
				if (r.gameObject != null) {
					return r;
				}
			}
			return new RaycastResult();
		}

		protected static MoveDirection DetermineMoveDirection(float x, float y) {
			return DetermineMoveDirection(x, y, 0.6f);
		}

		protected static MoveDirection DetermineMoveDirection(float x, float y, float deadZone) {
			if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) {
				return MoveDirection.None;
			}
			if (Mathf.Abs(x) > Mathf.Abs(y)) {
				return x > 0 ? MoveDirection.Right : MoveDirection.Left;
			}
			return y > 0 ? MoveDirection.Up : MoveDirection.Down;
		}

		protected static GameObject FindCommonRoot(GameObject g1, GameObject g2) {
			if (g1 == null || g2 == null) {
				return null;
			}
			for (Transform t1 = g1.transform; t1 != null; t1 = t1.parent) {
				for (Transform t2 = g2.transform; t2 != null; t2 = t2.parent) {
					if (t1 == t2) {
						return t1.gameObject;
					}
				}
			}
			return null;
		}

		protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget) {
			if (newEnterTarget == null || currentPointerData.pointerEnter == null) {
				foreach (GameObject hovered in currentPointerData.hovered.ToArray()) {
					ExecuteEvents.Execute(hovered, currentPointerData, ExecuteEvents.pointerExitHandler);
				}
				currentPointerData.hovered.Clear();
				if (newEnterTarget == null) {
					currentPointerData.pointerEnter = null;
					return;
				}
			}
			if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget) {
				return;
			}
			GameObject commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
			if (currentPointerData.pointerEnter != null) {
				for (Transform t = currentPointerData.pointerEnter.transform; t != null; t = t.parent) {
					if (commonRoot != null && commonRoot.transform == t) {
						break;
					}
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
					currentPointerData.hovered.Remove(t.gameObject);
				}
			}
			currentPointerData.pointerEnter = newEnterTarget;
			if (newEnterTarget != null) {
				for (Transform t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent) {
					ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
					currentPointerData.hovered.Add(t.gameObject);
				}
			}
		}

		protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone) {
			m_AxisEventData ??= new AxisEventData(eventSystem);
			m_AxisEventData.Reset();
			m_AxisEventData.moveVector = new Vector2(x, y);
			m_AxisEventData.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
			return m_AxisEventData;
		}

		protected virtual BaseEventData GetBaseEventData() {
			m_BaseEventData ??= new BaseEventData(eventSystem);
			m_BaseEventData.Reset();
			return m_BaseEventData;
		}

		public virtual bool IsPointerOverGameObject(int pointerId) {
			return false;
		}

		public virtual bool ShouldActivateModule() {
			return enabled && gameObject.activeInHierarchy;
		}

		public virtual void DeactivateModule() {
		}

		public virtual void ActivateModule() {
		}

		public virtual void UpdateModule() {
		}

		public virtual bool IsModuleSupported() {
			return true;
		}
	}

	public abstract class PointerInputModule : BaseInputModule {
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;
		public const int kFakeTouchesId = -4;

		protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		private readonly MouseState m_MouseState = new MouseState();

		protected bool GetPointerData(int id, out PointerEventData data, bool create) {
			if (!m_PointerData.TryGetValue(id, out data) && create) {
				data = new PointerEventData(eventSystem) { pointerId = id };
				m_PointerData.Add(id, data);
				return true;
			}
			return false;
		}

		protected void RemovePointerData(PointerEventData data) {
			m_PointerData.Remove(data.pointerId);
		}

		protected void CopyFromTo(PointerEventData from, PointerEventData to) {
			to.position = from.position;
			to.delta = from.delta;
			to.scrollDelta = from.scrollDelta;
			to.pointerCurrentRaycast = from.pointerCurrentRaycast;
			to.pointerEnter = from.pointerEnter;
		}

		protected PointerEventData.FramePressState StateForMouseButton(int buttonId) {
			bool pressed = Input.GetMouseButtonDown(buttonId);
			bool released = Input.GetMouseButtonUp(buttonId);
			if (pressed && released) {
				return PointerEventData.FramePressState.PressedAndReleased;
			}
			if (pressed) {
				return PointerEventData.FramePressState.Pressed;
			}
			if (released) {
				return PointerEventData.FramePressState.Released;
			}
			return PointerEventData.FramePressState.NotChanged;
		}

		protected class ButtonState {
			private PointerEventData.InputButton m_Button = PointerEventData.InputButton.Left;

			public MouseButtonEventData eventData { get; set; }

			public PointerEventData.InputButton button {
				get { return m_Button; }
				set { m_Button = value; }
			}
		}

		protected class MouseState {
			private List<ButtonState> m_TrackedButtons = new List<ButtonState>();

			public bool AnyPressesThisFrame() {
				foreach (ButtonState b in m_TrackedButtons) {
					if (b.eventData.PressedThisFrame()) {
						return true;
					}
				}
				return false;
			}

			public bool AnyReleasesThisFrame() {
				foreach (ButtonState b in m_TrackedButtons) {
					if (b.eventData.ReleasedThisFrame()) {
						return true;
					}
				}
				return false;
			}

			public ButtonState GetButtonState(PointerEventData.InputButton button) {
				ButtonState tracked = m_TrackedButtons.Find(b => b.button == button);
				if (tracked == null) {
					tracked = new ButtonState { button = button, eventData = new MouseButtonEventData() };
					m_TrackedButtons.Add(tracked);
				}
				return tracked;
			}

			public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data) {
				ButtonState toModify = GetButtonState(button);
				toModify.eventData.buttonState = stateForMouseButton;
				toModify.eventData.buttonData = data;
			}
		}

		public class MouseButtonEventData {
			public PointerEventData.FramePressState buttonState;
			public PointerEventData buttonData;

			public bool PressedThisFrame() {
				return buttonState == PointerEventData.FramePressState.Pressed || buttonState == PointerEventData.FramePressState.PressedAndReleased;
			}

			public bool ReleasedThisFrame() {
				return buttonState == PointerEventData.FramePressState.Released || buttonState == PointerEventData.FramePressState.PressedAndReleased;
			}
		}

		protected virtual MouseState GetMousePointerEventData() {
			return GetMousePointerEventData(0);
		}

		protected virtual MouseState GetMousePointerEventData(int id) {
			bool created = GetPointerData(kMouseLeftId, out PointerEventData leftData, true);
			leftData.Reset();
			// Unity, while Cursor.lockState is Locked, sets the left pointer's position to (-1,
			// -1) and its delta to zero; this stub always takes Input.mousePosition.
			Vector2 pos = Input.mousePosition;
			if (created) {
				leftData.position = pos;
			}
			leftData.delta = pos - leftData.position;
			leftData.position = pos;
			leftData.scrollDelta = Input.mouseScrollDelta;
			leftData.button = PointerEventData.InputButton.Left;
			eventSystem.RaycastAll(leftData, m_RaycastResultCache);
			leftData.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
			m_RaycastResultCache.Clear();

			GetPointerData(kMouseRightId, out PointerEventData rightData, true);
			rightData.Reset();
			CopyFromTo(leftData, rightData);
			rightData.button = PointerEventData.InputButton.Right;

			GetPointerData(kMouseMiddleId, out PointerEventData middleData, true);
			middleData.Reset();
			CopyFromTo(leftData, middleData);
			middleData.button = PointerEventData.InputButton.Middle;

			m_MouseState.SetButtonState(PointerEventData.InputButton.Left, StateForMouseButton(0), leftData);
			m_MouseState.SetButtonState(PointerEventData.InputButton.Right, StateForMouseButton(1), rightData);
			m_MouseState.SetButtonState(PointerEventData.InputButton.Middle, StateForMouseButton(2), middleData);
			return m_MouseState;
		}

		protected PointerEventData GetLastPointerEventData(int id) {
			GetPointerData(id, out PointerEventData data, false);
			return data;
		}

		private static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold) {
			return !useDragThreshold || (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
		}

		/// <summary>
		/// Unity passes a null target while the cursor is locked, which exits every hovered object;
		/// this stub always enters the current raycast hit.
		/// </summary>
		protected virtual void ProcessMove(PointerEventData pointerEvent) {
			HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
		}

		protected virtual void ProcessDrag(PointerEventData pointerEvent) {
			// Unity also returns here while the cursor is locked; this stub keeps dragging with a
			// locked cursor.
			if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) {
				return;
			}
			if (!pointerEvent.dragging && ShouldStartDrag(pointerEvent.pressPosition, pointerEvent.position, eventSystem.pixelDragThreshold, pointerEvent.useDragThreshold)) {
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
				pointerEvent.dragging = true;
			}
			if (pointerEvent.dragging) {
				if (pointerEvent.pointerPress != pointerEvent.pointerDrag) {
					ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
					pointerEvent.eligibleForClick = false;
					pointerEvent.pointerPress = null;
					pointerEvent.rawPointerPress = null;
				}
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
			}
		}

		public override bool IsPointerOverGameObject(int pointerId) {
			PointerEventData lastPointer = GetLastPointerEventData(pointerId);
			return lastPointer != null && lastPointer.pointerEnter != null;
		}

		protected void ClearSelection() {
			BaseEventData baseEventData = GetBaseEventData();
			foreach (PointerEventData pointer in m_PointerData.Values) {
				HandlePointerExitAndEnter(pointer, null);
			}
			m_PointerData.Clear();
			eventSystem.SetSelectedGameObject(null, baseEventData);
		}

		protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent) {
			GameObject selectHandlerGO = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
			if (selectHandlerGO != eventSystem.currentSelectedGameObject) {
				eventSystem.SetSelectedGameObject(null, pointerEvent);
			}
		}
	}

	/// <summary>
	/// ShouldActivateModule and UpdateModule are not overridden here, so this module counts as
	/// ready whenever it is enabled and active. Unity's module activates only when forced or on
	/// input, such as a moved or pressed mouse, submit, cancel, an axis or a touch. Its
	/// UpdateModule also records mouse positions and releases a held press when focus is lost.
	/// </summary>
	public class StandaloneInputModule : PointerInputModule {
		private GameObject m_CurrentFocusedGameObject;

		protected StandaloneInputModule() {
		}

		/// <summary>
		/// Unity's Process returns early when the application is not focused and events are to be
		/// ignored, and it handles the mouse only when no touch was handled and a mouse is present;
		/// this stub handles the mouse on every call.
		/// </summary>
		public override void Process() {
			SendUpdateEventToSelectedObject();
			ProcessMouseEvent();
		}

		protected bool SendUpdateEventToSelectedObject() {
			if (eventSystem.currentSelectedGameObject == null) {
				return false;
			}
			BaseEventData data = GetBaseEventData();
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
			return data.used;
		}

		protected void ProcessMouseEvent() {
			ProcessMouseEvent(0);
		}

		protected void ProcessMouseEvent(int id) {
			MouseState mouseData = GetMousePointerEventData(id);
			MouseButtonEventData leftButtonData = mouseData.GetButtonState(PointerEventData.InputButton.Left).eventData;
			m_CurrentFocusedGameObject = leftButtonData.buttonData.pointerCurrentRaycast.gameObject;

			ProcessMousePress(leftButtonData);
			ProcessMove(leftButtonData.buttonData);
			ProcessDrag(leftButtonData.buttonData);

			MouseButtonEventData right = mouseData.GetButtonState(PointerEventData.InputButton.Right).eventData;
			ProcessMousePress(right);
			ProcessDrag(right.buttonData);
			MouseButtonEventData middle = mouseData.GetButtonState(PointerEventData.InputButton.Middle).eventData;
			ProcessMousePress(middle);
			ProcessDrag(middle.buttonData);

			if (!Mathf.Approximately(leftButtonData.buttonData.scrollDelta.sqrMagnitude, 0.0f)) {
				GameObject scrollHandler = ExecuteEvents.GetEventHandler<IScrollHandler>(leftButtonData.buttonData.pointerCurrentRaycast.gameObject);
				ExecuteEvents.ExecuteHierarchy(scrollHandler, leftButtonData.buttonData, ExecuteEvents.scrollHandler);
			}
		}

		protected void ProcessMousePress(MouseButtonEventData data) {
			PointerEventData pointerEvent = data.buttonData;
			GameObject currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;

			if (data.PressedThisFrame()) {
				pointerEvent.eligibleForClick = true;
				pointerEvent.delta = Vector2.zero;
				pointerEvent.dragging = false;
				pointerEvent.useDragThreshold = true;
				pointerEvent.pressPosition = pointerEvent.position;
				pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;

				DeselectIfSelectionChanged(currentOverGo, pointerEvent);

				GameObject newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
				if (newPressed == null) {
					newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
				}
				float time = Time.unscaledTime;
				if (newPressed == pointerEvent.lastPress && time - pointerEvent.clickTime < 0.3f) {
					++pointerEvent.clickCount;
				} else {
					pointerEvent.clickCount = 1;
				}
				pointerEvent.clickTime = time;
				pointerEvent.pointerPress = newPressed;
				pointerEvent.rawPointerPress = currentOverGo;

				pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
				if (pointerEvent.pointerDrag != null) {
					ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
				}
			}

			if (data.ReleasedThisFrame()) {
				ReleaseMouse(pointerEvent, currentOverGo);
			}
		}

		private void ReleaseMouse(PointerEventData pointerEvent, GameObject currentOverGo) {
			ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
			GameObject pointerUpHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
			if (pointerEvent.pointerPress == pointerUpHandler && pointerEvent.eligibleForClick) {
				ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
			} else if (pointerEvent.pointerDrag != null && pointerEvent.dragging) {
				ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
			}
			pointerEvent.eligibleForClick = false;
			pointerEvent.pointerPress = null;
			pointerEvent.rawPointerPress = null;
			if (pointerEvent.pointerDrag != null && pointerEvent.dragging) {
				ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
			}
			pointerEvent.dragging = false;
			pointerEvent.pointerDrag = null;
			if (currentOverGo != pointerEvent.pointerEnter) {
				HandlePointerExitAndEnter(pointerEvent, null);
				HandlePointerExitAndEnter(pointerEvent, currentOverGo);
			}
		}

		public override void ActivateModule() {
			// Unity skips activation while unfocused when events are to be ignored, and records
			// the mouse position first; this stub always applies the selection.
			base.ActivateModule();
			GameObject toSelect = eventSystem.currentSelectedGameObject;
			if (toSelect == null) {
				toSelect = eventSystem.firstSelectedGameObject;
			}
			eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
		}

		public override void DeactivateModule() {
			base.DeactivateModule();
			ClearSelection();
		}
	}
}
