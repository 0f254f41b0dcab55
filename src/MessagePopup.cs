/*
 * Popup that shows a title, a message and one button, with an optional close button and an icon
 * that can replace the button text. PopupHideOnDeselect stays disabled for half a second after
 * each enable, then EnableDeselection turns it back on.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Message Popup"; } }

	[SerializeField] TextMeshProUGUI MessageLabel = null;
	[SerializeField] TextMeshProUGUI TitleLabel = null;
	[SerializeField] TextMeshProUGUI ButtonLabel = null;
	[SerializeField] Button Button = null;
    [SerializeField] GameObject CloseButton = null;
    [SerializeField] Image AttackIcon = null;
	[SerializeField] PopupHideOnDeselect popupHideOnDeselect = null;

    void OnEnable()
	{
		// Disable before PopupHideOnDeselect.OnEnable; doesn't work if we reenable immediately
		this.popupHideOnDeselect.enabled = false;
		// Invoke finds the method by its name string, so renaming EnableDeselection breaks this
		// without a compile error.
		Invoke("EnableDeselection", 0.5F);
    }

    void OnDisable()
	{
    }

	void EnableDeselection()
	{
		popupHideOnDeselect.enabled = true;
	}

    /// <summary>
    /// This short form always hides the close button and the icon, and it leaves the button's
    /// listeners as they were.
    /// </summary>
    public void ShowMessage(string title, string message, string buttonText)
    {
        if(CloseButton)
        {
            CloseButton.SetActive(false);
        }
		if(AttackIcon)
        {
            AttackIcon.enabled = false;
        }
        TitleLabel.text = title;
        MessageLabel.text = message;
        ButtonLabel.enabled = true;
        ButtonLabel.text = buttonText;
    }

    /// <summary>
    /// A new button action replaces the listeners added by earlier calls on the same instance.
    /// </summary>
    public void ShowMessage(string title, string message, string buttonText, bool showClose, bool showIcon, UnityEngine.Events.UnityAction buttonAction = null)
	{
		if(CloseButton)
		{
			CloseButton.SetActive(showClose);
		}
		// When AttackIcon is not assigned, showIcon has no effect and buttonText is shown instead.
		if(showIcon && AttackIcon != null)
		{
			ButtonLabel.enabled = false;
			AttackIcon.enabled = true;
		}
		else
		{
			ButtonLabel.enabled = true;
			ButtonLabel.text = buttonText;
		}
		// A null buttonAction keeps whatever listeners the button already has.
		if(Button && buttonAction != null)
		{
			Button.onClick.RemoveAllListeners();
			Button.onClick.AddListener( buttonAction );
		}
        TitleLabel.text = title;
        MessageLabel.text = message;
    }
}
