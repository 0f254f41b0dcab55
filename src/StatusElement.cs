/*
 * A data element that sets its icon from the sprite asset named by a ServiceAssetPrefabData.
 */
using System;
using DorvaDex.Data;
using UnityEngine.UI;
using UnityEngine;
public class StatusElement : MonoBehaviour, IDataElement
{
	[SerializeField]
	private Image Icon;

	public void Populate(DataObject data)
	{
		ServiceAssetPrefabData serviceAssetPrefabDataData = data as ServiceAssetPrefabData;
		// AssetUtils.Load hands the sprite to the delegate, and only then is the icon replaced.
		AssetUtils.Load<Sprite>(serviceAssetPrefabDataData, delegate(Sprite sprite)
		{
			this.Icon.sprite = sprite;
		}, String.Empty);
	}

	private void Reset()
	{
		this.Icon = base.GetComponent<Image>();
	}

    GameObject IDataElement.gameObject => gameObject;
}
