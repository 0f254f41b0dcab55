using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an item's icon in an Image, either a sprite given directly or the item's icon asset
/// loaded from "ItemIcons/". Only the latest Populate counts, so a slow load that finishes
/// after a newer call is dropped. The Image is hidden while there is no sprite.
/// </summary>
public class ItemImageLoader : MonoBehaviour
{
	public const string IconPathPrefix = "ItemIcons/";

	[SerializeField] private Image image = null;

	private int request;

	public void Populate(Sprite sprite)
	{
		request++;
		SetSprite(sprite);
	}

	public void Populate(ServiceItemDefinition item)
	{
		int current = ++request;
		if (item == null || item.icon == null) {
			SetSprite(null);
			return;
		}

		AssetUtils.Load<Sprite>(item.icon, delegate (Sprite sprite) {
			if (this != null && current == request) {
				SetSprite(sprite);
			}
		}, IconPathPrefix);
	}

	private void SetSprite(Sprite sprite)
	{
		if (image == null) {
			image = GetComponent<Image>();
		}
		if (image != null) {
			image.sprite = sprite;
			image.enabled = sprite != null;
		}
	}
}
