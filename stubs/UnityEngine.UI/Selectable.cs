// Stand-in for Unity's UnityEngine.UI.Selectable, Navigation and AnimationTriggers (engine not available here).
// Keeps interactable (also blocked by a non-interactable CanvasGroup above), the pointer/selection state,
// and finds neighbours by position like Unity; visual transitions (tint, sprite swap, animation) are not shown.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[Serializable]
	public struct Navigation : IEquatable<Navigation> {
		[Flags]
		public enum Mode {
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField] private Mode m_Mode;
		[SerializeField] private bool m_WrapAround;
		[SerializeField] private Selectable m_SelectOnUp;
		[SerializeField] private Selectable m_SelectOnDown;
		[SerializeField] private Selectable m_SelectOnLeft;
		[SerializeField] private Selectable m_SelectOnRight;

		public Mode mode {
			get { return m_Mode; }
			set { m_Mode = value; }
		}

		public bool wrapAround {
			get { return m_WrapAround; }
			set { m_WrapAround = value; }
		}

		public Selectable selectOnUp {
			get { return m_SelectOnUp; }
			set { m_SelectOnUp = value; }
		}

		public Selectable selectOnDown {
			get { return m_SelectOnDown; }
			set { m_SelectOnDown = value; }
		}

		public Selectable selectOnLeft {
			get { return m_SelectOnLeft; }
			set { m_SelectOnLeft = value; }
		}

		public Selectable selectOnRight {
			get { return m_SelectOnRight; }
			set { m_SelectOnRight = value; }
		}

		public static Navigation defaultNavigation => new Navigation { m_Mode = Mode.Automatic, m_WrapAround = false };

		public bool Equals(Navigation other) {
			return mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown
				&& selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
		}
	}

	[Serializable]
	public class AnimationTriggers {
		[SerializeField] private string m_NormalTrigger = "Normal";
		[SerializeField] private string m_HighlightedTrigger = "Highlighted";
		[SerializeField] private string m_PressedTrigger = "Pressed";
		[SerializeField] private string m_SelectedTrigger = "Selected";
		[SerializeField] private string m_DisabledTrigger = "Disabled";

		public string normalTrigger {
			get { return m_NormalTrigger; }
			set { m_NormalTrigger = value; }
		}

		public string highlightedTrigger {
			get { return m_HighlightedTrigger; }
			set { m_HighlightedTrigger = value; }
		}

		public string pressedTrigger {
			get { return m_PressedTrigger; }
			set { m_PressedTrigger = value; }
		}

		public string selectedTrigger {
			get { return m_SelectedTrigger; }
			set { m_SelectedTrigger = value; }
		}

		public string disabledTrigger {
			get { return m_DisabledTrigger; }
			set { m_DisabledTrigger = value; }
		}
	}

	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler {
		public enum Transition {
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		protected enum SelectionState {
			Normal,
			Highlighted,
			Pressed,
			Selected,
			Disabled
		}

		static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private Transition m_Transition = Transition.ColorTint;
		[SerializeField] private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		private bool isPointerInside { get; set; }
		private bool isPointerDown { get; set; }
		private bool hasSelection { get; set; }

		protected Selectable() {
		}

		public static Selectable[] allSelectablesArray => s_Selectables.ToArray();

		public static int allSelectableCount => s_Selectables.Count;

		public Navigation navigation {
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public Transition transition {
			get { return m_Transition; }
			set { m_Transition = value; }
		}

		public AnimationTriggers animationTriggers {
			get { return m_AnimationTriggers; }
			set { m_AnimationTriggers = value; }
		}

		public Graphic targetGraphic {
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image {
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public Animator animator => GetComponent<Animator>();

		public bool interactable {
			get { return m_Interactable; }
			set {
				if (m_Interactable == value) {
					return;
				}
				// Unity calls DoStateTransition with the new state after a change to interactable,
				// navigation, transition or target graphic. Here these setters only store the
				// value, so an override of DoStateTransition is not told.
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
		}

		public virtual bool IsInteractable() {
			return m_Interactable && GroupsAllowInteraction();
		}

		bool GroupsAllowInteraction() {
			for (Transform t = transform; t != null; t = t.parent) {
				bool stop = false;
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>()) {
					if (group.enabled && !group.interactable) {
						return false;
					}
					if (group.ignoreParentGroups) {
						stop = true;
					}
				}
				if (stop) {
					break;
				}
			}
			return true;
		}

		protected SelectionState currentSelectionState {
			get {
				if (!IsInteractable()) {
					return SelectionState.Disabled;
				}
				if (isPointerDown) {
					return SelectionState.Pressed;
				}
				if (hasSelection) {
					return SelectionState.Selected;
				}
				if (isPointerInside) {
					return SelectionState.Highlighted;
				}
				return SelectionState.Normal;
			}
		}

		protected bool IsHighlighted() {
			return IsActive() && IsInteractable() && isPointerInside && !isPointerDown && !hasSelection;
		}

		protected bool IsPressed() {
			return IsActive() && IsInteractable() && isPointerDown;
		}

		protected override void Awake() {
			if (m_TargetGraphic == null) {
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			s_Selectables.Add(this);
			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
				hasSelection = true;
			}
			isPointerDown = false;
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable() {
			s_Selectables.Remove(this);
			InstantClearState();
			base.OnDisable();
		}

		protected virtual void InstantClearState() {
			isPointerInside = false;
			isPointerDown = false;
			hasSelection = false;
		}

		protected virtual void DoStateTransition(SelectionState state, bool instant) {
		}

		void EvaluateAndTransitionToSelectionState() {
			if (IsActive() && IsInteractable()) {
				DoStateTransition(currentSelectionState, false);
			}
		}

		public Selectable FindSelectable(Vector3 dir) {
			dir = dir.normalized;
			Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
			Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
			float maxScore = Mathf.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable sel in s_Selectables) {
				if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) {
					continue;
				}
				RectTransform selRect = sel.transform as RectTransform;
				Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
				Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
				float dot = Vector3.Dot(dir, myVector);
				if (dot <= 0) {
					continue;
				}
				float score = dot / myVector.sqrMagnitude;
				if (score > maxScore) {
					maxScore = score;
					bestPick = sel;
				}
			}
			// The wrapAround setting is never read here. When Unity finds no target, wrap-around
			// is set and the mode is Horizontal or Vertical, it picks the farthest selectable in
			// the opposite direction instead of returning null.
			return bestPick;
		}

		static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir) {
			if (rect == null) {
				return Vector3.zero;
			}
			if (dir != Vector2.zero) {
				dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
			}
			dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
			return dir;
		}

		Selectable FindAlong(Selectable explicitTarget, Navigation.Mode axisMode, Vector3 dir) {
			if (m_Navigation.mode == Navigation.Mode.Explicit) {
				return explicitTarget;
			}
			if ((m_Navigation.mode & axisMode) != 0) {
				return FindSelectable(transform.rotation * dir);
			}
			return null;
		}

		public virtual Selectable FindSelectableOnLeft() {
			return FindAlong(m_Navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
		}

		public virtual Selectable FindSelectableOnRight() {
			return FindAlong(m_Navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
		}

		public virtual Selectable FindSelectableOnUp() {
			return FindAlong(m_Navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
		}

		public virtual Selectable FindSelectableOnDown() {
			return FindAlong(m_Navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);
		}

		void Navigate(AxisEventData eventData, Selectable sel) {
			if (sel != null && sel.IsActive()) {
				eventData.selectedObject = sel.gameObject;
			}
		}

		public virtual void OnMove(AxisEventData eventData) {
			switch (eventData.moveDir) {
				case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
				case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
				case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
				case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
			}
		}

		public virtual void OnPointerDown(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null) {
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			isPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData) {
			if (eventData.button != PointerEventData.InputButton.Left) {
				return;
			}
			isPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData) {
			isPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData) {
			isPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnSelect(BaseEventData eventData) {
			hasSelection = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnDeselect(BaseEventData eventData) {
			hasSelection = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void Select() {
			if (EventSystem.current == null || EventSystem.current.alreadySelecting) {
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}
}
