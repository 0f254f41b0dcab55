using UnityEngine;

/// <summary>
/// Blocks the screen while something loads; StopLoading closes it.
/// </summary>
public class LoadingPopup : MonoBehaviour
{
	public static string ResourcePath { get { return "Loading Popup"; } }

	[SerializeField] GameObject Spinner = null;

	public void StartLoading()
	{
		if (Spinner)
		{
			Spinner.SetActive(true);
		}
	}

	public void StopLoading()
	{
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup)
		{
			popup.TriggerClosePopup();
		}
	}
}
