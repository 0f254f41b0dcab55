using UnityEngine.UI;

/// <summary>
/// A copy of a LayoutElement's sizing, so another element can take the same room in a layout.
/// A null element gives Unity's defaults (-1 for every size, i.e. unset).
/// </summary>
public struct LayoutElementValues
{
	public bool ignoreLayout;
	public float minWidth;
	public float minHeight;
	public float preferredWidth;
	public float preferredHeight;
	public float flexibleWidth;
	public float flexibleHeight;

	public LayoutElementValues(LayoutElement element)
	{
		if (element == null) {
			ignoreLayout = false;
			minWidth = minHeight = preferredWidth = preferredHeight = flexibleWidth = flexibleHeight = -1f;
			return;
		}

		ignoreLayout = element.ignoreLayout;
		minWidth = element.minWidth;
		minHeight = element.minHeight;
		preferredWidth = element.preferredWidth;
		preferredHeight = element.preferredHeight;
		flexibleWidth = element.flexibleWidth;
		flexibleHeight = element.flexibleHeight;
	}
}

public static class LayoutElementExtensions
{
	public static LayoutElementValues GetValues(this LayoutElement element)
	{
		return new LayoutElementValues(element);
	}

	public static void SetValues(this LayoutElement element, LayoutElementValues values)
	{
		element.ignoreLayout = values.ignoreLayout;
		element.minWidth = values.minWidth;
		element.minHeight = values.minHeight;
		element.preferredWidth = values.preferredWidth;
		element.preferredHeight = values.preferredHeight;
		element.flexibleWidth = values.flexibleWidth;
		element.flexibleHeight = values.flexibleHeight;
	}
}
