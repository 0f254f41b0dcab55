using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a set of reward items (icon and amount) rising from where it is placed and fading out, then
/// destroys itself. Items are added first and shown together by Show.
/// </summary>
public class RewardSetFloater : MonoBehaviour
{
	[SerializeField] private GenericRewardItem itemTemplate;
	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private float riseDistance = 100f;
	[SerializeField] private float duration = 1.5f;

	private void Awake()
	{
		if (itemTemplate)
		{
			itemTemplate.gameObject.SetActive(false);
		}
	}

	public void AddItem(int itemID, long quantity)
	{
		if (itemTemplate == null)
		{
			return;
		}
		GenericRewardItem element = itemTemplate.transform.parent.CreateChild(itemTemplate);
		ServiceItemDefinition definition = Managers.Inventory.GetItem(itemID);
		element.Populate(null, quantity, definition, duration);
		if (definition != null)
		{
			AssetUtils.Load<Sprite>(definition.icon, sprite => {
				if (element)
				{
					element.Populate(sprite, quantity, definition, duration);
				}
			}, ItemImageLoader.IconPathPrefix);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		StartCoroutine(Float());
	}

	private IEnumerator Float()
	{
		Vector3 start = transform.localPosition;
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			float progress = time / duration;
			transform.localPosition = start + Vector3.up * riseDistance * progress;
			if (canvasGroup)
			{
				canvasGroup.alpha = 1f - progress;
			}
			yield return null;
		}
		Destroy(gameObject);
	}
}
