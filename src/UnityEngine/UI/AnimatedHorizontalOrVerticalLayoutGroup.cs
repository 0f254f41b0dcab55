/*
 * Sizes and places a group's rectChildren as a row or column. CalcAlongAxis must run for an axis
 * before SetChildrenAlongAxis, because the latter reads back the totals it stored through
 * SetLayoutInputForAxis. Both go through GetChildSizes: a child the group does not control counts
 * with its sizeDelta, and force expand raises any child's flexible size to at least 1. Only the
 * placement along the layout direction uses the animated setter; across it children are set at
 * once with SetChildAlongAxis.
 */
namespace UnityEngine.UI
{
	/// <summary>
	/// Unity's HorizontalOrVerticalLayoutGroup algorithm on top of AnimatedLayoutGroup: children
	/// are sized and placed as by the stock row/column layout, except that the position along
	/// the layout direction is reached by a slide (SetChildAlongAxisAnimated) while playing.
	/// </summary>
	public abstract class AnimatedHorizontalOrVerticalLayoutGroup : AnimatedLayoutGroup
	{
		/// <summary>
		/// Gap between neighbouring children along the layout direction only; n children get n-1
		/// gaps.
		/// </summary>
		[SerializeField] protected float m_Spacing = 0;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;

		public float spacing { get { return m_Spacing; } set { SetProperty(ref m_Spacing, value); } }
		public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { SetProperty(ref m_ChildForceExpandWidth, value); } }
		public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { SetProperty(ref m_ChildForceExpandHeight, value); } }
		public bool childControlWidth { get { return m_ChildControlWidth; } set { SetProperty(ref m_ChildControlWidth, value); } }
		public bool childControlHeight { get { return m_ChildControlHeight; } set { SetProperty(ref m_ChildControlHeight, value); } }

		/// <summary>
		/// Sums (along the layout direction) or maxes (across it) the children's min, preferred
		/// and flexible sizes, plus padding and spacing, as this group's layout input for axis.
		/// </summary>
		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);
			bool controlSize = (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight);
			bool childForceExpandSize = (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight);

			float totalMin = combinedPadding;
			float totalPreferred = combinedPadding;
			float totalFlexible = 0;

			// True for the cross axis: axis 0 (width) of a vertical group or axis 1 (height) of a
			// horizontal one.
			bool alongOtherAxis = (isVertical ^ (axis == 1));
			for (int i = 0; i < rectChildren.Count; i++) {
				float min, preferred, flexible;
				GetChildSizes(rectChildren[i], axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);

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

			// Every child added one spacing, but n children have only n-1 gaps, so one is taken
			// back; e.g. three 50-wide children, spacing 10, no padding: 150 + 30 - 10 = 170.
			if (!alongOtherAxis && rectChildren.Count > 0) {
				totalMin -= spacing;
				totalPreferred -= spacing;
			}
			// Keeps preferred from falling below min when a child reports a preferred size smaller
			// than its min size.
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		/// <summary>
		/// Places and (when the group controls it) sizes every child along axis. Along the layout
		/// direction the children go one after another; across it each is aligned in the inner
		/// area on its own.
		/// </summary>
		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = rectTransform.rect.size[axis];
			bool controlSize = (axis == 0 ? m_ChildControlWidth : m_ChildControlHeight);
			bool childForceExpandSize = (axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight);
			float alignmentOnAxis = GetAlignmentOnAxis(axis);

			bool alongOtherAxis = (isVertical ^ (axis == 1));
			if (alongOtherAxis) {
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				for (int i = 0; i < rectChildren.Count; i++) {
					RectTransform child = rectChildren[i];
					float min, preferred, flexible;
					GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);

					// The cross size is the inner size clamped to [min, preferred], or to [min,
					// size] for a flexible child; e.g. inner 80, min 20, preferred 50: 50 if not
					// flexible, 80 if flexible.
					float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);
					float startOffset = GetStartOffset(axis, requiredSpace);
					if (controlSize) {
						SetChildAlongAxis(child, axis, startOffset, requiredSpace);
					} else {
						// A child that keeps its own size is aligned inside its cell; e.g. cell
						// 50, child 30, alignment 0.5 shifts it by 10.
						float offsetInCell = (requiredSpace - child.sizeDelta[axis]) * alignmentOnAxis;
						SetChildAlongAxis(child, axis, startOffset + offsetInCell);
					}
				}
				return;
			}

			float pos = (axis == 0 ? padding.left : padding.top);
			// With nothing flexible and room to spare, the whole run of children is aligned as one
			// block through GetStartOffset instead of starting at the leading padding.
			if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size) {
				pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
			}

			float minMaxLerp = 0;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis)) {
				// Where the size lies between the total min and total preferred, from 0 to 1; e.g.
				// min 100, preferred 200, size 150 gives 0.5, so each child gets halfway from its
				// min to its preferred. Equal totals leave 0 and avoid dividing by zero.
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			}

			float itemFlexibleMultiplier = 0;
			if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0) {
				// Space left past the total preferred, per unit of flexible size; e.g. size 300,
				// preferred 200, total flexible 2 gives 50 for each unit.
				itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
			}

			for (int i = 0; i < rectChildren.Count; i++) {
				RectTransform child = rectChildren[i];
				float min, preferred, flexible;
				GetChildSizes(child, axis, controlSize, childForceExpandSize, out min, out preferred, out flexible);

				float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * itemFlexibleMultiplier;
				if (controlSize) {
					SetChildAlongAxisAnimated(child, axis, pos, childSize);
				} else {
					float offsetInCell = (childSize - child.sizeDelta[axis]) * alignmentOnAxis;
					SetChildAlongAxisAnimated(child, axis, pos + offsetInCell);
				}
				// The next child starts after this child's whole cell plus one spacing, even when
				// the child itself was not resized to fill the cell.
				pos += childSize + spacing;
			}
		}

		private void GetChildSizes(RectTransform child, int axis, bool controlSize, bool childForceExpand, out float min, out float preferred, out float flexible)
		{
			if (!controlSize) {
				// An uncontrolled child counts its current sizeDelta as both min and preferred and
				// has no flexible size of its own.
				min = child.sizeDelta[axis];
				preferred = min;
				flexible = 0;
			} else {
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}

			if (childForceExpand) {
				// Force expand makes every child flexible by at least 1, so spare space is shared
				// even among children that report no flexible size.
				flexible = Mathf.Max(flexible, 1);
			}
		}
	}
}
