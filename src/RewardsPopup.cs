/*
 * Presents a reward set. Populate resets the list and the close button, optionally plays victory
 * music, and loads the set's image asset into its slot. It then runs LoadArt, which scales the
 * flash, fills the list item by item and starts a completion timer sized to the item count.
 * OnTapScreen skips this by filling the list at once, stopping the timer and scrolling to the end;
 * either path reveals the close button. OnClose opens a hero-unlocked popup when heroes were
 * unlocked; otherwise Close runs the stored callback or closes this popup.
 */
using DorvaDex;
using DorvaDex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsPopup : MonoBehaviour, IPopupCloseHandler
{
	public static string ResourcePath { get { return "Reward Popup"; } }

	[SerializeField] private Transform ImageAssetSlot;
	[SerializeField] private DataList RewardList;

	[SerializeField] private GameObject Flash;

	[SerializeField] private AnimationCurve ac;
	[SerializeField] private float RewardPopulateDuration = 2;

	[SerializeField] private Button closeButton;
	[SerializeField] private UnityEngine.UI.AnimatedHorizontalLayoutGroup itemAnimatedLayoutGroup;
	[SerializeField] private UnityEngine.UI.ScrollRect listScrollRect;

	[SerializeField] private GameObject Victory;

	/// <summary>
	/// Instance created in ImageAssetSlot from the loaded asset; it is destroyed on the next
	/// Populate.
	/// </summary>
	Transform ImageAssetPrefab;
	Transform art;
	ServiceRewardSetData _rewardData;
	private float	timer;
	/// <summary>
	/// Callback passed to Populate; Close runs it once and clears it, so a later Close closes the
	/// popup itself.
	/// </summary>
	private System.Action	onCloseCallback;
	/// <summary>
	/// Running completion coroutine, kept so that a tap or a new timer can stop it.
	/// </summary>
	private Coroutine	completionTimer;

	public void Populate(ServiceRewardSetData rewardData, System.Action onCloseCallback = null, bool showVictory = false)
	{
		Managers.Display.StopLoading();
		this.onCloseCallback = onCloseCallback;

		if (showVictory && Victory)
		{
			Managers.Audio.PlayMusic(AudioKeys.MUSIC_COMBAT_VICTORY);
			Victory.SetActive(showVictory);
		}

		this.RewardList.Clear();
		_rewardData = rewardData;

		// Instances left from an earlier Populate are destroyed so that reusing the popup does not
		// stack images.
		if (ImageAssetPrefab != null) Destroy(ImageAssetPrefab.gameObject);
		if (art != null) Destroy(art.gameObject);
		// The close button stays hidden until OnAnimationFinished runs.
		if (closeButton != null) closeButton.gameObject.SetActive(false);



		if (_rewardData.ImageAsset != null)
		{
			AssetUtils.Load<Transform>(_rewardData.ImageAsset, prefab =>
			{
				if (prefab != null)
				{
					ImageAssetPrefab = AssetUtils.CreateChild(ImageAssetSlot, prefab);
				}
			});
		
			Animator anim = ImageAssetPrefab != null ? ImageAssetPrefab.GetComponentInChildren<Animator>() : null;
			if (anim)
			{
				anim.SetTrigger("open");
			}
		}
		
		// LoadArt waits 1 second when there is an image asset and 0 seconds without one.
		StartCoroutine(LoadArt(_rewardData.ImageAsset != null ? 1f : 0));
	}
	
	IEnumerator LoadArt(float delay = 0.0f)
	{
		yield return new WaitForSeconds(delay);

		// The flash grows to scale 100 over 0.6 s after a 1.2 s delay, then flashComplete
		// collapses it to zero.
		iTween.ScaleTo(Flash, iTween.Hash("scale", new Vector3(100.0f, 100.0f, 100.0f), "time", 0.6f, "delay", 1.2f, "oncomplete", "flashComplete", "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.linear));

		if (this.RewardList)
		{
			this.RewardList.gameObject.SetActive(true);
			List<DataObject> list = _rewardData.GetAsRewardList();
			this.RewardList.PopulateWithDelay(list, this.RewardPopulateDuration);

			// Completion time is the item count times the layout group's per-item time: 4 items at
			// 0.5 s gives 2 s before the close button appears.
			SetCompletionTimer(list.Count * this.itemAnimatedLayoutGroup.TimePerItemAdded);
		}
 	}

	private void flashComplete()
	{
		Flash.transform.localScale = Vector3.zero;
	}

	public void OnClose()
	{
		Managers.Audio.PlayMusic(AudioKeys.MUSIC_MAIN);

		if (!Managers.Deck.UnlockedHeroes.IsNullOrEmpty())
		{
			HeroUnlockedPopup heroPopup = ResourcePopup.StaticLoadAndOpenPopup<HeroUnlockedPopup>();
			if (heroPopup)
			{
				// The hero popup receives the callback and this popup, so the rest of the closing
				// is handed to it.
				heroPopup.Populate(this.onCloseCallback, this);
			}
		}

		else
		{
			this.Close();
		}

	}

	public void Close()
	{
		if (onCloseCallback != null)
		{
			this.onCloseCallback();
			this.onCloseCallback = null;
		}
		else
		{
			// Without a callback the popup closes itself; with one, the closing is left to the
			// callback.
			this.GetComponent<SynapsePopup>().TriggerClosePopup();
		}
	}

	public void OnAnimationFinished()
	{
		closeButton.gameObject.SetActive(true);
	}

	public void OnTapScreen()
	{
		if (this.RewardList)
		{
			// Stops the staggered fill and repopulates the whole reward list at once.
			this.RewardList.CancelDelayedPopulate();
			List<DorvaDex.Data.DataObject> list = _rewardData.GetAsRewardList();
			this.RewardList.Populate(list);
		}
		if (this.completionTimer != null)
		{
			this.StopCoroutine(this.completionTimer);
			this.completionTimer = null;
		}
		this.OnAnimationFinished();
		this.ScrollToEndOfList();
	}

	private void ScrollToEndOfList()
	{
		this.StartCoroutine(this.ScrollRoutine());
	}

	private IEnumerator ScrollRoutine()
	{
		yield return new WaitForSeconds(0.15f);
		float startPos = this.listScrollRect.horizontalNormalizedPosition;
		float timer = 0.0f;
		float totalTime = 0.5f;
		// Lerps from the start position to 1, the right end, over 0.5 s; starting from 0.2, it is
		// at 0.6 after 0.25 s.
		while(this.listScrollRect.horizontalNormalizedPosition < 1.0f)
		{
			this.listScrollRect.horizontalNormalizedPosition = Mathf.Lerp(startPos, 1.0f, timer / totalTime);
			timer += Time.deltaTime;
			yield return null;
		}
	}

	public void SetCompletionTimer(float totalTime)
	{
		// Any earlier timer is stopped first so only one completion routine runs.
		if (this.completionTimer != null)
		{
			this.StopCoroutine(this.completionTimer);
			this.completionTimer = null;
		}
		this.completionTimer = this.StartCoroutine(this.CompletionRoutine(totalTime));
	}

	private IEnumerator CompletionRoutine(float totalTime)
	{
		yield return new WaitForSeconds(totalTime);
		this.OnAnimationFinished();
	}
}
