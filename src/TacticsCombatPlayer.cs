/*
 * Runs one side of the match: health display, deck, hand and played cards, and its choices in the
 * card-play and action phases. Card UIDs move from the deck list to the hand list to the played
 * list. Setup must run first, since it fills the deck and creates the commander. The human side
 * handles slot taps through a select, preview and confirm flow that pushes highlights to the
 * combat field. The AI side hands its action phase to TacticsCombatAI and plays cards at random.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TacticsCombatPlayer : MonoBehaviour
{
	#region data
	public const int ATTACKER_START_X = 1;
	public const int ATTACKER_START_Y = 2;
	public const int ENEMY_START_X = 5;
	public const int ENEMY_START_Y = 2;

	[SerializeField]
	private CombatHand _hand;
	public CombatHand Hand { get { return _hand; } }

	[SerializeField]
	private TacticsBattleController _controller;
	public TacticsBattleController Controller { get { return _controller; } }

	public int Health { get; private set; }
	public int StartingHealth { get; private set; }

	public TacticsCombatEntity Commander { get; private set; }

	public bool IsActivePlayer { get; private set; }

	[SerializeField]
	private TextMeshProUGUI HealthLabel;

	[SerializeField]
	private Image HealthBar;

	private TacticsCombatAI combatAI;

	/// <summary>
	/// The slot chosen by a first tap. A second tap on the same slot, or ConfirmAction, applies the
	/// action.
	/// </summary>
	private TacticsCombatFieldSlot actionToConfirm;
	private TacticsCombatEntity selectedEntity;

	private List<int> cardsInDeck = new List<int>();
	private List<int> cardsInHand = new List<int>();
	private List<int> cardsPlayed = new List<int>();

	// Used as a temp value
	private List<TacticsCombatFieldSlot> validLocations = new List<TacticsCombatFieldSlot>();
	/// <summary>
	/// Entities that may still act this phase. BeginActionPhase fills it, it shrinks as each entity
	/// finishes, and EndActionPhase empties it.
	/// </summary>
	private List<TacticsCombatEntity> entitiesWithAvailableActions = new List<TacticsCombatEntity>();
	#endregion

	#region monobehaviour
	private void Awake()
	{
	}

	private void Start()
	{
		if (combatAI == null)
		{
			combatAI = new TacticsCombatAI(this);
		}
	}

	private void OnDestroy()
	{
		Messenger<TacticsCombatFieldSlot>.RemoveListener("COMBAT_FIELD_SLOT_TAPPED", OnSlotTapped);
	}
	#endregion

	/// <summary>
	/// Copies the deck order, then creates the commander on its side's start cell. The commander is
	/// added to the played list so it acts and triggers like any played card.
	/// </summary>
	public void Setup(bool isPlayer, bool isAI, ReadOnlyCollection<int> cardUIDs, ServiceCombatCardData commanderData, int health)
	{
		IsActivePlayer = isPlayer;
		StartingHealth = health;
		Health = StartingHealth;
		foreach (int cardID in cardUIDs)
		{
			cardsInDeck.Add(cardID);
		}
		// Create board character at beggining of match
		TacticsFieldLocation spawnLocation;
		if (isPlayer)
		{
			spawnLocation.column = ATTACKER_START_X;
			spawnLocation.row = ATTACKER_START_Y;
		}
		else
		{
			spawnLocation.column = ENEMY_START_X;
			spawnLocation.row = ENEMY_START_Y;
		}
		Commander = Controller.CombatField.CreateCombatEntity(commanderData, spawnLocation.column, spawnLocation.row, true);
		cardsPlayed.Add(Commander.CombatUID);
		RefreshHealth();
	}

	/// <summary>
	/// Label colour is white at or above starting health, yellow above half, orange above a
	/// quarter, and red otherwise. Example: 30 of 100 gives 0.3, which is orange.
	/// </summary>
	private void RefreshHealth()
	{
		if (HealthLabel)
		{
			HealthLabel.text = Health.ToString();
			HealthLabel.color = Health >= StartingHealth ? Color.white :
				(float)Health / (float)StartingHealth > 0.5f ? Color.yellow :
				(float)Health / (float)StartingHealth > 0.25f ? new Color(1f, 0.5f, 0f) : Color.red;
		}

		if (HealthBar)
		{
			RefreshHealthBars((float)Health / (float)StartingHealth);
		}
	}

	/// <summary>
	/// Tweens the bar from its current fill to percent over 0.5 seconds; iTween calls UpdateBars on
	/// each step.
	/// </summary>
	public void RefreshHealthBars(float percent)
	{
		float from = HealthBar.fillAmount;
		iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", percent, "time", 0.5f, "easetype", iTween.EaseType.linear,
			"onupdate", "UpdateBars", "onupdatetarget", gameObject));
	}

	public void UpdateBars(float p)
	{
		HealthBar.fillAmount = p;
	}

	public int GetHealth()
	{
		return Mathf.Max(Health, 0);
	}

	#region draw cards
	/// <summary>
	/// Moves UIDs from the front of the deck into the hand until the hand holds
	/// Managers.Combat.HandSize or the deck runs out. All of this happens in one frame, then it
	/// yields once.
	/// </summary>
	public IEnumerator DrawCards()
	{
		while (cardsInHand.Count < Managers.Combat.HandSize && cardsInDeck.Count > 0)
		{
			// Always draw the next card. Card shuffling is done elsewhere.
			int uid = cardsInDeck[0];

			cardsInDeck.Remove(uid);
			cardsInHand.Add(uid);
			Debug.Log("DrawCard: " + uid, this);

			// Update the Hand UI
			if (Hand)
			{
				Hand.AddCardToHand(Controller.CombatData.CardMap[uid]);
			}
		}

		yield return null;
	}
	#endregion

	#region action phase
	/// <summary>
	/// Marks every living played entity as able to move and adds it to the action list. The list is
	/// not cleared here, so EndActionPhase must run before the next call or entities would be
	/// listed twice. The human side removes its tap listener before adding it so it is registered
	/// only once.
	/// </summary>
	public void BeginActionPhase()
	{
		foreach (int cardUID in cardsPlayed)
		{
			TacticsCombatEntity entity = Controller.GetEntityFromCombatUID(cardUID);
			if (entity != null && entity.IsCardAlive)
			{
				entitiesWithAvailableActions.Add(entity);

				// Enable actions
				entity.ActionStatus = CombatEntityActionStatus.HasMove;
			}
		}
		if (IsActivePlayer)
		{
			selectedEntity = null;
			// Setup player specific stuff here
			Messenger<TacticsCombatFieldSlot>.RemoveListener("COMBAT_FIELD_SLOT_TAPPED", OnSlotTapped);
			Messenger<TacticsCombatFieldSlot>.AddListener("COMBAT_FIELD_SLOT_TAPPED", OnSlotTapped);
			UpdateCombatFieldActions();
		}
		else
		{
			// Setup AI stuff here
			StartCoroutine(combatAI.DoActionPhase());
		}
	}

	public List<TacticsCombatEntity> GetEntitiesWithActions()
	{
		return entitiesWithAvailableActions;
	}

	/// <summary>
	/// Empties the action list and removes the tap listener, so later taps are ignored until the
	/// next BeginActionPhase.
	/// </summary>
	public void EndActionPhase()
	{
		entitiesWithAvailableActions.Clear();
		UpdateCombatFieldActions();
		Messenger<TacticsCombatFieldSlot>.RemoveListener("COMBAT_FIELD_SLOT_TAPPED", OnSlotTapped);
	}

	/// <summary>
	/// Replays the stored slot as a tap; since it matches actionToConfirm, the apply branch runs.
	/// </summary>
	public void ConfirmAction()
	{
		OnSlotTapped(actionToConfirm);
	}

	private void OnSlotTapped(TacticsCombatFieldSlot slot)
	{
		if (slot == null)
		{
			return;
		}

		switch (slot.ActionStatus)
		{
			case CombatFieldActionStatus.CanAttack:
				// The first tap stores the slot and shows the confirm button. If the target is out
				// of direct reach, the entity first moves as a preview to the slot it can attack
				// from. A second tap attacks and ends the entity's turn.
				if (actionToConfirm == slot)
				{
					// Apply move
					selectedEntity.AttackTarget(slot.ActiveEntity);

					// Finish turn
					FinishEntityTurn();
				}
				else
				{
					// Validate move
					TacticsCombatFieldSlot inRangeSlot;
					if (!selectedEntity.CanAttack(slot) && selectedEntity.CanMoveAndAttack(slot, out inRangeSlot))
					{
						// Preview move, show confirmation FFT-style
						selectedEntity.MoveToSlot(inRangeSlot);
					}
					else
					{
						// Preview target, show confirmation FFT-style
					}

					// Show Confirm button
					actionToConfirm = slot;
					Controller.ActionCommitButton.Show(false, slot.transform, ConfirmAction);

					// Show Unit Tooltips
					Controller.UnitTooltip.Populate(selectedEntity);
					Controller.UnitTooltip.ShowAttackConfirmationPanel(slot.ActiveEntity);
				}
				break;

			case CombatFieldActionStatus.CanMove:
				if (selectedEntity != null)
				{
					// Preview move
					HideActionConfirmButton();
					selectedEntity.MoveToSlot(slot);
					// After a move only an attack is left, and the refreshed highlights reflect
					// that.
					selectedEntity.ActionStatus = CombatEntityActionStatus.HasAttack;
					UpdateCombatFieldActions();
				}
				break;

			case CombatFieldActionStatus.CanSelect:
				SelectEntity(slot.ActiveEntity);
				break;

			// Tapping the selected entity's own slot twice, or once and then confirming, ends its
			// turn without attacking.
			case CombatFieldActionStatus.FinishTurn:
				if (actionToConfirm == slot)
				{
					// Apply move
					FinishEntityTurn();
				}
				else
				{
					// Preview move
					actionToConfirm = slot;
					Controller.ActionCommitButton.Show(true, slot.transform, ConfirmAction);
					Controller.UnitTooltip.HideAttackConfirmationPanel();
				}
				break;
		}
	}

	private void HideActionConfirmButton()
	{
		actionToConfirm = null;
		Controller.ActionCommitButton.Hide();
		Controller.UnitTooltip.HideAttackConfirmationPanel();
	}

	/// <summary>
	/// Drops any pending confirmation and undoes the previous selection's preview move before
	/// switching. Entities with no actions left cannot be selected.
	/// </summary>
	public void SelectEntity(TacticsCombatEntity entity)
	{
		HideActionConfirmButton();
		if (selectedEntity != null)
		{
			selectedEntity.RevertMove();
		}
		if (entitiesWithAvailableActions.Contains(entity))
		{
			selectedEntity = entity;
			UpdateCombatFieldActions();

			Controller.UnitTooltip.Populate(entity);
		}
	}

	/// <summary>
	/// LockInMove commits the previewed move and action. The entity then leaves the action list,
	/// and highlights are cleared by passing null to the field.
	/// </summary>
	private void FinishEntityTurn()
	{
		HideActionConfirmButton();
		if (selectedEntity != null)
		{
			// Hide the statusas
			selectedEntity.ActionStatus = CombatEntityActionStatus.NoAction;

			// Apply moves and actions
			selectedEntity.LockInMove(true);
		}

		// Cleanup
		entitiesWithAvailableActions.Remove(selectedEntity);
		selectedEntity = null;

		// This will hide the combat field actions
		SetCombatFieldActionsPaused(true);
	}

	private void UpdateCombatFieldActions()
	{
		Controller.CombatField.UpdateCombatFieldActions(selectedEntity, entitiesWithAvailableActions);
	}

	public void SetCombatFieldActionsPaused(bool paused)
	{
		// this will hide any status if paused
		Controller.CombatField.UpdateCombatFieldActions(selectedEntity, paused ? null : entitiesWithAvailableActions);
	}

	public bool HasActionsAvailable()
	{
		return entitiesWithAvailableActions.Count > 0;
	}

	public IEnumerator DoActionPhase()
	{
		yield return null;
	}
	#endregion

	#region play cards
	public IEnumerator PlayCard()
	{
		if (IsActivePlayer)
		{
			yield return PlayCardUser();
		}
		else
		{
			yield return PlayCardAI();
		}
	}

	/// <summary>
	/// Plays the first card in hand on a random valid location. Nothing happens when the hand is
	/// empty or no location is valid.
	/// </summary>
	private IEnumerator PlayCardAI()
	{
		if (cardsInHand.Count <= 0)
		{
			yield break;
		}

		int cardUID = cardsInHand[0];
		Controller.CombatField.GetValidPlayLocations(IsActivePlayer, validLocations);
		if (validLocations == null || validLocations.Count <= 0)
		{
			yield break;
		}

		TacticsCombatFieldSlot randomSlot = validLocations[Random.Range(0, validLocations.Count)];
		HandleCardPlayed(cardUID, randomSlot.Column, randomSlot.Row);
	}

	private IEnumerator PlayCardUser()
	{
		if (cardsInHand.Count <= 0)
		{
			yield break;
		}

		bool hasValidPlay = false;
		Controller.CombatField.GetValidPlayLocations(IsActivePlayer, validLocations);
		if (validLocations == null || validLocations.Count <= 0)
		{
			yield break;
		}

		// The callback judges each drop: it accepts only slots in validLocations, plays the card
		// and returns true, which lets the wait loop below end.
		Hand.SelectCardToPlay((handCard, slot) =>
		{
			TacticsCombatFieldSlot cslot = (TacticsCombatFieldSlot)slot;
			if (cslot == null)
			{
				return false;
			}

			if (cslot != null && validLocations.Contains(cslot))
			{
				HandleCardPlayed(handCard.CardData.CombatUID, cslot.Column, cslot.Row);
				hasValidPlay = true;
				return true;
			}

			return false;
		});

		// Waits a frame at a time until a card is played. If the match ends first, the hand is
		// told and the coroutine stops.
		while (!hasValidPlay)
		{
			if (Controller.IsMatchComplete)
			{
				Hand.MatchEnded();
				yield break;
			}
			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// The UID leaves the hand and joins the played list even when the card data lookup fails. Only
	/// the sounds, the controller play and the hand UI removal depend on that data.
	/// </summary>
	private void HandleCardPlayed(int uid, int column, int row)
	{
		cardsInHand.Remove(uid);
		cardsPlayed.Add(uid);

		Managers.Audio.PlaySound(AudioKeys.COMBAT_CARD_PLAYED);
		ServiceCombatCardData cardData = Controller.GetCardFromCombatUID(uid);
		if (cardData != null)
		{
			Managers.Card.PlayCardSFX(cardData.UnitID, CardSFXType.Play, 0.25f);
			Controller.PlayCard(this, cardData, column, row);
			if (Hand)
			{
				Hand.RemoveCardForPlay(uid);
			}
		}
	}
	#endregion

	#region triggers

	/// <summary>
	/// Builds a fresh list of living entities from the played UIDs, commander included.
	/// </summary>
	public List<TacticsCombatEntity> GetActiveEntities()
	{
		List<TacticsCombatEntity> entities = new List<TacticsCombatEntity>();
		foreach (int cardUID in cardsPlayed)
		{
			TacticsCombatEntity e = Controller.GetEntityFromCombatUID(cardUID);
			if (e != null && e.IsCardAlive)
			{
				entities.Add(e);
			}
		}

		return entities;
	}

	public void HandlePhaseStart()
	{
		List<TacticsCombatEntity> entities = GetActiveEntities();
		foreach (TacticsCombatEntity entity in entities)
		{
			entity.HandlePhaseStart();
		}
	}

	public void HandlePhaseEnd()
	{
		List<TacticsCombatEntity> entities = GetActiveEntities();
		foreach (TacticsCombatEntity entity in entities)
		{
			entity.HandlePhaseEnd();
		}
	}
	#endregion
}
