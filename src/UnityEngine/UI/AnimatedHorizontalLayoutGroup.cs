namespace UnityEngine.UI
{
	/// <summary>
	/// Layout class that lays out all child elements in a single horizontal row.
	/// </summary>
	public class AnimatedHorizontalLayoutGroup : AnimatedHorizontalOrVerticalLayoutGroup
	{
		protected AnimatedHorizontalLayoutGroup()
		{}

		/// <summary>
		/// Called by the layout system
		/// </summary>
		public override void CalculateLayoutInputHorizontal()
		{
			// The base gathers child elements before the sizes are measured; the vertical pass
			// expects the horizontal pass to have run first.
			base.CalculateLayoutInputHorizontal();

			CalcAlongAxis(0, false);
		}

		/// <summary>
		/// Called by the layout system
		/// </summary>
		public override void CalculateLayoutInputVertical()
		{
			CalcAlongAxis(1, false);
		}

		/// <summary>
		/// Called by the layout system
		/// </summary>
		public override void SetLayoutHorizontal()
		{
			SetChildrenAlongAxis(0, false);
		}

		/// <summary>
		/// Called by the layout system
		/// </summary>
		public override void SetLayoutVertical()
		{
			SetChildrenAlongAxis(1, false);
		}
	}
}
