/*
 * A two-state button whose state is kept only as which of two sprites its Image shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{

	private Image image;

	[SerializeField]
	private Sprite navButtonOn;

	[SerializeField]
	private Sprite navButtonOff;

	public Image Icon;

	private void Awake()
	{
		this.image = base.GetComponent<Image>();
	}

	public bool IsSelected
	{
		get
		{
			// The state is read back from the sprite, so a sprite set from elsewhere changes what
			// IsSelected reports. Awake must have run first for the image to be set.
			return this.image.sprite == this.navButtonOn;
		}
	}

	public void Toggle()
	{
		this.SetSelected(!this.IsSelected);
	}

	public void SetSelected(bool isSelected)
	{
		this.image.sprite = ((!isSelected) ? this.navButtonOff : this.navButtonOn);
	}
}
