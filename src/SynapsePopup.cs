using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the root of every popup. The popup manager stacks it; TriggerClosePopup closes it for
/// good (it is hidden at once and destroyed at the end of the frame), while RequestClose (the close
/// button and the back key) lets an IPopupCloseHandler on the popup decide instead.
/// </summary>
public class SynapsePopup : MonoBehaviour
{
	[SerializeField] private bool usePopupShadow = true;
	[SerializeField] private Button CloseButton = null;

	public bool UsePopupShadow { get { return usePopupShadow; } }

	/// <summary>
	/// Set once the popup has been closed; a closed popup is never opened again.
	/// </summary>
	public bool IsClosed { get; private set; }

	private void Awake()
	{
		if (CloseButton)
		{
			CloseButton.onClick.AddListener(RequestClose);
		}
	}

	/// <summary>
	/// What the close button and the back key do: a popup with an IPopupCloseHandler handles the
	/// request itself (it may ask for confirmation, or hand over to a callback); any other popup
	/// closes.
	/// </summary>
	public void RequestClose()
	{
		if (IsClosed)
		{
			return;
		}
		IPopupCloseHandler handler = GetComponent<IPopupCloseHandler>();
		if (handler != null)
		{
			handler.OnClose();
		}
		else
		{
			TriggerClosePopup();
		}
	}

	/// <summary>
	/// Closes the popup: it leaves the popup stack, is deactivated and is destroyed at the end of
	/// the frame. Calling it again does nothing.
	/// </summary>
	public void TriggerClosePopup()
	{
		if (IsClosed)
		{
			return;
		}
		IsClosed = true;
		PopupManager manager = PopupManager.Current;
		if (manager)
		{
			manager.OnPopupClosed(this);
		}
		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}

namespace DorvaDex
{
	/// <summary>
	/// The popup component under the name DorvaDex.SynapsePopup, which prefabs carry.
	/// </summary>
	public class SynapsePopup : global::SynapsePopup
	{
	}
}
