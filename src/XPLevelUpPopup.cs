/*
 * Hosts the XP panel as a popup: Populate passes the card on and registers LevelUpWith, which
 * sends the queued items through Managers.Card.XPLevelUp. A reply with a level_up field opens the
 * card detail with that change, plays the level-up sound and closes; otherwise any error text is
 * shown. OpenRoutine and CloseRoutine slide the panel by moving its anchors one panel width.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.Extensions;
using UnityEngine;

/// <summary>
/// The popup for leveling up a character with XP.
/// </summary>
public class XPLevelUpPopup : MonoBehaviour
{
	[SerializeField] XPLevelUpPanel levelUpPanel;
	[SerializeField] RectTransform slidePanel;
	private CardDetail cardDetailReference;
	public static string ResourcePath => "XP Level Up Popup";
	
	private void OnEnable()
	{
	}

	public void Populate(ServiceCardData cardData, CardDetail detailRef)
	{
		levelUpPanel.Populate(cardData);
		levelUpPanel.SetLevelUpCallback(LevelUpWith);
		cardDetailReference = detailRef;
	}

	void LevelUpWith(int unitID, List<ServiceUserItemData> items)
	{
		// A null or empty list sends no request.
		if (!items.IsNullOrEmpty())
		{
			Managers.Card.XPLevelUp(unitID, items, resp => LevelUpComplete(resp));
		}
	}

	void LevelUpComplete(JSONObject resp)
	{
		// Success depends only on level_up; a reply without it and with no error message shows
		// nothing.
		if (resp.HasField("level_up"))
		{
			cardDetailReference.OpenWithModification(resp, CardDetailUpgradePane.UpgradeType.LevelUp);
			Managers.Audio.PlaySound(AudioKeys.XP_LEVEL_UP);
			ClosePopup();
		}
		else 
		{
			string message = null;
			resp.FieldValue("error", out message);
			if(!string.IsNullOrEmpty(message))
			{
				Managers.Display.Say("Oops!", message);
			}
		}
	}
	
	public void ClosePopup()
	{
		var popup = GetComponent<SynapsePopup>();
		if ( popup != null )
		{
			popup.TriggerClosePopup();
		}
		
		// Emptying the panel's lists makes its next Populate reload them from inventory.
		levelUpPanel.ClearXPSelections();
	}

	public IEnumerator OpenRoutine()
	{
		Vector3 maintainPosition = slidePanel.anchoredPosition3D;
		
		Vector2 maxStart = new Vector2(2f, 1f);
		Vector2 minStart = new Vector2(1f, 0f);
		
		Vector2 maxEnd = new Vector2(1f, 1f);
		Vector2 minEnd = new Vector2(0f, 0f);
		
		slidePanel.anchorMax = maxStart;
		slidePanel.anchorMin = minStart;
		float timer = 0;
		float totalTime = 0.75f;

		// Anchors move from fixed starts by timer/totalTime, one unit over 0.75 s, so anchorMax.x
		// is 1.5 at 0.375 s; the loop ends when either anchor reaches its target.
		while (!Mathf.Approximately(slidePanel.anchorMax.x, 1f) && !Mathf.Approximately(slidePanel.anchorMin.x, 0f))
		{
			timer += Time.deltaTime;
			slidePanel.anchorMax = Vector2.MoveTowards(maxStart, maxEnd, timer/totalTime);
			slidePanel.anchorMin = Vector2.MoveTowards(minStart, minEnd, timer/totalTime);
			// Resetting anchoredPosition3D each frame keeps the offset steady while the anchors
			// move.
			slidePanel.anchoredPosition3D = maintainPosition;
			yield return null;
		}
	}
	
	public IEnumerator CloseRoutine()
	{
		Vector3 maintainPosition = slidePanel.anchoredPosition3D;
		
		Vector2 maxStart = new Vector2(1f, 1f);
		Vector2 minStart = new Vector2(0f, 0f);
		
		Vector2 maxEnd = new Vector2(2f, 1f);
		Vector2 minEnd = new Vector2(1f, 0f);
		
		slidePanel.anchorMax = maxStart;
		slidePanel.anchorMin = minStart;

		float timer = 0;
		float totalTime = 0.75f;

		while (!Mathf.Approximately(slidePanel.anchorMax.x, 2f) && !Mathf.Approximately(slidePanel.anchorMin.x, 1f))
		{
			timer += Time.deltaTime;
			slidePanel.anchorMax = Vector2.MoveTowards(maxStart, maxEnd, timer/totalTime);
			slidePanel.anchorMin = Vector2.MoveTowards(minStart, minEnd, timer/totalTime);
			slidePanel.anchoredPosition3D = maintainPosition;
			yield return null;
		}

		// The popup closes only after the slide-out completes.
		var popup = GetComponent<SynapsePopup>();
		if (popup != null)
		{
			popup.TriggerClosePopup();
		}
	}
}
