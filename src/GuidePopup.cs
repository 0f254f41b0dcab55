/*
 * Lists every guide category and can scroll to a category or a guide by its ID after the popup
 * opens.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class GuidePopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Guide Popup"; } }

	[ SerializeField ] DataList CategoryList;
	[SerializeField] ScrollRect scrollRect;
	[SerializeField] GameObject guideContentContainer;

	List<ServiceGuideCategoryData> categoryData ;
	
	public void Populate()
	{
		categoryData = Managers.Guide.GuideCategories;

		if ( CategoryList )
		{
			CategoryList.Populate( categoryData );
		}
	}

	/// <summary>
	/// Runs as a coroutine after Populate. It searches categories in order and stops after the
	/// first category that holds a match.
	/// </summary>
	public IEnumerator ScrollToId(string guideId)
	{
		yield return new WaitForSeconds( 0.2f ); // wait for popup to open

		bool found = false;
		Transform targetTransform = null;
		float height = 0f;

		if(scrollRect && guideContentContainer)
		{
			// GetComponentsInChildren without includeInactive skips hidden categories and
			// collapsed guides, so these can never be the target.
			GuideCategoryElement[] categoryElementsArray = guideContentContainer.GetComponentsInChildren<GuideCategoryElement>();
			foreach(GuideCategoryElement categoryElement in categoryElementsArray)
			{
				// Category IDs and guide IDs are compared with the same string, and a guide match
				// inside the category replaces the category as the target.
				if(categoryElement.CategoryID.Equals( guideId ))
				{
					targetTransform = categoryElement.transform;
					found = true;
				}				
				
				float categoryHeight = categoryElement.GetComponent<RectTransform>().rect.height;
				height += categoryHeight;

				GuideElement[] guideElementsArray = categoryElement.gameObject.GetComponentsInChildren<GuideElement>();
				foreach(GuideElement guideElement in guideElementsArray)
				{
					if(guideElement.GuideID.Equals( guideId ))
					{
						targetTransform = guideElement.transform;
						found = true;
					}						
				}

				if(found)
				{
					break;
				}
			}
		}

		// With no match, or without both scrollRect and the container, nothing scrolls.
		if( targetTransform != null )
		{
			scrollRect.ScrollToTransform( targetTransform, 0.5f, iTween.EaseType.easeOutQuad, 0.5f, 0.5f );
		}
	}
}
