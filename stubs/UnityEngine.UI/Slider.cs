// Stand-in for Unity's UnityEngine.UI.Slider (engine not available here): value clamped to min/max (rounded
// with wholeNumbers), onValueChanged on a change, fill/handle anchors updated and pointer drag as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler, ICanvasElement {
		public enum Direction {
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		[Serializable]
		public class SliderEvent : UnityEvent<float> {
		}

		enum Axis {
			Horizontal = 0,
			Vertical = 1
		}

		[SerializeField] private RectTransform m_FillRect;
		[SerializeField] private RectTransform m_HandleRect;
		[SerializeField] private Direction m_Direction = Direction.LeftToRight;
		[SerializeField] private float m_MinValue = 0;
		[SerializeField] private float m_MaxValue = 1;
		[SerializeField] private bool m_WholeNumbers = false;
		[SerializeField] protected float m_Value;
		[SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

		private Image m_FillImage;
		private RectTransform m_FillContainerRect;
		private RectTransform m_HandleContainerRect;
		private Vector2 m_Offset = Vector2.zero;

		protected Slider() {
		}

		public RectTransform fillRect {
			get { return m_FillRect; }
			set {
				if (m_FillRect != value) {
					m_FillRect = value;
					UpdateCachedReferences();
					UpdateVisuals();
				}
			}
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

		public float minValue {
			get { return m_MinValue; }
			set {
				if (m_MinValue != value) {
					m_MinValue = value;
					Set(m_Value);
					UpdateVisuals();
				}
			}
		}

		public float maxValue {
			get { return m_MaxValue; }
			set {
				if (m_MaxValue != value) {
					m_MaxValue = value;
					Set(m_Value);
					UpdateVisuals();
				}
			}
		}

		public bool wholeNumbers {
			get { return m_WholeNumbers; }
			set {
				if (m_WholeNumbers != value) {
					m_WholeNumbers = value;
					Set(m_Value);
					UpdateVisuals();
				}
			}
		}

		public virtual float value {
			get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value); }
		}

		public virtual void SetValueWithoutNotify(float input) {
			Set(input, false);
		}

		public float normalizedValue {
			get {
				if (Mathf.Approximately(minValue, maxValue)) {
					return 0;
				}
				return Mathf.InverseLerp(minValue, maxValue, value);
			}
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}

		public SliderEvent onValueChanged {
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

		/// <summary>
		/// Unity's Slider also clears its driven-properties tracker here. This stub keeps no
		/// tracker, so the anchors it sets are never marked as driven.
		/// </summary>
		protected override void OnDisable() {
			base.OnDisable();
		}

		void UpdateCachedReferences() {
			if (m_FillRect && m_FillRect != (RectTransform)transform) {
				m_FillImage = m_FillRect.GetComponent<Image>();
				m_FillContainerRect = m_FillRect.parent != null ? m_FillRect.parent.GetComponent<RectTransform>() : null;
			} else {
				m_FillRect = null;
				m_FillContainerRect = null;
				m_FillImage = null;
			}
			if (m_HandleRect && m_HandleRect != (RectTransform)transform) {
				m_HandleContainerRect = m_HandleRect.parent != null ? m_HandleRect.parent.GetComponent<RectTransform>() : null;
			} else {
				m_HandleRect = null;
				m_HandleContainerRect = null;
			}
		}

		float ClampValue(float input) {
			float newValue = Mathf.Clamp(input, minValue, maxValue);
			if (wholeNumbers) {
				newValue = Mathf.Round(newValue);
			}
			return newValue;
		}

		protected virtual void Set(float input, bool sendCallback = true) {
			float newValue = ClampValue(input);
			if (m_Value == newValue) {
				return;
			}
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback) {
				UISystemProfilerApi.AddMarker("Slider.value", this);
				m_OnValueChanged.Invoke(newValue);
			}
		}

		protected override void OnRectTransformDimensionsChange() {
			base.OnRectTransformDimensionsChange();
			if (!IsActive()) {
				return;
			}
			UpdateVisuals();
		}

		Axis axis => (m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft) ? Axis.Horizontal : Axis.Vertical;

		bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

		private void UpdateVisuals() {
			if (m_FillContainerRect != null) {
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				if (m_FillImage != null && m_FillImage.type == Image.Type.Filled) {
					m_FillImage.fillAmount = normalizedValue;
				} else if (reverseValue) {
					anchorMin[(int)axis] = 1 - normalizedValue;
				} else {
					anchorMax[(int)axis] = normalizedValue;
				}
				m_FillRect.anchorMin = anchorMin;
				m_FillRect.anchorMax = anchorMax;
			}
			if (m_HandleContainerRect != null) {
				Vector2 anchorMin = Vector2.zero;
				Vector2 anchorMax = Vector2.one;
				anchorMin[(int)axis] = anchorMax[(int)axis] = reverseValue ? (1 - normalizedValue) : normalizedValue;
				m_HandleRect.anchorMin = anchorMin;
				m_HandleRect.anchorMax = anchorMax;
			}
		}

		void UpdateDrag(PointerEventData eventData, Camera cam) {
			RectTransform clickRect = m_HandleContainerRect ?? m_FillContainerRect;
			if (clickRect == null || clickRect.rect.size[(int)axis] <= 0) {
				return;
			}
			if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out Vector2 localCursor)) {
				return;
			}
			localCursor -= clickRect.rect.position;
			float val = Mathf.Clamp01((localCursor - m_Offset)[(int)axis] / clickRect.rect.size[(int)axis]);
			normalizedValue = reverseValue ? 1f - val : val;
		}

		private bool MayDrag(PointerEventData eventData) {
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		public override void OnPointerDown(PointerEventData eventData) {
			if (!MayDrag(eventData)) {
				return;
			}
			base.OnPointerDown(eventData);
			m_Offset = Vector2.zero;
			if (m_HandleContainerRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, eventData.enterEventCamera)) {
				if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, eventData.pressEventCamera, out Vector2 localMousePos)) {
					m_Offset = localMousePos;
				}
			} else {
				UpdateDrag(eventData, eventData.pressEventCamera);
			}
		}

		public virtual void OnDrag(PointerEventData eventData) {
			if (!MayDrag(eventData)) {
				return;
			}
			UpdateDrag(eventData, eventData.pressEventCamera);
		}

		/// <summary>
		/// Unity's Slider overrides OnMove so that an arrow along its axis steps the value, by 1
		/// with whole numbers and otherwise by a tenth of the range. This stub has no such
		/// override, so such a move is left to Selectable.
		/// </summary>
		public override Selectable FindSelectableOnLeft() {
			if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal) {
				return null;
			}
			return base.FindSelectableOnLeft();
		}

		public override Selectable FindSelectableOnRight() {
			if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal) {
				return null;
			}
			return base.FindSelectableOnRight();
		}

		public override Selectable FindSelectableOnUp() {
			if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical) {
				return null;
			}
			return base.FindSelectableOnUp();
		}

		public override Selectable FindSelectableOnDown() {
			if (navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical) {
				return null;
			}
			return base.FindSelectableOnDown();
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
