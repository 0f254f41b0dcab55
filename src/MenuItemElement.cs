/*
 * Shows one ServiceMenuItemData as a list element. Populate sets the label's localization key and
 * the icon, hiding each when absent. Update polls the item's notification counter every frame to
 * drive the badge. OnTapped invokes the item's tap action if one is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DorvaDex.Data;

public class MenuItemElement : MonoBehaviour, IDataElement
{
	[SerializeField]
	private SynTextMeshPro Label;

	[SerializeField]
	private SynTextMeshPro NotifLabel;

	[SerializeField]
	private GameObject NotifGroup;

	[SerializeField]
	private Image ButtonImage;
	
	private ServiceMenuItemData menuItem;
	
	GameObject IDataElement.gameObject { get { return this.gameObject; } }
	
	public void	Populate(DataObject data)
	{
		// data must be a ServiceMenuItemData, because the Name and Icon reads below rely on it.
		this.menuItem = data as ServiceMenuItemData;

		if (this.Label != null)
		{
			// An empty name hides the label instead of showing an empty localization key.
			if (String.IsNullOrEmpty(this.menuItem.Name))
			{
				this.Label.gameObject.SetActive(false);
			}
			else
			{
				this.Label.LocalizationKey = this.menuItem.Name;
				this.Label.gameObject.SetActive(true);
			}
		}

		if (this.ButtonImage != null)
		{
			if (this.menuItem.Icon == null)
			{
				this.ButtonImage.gameObject.SetActive(false);
			}
			else
			{
				this.ButtonImage.sprite = this.menuItem.Icon;
				this.ButtonImage.gameObject.SetActive(true);
			}
		}
	}
	
	void	Update()
	{
		if (this.menuItem != null)
		{
			if (this.NotifGroup)
			{
				// The badge is shown only when a counter delegate exists and returns above zero,
				// so a count of 0 hides it.
				this.NotifGroup.SetActive(this.menuItem.NotifUpdate != null && this.menuItem.NotifUpdate () > 0);	
			}
			
			if (this.NotifLabel != null)
			{
				// Shows the count, for example 3, or null text when the item has no counter
				// delegate.
				this.NotifLabel.text = this.menuItem.NotifUpdate != null ? this.menuItem.NotifUpdate().ToString() : null;
			}
		}
	}
	
	public void	OnTapped()
	{
		if (this.menuItem != null && this.menuItem.OnTap != null)
		{
			this.menuItem.OnTap();	
		}
	}	
}
