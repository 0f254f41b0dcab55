/*
 * Displays an icon and text from a ServiceIconLabelData record.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IconLabelElement : MonoBehaviour, IDataElement
{

	[SerializeField] protected Image Icon;
	[SerializeField] protected TextMeshProUGUI Label;

	/// <summary>
	/// A direct sprite wins. Otherwise a named asset is loaded with its prefix, and the icon stays
	/// hidden until it arrives. With neither, the icon is hidden.
	/// </summary>
	public void Populate(DataObject data)
	{
		ServiceIconLabelData label = (ServiceIconLabelData)data;


		if(Icon)
		{
			if (label.Icon != null)
			{
				Icon.sprite = label.Icon;
				Icon.enabled = true;
			}
			else if(label.Asset != null)
			{
				Icon.enabled = false;
				AssetUtils.Load<Sprite>(label.Asset, (Sprite sprite) =>
				{
					Icon.sprite = sprite;
					Icon.enabled = true;
				}, label.AssetPrefix);
			} else
			{
				Icon.enabled = false;
			}

			
		}

		if (Label)
		{
			Label.text = label.Label;
		}
	}

	GameObject IDataElement.gameObject => gameObject;
}
