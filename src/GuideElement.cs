/*
 * Fills one guide row with its name, its description formatted with green emphasis, and an icon
 * that is loaded asynchronously.
 */
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuideElement : MonoBehaviour, IDataElement
{
	[ SerializeField ] Image Icon;
	[ SerializeField ] TextMeshProUGUI Title;
	[ SerializeField ] TextMeshProUGUI Description;

	ServiceGuideData guide;

	public string GuideID { get { return guide ? guide.id : string.Empty; } }

	public void Populate( DataObject guideData )
	{
		guide = guideData as ServiceGuideData;

		if ( Title )
		{
			Title.text = guide.name;
		}
		
		// An empty description leaves whatever text the label already holds.
		if ( Description && !string.IsNullOrEmpty( guide.description ) )
		{
			Description.text = FormatUtils.FormatStringWithEmphasis( guide.description, "green", true );
		}

		if( Icon && guide.iconAsset )
        {
            AssetUtils.Load( guide.iconAsset, delegate(Sprite sprite)
            {
				// The image stays disabled when the load returns null, so a missing icon shows
				// nothing.
				Icon.enabled = sprite != null;
                Icon.sprite = sprite;
            }, string.Empty);
        }
	}

	GameObject IDataElement.gameObject { get { return gameObject; } }
}
