/*
 * Shows one quest as a row with an icon, a name, progress, and Go To or Collect buttons, and
 * handles taps on that row. Populate binds the row to a quest and refreshes every widget. It also
 * fires animator triggers when the row gains or loses data, or when either button changes
 * visibility. Collecting starts a coroutine that plays a flash tween, credits item rewards locally
 * and then asks the quest manager to claim the quest. The _canTapCollect flag blocks repeat claims
 * until the server callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class QuestElement : MonoBehaviour, IDataElement
{
	[SerializeField] private Image								Icon;
	[SerializeField] private TextMeshProUGUI					Description;

	[SerializeField] private ProgressBar						Progress;
	[SerializeField] private TextMeshProUGUI					ProgressLabel;

	[SerializeField] private int[]								HideGoToForQuestTypes = new int[] {6};

	[SerializeField] private GameObject							GoToButton;
	[SerializeField] private GameObject							CollectButton;
	[SerializeField] private Image								claimedFlash;

	[SerializeField] GenericRewardItem							GeneratorItemPrefab;
	[SerializeField] Transform									itemSlot;

	[SerializeField] private Sprite								Selected;
	[SerializeField] private Sprite								NotSelected;
	[SerializeField] private Image								BG;

	[SerializeField] private Animator							animator;
	[SerializeField] private RewardSetFloater					rewardSetFloaterTemplate;

	private ServiceQuestData									_questData;
	public ServiceQuestData										QuestData	{	get { return _questData; }	}
	
	public void Populate(DorvaDex.Data.DataObject data)
	{
		// New Quest presentation anim
		if (animator && (bool)(_questData as DorvaDex.Data.DataObject) != (bool)data)
		{
			// This compares the bool conversions of the old and new data, not their identity, so
			// replacing one quest with another does not retrigger the animation.
			animator.SetTrigger("new");
		}

		// Data of any other type leaves _questData null and the widgets unchanged.
		_questData = data as ServiceQuestData;
		if (_questData == null)
		{
			return;
		}

		// Stops a claim flash that may still be running, so its updates stop recolouring
		// claimedFlash for the newly bound quest.
		iTween.StopByName(gameObject, "questClaimFlash");

		if (Icon)
		{
			// The sprite is assigned in the load callback, not on this line.
			AssetUtils.Load<Sprite>(_questData.Icon, sprite => Icon.sprite = sprite, string.Empty);
		}

		if (Description)
		{
			Description.text = _questData.Name;
		}

		if (Progress)
		{
			// The bar is hidden for single-step quests (MaxProgress of 1 or less), but the label
			// below still shows text such as "0/1".
			Progress.gameObject.SetActive(_questData.MaxProgress > 1);
			Progress.SetValue(_questData.Progress, _questData.MaxProgress);
		}

		if (ProgressLabel)
		{
			ProgressLabel.text = string.Format("{0}/{1}", _questData.Progress, _questData.MaxProgress);
		}

		// Go To appears only for open quests whose Type is absent from HideGoToForQuestTypes; with
		// the default {6}, an open quest of type 6 gets no button.
		bool showGoTo = _questData.Status == ServiceQuestData.QUEST_STATUS_OPEN;
		for (int i = 0; i < HideGoToForQuestTypes.Length; i++)
		{
			showGoTo = showGoTo && (HideGoToForQuestTypes[i] != _questData.Type);
		}

		if (GoToButton.activeSelf != showGoTo && animator)
		{
			animator.SetTrigger("new");
		}
		if (GoToButton)
		{
			GoToButton.SetActive(showGoTo);
		}

		if (CollectButton)
		{
			if (CollectButton.activeSelf != (_questData.Status == ServiceQuestData.QUEST_STATUS_COMPLETE) && animator)
			{
				animator.SetTrigger("reset");
			}
			CollectButton.SetActive(_questData.Status == ServiceQuestData.QUEST_STATUS_COMPLETE);
		}

		if (claimedFlash)
		{
			claimedFlash.gameObject.SetActive(false);
		}

		if (BG)
		{
			// Repopulating always clears the selected look; the popup applies it again through
			// OnSelected.
			BG.sprite = NotSelected;
		}
	}

	public void OnSelected(bool s)
	{
		if (BG)
		{
			BG.sprite = s ? Selected : NotSelected;
		}
	}

	public void OnGoToTapped()
	{
		// The popup closes only when the GoTo manager reports that it handled the quest.
		if (Managers.GoTo.Quest(_questData))
		{
			DorvaDex.SynapsePopup parentPopup = gameObject.GetComponentInParent<DorvaDex.SynapsePopup>();
			if (parentPopup)
			{
				parentPopup.TriggerClosePopup();
			}
		}
	}

	/// <summary>
	/// This is cleared on the first tap and set again only in the server callback of CompleteQuest,
	/// so a quest cannot be claimed twice while a request is pending.
	/// </summary>
	private bool _canTapCollect = true;
	public void OnCollectTapped()
	{
		if (!_canTapCollect)
		{
			return;
		}

		StartCoroutine(CompleteQuestEffect());
		_canTapCollect = false;
	}

	IEnumerator CompleteQuestEffect()
	{
		if (claimedFlash )
		{
			claimedFlash.gameObject.SetActive(true);
		}
		// Tweens 0 to 0.5 over 0.3 s, calling UpdateValue on each step and StopFlash at the end;
		// the name lets Populate stop the tween.
		iTween.ValueTo( this.gameObject, iTween.Hash(
			"name", "questClaimFlash",
			"from", 0f,
			"to", 0.5f,
			"time", 0.3f,
			"onupdate", "UpdateValue",
			"updatetarget", this.gameObject,
			"oncomplete", "StopFlash",
			"oncompletetarget", this.gameObject
			) );

		// Rewards are credited locally and shown in the floater before the completion request is
		// sent.
		if(_questData.ItemRewards != null)
		{
			RewardSetFloater floater = null;
			if(rewardSetFloaterTemplate != null)
			{
				floater = Instantiate(rewardSetFloaterTemplate);
				floater.transform.SetParent(this.transform, false);
			}
			
			foreach (ServiceUserItemData item in _questData.ItemRewards)
			{
				if (floater)
				{
					floater.AddItem(item.ItemID, item.Quantity);
				}
				Managers.Inventory.AddUserItem(item.ItemID, item.Quantity, true);
			}			

			if (floater)
				floater.Show();
		}
		
		yield return new WaitForSeconds(0.1f);

		// CompleteQuest marks the quest claimed and broadcasts an update that rebuilds the popup;
		// the callback only re-enables tapping.
		Managers.Quests.CompleteQuest(_questData, (DorvaDex.Data.JSONObject resp) => { _canTapCollect = true; });
	}

	private void StopFlash()
	{
		// The image stays active here; the next Populate deactivates it.
		claimedFlash.color = Color.clear;
	}

	private void UpdateValue(float f)
	{
		if (claimedFlash)
		{
			// The input runs from 0 to 0.5, so the peak colour is Lerp(clear, white, 0.5) = (0.5,
			// 0.5, 0.5, 0.5).
			claimedFlash.color = Color.Lerp( Color.clear, Color.white, f );
		}
	}

	public void OpenQuestPopup()
	{
		ResourcePopup.StaticLoadAndOpenPopup<QuestPopup>();
	}
	
	GameObject IDataElement.gameObject {	get { return gameObject; }	}
}
