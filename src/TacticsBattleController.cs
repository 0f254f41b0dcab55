/*
 * Runs one tactics battle as a turn loop. A COMBAT_DATA_LOADED message supplies the combat data,
 * and InitializeCombat sets up the field and both players. The Phasing coroutine then alternates
 * turns through start, upkeep, action, draw, play and end phases. The upkeep, action, draw and
 * play phases wait while any popup is open and return early once the tracking data has an outcome.
 * Effects queued through AddCombatEffectToQueue play one at a time in a separate coroutine, and
 * the action, draw and play phases wait for that queue to empty. A decided or surrendered match
 * goes to HasOutcome, which reports the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DorvaDex.UIHelper;
using DorvaDex.AbstractManagers;
using DorvaDex.Animation;

public class TacticsBattleController : MonoBehaviour, IEscapeButtonHandler {

	#region Constants

	private const float DEFAULT_POST_SKILL_DELAY = 0.75f;
	private const float STARTUP_TIME = 2.0f;

	#endregion

	#region Properties

	public TacticsCombatPlayer CurrentTurnPlayer { get; private set; }

	public int GetTurn() {
		return currentRound;
	}

	/// <summary>
	/// Pre-increments, so the first ID handed out is 1 and each later call returns one more.
	/// </summary>
	public int GetAvailableLinkID() {
		return ++nextAvailabeLinkID;
	}

	public bool IsMatchPaused {
		get {
			return (Popup.IsAnyPopupOpen());
		}
	}

	public bool IsMatchComplete {
		get {
			return TrackingData != null && TrackingData.HasOutcome;
		}
	}

	#endregion

	[SerializeField] private TacticsCombatPlayer ActivePlayer;
	[SerializeField] private TacticsCombatPlayer EnemyPlayer;
	[SerializeField] private GameObject ExitButton;
	[SerializeField] private GameObject SceneSlot;

	[SerializeField] public TacticsCombatField CombatField;
	[SerializeField] public CombatUnitTooltip UnitTooltip;
	[SerializeField] public ActionCommitButton ActionCommitButton;

	public GameObject LinkSkillSummonEffectTemplate;
	public GameObject LinkSkillExitEffect;

	public bool IsTeamUpLocked { get; private set; }

	public ServiceCombatData CombatData { get; private set; }

	protected int currentRound;

	protected int nextAvailabeLinkID;

	private CombatTrackingData TrackingData;

	public WaitForSeconds PostSkillDelay = new WaitForSeconds(DEFAULT_POST_SKILL_DELAY);

	private List<TacticsCombatVisualEffect> CombatEffectQueue = new List<TacticsCombatVisualEffect>();

	protected Coroutine PhaseEnumerator;

	#region Unity Methods

	private void OnEnable() {
		Messenger<ServiceCombatData>.AddListener("COMBAT_DATA_LOADED", InitializeCombat);
		Messenger<int>.AddListener("COMBAT_CARD_PLAY_CARD_STARTED", ShowCardTooltip);

		UnitTooltip.Clear();
	}

	private void OnDisable() {
		Messenger<ServiceCombatData>.RemoveListener("COMBAT_DATA_LOADED", InitializeCombat);
		Messenger<int>.RemoveListener("COMBAT_CARD_PLAY_CARD_STARTED", ShowCardTooltip);
	}

	private void Start() {
		Managers.Audio.PlayMusic(AudioKeys.MUSIC_BATTLE);

		PreSetup();
	}

	#endregion

	#region Public Methods

	public bool IsWinner() {
		return TrackingData.IsWinner;
	}

	public void SetOutcomeStatus(CombatTrackingData.CombatStatus status) {
		TrackingData.SetStatus(status);
	}

	public void AddPlayEvent(int combatUID, int slotID) {
		TrackingData.AddPlayEvent(GetTurn(), combatUID, slotID);
	}

	public void PlayCard(TacticsCombatPlayer player, ServiceCombatCardData card, int column, int row) {
		TacticsCombatEntity entity = CombatField.CreateCombatEntity(card, column, row, false);

		if (player == ActivePlayer) {
			UnitTooltip.Populate(entity);
		}
	}

	public TacticsCombatPlayer GetPlayer(bool activePlayer) {
		return (activePlayer ? ActivePlayer : EnemyPlayer);
	}

	/// <summary>
	/// Stops the phase loop and hides the exit button before reporting the battle through the
	/// mission manager; navigation happens in the callback it is given.
	/// </summary>
	private void HasOutcome() {
		if (PhaseEnumerator != null) {
			StopCoroutine(PhaseEnumerator);
		}

		ExitButton.SetActive(false);

		Managers.Missions.CompletedBattle(CombatData, TrackingData, (jsonResponse) => {

			// Handle returning to arena at the end of match if we came from there
			if (Managers.Display.ScreenParams.ContainsKey("battle_id") && Managers.Display.ScreenParams["battle_id"] == "arena") {
				Managers.Display.ScreenParams["select_battle_id"] = "arena";
			}

			// A response carrying reward_data shows the rewards popup, whose close action returns
			// to the world map; otherwise the results popup shows win or loss.
			if (jsonResponse.HasField("reward_data")) {
				ServiceRewardSetData rewards = null;
				jsonResponse.FieldValue("reward_data", out rewards);

				var rewardsPopup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();
				if (rewardsPopup) {
					// Open rewards popup
					rewardsPopup.Populate(rewards, () => {
						Managers.Display.NavigateTo(TScreen.WorldMap, null);
					}, true);
				}
			} else {
				var resultsPopup = ResourcePopup.StaticLoadAndOpenPopup<CombatResultsPopup>();
				if (resultsPopup && TrackingData != null) {
					resultsPopup.Populate(TrackingData.IsWinner);
				} else {
					Managers.Display.NavigateTo(TScreen.WorldMap);
				}
			}
		});
	}

	// Turn

	public void PreSetup() {
		// Called from Start: battle_id comes from the screen parameters, or null when absent, and
		// fresh tracking data is tagged with it before the battle definition sets IsTeamUpLocked.
		string battle_id = (Managers.Display.ScreenParams.ContainsKey("battle_id") == true) ?
			Managers.Display.ScreenParams["battle_id"] : null;

		TrackingData = new CombatTrackingData();
		TrackingData.BattleID = battle_id;

		ServiceMissionDefinition battle = Managers.Missions.GetBattle(battle_id);
		IsTeamUpLocked = battle.IsTeamUpLocked;
	}

	public void InitializeCombat(ServiceCombatData combatData) {
		this.CombatData = combatData;

		CombatField.Setup(combatData);

		ActivePlayer.Setup(true, combatData.IsPlayerAI, combatData.PlayerCombatUIDs, combatData.PlayerDeck.Commander, combatData.PlayerHealth);
		EnemyPlayer.Setup(false, combatData.IsEnemyAI, combatData.EnemyCombatUIDs, combatData.EnemyDeck.Commander, combatData.EnemyHealth);

		PhaseEnumerator = StartCoroutine(Phasing());
	}

	protected IEnumerator Phasing() {
		while (CombatData == null) {
			yield return null;
		}

		currentRound = 1;

		// The enemy takes the first turn; since the turn player swaps every pass, the enemy plays
		// odd rounds and the local player even ones (round 1 enemy, round 2 player, round 3
		// enemy).
		CurrentTurnPlayer = EnemyPlayer;

		yield return new WaitForSeconds(STARTUP_TIME);

		// Started without yielding, so the effect player runs alongside the turn loop for the rest
		// of the match.
		StartCoroutine(PlayQueuedCombatEffects());

		while (!IsMatchComplete) {

			while (IsMatchPaused) {
				yield return null;
			}

			DoTurnStart();

			yield return StartCoroutine(DoTurnUpkeep());

			yield return StartCoroutine(DoTurnAction());

			yield return StartCoroutine(DoTurnDraw());

			yield return StartCoroutine(DoTurnPlay());

			// DoTurnEnd is skipped when a phase decided the match, but the round counter and turn
			// player still advance before the loop exits.
			if (!IsMatchComplete) {
				DoTurnEnd();
			}

			currentRound++;
			CurrentTurnPlayer = (CurrentTurnPlayer == ActivePlayer) ? EnemyPlayer : ActivePlayer;
		}

		if (IsMatchComplete) {
			// After a 1.5 second pause, HasOutcome ends the match from inside this coroutine,
			// stopping it through PhaseEnumerator.
			yield return new WaitForSeconds(1.5f);
			HasOutcome();
		}
	}

	protected void DoTurnStart() {
		CurrentTurnPlayer.HandlePhaseStart();
	}

	protected IEnumerator DoTurnUpkeep() {

		while (IsMatchPaused) {
			yield return null;
		}

		if (IsMatchComplete) {
			yield break;
		}
	}

	protected IEnumerator DoTurnDraw() {

		while (IsMatchPaused) {
			yield return null;
		}

		if (IsMatchComplete) {
			yield break;
		}

		CombatField.ClearSlotStatuses();

		YieldInstruction playerDraw = StartCoroutine(CurrentTurnPlayer.DrawCards());
		yield return playerDraw;

		yield return StartCoroutine(WaitForQueuedCombatEffects());
	}

	protected IEnumerator DoTurnPlay() {

		while (IsMatchPaused) {
			yield return null;
		}

		if (IsMatchComplete) {
			yield break;
		}

		YieldInstruction playerPlay = StartCoroutine(CurrentTurnPlayer.PlayCard());
		yield return playerPlay;

		yield return StartCoroutine(WaitForQueuedCombatEffects());
	}

	protected IEnumerator DoTurnAction() {
		
		while (IsMatchPaused) {
			yield return null;
		}

		if (IsMatchComplete) {
			yield break;
		}

		CurrentTurnPlayer.BeginActionPhase();

		// The player's action coroutine is started but not awaited yet; the loop below polls
		// HasActionsAvailable each frame and breaks out early if the match is decided.
		YieldInstruction playerActions = StartCoroutine(CurrentTurnPlayer.DoActionPhase());

		while (CurrentTurnPlayer.HasActionsAvailable()) {

			if (IsMatchComplete) {
				break;
			}

			yield return null;
		}

		// EndActionPhase is called even when the loop broke on a decided match, and only
		// afterwards is the action coroutine awaited and the effect queue drained.
		CurrentTurnPlayer.EndActionPhase();

		yield return playerActions;

		yield return StartCoroutine(WaitForQueuedCombatEffects());
	}

	protected void DoTurnEnd() {
		CurrentTurnPlayer.HandlePhaseEnd();
	}

	public void AddCombatEffectToQueue(TacticsCombatVisualEffect combatEffect) {
		CombatEffectQueue.Add(combatEffect);
	}

	public bool HasCombatEffectsInQueue() {
		return CombatEffectQueue.Count > 0;
	}

	public IEnumerator PlayQueuedCombatEffects() {
		while (true) {
			ActivePlayer.SetCombatFieldActionsPaused(true);

			if (CombatEffectQueue.Count > 0) {
				// The effect stays at index 0 until it finishes playing, so
				// HasCombatEffectsInQueue and WaitForQueuedCombatEffects keep reporting it as
				// pending during playback.
				yield return StartCoroutine(CombatEffectQueue[0].PlayEffect());
				CombatEffectQueue.RemoveAt(0);

				while (IsMatchPaused) {
					yield return null;
				}
			}

			ActivePlayer.SetCombatFieldActionsPaused(false);

			if (IsMatchComplete) {
				CombatEffectQueue.Clear();
				yield break;
			}

			// The queue is checked at most every 0.75 seconds, so a newly queued effect can wait
			// up to that long, and consecutive effects are spaced by it.
			yield return new WaitForSeconds(DEFAULT_POST_SKILL_DELAY);
		}
	}

	public IEnumerator WaitForQueuedCombatEffects() {
		while (CombatEffectQueue.Count > 0) {
			// Polls each frame until the effect player has removed every queued effect, then waits
			// one more frame.
			yield return 0;
		}

		yield return null;
	}

	public ServiceCombatCardData GetCardFromCombatUID(int combatUID) {
		if (CombatData != null && CombatData.CardMap != null) {
			return CombatData.CardMap[combatUID];
		}

		return null;
	}

	public TacticsCombatEntity GetEntityFromCombatUID(int combatUID) {
		if (CombatField != null && CombatField.CombatEntityMap != null && CombatField.CombatEntityMap.ContainsKey(combatUID)) {
			return CombatField.CombatEntityMap[combatUID];
		}

		return null;
	}

	public void Exit() {
		var confirmPopup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
		if (confirmPopup) {
			confirmPopup.PopulateConfirmation("Surrender this battle?", delegate {
				// A battle already decided stays as it ended.
				if (!IsMatchComplete) {
					// Surrender skips the 1.5 second pause of the phase loop and goes straight to
					// HasOutcome.
					TrackingData.IsSurrender = true;
					HasOutcome();
				}
			});
		}
	}

	public void ShowStatus(CombatFieldSlot slot) {
		if (!slot.IsCardAlive) {
			return;
		}

		var cardDetailPopup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
		if (cardDetailPopup) {
			cardDetailPopup.Populate(slot.CardData);
		}
	}

	public Vector3 GetFieldCenter() {
		return Vector3.zero;
	}

	public void MoveToLayer(GameObject obj, int layerID) {
		obj.layer = layerID;

		Transform[] allChildren = obj.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in allChildren) {
			child.gameObject.layer = layerID;
		}
	}

	public CardVisual CreateTeamUpCharacter(Transform spawnRef, ServiceCombatCardData cardData) {
		return null;
	}

	public void SetSpeedMultiplier(float val) {
		// Rebuilds the cached wait from the constant, so multipliers don't compound: 2 gives 1.5
		// seconds, 0.5 gives 0.375.
		PostSkillDelay = new WaitForSeconds(DEFAULT_POST_SKILL_DELAY * val);
	}

	public void CardDidSkill(bool isPlayerCard, CombatAction action) {
	}

	public void CardDied(TacticsCombatEntity entity) {
		CombatField.RemoveCombatEntity(entity);

		CombatVisualUtils.Instance.ShakeScreen(0.1f, 0.5f);

		// Set victory condition if needed
		if (ActivePlayer.Commander == entity) {
			SetOutcomeStatus(CombatTrackingData.CombatStatus.LostHealth);
		} else if (EnemyPlayer.Commander == entity) {
			SetOutcomeStatus(CombatTrackingData.CombatStatus.Won);
		}
	}

	public void SummonHeroFromPortal(Transform target, bool isPlayer) {
	}

	public void ShowCardTooltip(int cardUID) {
		UnitTooltip.Populate(GetCardFromCombatUID(cardUID));
	}

	#endregion
}
