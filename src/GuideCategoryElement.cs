/*
 * Shows one guide category with its guides in a list and lets a press on the header collapse or
 * expand them. Populate hides the whole element when the category has no guides.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;

public class GuideCategoryElement : MonoBehaviour, IDataElement
{
	[ SerializeField ] TextMeshProUGUI Title ;
	[ SerializeField ] DataList GuideList ;
	[ SerializeField ] Image Toggle ;
	[ SerializeField ] Sprite ToggleOn ;
	[ SerializeField ] Sprite ToggleOff ;

	bool isOpen ;
	ServiceGuideCategoryData category ;

	public string CategoryID { get { return category ? category.id : string.Empty; } }

	public void Populate( DataObject categoryData )
	{
		category = categoryData as ServiceGuideCategoryData;
		// Each Populate resets the element to expanded, so the first header press after it
		// collapses the list.
		isOpen = true;

		// categoryData must be a ServiceGuideCategoryData; any other type leaves category null,
		// and reading category.id then throws.
		List<ServiceGuideData> guideData = Managers.Guide.GetGuidesForCategory( category.id );

		if(guideData.Count > 0)
		{
			gameObject.SetActive( true );

			if(Title)
			{
				Title.text = category.name;
			}

			if(GuideList)
			{
				GuideList.Populate( guideData );
			}
		}
		else
		{
			gameObject.SetActive( false );
		}
	}

	public void OnGuideHeaderPress()
	{
		GuideElement[] guideElements = gameObject.GetComponentsInChildren<GuideElement>( includeInactive: true );
		foreach(GuideElement element in guideElements)
		{
			// Children at sibling index 0 and 1 are never toggled. The rest are hidden when the
			// category was open and shown when it was closed.
			if(element.gameObject.transform.GetSiblingIndex() > 1)			// the header has been pressed, so siblings should be disabled
			{
				element.gameObject.SetActive( !isOpen );
			}
		}

		Toggle.sprite = isOpen ? ToggleOn : ToggleOff ;
		isOpen = !isOpen ;
	}

	GameObject IDataElement.gameObject { get{ return gameObject; } }
}
