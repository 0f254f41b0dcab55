/*
 * Turns its object into a button that opens the guide popup at a guide ID, set in the inspector or
 * through SetID.
 */
using UnityEngine;
using UnityEngine.UI;
public class GuideLinkButton : MonoBehaviour
{
	[ SerializeField ] string GuideIdToOpen;

	public void SetID( string value )
	{
		GuideIdToOpen = value;
	}
	
	public void Start()
	{
		Button button = gameObject.GetOrAddComponent<Button>();
		// The listener reads GuideIdToOpen on each click, so SetID still takes effect after Start.
		button.onClick.AddListener(GoToGuide);
	}

	public void GoToGuide()
	{
		Managers.Guide.OpenGuidePopupAndGoToID( GuideIdToOpen );
	}
}
