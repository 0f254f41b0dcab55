/*
 * Shows a card as a 3D hero model in combat. It turns the model with iTween to a stored Y
 * rotation, feeds a health bar, drives the model's Animator and turns clicks into a tap broadcast.
 * Refresh loads the model asynchronously into ArtSlot, and the load callback applies the stored
 * rotation, so a rotation set before the model arrives still takes effect. A click on any card's
 * collider resolves to whichever card's selection box centre lies nearest the press on screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;

public class CardSprite : CardVisual, IPointerClickHandler
{
	[SerializeField] protected GameObject ArtSlot;
	public BoxCollider selectionBox;
	public CombatHealthBar HealthBar;
	public Transform HealthBarTarget;

	private Transform art;
	private float rotation;

	/// <summary>
	/// The listener is added here and removed in OnDisable, so a disabled sprite stops reacting to
	/// drag messages.
	/// </summary>
	private void OnEnable()
	{
		Messenger<bool>.AddListener("COMBAT_CARD_DRAGGING", ColliderDisabled);
	}

	private void OnDisable()
	{
		Messenger<bool>.RemoveListener("COMBAT_CARD_DRAGGING", ColliderDisabled);
	}

	/// <summary>
	/// While a combat card is being dragged, the selection collider is switched off so it no longer
	/// catches pointer raycasts; a false message turns it back on.
	/// </summary>
	private void ColliderDisabled(bool isDisabled)
	{
		if (selectionBox)
			selectionBox.enabled = !isDisabled;
	}

	public override bool IsFlipped
	{
		get
		{
			// Uses an exact float match, so this is true only after FlipArt(false) or
			// SetRotation(-90.0f) stored -90.
			return rotation.Equals(-90.0f);
		}
	}

	public override void FlipArt(bool value)
	{
		if (value)
			rotation = 90.0f;
		else
			rotation = -90.0f;

		RefreshDirection();
	}

	public override void SetRotation(float rotation)
	{
		this.rotation = rotation;
		RefreshDirection();
	}

	public override void Refresh(bool Jump = true)
	{
		if (CardData == null)
			return;

		if (ArtSlot != null)
		{
			Managers.Card.LoadHeroModel(this.ArtSlot, CardData.UnitID, (Transform art) =>
			   {
				   this.art = art;
				   this.RefreshDirection();
				   var old = art.localScale;
				   art.localScale = old;
			   });
		}

		this.RefreshStatsDisplay();
	}

	public void RefreshDirection()
	{
		if (art != null)
		{
			// Skips the half-second tween when the model already faces the stored angle, so
			// repeated refreshes do not restart it.
			if (!Mathf.Approximately(art.rotation.eulerAngles.y, rotation))
			{
				iTween.RotateTo(art.gameObject, new Vector3(0, rotation, 0), 0.5f);
			}
		}
	}

	public override void RefreshStatsDisplay()
	{
		// Without a handler, both values come from the definition's health scaled by card mods, so
		// the bar shows full; a handler supplies live combat values instead.
		int health = handler == null ? CardData.GetValueWithCardMods(CardData.Definition.Health) : handler.GetHealth();
		int maxHealth = handler == null ? CardData.GetValueWithCardMods(CardData.Definition.Health) : handler.GetMaxHealth();
		if (HealthBar)
			HealthBar.RefreshHealthBars(health, maxHealth);
	}

	public override void DelaySetAnimation(string aniName, float delay)
	{
		StartCoroutine(DelayAnimation(aniName, delay));
	}
	public IEnumerator DelayAnimation(string aniName, float delay)
	{
		yield return new WaitForSeconds(delay);
		SetAnimation(aniName);
	}

	public override void SetAnimationTrigger(string aniName)
	{
		base.SetAnimationTrigger(aniName);
		// The Animator is looked up under ArtSlot on each call because the model loads there
		// asynchronously; if it is not there yet, the trigger is skipped.
		var animator = ArtSlot.GetComponentInChildren<Animator>();
		if (animator)
		{
			animator.SetTrigger(aniName);
		}
	}
	public override void SetAnimation(string aniName)
	{
		base.SetAnimation(aniName);
		var animator = ArtSlot.GetComponentInChildren<Animator>();
		if (animator)
		{
			// A zero-length crossfade switches to the named state at once.
			animator.CrossFade(aniName, 0.0f);
		}
	}


	public void AddSelectionBox()
	{
		// The box is 2.5 units tall with its centre at 1.25, so it spans upward from the object's
		// origin.
		this.selectionBox = this.gameObject.AddComponent<BoxCollider>();
		//fake bound collider values.
		this.selectionBox.center = new Vector3(0.0f, 1.25f, 0.0f);
		this.selectionBox.size = new Vector3(1.5f, 2.5f, 1.5f);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		var camera = eventData.pressEventCamera;

		float bestDistance = float.PositiveInfinity;
		CardSprite bestCard = this;
		// Every CardSprite in the scene needs a selectionBox here; each box centre is projected to
		// screen space and measured against the press position.
		foreach (var card in FindObjectsOfType<CardSprite>())
		{
			var bc = card.selectionBox;
			Vector3 bcScreenPos = camera.WorldToScreenPoint(bc.transform.TransformPoint(bc.center));
			float distance = Vector2.Distance(bcScreenPos, eventData.pressPosition);
			if (distance < bestDistance)
			{
				bestDistance = distance;
				bestCard = card;
			}
		}
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(bestCard.gameObject, eventData);

		// The cast needs combat card data; listeners receive the chosen card's CombatUID.
		ServiceCombatCardData sscd = (ServiceCombatCardData)bestCard.CardData;
		Messenger<int>.Broadcast("COMBAT_ENTITY_TAPPED", sscd.CombatUID);
	}
}
