using System;
using DorvaDex;
using UnityEngine;

/// <summary>
/// Closes the popup when a single touch lands outside its rectangle.
/// </summary>
public class PopupHideOnDeselect : MonoBehaviour
{
	[SerializeField]
	RectTransform popupTransform;

	[SerializeField]
	SynapsePopup popup;

	/// <summary>
	/// Falls back to components on this GameObject when the fields are not set.
	/// </summary>
	private void OnEnable()
	{
		if(!popupTransform)
		{
			popupTransform = this.GetComponent<RectTransform>();
		}
		if (!popup)
		{
			popup = this.GetComponent<SynapsePopup>();
		}
	}

	private void Update()
	{
		// Only a single touch is tested; multi-touch never closes the popup.
		if(Input.touches.Length == 1)
		{
			// Screen point is tested against our 3d ui through the main camera.
			Vector2 pos = Input.GetTouch(0).position;
			// The touch stays a screen point for the rectangle
			// test.
			if(OutsidePopup(pos))
			{
				popup.TriggerClosePopup();
			}
		}
	}

	private bool OutsidePopup(Vector2 pos)
	{
		return !RectTransformUtility.RectangleContainsScreenPoint(popupTransform, pos, Camera.main);
	}
}
