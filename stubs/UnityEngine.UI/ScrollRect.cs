// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not available here). The scroll position is kept
// as a stored normalized position (0..1 per axis, 0 = left/bottom) rather than derived from the content's
// bounds; setting it fires onValueChanged and moves linked scrollbars, and a linked scrollbar's value
// scrolls it. Dragging moves the position by the pointer's movement over the content's hidden length.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ICanvasElement {
		public enum MovementType {
			Unrestricted,
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility {
			Permanent,
			AutoHide,
			AutoHideAndExpandViewport
		}

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> {
		}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		/// <summary>
		/// The movement type, elasticity, inertia and deceleration rate are stored but never read
		/// here. Unity applies them every frame in LateUpdate to clamp the content, spring it back
		/// and let it glide.
		/// </summary>
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private float m_Elasticity = 0.1f;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private float m_ScrollSensitivity = 1.0f;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private Scrollbar m_HorizontalScrollbar;
		[SerializeField] private Scrollbar m_VerticalScrollbar;
		/// <summary>
		/// Visibility and spacing are only stored. Unity uses them to hide scrollbars and to shrink
		/// the viewport.
		/// </summary>
		[SerializeField] private ScrollbarVisibility m_HorizontalScrollbarVisibility;
		[SerializeField] private ScrollbarVisibility m_VerticalScrollbarVisibility;
		[SerializeField] private float m_HorizontalScrollbarSpacing;
		[SerializeField] private float m_VerticalScrollbarSpacing;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		[SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

		private Vector2 m_Velocity;
		private bool m_Dragging;
		private Vector2 m_PointerStartPosition;
		private Vector2 m_StartNormalizedPosition;

		protected ScrollRect() {
		}

		public RectTransform content {
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal {
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical {
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public MovementType movementType {
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		public float elasticity {
			get { return m_Elasticity; }
			set { m_Elasticity = value; }
		}

		public bool inertia {
			get { return m_Inertia; }
			set { m_Inertia = value; }
		}

		public float decelerationRate {
			get { return m_DecelerationRate; }
			set { m_DecelerationRate = value; }
		}

		public float scrollSensitivity {
			get { return m_ScrollSensitivity; }
			set { m_ScrollSensitivity = value; }
		}

		public RectTransform viewport {
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

		public Scrollbar horizontalScrollbar {
			get { return m_HorizontalScrollbar; }
			set {
				if (m_HorizontalScrollbar) {
					m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				}
				m_HorizontalScrollbar = value;
				if (m_HorizontalScrollbar && isActiveAndEnabled) {
					m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
				}
			}
		}

		public Scrollbar verticalScrollbar {
			get { return m_VerticalScrollbar; }
			set {
				if (m_VerticalScrollbar) {
					m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				}
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar && isActiveAndEnabled) {
					m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
				}
			}
		}

		public ScrollbarVisibility horizontalScrollbarVisibility {
			get { return m_HorizontalScrollbarVisibility; }
			set { m_HorizontalScrollbarVisibility = value; }
		}

		public ScrollbarVisibility verticalScrollbarVisibility {
			get { return m_VerticalScrollbarVisibility; }
			set { m_VerticalScrollbarVisibility = value; }
		}

		public float horizontalScrollbarSpacing {
			get { return m_HorizontalScrollbarSpacing; }
			set { m_HorizontalScrollbarSpacing = value; }
		}

		public float verticalScrollbarSpacing {
			get { return m_VerticalScrollbarSpacing; }
			set { m_VerticalScrollbarSpacing = value; }
		}

		public ScrollRectEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 velocity {
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector2 normalizedPosition {
			get { return m_NormalizedPosition; }
			set {
				SetNormalizedPosition(value.x, 0);
				SetNormalizedPosition(value.y, 1);
			}
		}

		public float horizontalNormalizedPosition {
			get { return m_NormalizedPosition.x; }
			set { SetNormalizedPosition(value, 0); }
		}

		public float verticalNormalizedPosition {
			get { return m_NormalizedPosition.y; }
			set { SetNormalizedPosition(value, 1); }
		}

		private void SetHorizontalNormalizedPosition(float value) {
			SetNormalizedPosition(value, 0);
		}

		private void SetVerticalNormalizedPosition(float value) {
			SetNormalizedPosition(value, 1);
		}

		protected virtual void SetNormalizedPosition(float value, int axis) {
			value = Mathf.Clamp01(value);
			if (m_NormalizedPosition[axis] == value) {
				return;
			}
			Vector2 position = m_NormalizedPosition;
			position[axis] = value;
			m_NormalizedPosition = position;
			m_Velocity[axis] = 0;
			Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
			// Only the handle position follows here. Unity's ScrollRect also sets each scrollbar's
			// size from the visible share of the content, which this stub never does.
			if (bar) {
				bar.SetValueWithoutNotify(value);
			}
			UISystemProfilerApi.AddMarker("ScrollRect.value", this);
			// Unity fires this from LateUpdate once the content has moved, not synchronously
			// inside the setter as here.
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}

		public virtual void StopMovement() {
			m_Velocity = Vector2.zero;
		}

		/// <summary>
		/// This is empty here. Unity's Rebuild at PostLayout recomputes the bounds and updates the
		/// scrollbars.
		/// </summary>
		public virtual void Rebuild(CanvasUpdate executing) {
		}

		public virtual void LayoutComplete() {
		}

		public virtual void GraphicUpdateComplete() {
		}

		protected override void OnEnable() {
			base.OnEnable();
			if (m_HorizontalScrollbar) {
				m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar) {
				m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		protected override void OnDisable() {
			if (m_HorizontalScrollbar) {
				m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar) {
				m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			}
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		public override bool IsActive() {
			return base.IsActive() && m_Content != null;
		}

		Vector2 HiddenLength() {
			if (m_Content == null) {
				return Vector2.zero;
			}
			return m_Content.rect.size - viewRect.rect.size;
		}

		void ScrollBy(Vector2 start, Vector2 delta) {
			Vector2 hidden = HiddenLength();
			if (m_Horizontal && hidden.x > 0) {
				SetNormalizedPosition(start.x - delta.x / hidden.x, 0);
			}
			if (m_Vertical && hidden.y > 0) {
				SetNormalizedPosition(start.y - delta.y / hidden.y, 1);
			}
		}

		public virtual void OnScroll(PointerEventData data) {
			if (!IsActive()) {
				return;
			}
			Vector2 delta = data.scrollDelta;
			delta.y *= -1;
			if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {
				delta.y = delta.x;
			}
			if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) {
				delta.x = delta.y;
			}
			ScrollBy(m_NormalizedPosition, -delta * m_ScrollSensitivity);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) {
				return;
			}
			// This keeps screen pixels, while Unity converts the pointer into the viewport's local
			// space, so on a scaled canvas the drag distance differs.
			m_PointerStartPosition = eventData.position;
			m_StartNormalizedPosition = m_NormalizedPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData) {
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) {
				return;
			}
			ScrollBy(m_StartNormalizedPosition, eventData.position - m_PointerStartPosition);
			float dt = Time.unscaledDeltaTime;
			// Unity derives the velocity in LateUpdate from how far the content moved, not from
			// the event's delta.
			m_Velocity = dt > 0 ? eventData.delta / dt : Vector2.zero;
		}

		public virtual void OnEndDrag(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			m_Dragging = false;
		}
	}
}
