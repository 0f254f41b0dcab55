/*
 * Shows a single message string in its label and closes through the SynapsePopup on the same
 * GameObject when the close button is tapped.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

using TMPro;

public class MessagingPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Messaging Popup"; } }
	
	[SerializeField] protected TextMeshProUGUI Label;
	
	public void Populate(string message)
	{
		this.Label.text = message;		
	}
	
	public void OnClosedTapped()
	{
		this.gameObject.GetComponent<SynapsePopup>().TriggerClosePopup();
	}
}
