using TMPro;
using UnityEngine;

/// <summary>
/// The shared tooltip panel (Managers.Display.Tooltip): a title and a description placed next
/// to the UI element it describes. TooltipListener shows and hides it.
/// </summary>
public class WidgetTooltip : MonoBehaviour
{
	/// <summary>
	/// Text colours and placement: anchor is the point of the target's rect the tooltip is
	/// placed at (0..1 on each axis), pivot the tooltip's own pivot there, offset a shift in
	/// canvas units.
	/// </summary>
	public class Options
	{
		public Color titleColor = Color.white;
		public Color descColor = Color.white;
		public Vector2 anchor = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0f);
		public Vector2 offset = Vector2.zero;
	}

	[SerializeField] private TextMeshProUGUI Title = null;
	[SerializeField] private TextMeshProUGUI Description = null;

	/// <summary>The element the tooltip is showing for, null while hidden.</summary>
	public Transform Owner { get; private set; }

	/// <summary>
	/// Shows the texts (an empty one hides its label) next to target.
	/// </summary>
	public void Show(Transform owner, string title, string desc, RectTransform target, Options options)
	{
		if (options == null) {
			options = new Options();
		}
		Owner = owner;

		SetLabel(Title, title, options.titleColor);
		SetLabel(Description, desc, options.descColor);

		RectTransform rect = transform as RectTransform;
		if (rect != null && target != null) {
			Rect area = target.rect;
			Vector2 point = new Vector2(area.x + area.width * options.anchor.x, area.y + area.height * options.anchor.y);
			rect.pivot = options.pivot;
			rect.position = target.TransformPoint(point);
			rect.anchoredPosition += options.offset;
		}

		transform.SetAsLastSibling();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the tooltip, but only if it is still showing for owner (null hides it anyway).
	/// </summary>
	public void Hide(Transform owner = null)
	{
		if (owner != null && owner != Owner) {
			return;
		}
		Owner = null;
		gameObject.SetActive(false);
	}

	private static void SetLabel(TextMeshProUGUI label, string text, Color color)
	{
		if (label == null) {
			return;
		}
		label.text = text ?? string.Empty;
		label.color = color;
		label.gameObject.SetActive(!string.IsNullOrEmpty(text));
	}
}
