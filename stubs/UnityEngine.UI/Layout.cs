// Stand-in for Unity's UnityEngine.UI layout system (engine not available here): the layout interfaces,
// LayoutElement, LayoutUtility, LayoutGroup, Horizontal/Vertical/Grid layout groups, ContentSizeFitter,
// AspectRatioFitter and LayoutRebuilder, with Unity's layout math. There is no canvas update loop, so a
// layout is computed only when LayoutRebuilder.ForceRebuildLayoutImmediate is called.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public interface ILayoutElement {
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController {
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController {
	}

	public interface ILayoutSelfController : ILayoutController {
	}

	public interface ILayoutIgnorer {
		bool ignoreLayout { get; }
	}

	public static class LayoutUtility {
		public static float GetMinSize(RectTransform rect, int axis) {
			return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
		}

		public static float GetPreferredSize(RectTransform rect, int axis) {
			return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis) {
			return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
		}

		public static float GetMinWidth(RectTransform rect) {
			return GetLayoutProperty(rect, e => e.minWidth, 0);
		}

		public static float GetPreferredWidth(RectTransform rect) {
			return Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
		}

		public static float GetFlexibleWidth(RectTransform rect) {
			return GetLayoutProperty(rect, e => e.flexibleWidth, 0);
		}

		public static float GetMinHeight(RectTransform rect) {
			return GetLayoutProperty(rect, e => e.minHeight, 0);
		}

		public static float GetPreferredHeight(RectTransform rect) {
			return Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
		}

		public static float GetFlexibleHeight(RectTransform rect) {
			return GetLayoutProperty(rect, e => e.flexibleHeight, 0);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue) {
			return GetLayoutProperty(rect, property, defaultValue, out _);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source) {
			source = null;
			if (rect == null) {
				return 0;
			}
			float min = defaultValue;
			int maxPriority = int.MinValue;
			foreach (ILayoutElement layoutComp in rect.GetComponents<ILayoutElement>()) {
				if (layoutComp is Behaviour b && !b.isActiveAndEnabled) {
					continue;
				}
				int priority = layoutComp.layoutPriority;
				if (priority < maxPriority) {
					continue;
				}
				float prop = property(layoutComp);
				if (prop < 0) {
					continue;
				}
				if (priority > maxPriority) {
					min = prop;
					maxPriority = priority;
					source = layoutComp;
				} else if (prop > min) {
					min = prop;
					source = layoutComp;
				}
			}
			return min;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer {
		[SerializeField] private bool m_IgnoreLayout = false;
		[SerializeField] private float m_MinWidth = -1;
		[SerializeField] private float m_MinHeight = -1;
		[SerializeField] private float m_PreferredWidth = -1;
		[SerializeField] private float m_PreferredHeight = -1;
		[SerializeField] private float m_FlexibleWidth = -1;
		[SerializeField] private float m_FlexibleHeight = -1;
		[SerializeField] private int m_LayoutPriority = 1;

		protected LayoutElement() {
		}

		public virtual bool ignoreLayout {
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}

		public virtual void CalculateLayoutInputHorizontal() {
		}

		public virtual void CalculateLayoutInputVertical() {
		}

		/// <summary>
		/// These setters only store the value; Unity's LayoutElement setters also mark the layout
		/// for rebuild.
		/// </summary>
		public virtual float minWidth {
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public virtual float minHeight {
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}

		public virtual float preferredWidth {
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public virtual float preferredHeight {
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}

		public virtual float flexibleWidth {
			get { return m_FlexibleWidth; }
			set { m_FlexibleWidth = value; }
		}

		public virtual float flexibleHeight {
			get { return m_FlexibleHeight; }
			set { m_FlexibleHeight = value; }
		}

		public virtual int layoutPriority {
			get { return m_LayoutPriority; }
			set { m_LayoutPriority = value; }
		}
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup {
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		protected DrivenRectTransformTracker m_Tracker;

		private Vector2 m_TotalMinSize = Vector2.zero;
		private Vector2 m_TotalPreferredSize = Vector2.zero;
		private Vector2 m_TotalFlexibleSize = Vector2.zero;

		[NonSerialized] private List<RectTransform> m_RectChildren = new List<RectTransform>();

		protected LayoutGroup() {
			if (m_Padding == null) {
				m_Padding = new RectOffset();
			}
		}

		public RectOffset padding {
			get { return m_Padding; }
			set { SetProperty(ref m_Padding, value); }
		}

		public TextAnchor childAlignment {
			get { return m_ChildAlignment; }
			set { SetProperty(ref m_ChildAlignment, value); }
		}

		protected RectTransform rectTransform => transform as RectTransform;

		protected List<RectTransform> rectChildren => m_RectChildren;

		public virtual void CalculateLayoutInputHorizontal() {
			m_RectChildren.Clear();
			RectTransform self = rectTransform;
			for (int i = 0; i < self.childCount; i++) {
				RectTransform rect = self.GetChild(i) as RectTransform;
				if (rect == null || !rect.gameObject.activeInHierarchy) {
					continue;
				}
				ILayoutIgnorer[] ignorers = rect.GetComponents<ILayoutIgnorer>();
				if (ignorers.Length == 0) {
					m_RectChildren.Add(rect);
					continue;
				}
				foreach (ILayoutIgnorer ignorer in ignorers) {
					if (!ignorer.ignoreLayout) {
						m_RectChildren.Add(rect);
						break;
					}
				}
			}
			m_Tracker.Clear();
		}

		public abstract void CalculateLayoutInputVertical();

		public virtual float minWidth => GetTotalMinSize(0);

		public virtual float preferredWidth => GetTotalPreferredSize(0);

		public virtual float flexibleWidth => GetTotalFlexibleSize(0);

		public virtual float minHeight => GetTotalMinSize(1);

		public virtual float preferredHeight => GetTotalPreferredSize(1);

		public virtual float flexibleHeight => GetTotalFlexibleSize(1);

		public virtual int layoutPriority => 0;

		public abstract void SetLayoutHorizontal();

		public abstract void SetLayoutVertical();

		protected override void OnEnable() {
			base.OnEnable();
			SetDirty();
		}

		protected override void OnDisable() {
			m_Tracker.Clear();
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnDidApplyAnimationProperties() {
			SetDirty();
		}

		protected float GetTotalMinSize(int axis) {
			return m_TotalMinSize[axis];
		}

		protected float GetTotalPreferredSize(int axis) {
			return m_TotalPreferredSize[axis];
		}

		protected float GetTotalFlexibleSize(int axis) {
			return m_TotalFlexibleSize[axis];
		}

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding) {
			float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float availableSpace = rectTransform.rect.size[axis];
			float surplusSpace = availableSpace - requiredSpace;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			return (axis == 0 ? padding.left : padding.top) + surplusSpace * alignmentOnAxis;
		}

		protected float GetAlignmentOnAxis(int axis) {
			if (axis == 0) {
				return ((int)childAlignment % 3) * 0.5f;
			}
			return ((int)childAlignment / 3) * 0.5f;
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis) {
			m_TotalMinSize[axis] = totalMin;
			m_TotalPreferredSize[axis] = totalPreferred;
			m_TotalFlexibleSize[axis] = totalFlexible;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) {
			SetChildAlongAxisWithScale(rect, axis, pos, 1.0f);
		}

		protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float scaleFactor) {
			if (rect == null) {
				return;
			}
			m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY));
			rect.anchorMin = Vector2.up;
			rect.anchorMax = Vector2.up;
			Vector2 anchoredPosition = rect.anchoredPosition;
			anchoredPosition[axis] = axis == 0
				? pos + rect.sizeDelta[axis] * rect.pivot[axis] * scaleFactor
				: -pos - rect.sizeDelta[axis] * (1f - rect.pivot[axis]) * scaleFactor;
			rect.anchoredPosition = anchoredPosition;
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size) {
			SetChildAlongAxisWithScale(rect, axis, pos, size, 1.0f);
		}

		protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor) {
			if (rect == null) {
				return;
			}
			m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors
				| (axis == 0 ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));
			rect.anchorMin = Vector2.up;
			rect.anchorMax = Vector2.up;
			Vector2 sizeDelta = rect.sizeDelta;
			sizeDelta[axis] = size;
			rect.sizeDelta = sizeDelta;
			Vector2 anchoredPosition = rect.anchoredPosition;
			anchoredPosition[axis] = axis == 0
				? pos + size * rect.pivot[axis] * scaleFactor
				: -pos - size * (1f - rect.pivot[axis]) * scaleFactor;
			rect.anchoredPosition = anchoredPosition;
		}

		private bool isRootLayoutGroup {
			get {
				Transform parent = transform.parent;
				return parent == null || parent.GetComponent<ILayoutGroup>() == null;
			}
		}

		protected override void OnRectTransformDimensionsChange() {
			base.OnRectTransformDimensionsChange();
			if (isRootLayoutGroup) {
				SetDirty();
			}
		}

		protected virtual void OnTransformChildrenChanged() {
			SetDirty();
		}

		protected void SetProperty<T>(ref T currentValue, T newValue) {
			if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue))) {
				return;
			}
			currentValue = newValue;
			SetDirty();
		}

		/// <summary>
		/// Unity defers this mark with a coroutine when called during a layout rebuild; here it
		/// always goes straight to the empty MarkLayoutForRebuild.
		/// </summary>
		protected void SetDirty() {
			if (!IsActive()) {
				return;
			}
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		[SerializeField] protected float m_Spacing = 0;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;
		[SerializeField] protected bool m_ChildScaleWidth = false;
		[SerializeField] protected bool m_ChildScaleHeight = false;
		[SerializeField] protected bool m_ReverseArrangement = false;

		public float spacing {
			get { return m_Spacing; }
			set { SetProperty(ref m_Spacing, value); }
		}

		public bool childForceExpandWidth {
			get { return m_ChildForceExpandWidth; }
			set { SetProperty(ref m_ChildForceExpandWidth, value); }
		}

		public bool childForceExpandHeight {
			get { return m_ChildForceExpandHeight; }
			set { SetProperty(ref m_ChildForceExpandHeight, value); }
		}

		public bool childControlWidth {
			get { return m_ChildControlWidth; }
			set { SetProperty(ref m_ChildControlWidth, value); }
		}

		public bool childControlHeight {
			get { return m_ChildControlHeight; }
			set { SetProperty(ref m_ChildControlHeight, value); }
		}

		public bool childScaleWidth {
			get { return m_ChildScaleWidth; }
			set { SetProperty(ref m_ChildScaleWidth, value); }
		}

		public bool childScaleHeight {
			get { return m_ChildScaleHeight; }
			set { SetProperty(ref m_ChildScaleHeight, value); }
		}

		public bool reverseArrangement {
			get { return m_ReverseArrangement; }
			set { SetProperty(ref m_ReverseArrangement, value); }
		}

		protected void CalcAlongAxis(int axis, bool isVertical) {
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool useScale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			foreach (RectTransform child in rectChildren) {
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out float min, out float preferred, out float flexible);
				if (useScale) {
					float scaleFactor = child.localScale[axis];
					min *= scaleFactor;
					preferred *= scaleFactor;
					flexible *= scaleFactor;
				}
				if (alongOtherAxis) {
					totalMin = Mathf.Max(min + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				} else {
					totalMin += min + spacing;
					totalPreferred += preferred + spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0) {
				totalMin -= spacing;
				totalPreferred -= spacing;
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical) {
			float size = rectTransform.rect.size[axis];
			bool controlSize = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool useScale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
			bool childForceExpandSize = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float alignmentOnAxis = GetAlignmentOnAxis(axis);
			bool alongOtherAxis = isVertical ^ (axis == 1);
			int count = rectChildren.Count;
			if (alongOtherAxis) {
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				for (int n = 0; n < count; n++) {
					RectTransform child = rectChildren[m_ReverseArrangement ? count - 1 - n : n];
					GetChildSizes(child, axis, controlSize, childForceExpandSize, out float min, out float preferred, out float flexible);
					float scaleFactor = useScale ? child.localScale[axis] : 1f;
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace * scaleFactor);
					if (controlSize) {
						SetChildAlongAxisWithScale(child, axis, startOffset, requiredSpace, scaleFactor);
					} else {
						float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
						SetChildAlongAxisWithScale(child, axis, startOffset + offsetInCell, scaleFactor);
					}
				}
				return;
			}
			float pos = axis == 0 ? padding.left : padding.top;
			float itemFlexibleMultiplier = 0;
			float surplusSpace = size - GetTotalPreferredSize(axis);
			if (surplusSpace > 0) {
				if (GetTotalFlexibleSize(axis) == 0) {
					pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
				} else if (GetTotalFlexibleSize(axis) > 0) {
					itemFlexibleMultiplier = surplusSpace / GetTotalFlexibleSize(axis);
				}
			}
			float minMaxLerp = 0;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis)) {
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			}
			for (int n = 0; n < count; n++) {
				RectTransform child = rectChildren[m_ReverseArrangement ? count - 1 - n : n];
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out float min, out float preferred, out float flexible);
				float scaleFactor = useScale ? child.localScale[axis] : 1f;
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp);
				childSize += flexible * itemFlexibleMultiplier;
				if (controlSize) {
					SetChildAlongAxisWithScale(child, axis, pos, childSize, scaleFactor);
				} else {
					float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
					SetChildAlongAxisWithScale(child, axis, pos + offsetInCell, scaleFactor);
				}
				pos += childSize * scaleFactor + spacing;
			}
		}

		private void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand, out float min, out float preferred, out float flexible) {
			if (!controlSize) {
				min = child.sizeDelta[axis];
				preferred = min;
				flexible = 0;
			} else {
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}
			if (childForceExpand) {
				flexible = Mathf.Max(flexible, 1);
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		protected HorizontalLayoutGroup() {
		}

		public override void CalculateLayoutInputHorizontal() {
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical() {
			CalcAlongAxis(1, false);
		}

		public override void SetLayoutHorizontal() {
			SetChildrenAlongAxis(0, false);
		}

		public override void SetLayoutVertical() {
			SetChildrenAlongAxis(1, false);
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		protected VerticalLayoutGroup() {
		}

		public override void CalculateLayoutInputHorizontal() {
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical() {
			CalcAlongAxis(1, true);
		}

		public override void SetLayoutHorizontal() {
			SetChildrenAlongAxis(0, true);
		}

		public override void SetLayoutVertical() {
			SetChildrenAlongAxis(1, true);
		}
	}

	public class GridLayoutGroup : LayoutGroup {
		public enum Corner {
			UpperLeft = 0,
			UpperRight = 1,
			LowerLeft = 2,
			LowerRight = 3
		}

		public enum Axis {
			Horizontal = 0,
			Vertical = 1
		}

		public enum Constraint {
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		[SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
		[SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
		[SerializeField] protected int m_ConstraintCount = 2;

		protected GridLayoutGroup() {
		}

		public Corner startCorner {
			get { return m_StartCorner; }
			set { SetProperty(ref m_StartCorner, value); }
		}

		public Axis startAxis {
			get { return m_StartAxis; }
			set { SetProperty(ref m_StartAxis, value); }
		}

		public Vector2 cellSize {
			get { return m_CellSize; }
			set { SetProperty(ref m_CellSize, value); }
		}

		public Vector2 spacing {
			get { return m_Spacing; }
			set { SetProperty(ref m_Spacing, value); }
		}

		public Constraint constraint {
			get { return m_Constraint; }
			set { SetProperty(ref m_Constraint, value); }
		}

		public int constraintCount {
			get { return m_ConstraintCount; }
			set { SetProperty(ref m_ConstraintCount, Mathf.Max(1, value)); }
		}

		public override void CalculateLayoutInputHorizontal() {
			base.CalculateLayoutInputHorizontal();
			int minColumns;
			int preferredColumns;
			if (m_Constraint == Constraint.FixedColumnCount) {
				minColumns = preferredColumns = m_ConstraintCount;
			} else if (m_Constraint == Constraint.FixedRowCount) {
				minColumns = preferredColumns = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			} else {
				minColumns = 1;
				preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(rectChildren.Count));
			}
			SetLayoutInputForAxis(
				padding.horizontal + (cellSize.x + spacing.x) * minColumns - spacing.x,
				padding.horizontal + (cellSize.x + spacing.x) * preferredColumns - spacing.x,
				-1, 0);
		}

		public override void CalculateLayoutInputVertical() {
			int minRows;
			if (m_Constraint == Constraint.FixedColumnCount) {
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)m_ConstraintCount - 0.001f);
			} else if (m_Constraint == Constraint.FixedRowCount) {
				minRows = m_ConstraintCount;
			} else {
				float width = rectTransform.rect.size.x;
				int cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				minRows = Mathf.CeilToInt(rectChildren.Count / (float)cellCountX);
			}
			float minSpace = padding.vertical + (cellSize.y + spacing.y) * minRows - spacing.y;
			SetLayoutInputForAxis(minSpace, minSpace, -1, 1);
		}

		public override void SetLayoutHorizontal() {
			SetCellsAlongAxis(0);
		}

		public override void SetLayoutVertical() {
			SetCellsAlongAxis(1);
		}

		private void SetCellsAlongAxis(int axis) {
			int count = rectChildren.Count;
			if (axis == 0) {
				foreach (RectTransform rect in rectChildren) {
					m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDelta);
					rect.anchorMin = Vector2.up;
					rect.anchorMax = Vector2.up;
					rect.sizeDelta = cellSize;
				}
				return;
			}
			Vector2 size = rectTransform.rect.size;
			int cellCountX;
			int cellCountY;
			if (m_Constraint == Constraint.FixedColumnCount) {
				cellCountX = m_ConstraintCount;
				cellCountY = count > cellCountX ? count / cellCountX + (count % cellCountX > 0 ? 1 : 0) : 1;
			} else if (m_Constraint == Constraint.FixedRowCount) {
				cellCountY = m_ConstraintCount;
				cellCountX = count > cellCountY ? count / cellCountY + (count % cellCountY > 0 ? 1 : 0) : 1;
			} else {
				cellCountX = cellSize.x + spacing.x <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((size.x - padding.horizontal + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
				cellCountY = cellSize.y + spacing.y <= 0 ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((size.y - padding.vertical + spacing.y + 0.001f) / (cellSize.y + spacing.y)));
			}
			int cornerX = (int)startCorner % 2;
			int cornerY = (int)startCorner / 2;
			int cellsPerMainAxis;
			int actualCellCountX;
			int actualCellCountY;
			if (startAxis == Axis.Horizontal) {
				cellsPerMainAxis = cellCountX;
				actualCellCountX = Mathf.Clamp(cellCountX, 1, count);
				actualCellCountY = Mathf.Clamp(cellCountY, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			} else {
				cellsPerMainAxis = cellCountY;
				actualCellCountY = Mathf.Clamp(cellCountY, 1, count);
				actualCellCountX = Mathf.Clamp(cellCountX, 1, Mathf.CeilToInt(count / (float)cellsPerMainAxis));
			}
			Vector2 requiredSpace = new Vector2(
				actualCellCountX * cellSize.x + (actualCellCountX - 1) * spacing.x,
				actualCellCountY * cellSize.y + (actualCellCountY - 1) * spacing.y);
			Vector2 startOffset = new Vector2(GetStartOffset(0, requiredSpace.x), GetStartOffset(1, requiredSpace.y));
			for (int i = 0; i < count; i++) {
				int positionX;
				int positionY;
				if (startAxis == Axis.Horizontal) {
					positionX = i % cellsPerMainAxis;
					positionY = i / cellsPerMainAxis;
				} else {
					positionX = i / cellsPerMainAxis;
					positionY = i % cellsPerMainAxis;
				}
				if (cornerX == 1) {
					positionX = actualCellCountX - 1 - positionX;
				}
				if (cornerY == 1) {
					positionY = actualCellCountY - 1 - positionY;
				}
				SetChildAlongAxis(rectChildren[i], 0, startOffset.x + (cellSize[0] + spacing[0]) * positionX, cellSize[0]);
				SetChildAlongAxis(rectChildren[i], 1, startOffset.y + (cellSize[1] + spacing[1]) * positionY, cellSize[1]);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController {
		public enum FitMode {
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		protected ContentSizeFitter() {
		}

		/// <summary>
		/// The fit-mode setters only store the mode; Unity's mark the layout dirty, and its fitter
		/// records the fitted size as driven in a tracker, which this stub does not.
		/// </summary>
		public FitMode horizontalFit {
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}

		public FitMode verticalFit {
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
		}

		private void HandleSelfFittingAlongAxis(int axis) {
			FitMode fitting = axis == 0 ? horizontalFit : verticalFit;
			if (fitting == FitMode.Unconstrained) {
				return;
			}
			RectTransform rect = transform as RectTransform;
			float size = fitting == FitMode.MinSize ? LayoutUtility.GetMinSize(rect, axis) : LayoutUtility.GetPreferredSize(rect, axis);
			rect.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal() {
			HandleSelfFittingAlongAxis(0);
		}

		public virtual void SetLayoutVertical() {
			HandleSelfFittingAlongAxis(1);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class AspectRatioFitter : UIBehaviour, ILayoutSelfController {
		public enum AspectMode {
			None,
			WidthControlsHeight,
			HeightControlsWidth,
			FitInParent,
			EnvelopeParent
		}

		[SerializeField] private AspectMode m_AspectMode = AspectMode.None;
		[SerializeField] private float m_AspectRatio = 1;

		protected AspectRatioFitter() {
		}

		public AspectMode aspectMode {
			get { return m_AspectMode; }
			set {
				if (m_AspectMode != value) {
					m_AspectMode = value;
					UpdateRect();
				}
			}
		}

		public float aspectRatio {
			get { return m_AspectRatio; }
			set {
				if (m_AspectRatio != value) {
					m_AspectRatio = value;
					UpdateRect();
				}
			}
		}

		private RectTransform rectTransform => transform as RectTransform;

		protected override void OnEnable() {
			base.OnEnable();
			UpdateRect();
		}

		protected override void OnRectTransformDimensionsChange() {
			UpdateRect();
		}

		private void UpdateRect() {
			if (!IsActive()) {
				return;
			}
			RectTransform rect = rectTransform;
			switch (m_AspectMode) {
				case AspectMode.HeightControlsWidth:
					rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.rect.height * m_AspectRatio);
					break;
				case AspectMode.WidthControlsHeight:
					rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.width / m_AspectRatio);
					break;
				case AspectMode.FitInParent:
				case AspectMode.EnvelopeParent:
					rect.anchorMin = Vector2.zero;
					rect.anchorMax = Vector2.one;
					rect.anchoredPosition = Vector2.zero;
					Vector2 sizeDelta = Vector2.zero;
					Vector2 parentSize = GetParentSize();
					if ((parentSize.y * m_AspectRatio < parentSize.x) ^ (m_AspectMode == AspectMode.FitInParent)) {
						sizeDelta.y = GetSizeDeltaToProduceSize(parentSize.x / m_AspectRatio, 1);
					} else {
						sizeDelta.x = GetSizeDeltaToProduceSize(parentSize.y * m_AspectRatio, 0);
					}
					rect.sizeDelta = sizeDelta;
					break;
			}
		}

		private float GetSizeDeltaToProduceSize(float size, int axis) {
			return size - GetParentSize()[axis] * (rectTransform.anchorMax[axis] - rectTransform.anchorMin[axis]);
		}

		private Vector2 GetParentSize() {
			RectTransform parent = rectTransform.parent as RectTransform;
			return parent == null ? Vector2.zero : parent.rect.size;
		}

		public virtual void SetLayoutHorizontal() {
		}

		public virtual void SetLayoutVertical() {
		}
	}

	public class LayoutRebuilder {
		LayoutRebuilder() {
		}

		/// <summary>
		/// Empty in this stub, so nothing is queued; Unity queues the layout root for a rebuild on
		/// the next canvas update, while here a layout changes only through
		/// ForceRebuildLayoutImmediate.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect) {
		}

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
			if (layoutRoot == null) {
				return;
			}
			PerformLayoutCalculation(layoutRoot, e => e.CalculateLayoutInputHorizontal());
			PerformLayoutControl(layoutRoot, c => c.SetLayoutHorizontal());
			PerformLayoutCalculation(layoutRoot, e => e.CalculateLayoutInputVertical());
			PerformLayoutControl(layoutRoot, c => c.SetLayoutVertical());
		}

		static bool Enabled(object component) {
			return !(component is Behaviour b) || b.isActiveAndEnabled;
		}

		static void PerformLayoutControl(RectTransform rect, Action<ILayoutController> action) {
			if (rect == null) {
				return;
			}
			List<ILayoutController> controllers = new List<ILayoutController>(rect.GetComponents<ILayoutController>());
			controllers.RemoveAll(c => !Enabled(c));
			if (controllers.Count == 0) {
				return;
			}
			foreach (ILayoutController c in controllers) {
				if (c is ILayoutSelfController) {
					action(c);
				}
			}
			foreach (ILayoutController c in controllers) {
				if (!(c is ILayoutSelfController)) {
					action(c);
				}
			}
			for (int i = 0; i < rect.childCount; i++) {
				PerformLayoutControl(rect.GetChild(i) as RectTransform, action);
			}
		}

		static void PerformLayoutCalculation(RectTransform rect, Action<ILayoutElement> action) {
			if (rect == null) {
				return;
			}
			List<ILayoutElement> elements = new List<ILayoutElement>(rect.GetComponents<ILayoutElement>());
			elements.RemoveAll(e => !Enabled(e));
			if (elements.Count == 0 && rect.GetComponent<ILayoutGroup>() == null) {
				return;
			}
			for (int i = 0; i < rect.childCount; i++) {
				PerformLayoutCalculation(rect.GetChild(i) as RectTransform, action);
			}
			foreach (ILayoutElement e in elements) {
				action(e);
			}
		}
	}
}
