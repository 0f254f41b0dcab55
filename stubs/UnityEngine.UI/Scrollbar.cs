// Stand-in for Unity's UnityEngine.UI.Scrollbar (engine not available here): value (0..1, stepped by
// numberOfSteps) and size, onValueChanged on a change, handle anchors and pointer drag as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler, ICanvasElement {
		public enum Direction {
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class ScrollEvent : UnityEvent<float> {
		}

		enum Axis {
			Horizontal = 0,
			Vertical = 1
		}

		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;
		[SerializeField] private int m_NumberOfSteps = 0;
		[SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

		private RectTransform m_ContainerRect;
		private Vector2 m_Offset = Vector2.zero;

		protected Scrollbar() {
		}

		public RectTransform handleRect {
			get { return m_HandleRect; }
			set {
				if (m_HandleRect != value) {
					m_HandleRect = value;
					UpdateCachedReferences();
					UpdateVisuals();
				}
			}
		}

		public Direction direction {
			get { return m_Direction; }
			set {
				if (m_Direction != value) {
					m_Direction = value;
					UpdateVisuals();
				}
			}
		}

		public float value {
			get {
				float val = m_Value;
				if (m_NumberOfSteps > 1) {
					val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
				}
				return val;
			}
			set { Set(value); }
		}

		public virtual void SetValueWithoutNotify(float input) {
			Set(input, false);
		}

		public float size {
			get { return m_Size; }
			set {
				float clamped = Mathf.Clamp01(value);
				if (m_Size != clamped) {
					m_Size = clamped;
					UpdateVisuals();
				}
			}
		}

		public int numberOfSteps {
			get { return m_NumberOfSteps; }
			set {
				if (m_NumberOfSteps != value) {
					m_NumberOfSteps = value;
					Set(m_Value);
					UpdateVisuals();
				}
			}
		}

		public ScrollEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public virtual void Rebuild(CanvasUpdate executing) {
		}

		public virtual void LayoutComplete() {
		}

		public virtual void GraphicUpdateComplete() {
		}

		protected override void OnEnable() {
			base.OnEnable();
			UpdateCachedReferences();
			Set(m_Value, false);
			UpdateVisuals();
		}

		void UpdateCachedReferences() {
			if (m_HandleRect && m_HandleRect.parent != null) {
				m_ContainerRect = m_HandleRect.parent.GetComponent<RectTransform>();
			} else {
				m_ContainerRect = null;
			}
		}

		void Set(float input, bool sendCallback = true) {
			float currentValue = m_Value;
			m_Value = Mathf.Clamp01(input);
			if (currentValue == value) {
				return;
			}
			UpdateVisuals();
			if (sendCallback) {
				UISystemProfilerApi.AddMarker("Scrollbar.value", this);
				m_OnValueChanged.Invoke(value);
			}
		}

		Axis axis => (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical;

		bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

		void UpdateVisuals() {
			if (m_ContainerRect == null) {
				return;
			}
			Vector2 anchorMin = Vector2.zero;
			Vector2 anchorMax = Vector2.one;
			float movement = Mathf.Clamp01(value) * (1 - size);
			if (reverseValue) {
				anchorMin[(int)axis] = 1 - movement - size;
				anchorMax[(int)axis] = 1 - movement;
			} else {
				anchorMin[(int)axis] = movement;
				anchorMax[(int)axis] = movement + size;
			}
			m_HandleRect.anchorMin = anchorMin;
			m_HandleRect.anchorMax = anchorMax;
		}

		void UpdateDrag(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left || m_ContainerRect == null) {
				return;
			}
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(m_ContainerRect, eventData.position, eventData.pressEventCamera, out Vector2 localCursor)) {
				return;
			}
			Vector2 handleCenterRelativeToContainerCorner = localCursor - m_Offset - m_ContainerRect.rect.position;
			Vector2 handleCorner = handleCenterRelativeToContainerCorner - (m_HandleRect.rect.size - m_HandleRect.sizeDelta) * 0.5f;
			float parentSize = axis == Axis.Horizontal ? m_ContainerRect.rect.width : m_ContainerRect.rect.height;
			float remainingSize = parentSize * (1 - size);
			if (remainingSize <= 0) {
				return;
			}
			float pos = axis == Axis.Horizontal ? handleCorner.x : handleCorner.y;
			Set(reverseValue ? 1f - pos / remainingSize : pos / remainingSize);
		}

		private bool MayDrag(PointerEventData eventData) {
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		/// <summary>
		/// In this stub only dragging the handle moves the value. In Unity, a press on the track
		/// outside the handle pages the value toward the pointer while it is held. Move events
		/// along the bar's own axis step the value instead of leaving for a neighbour.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) {
			if (!MayDrag(eventData) || m_ContainerRect == null) {
				return;
			}
			m_Offset = Vector2.zero;
			if (RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera)
				&& RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out Vector2 localMousePos)) {
				m_Offset = localMousePos - m_HandleRect.rect.center;
			}
		}

		public virtual void OnDrag(PointerEventData eventData) {
			if (!MayDrag(eventData)) {
				return;
			}
			UpdateDrag(eventData);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) {
			eventData.useDragThreshold = false;
		}

		public void SetDirection(Direction direction, bool includeRectLayouts) {
			Axis oldAxis = axis;
			bool oldReverse = reverseValue;
			this.direction = direction;
			if (!includeRectLayouts) {
				return;
			}
			if (axis != oldAxis) {
				RectTransformUtility.FlipLayoutAxes(transform as RectTransform, true, true);
			}
			if (reverseValue != oldReverse) {
				RectTransformUtility.FlipLayoutOnAxis(transform as RectTransform, (int)axis, true, true);
			}
		}
	}
}
