/*
 * Runs a card battle scene in Unity: it builds the mission scene, waits for the versus intro, then
 * drives a round-loop coroutine until the tracked outcome is set, and finally reports the result
 * to the missions manager. Each round runs start, upkeep, draw, play, action and end phases. The
 * two CombatPanel objects handle drawing and playing for their own side, while a speed-ordered
 * list of field slots decides who acts in the triggered phases. Every combat action passes through
 * DoCombatActions and DoCombatAction, which load a SkillEffect, animate the actor, then start
 * per-target coroutines that play visuals and apply the effect. Any follow-on actions those
 * produce are fed back into DoCombatActions. InitializeCombat must supply the combat data before
 * the loop gets past its first wait.
 */
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.MilaNex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene controller for one battle; the messenger events registered in OnEnable connect entity
/// taps, tooltip requests and the end of the versus popup to it.
/// </summary>
public class BattleController : MonoBehaviour, IEscapeButtonHandler {
	/// <summary>
	/// Base delay in seconds after a skill; SetSpeedMultiplier scales this value, so with 0 every
	/// multiplier yields a zero-second wait.
	/// </summary>
	private const float DEFAULT_POST_SKILL_DELAY = 0;

	[UnityEngine.SerializeField] private GameObject ExitButton;
	[UnityEngine.SerializeField] private GameObject SceneSlot;
	[UnityEngine.SerializeField] private TMPro.TextMeshProUGUI DebugLabel;
	[UnityEngine.SerializeField] private TMPro.TextMeshProUGUI MissionNameLabel;
	[UnityEngine.SerializeField] private TMPro.TextMeshProUGUI MissionDescLabel;
	[UnityEngine.SerializeField] private TMPro.TextMeshProUGUI TimerLabel;
	[UnityEngine.SerializeField] private GameObject combatTextTemplate;
	[UnityEngine.SerializeField] private GameObject effectTextTemplate;
	[UnityEngine.SerializeField] private Camera combatCamera;
	[UnityEngine.SerializeField] private Camera ARCamera;
	[UnityEngine.SerializeField] private GameObject ARControllers;
	[UnityEngine.SerializeField] private Canvas canvas;
	[UnityEngine.SerializeField] private AnimationCurve CameraPositionY;
	[UnityEngine.SerializeField] private AnimationCurve CameraPositionZ;
	[UnityEngine.SerializeField] private CombatTurnOrderHUD TurnOrderHUD;
	[UnityEngine.SerializeField] private ToggleButton ARButton;
	[UnityEngine.SerializeField] public CombatUnitTooltip UnitTooltip;
	[UnityEngine.SerializeField] private Image LoadingFadeCloth;
	public CombatPanel PlayerPanel;
	public CombatPanel EnemyPanel;
	public GameObject LinkSkillSummonEffectTemplate;
	public GameObject LinkSkillExitEffect;

	protected int currentRound = 0;
	public int GetTurn() { return currentRound; }

	protected int nextAvailabeLinkID = 0;
	/// <summary>
	/// Pre-increments the counter, so the first ID handed out is 1 and IDs are unique for the life
	/// of this controller.
	/// </summary>
	public int GetAvailableLinkID() { return ++nextAvailabeLinkID; }
    /// <summary>
    /// Always false, so every "while (IsMatchPaused)" loop in the phases falls straight through.
    /// </summary>
    public bool IsMatchPaused { get { return false; } }
	/// <summary>
	/// The match counts as finished once tracking data exists and reports an outcome; the phase
	/// loop and every action loop check this to stop early.
	/// </summary>
	public bool IsMatchComplete { get { return TrackingData != null && TrackingData.HasOutcome; } }
	public bool IsTeamUpLocked { get; private set; }
	public ServiceCombatData CombatData { get; private set; }
	/// <summary>
	/// Handle to the running Phasing coroutine, kept so HasOutcome can stop it.
	/// </summary>
	protected Coroutine PhaseEnumerator;
	public WaitForSeconds PostSkillDelay = new WaitForSeconds(DEFAULT_POST_SKILL_DELAY);
	/// <summary>
	/// Field slots in acting order for speed-based battles; entries are deactivated during a round
	/// and purged only in DoTurnEnd.
	/// </summary>
	private List<CombatTurnOrderElement.SpeedData>	speedOrder			= new List<CombatTurnOrderElement.SpeedData>();
	private CombatTrackingData TrackingData;
	private Vector3 CameraStartPosition;


	#region Unity Callbacks

	/// <summary>
	/// Plays battle music, fits the camera to the screen, and loads the mission details and scene
	/// before the combat data arrives.
	/// </summary>
	private void Start() {
		Managers.Audio.PlayMusic(AudioKeys.MUSIC_BATTLE);
		RefreshCamera();
		PreSetup();
		UnitTooltip.Clear();
	}

	private void OnEnable() {
        // Listeners added here are removed in OnDisable, so a disabled controller gets no taps,
        // tooltip requests or intro-finished calls.
        Messenger<int>.AddListener("COMBAT_ENTITY_TAPPED",	OnCombatEntityTapped	);
		Messenger<int, CombatFieldSlot>.AddListener("SHOW_CARD_TOOLTIP", ShowCardTooltip);
        Messenger.AddListener("VS_POPUP_FINISHED", IntroFinished);
    }

	private void OnDisable() {
        Messenger<int>.RemoveListener("COMBAT_ENTITY_TAPPED",	OnCombatEntityTapped	);
		Messenger<int, CombatFieldSlot>.RemoveListener("SHOW_CARD_TOOLTIP", ShowCardTooltip);
		// Also pauses the combat performance section's reporting while the scene is disabled.
		Managers.Performance.PauseReporting(Managers.Combat.PerformanceSection);
        Messenger.RemoveListener("VS_POPUP_FINISHED", IntroFinished);
    }

	#endregion

	[ContextMenu("Refresh Camera")]
	private void RefreshCamera() {
		// Camera height and depth come from the aspect ratio; a 1920x1080 screen gives about 1.78,
		// which is looked up on both curves.
		float percent = (float)Screen.width / (float)Screen.height;
		combatCamera.transform.position = new Vector3(
			combatCamera.transform.position.x,
			CameraPositionY.Evaluate(percent),
			CameraPositionZ.Evaluate(percent)
			);
	}

    #region Outcomes

    /// <returns>
    /// <c>true</c> if the user is considered a winner, either because they beat the enemy, they simply show up, or it's AI vs. AI.
    /// </returns>
    public bool IsWinner() {
        return TrackingData.IsWinner;
    }

    /// <summary>
    /// Forcibly sets the outcome
    /// </summary>
    /// <param name="status">The outcome status to set (winner, loser, emote, etc)</param>
    public void SetOutcomeStatus(CombatTrackingData.CombatStatus status) {
        TrackingData.SetStatus(status);
    }

    /// <summary>
    /// Add a play event (playing a card)
    /// </summary>
    public void AddPlayEvent(int combatUID, int slotID) {
        // Stamps the play event with the current round number from GetTurn.
        TrackingData.AddPlayEvent(GetTurn(), combatUID, slotID);
    }

	/// <summary>
	/// Ends the battle: it stops the phase coroutine, hides the exit button, and sends the combined
	/// tracking data to the missions manager, which calls back with the server response.
	/// </summary>
	private void HasOutcome()
	{
        // Combine all the tracked battle data and send it to the server
        if(PhaseEnumerator != null)
            StopCoroutine(PhaseEnumerator);

        ExitButton.SetActive(false);
        Managers.Missions.CompletedBattle(CombatData, TrackingData, OnCompleteBattleResponse);

        void OnCompleteBattleResponse(JSONObject jsonResponse)
        {
            // Arena battles send the player back to the arena selection; every other battle
            // selects the missions manager's suggested battle.
            if(Managers.Display.ScreenParams.ContainsKey("battle_id") &&
                Managers.Display.ScreenParams["battle_id"] == "arena")
            {
                Managers.Display.ScreenParams["select_battle_id"] = "arena";
			}
			else {
				Managers.Display.ScreenParams["select_battle_id"] = Managers.Missions.SuggestedBattleID;
			}

            // A response carrying rewards opens the rewards popup, which leads to the world map
            // when closed; otherwise the win/loss results popup is shown.
            if (jsonResponse.HasField("reward_data"))
            {
                ServiceRewardSetData rewardData = null;
                jsonResponse.FieldValue<ServiceRewardSetData>("reward_data", out rewardData);
                RewardsPopup rewardPopup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();
                if (rewardPopup)
				{
                    rewardPopup.Populate(rewardData, () => {
						Managers.Display.NavigateTo(TScreen.WorldMap);
					});
                }
			}
			else {
                CombatResultsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<CombatResultsPopup>();
                if (popup && this.TrackingData != null)
                {
                    popup.Populate(this.TrackingData.IsWinner);
                }			
				else {
					// If the results popup could not be opened or there is no tracking data, the
					// player is sent straight to the world map.
					Managers.Display.NavigateTo(TScreen.WorldMap);
				}
			}
        }
    }
    #endregion


    	#region Indeterminate Methods

    public void PreSetup() {
		// A missing "battle_id" screen parameter leaves the battle ID null.
		string battleID = (Managers.Display.ScreenParams.ContainsKey("battle_id")) ? Managers.Display.ScreenParams["battle_id"] : null;

		// Start tracking battle data
		TrackingData = new CombatTrackingData();
		TrackingData.BattleID = battleID;

		// Populate battle details
		ServiceMissionDefinition mission = Managers.Missions.GetBattle(battleID);

		if (MissionNameLabel) { MissionNameLabel.text = mission.Name; }
		if (MissionDescLabel) { MissionDescLabel.text = mission.Desc; }

		if (SceneSlot) {
			// The mission's location asset is loaded asynchronously and instantiated under
			// SceneSlot only when the load calls back.
			AssetUtils.Load<Transform>(mission.Location, (Transform trans) => {
				AssetUtils.CreateChild<Transform>(SceneSlot.transform, trans);
			});
		}

		IsTeamUpLocked = mission.IsTeamUpLocked;
	}

	/// <summary>
	/// Stores the combat data, opens the versus popup, and sets up both panels with their AI flag,
	/// unit IDs, health and commander. The phase loop is waiting on this data.
	/// </summary>
	public void InitializeCombat(ServiceCombatData combatData) {
		CombatData = combatData;

		VSPopup vs = ResourcePopup.StaticLoadAndOpenPopup<VSPopup>();
		vs.Populate(CombatData);

		PlayerPanel.Setup(true, combatData.IsPlayerAI, combatData.PlayerCombatUIDs, combatData.PlayerHealth, combatData.PlayerDeck.Commander);
		EnemyPanel.Setup(false, combatData.IsEnemyAI, combatData.EnemyCombatUIDs, combatData.EnemyHealth, combatData.EnemyDeck.Commander);
		// The turn-order HUD is shown only in speed-based battles, the only style in which
		// speedOrder drives the action.
		TurnOrderHUD.gameObject.SetActive(combatData.AttackStyle == ServiceCombatData.CombatAttackStyle.SpeedBased);

		// Baseline for ZoomCamera, which always measures from this position rather than from the
		// camera's current one.
		CameraStartPosition = combatCamera.transform.position;
	}

	/// <summary>
	/// Called by the "VS_POPUP_FINISHED" message: it removes the loading cover and starts the round
	/// loop.
	/// </summary>
	public void IntroFinished() {
		LoadingFadeCloth.enabled = false;
		PhaseEnumerator = StartCoroutine(Phasing());
	}

	/// <summary>
	/// Routes a tap on a combat UID. A panel receives it as a target pick, a targetable slot
	/// handles its own tap, and any other slot shows its tooltip. Unknown UIDs are ignored.
	/// </summary>
	public void OnCombatEntityTapped(int uid) {
		IFieldEntity card = GetCardFromCombatUID(uid);
		if (card == null) { return; }

		// While a manual attack target is being chosen, a tap on a candidate picks it.
		CombatPanel panel = card as CombatPanel;
		if (panel != null) {
			panel.OnTappedAsTarget();
			return;
		}
		CombatFieldSlot slot = (CombatFieldSlot)card;
		if (slot.IsTargetable) {
			slot.OnTapped();
			return;
		}
		ShowCardTooltip(slot);
	}


	#endregion
	#region Phasing

	/// <summary>
	/// Round loop: it waits a frame at a time until InitializeCombat sets CombatData, resets the
	/// round counter, then runs the phases in a fixed order until an outcome exists.
	/// </summary>
	protected IEnumerator Phasing() {
		while (CombatData == null) {
			yield return null;
		}

		currentRound = 0;

        while (!IsMatchComplete)
		{
            // Wait until the match is unpaused to start a phase
            while (IsMatchPaused)
			{
                yield return null;
			}

			if(IsMatchComplete)
				yield break;

			DoTurnStart();
			// Each phase coroutine is awaited in turn, so upkeep finishes before draw, draw before
			// play, and play before action.
			yield return StartCoroutine(DoTurnUpkeep());
			yield return StartCoroutine(DoTurnDraw());
			yield return StartCoroutine(DoTurnPlay());
			yield return StartCoroutine(DoTurnAction());
			DoTurnEnd();

			// The round limit is checked after the round ends. With maxRounds 10, the tenth round
			// plays fully and then the battle is marked LostTime.
			if (currentRound >= Managers.Combat.maxRounds) {
                SetOutcomeStatus(CombatTrackingData.CombatStatus.LostTime);
			}
		}

        // The loop only exits once the match is complete, so the outcome is reported once from
        // here.
        if (IsMatchComplete) {
            HasOutcome();
        }
	}

	protected void DoTurnStart() {
		// Rounds are counted from 1, because Phasing resets the counter to 0 and this increments
		// it before any phase runs.
		currentRound++;
		if (TimerLabel) {
			TimerLabel.text = currentRound.ToString();
		}
	}

	protected IEnumerator DoTurnUpkeep() {
        while (IsMatchPaused)
        {
            yield return null;
        }

        if(IsMatchComplete)
        {
            yield break;
        }

        // Upkeep skills fire first, in speed order; status refresh follows.
        yield return StartCoroutine(DoTrigger(CardSkillTrigger.TurnUpkeep));

        switch (CombatData.AttackStyle) {
			case ServiceCombatData.CombatAttackStyle.SimpleInteraction:
				break;
			case ServiceCombatData.CombatAttackStyle.SpeedBased:
				// Refreshes statuses in speed order, skipping null or deactivated entries and
				// slots whose card is dead.
				for(int i = 0; i < speedOrder.Count; ++i) {
					if (speedOrder[i] == null || !speedOrder[i].IsActive || !speedOrder[i].Slot.IsCardAlive) { continue; }
					speedOrder[i].Slot.RefreshStatuses();
				}
				break;
		}
	}

	protected IEnumerator DoTurnDraw() {
        while (IsMatchPaused)
        {
            yield return null;
        }

        if(IsMatchComplete)
            yield break;

        // Both draw coroutines are started before either is awaited, so the two sides draw at the
        // same time.
        YieldInstruction playerDraw = StartCoroutine(PlayerPanel.DrawCards());
		YieldInstruction enemyDraw = StartCoroutine(EnemyPanel.DrawCards());

		yield return playerDraw;
		yield return enemyDraw;
	}

	protected IEnumerator DoTurnPlay() {
        while (IsMatchPaused)
        {
            yield return null;
        }

        if (IsMatchComplete)
			yield break;

		// Card selection runs on both sides at once, but playing is sequential: the player's card
		// resolves before the enemy's.
		YieldInstruction playerPlay = StartCoroutine(PlayerPanel.SelectCardToPlay());
		YieldInstruction enemyPlay = StartCoroutine(EnemyPanel.SelectCardToPlay());
		yield return playerPlay;
		yield return enemyPlay;

		playerPlay = StartCoroutine(PlayerPanel.PlayCard());
		yield return playerPlay;
		enemyPlay = StartCoroutine(EnemyPanel.PlayCard());
		yield return enemyPlay;

		// Dormant statuses are applied only after both cards have been played.
		ApplyDormantStatuses();
	}

	protected IEnumerator DoTurnAction() {
        while (IsMatchPaused)
        {
            yield return null;
        }

        if(IsMatchComplete)
			yield break;

        // Pre-action, action and post-action triggers run in that order, and completion is checked
        // before each so a decided battle stops at once.
        yield return StartCoroutine(DoTrigger(CardSkillTrigger.TurnPreAction));
        while (IsMatchPaused)
        {
            yield return null;
        }

        if (IsMatchComplete)
			yield break;

        yield return StartCoroutine(DoTrigger(CardSkillTrigger.TurnAction));
        while (IsMatchPaused)
        {
            yield return null;
        }

        if (IsMatchComplete)
			yield break;

        yield return StartCoroutine(DoTrigger(CardSkillTrigger.TurnPostAction));
	}

	/// <summary>
	/// Applies both sides' pending dormant statuses, player panel first.
	/// </summary>
	protected void ApplyDormantStatuses() {
		PlayerPanel.ApplyDormantStatuses();
		EnemyPanel.ApplyDormantStatuses();
	}

	protected void DoTurnEnd() {
		// The turn-end broadcast goes out before the purge, so listeners still see this round's
		// entries.
		Messenger.Broadcast("COMBAT_TURN_END");

		// Deactivated, null and dead entries are dropped only here, between rounds, so index loops
		// over speedOrder inside a round never see the list shrink.
		speedOrder.RemoveAll(speedData => (speedData == null || !speedData.IsActive || speedData.Slot == null || !speedData.Slot.IsCardAlive));
		RefreshTurnQueue();
	}

    /// <summary>
    /// Resolves a UID by checking the two panels first, then the player's slots, then the enemy's;
    /// returns null if nothing matches.
    /// </summary>
    public IFieldEntity GetCardFromCombatUID(int combatUID)
    {
        IFieldEntity card = null;
        if (combatUID == PlayerPanel.CombatUID)
        {
            card = PlayerPanel;
        }
        else if (combatUID == EnemyPanel.CombatUID)
        {
            card = EnemyPanel;
        }
        else
        {
            card = PlayerPanel.GetSlot(slot => slot.CombatUID == combatUID);
            if (card == null)
            {
                card = EnemyPanel.GetSlot(slot => slot.CombatUID == combatUID);
            }
        }
        return card;
    }

	#endregion

	#region In-Phase Calls

	/// <summary>
	/// Asks for confirmation before surrendering; nothing happens if the popup can't be loaded.
	/// </summary>
	public void Exit()
	{
		ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
		if (popup != null)
		{
			// Surrender skips the phase loop's own outcome check and reports the result
			// immediately; a battle already decided stays as it ended.
			popup.PopulateConfirmation("Surrender this battle?", () => { if (!IsMatchComplete) { TrackingData.IsSurrender = true; HasOutcome(); } } );
		}
	}

	#endregion

	#region Selection

	[UnityEngine.SerializeField] private Transform SelectionTemplate;
	/// <summary>
	/// One-shot callback for the current selection; it is cleared once a valid slot is picked.
	/// </summary>
	private System.Action<CombatFieldSlot> onSelection;
	private List<Transform> SelectionButtons = new List<Transform>();
    public static LocalPref_bool InfiniteTime = new LocalPref_bool("Battle_InfiniteTime", false);

	/// <summary>
	/// Puts a selection button from the template on each candidate slot and remembers the callback;
	/// buttons from an earlier call stay in the list until the next selection.
	/// </summary>
	public void SetupSelections(List<CombatFieldSlot> slots, System.Action<CombatFieldSlot> onSelection) {
		this.onSelection = onSelection;
		foreach (CombatFieldSlot slot in slots) {
			Transform instance = AssetUtils.CreateChild<Transform>(slot.transform, SelectionTemplate);
			instance.gameObject.SetActive(true);
			SelectionButtons.Add(instance);
		}
	}

	/// <summary>
	/// Invokes the callback once with the slot that owns the pressed button, then destroys every
	/// selection button, even when no slot or callback was found.
	/// </summary>
	public void OnSelectableSelected(Transform buttontransform) {
		CombatFieldSlot slot = buttontransform.GetComponentInParent<CombatFieldSlot>();
		if (this.onSelection != null && slot != null) {
			this.onSelection.Invoke(slot);
			this.onSelection = null;
		}

		foreach (Transform button in SelectionButtons) {
			Destroy(button.gameObject);
		}
		SelectionButtons.Clear();
	}

	#endregion

	/// <summary>
	/// Spawn position, in order of preference: the target's status text spawn point, the passed
	/// transform, then the player panel.
	/// </summary>
	public void SpawnStatusEffectText(float damage, IFieldEntity target, Sprite icon = null, Transform trans = null, string statusName = "") {
		if (target != null && target.StatusTextSpawnPoint != null) {
			trans = target.StatusTextSpawnPoint;
		}
		// Text is parented beside the selection template and built from the effect text template.
		FloatingCombatText floatingText = SpawnEffectText(SelectionTemplate.transform.parent, effectTextTemplate.transform, trans != null ? trans : PlayerPanel.transform);
		floatingText.Initialize(damage, icon, false, statusName);
    }

    private FloatingCombatText SpawnEffectText(Transform parent, Transform template, Transform target) {
		var i = AssetUtils.CreateChild<Transform>(parent, template);
		i.gameObject.SetActive(true);
		// Projects the world position into canvas space through the combat camera, then raises it
		// 350 units so the text starts above the unit.
		i.position = CanvasExtensions.WorldToCanvasPosition(canvas, target.position, combatCamera);
		i.position = new Vector3(i.transform.position.x, i.transform.position.y + 350, i.transform.position.z);

		return i.GetComponent<FloatingCombatText>();
	}

	public Vector3 GetFieldCenter() {
		return PlayerPanel.transform.position;
	}

	[UnityEngine.SerializeField] private UnityEngine.SpriteRenderer fadecloth; 

	public void StartLinkSkill() {
		// A black tint at 60% opacity dims the field during a link skill; EndLinkSkill sets alpha
		// back to 0.
		fadecloth.color = new Vector4(0, 0, 0, 0.6f);

	}

	public void EndLinkSkill() {
		fadecloth.color = new Vector4(0, 0, 0, 0.0f);
	}

	public void MoveToLayer(GameObject obj, int layerID) {
		obj.layer = layerID;
		// GetComponentsInChildren also returns obj's own transform and, with true, inactive
		// children, so the whole hierarchy is moved.
		foreach (var xform in obj.GetComponentsInChildren<Transform>(true)) {
			xform.gameObject.layer = layerID;
		}
	}



	/// <summary>
	/// Hands the team-up character to whichever side owns the card's UID; returns null if neither
	/// side owns it.
	/// </summary>
	public CardVisual CreateTeamUpCharacter(Transform spawnRef, ServiceCombatCardData cardData) {
		if (CombatData.IsPlayerCard(cardData.CombatUID)) {
			return PlayerPanel.CreateTeamUpCharacter(spawnRef, cardData);
		} else if (CombatData.IsEnemyCard(cardData.CombatUID)) {
			return EnemyPanel.CreateTeamUpCharacter(spawnRef, cardData);
		}
		return null;
	}

	public void SetSpeedMultiplier(float val) {
		PostSkillDelay = new UnityEngine.WaitForSeconds(DEFAULT_POST_SKILL_DELAY * val);
	}

    public void ZoomCamera(Vector3 target, float step) {
        // Because MoveTowards starts from CameraStartPosition, step is an absolute distance from
        // the start. Calling it twice with step 2 leaves the camera at the same point, not 4 units
        // along.
        combatCamera.transform.position = Vector3.MoveTowards(CameraStartPosition, target, step);
    }

    public void CardDidSkill(bool isPlayerCard, CombatAction action) {
		CombatPanel panel = isPlayerCard ? PlayerPanel : EnemyPanel;
		// Records the action on the acting side's panel.
		panel.ActivatedSkills.AppendElement(action);
    }


    #region CombatTurnQueue
    public void AddCombatSlotToTurnQueue(CombatFieldSlot slot)
    {
	    // Adds the slot with the current round and a random int, then re-sorts; the order comes
	    // from SpeedData's own comparison.
	    speedOrder.Add(new CombatTurnOrderElement.SpeedData(slot, GetTurn(), UnityEngine.Random.Range(int.MinValue, int.MaxValue)));
	    speedOrder.Sort();
	    RefreshTurnQueue();
    }

    public void RemoveCombatSlotFromTurnQueue(CombatFieldSlot slot)
    {
	    // Marks the entry inactive rather than removing it; loops skip it and DoTurnEnd purges it.
	    var x = speedOrder.FindIndex(data => data.Slot == slot);
		if(x >= 0) {
			speedOrder[x].Deactivate();
		}
	    RefreshTurnQueue();
    }

	public void RefreshTurnQueue() {
		if (TurnOrderHUD) {
			TurnOrderHUD.Populate(speedOrder);
		}
	}
    #endregion

	/// <summary>
	/// Takes the unit out of the turn order, kills the card on its own side's panel, then shakes
	/// the screen with amount 0.5 for 0.5 seconds.
	/// </summary>
	public void CardDied(CombatFieldSlot slot) {
		RemoveCombatSlotFromTurnQueue(slot);
		CombatPanel cardPanel = (slot.IsPlayerSlot) ? PlayerPanel : EnemyPanel;
		cardPanel.KillCard(slot.CardData.CombatUID);
		ShakeScreen(0.5f, 0.5f);
    }

	public void SummonHEroFromPortal(Transform target, bool isPlayer) {
		if (isPlayer) {
			PlayerPanel.OnSummonHeroFromPortal(target);
		} else {
			EnemyPanel.OnSummonHeroFromPortal(target);
		}
	}

	public void OnARButtonTap() {
		ARButton.Toggle();

		// With AR on, the AR camera and controllers are shown and the combat camera and mission
		// scene are hidden; toggling back swaps them again.
		ARCamera.gameObject.SetActive(ARButton.IsSelected);
		combatCamera.gameObject.SetActive(!ARButton.IsSelected);
		ARControllers.SetActive(ARButton.IsSelected);
		SceneSlot.SetActive(!ARButton.IsSelected);
	}

    public void ShakeScreen(float amount, float time) {
        // The rest position is captured only on the first shake and never cleared, so every shake
        // returns to that first position.
        if (!origPos.HasValue) {
            origPos = combatCamera.transform.position;
        }
        Hashtable hash = new Hashtable();
        hash.Add("amount", Vector3.one * amount);
        hash.Add("time", time);
        // iTween calls ShakeScreenComplete on this controller's game object when the shake ends.
        hash.Add("oncomplete", "ShakeScreenComplete");
		hash.Add("oncompletetarget", base.gameObject);
		iTween.ShakePosition(combatCamera.gameObject, hash);
    }

	public void ShakeScreenComplete() {
		iTween[] tweens = combatCamera.GetComponents<iTween>();
		// Restores the position only when exactly one iTween component remains on the camera (or
		// none are reported), so overlapping shakes don't snap the camera back early.
		if (tweens == null || tweens.Length == 1) {
			if (origPos.HasValue) {
				combatCamera.transform.position = origPos.Value;
			}
		}
	}

    private Vector3? origPos;

    #region Turn Enumeration

    /// <summary>
    /// Returns null when there is no combat data or no card map.
    /// </summary>
    public ServiceCombatCardData GetCardDataFromCombatUID(int combatUID)
	{
		if(CombatData != null && CombatData.CardMap != null) 
			return CombatData.CardMap[combatUID];
		return null;
	}

	public void ShowCardTooltip(CombatFieldSlot slot) {
		if(slot != null)
			UnitTooltip.Populate(slot);
	}
	/// <summary>
	/// Message-driven overload: it looks the card up by UID and casts it to ServiceCardData for the
	/// tooltip, passing the slot when one exists.
	/// </summary>
	public void ShowCardTooltip(int cardUID, CombatFieldSlot slot = null) {
		// If a combat field slot is available, pass it in so the proper unitzen can be calculated beside the board skills
		UnitTooltip.Populate((ServiceCardData)GetCardDataFromCombatUID(cardUID), slot);
	}

	/// <summary>
	/// Runs one trigger for every live, active unit in speed order. Simple-interaction battles only
	/// apply dormant statuses.
	/// </summary>
	private IEnumerator DoTrigger(CardSkillTrigger trigger) {
		switch (CombatData.AttackStyle) {
			case ServiceCombatData.CombatAttackStyle.SimpleInteraction:
				break;
			case ServiceCombatData.CombatAttackStyle.SpeedBased:
				for (int i = 0; i < speedOrder.Count; ++i) {
					if (speedOrder[i] == null || !speedOrder[i].IsActive || !speedOrder[i].Slot.IsCardAlive) { continue; }
					List<CombatAction> actions = CombatUtils.GetActionsFor(speedOrder[i].Slot, trigger); // Get all triggered skill actions for this turn
					// A null or empty result is swapped for a new list so the attack actions below
					// have something to append to.
					if (actions.IsNullOrEmpty()) { actions = new List<CombatAction>(); }

					if (trigger == CardSkillTrigger.TurnAction) {
						bool isPlayerCard = CombatData.IsPlayerCard(speedOrder[i].CombatUID);
						// A player's unit with manual targeting waits for its panel's target
						// selection and attacks only if targets were picked; every other unit gets
						// the generic attack.
						if (CombatData.IsAttackTargetingManual && isPlayerCard) {

							// Wait until the match is unpaused to do targeting
							while (IsMatchPaused)
							{
								yield return null;
							}

							if(IsMatchComplete)
								yield break;

							bool isEnemyCard = CombatData.IsPlayerCard(speedOrder[i].CombatUID);
							CombatPanel unitPanel = isPlayerCard ? PlayerPanel : isEnemyCard ? EnemyPanel : null;
							if (unitPanel != null) {
								yield return StartCoroutine(unitPanel.AI.SelectTargetsFor(speedOrder[i].Slot));
								if (!unitPanel.AI.SelectedTargets.IsNullOrEmpty()) {
									actions.AddRange(CombatUtils.CreateAttack(speedOrder[i].Slot, CombatStatus.CreateAttack(speedOrder[i].Slot), unitPanel.AI.SelectedTargets));
								}
							}
						} else {
							// Do the default CCG battle thing (if no skills do combat)
							actions.AddRange(CombatUtils.CreateGenericAttack(speedOrder[i].Slot));
						}
					}

					if (!actions.IsNullOrEmpty()) {
						yield return StartCoroutine(DoCombatActions(actions));
					}
					// After a unit's actions, its statuses for this trigger fire and their
					// resulting actions run before the next unit in speed order.
					if (speedOrder[i] != null && speedOrder[i].Slot != null) {
						speedOrder[i].Slot.TriggerStatuses(trigger);
						yield return StartCoroutine(DoCombatActions(CombatUtils.GetTriggeredStatuses(speedOrder[i].Slot, trigger)));
					}
				}
				break;
		}

		ApplyDormantStatuses();
		yield return null;
	}


	/// <summary>
	/// Pairs an entity with a trigger so the same slot can appear more than once with different
	/// triggers, which the dictionary in DoOnPlayTriggers cannot hold.
	/// </summary>
	private struct FieldEntityTriggerPair
	{
        public IFieldEntity Entity;
        public CardSkillTrigger Trigger;

		public FieldEntityTriggerPair(IFieldEntity entity, CardSkillTrigger trigger)
		{
			Entity = entity;
			Trigger = trigger;
		}
	}

	/// <summary>
	/// Collects the played card and the allies and enemies it affects, each mapped to one trigger,
	/// then runs each slot's skills for that trigger in turn-order sequence.
	/// </summary>
	public IEnumerator DoOnPlayTriggers(CombatFieldSlot actor) {
		// "on play skills" trigger will always go first, and it will always be of the acting Card
		Dictionary<IFieldEntity, CardSkillTrigger> triggerList = new Dictionary<IFieldEntity, CardSkillTrigger>();
		// Dictionary.Add throws on a repeated key, so the actor and the three target queries must
		// not name the same slot twice.
		triggerList.Add(actor, CardSkillTrigger.OnPlay);

		// Then get any CardSkills that should be triggered by the played card INORDER of priority
		var targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.other, CombatTargetRow.self));
		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				triggerList.Add(slot, CardSkillTrigger.OnAllyPlayRow);
			}
		}
		targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.self, CombatTargetRow.other));
		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				triggerList.Add(slot, CardSkillTrigger.OnAllyPlayLane);
			}
		}

		targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.self, CombatTargetRow.all));
		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				triggerList.Add(slot, CardSkillTrigger.OnEnemyPlayLane);
			}
		}
		// Then get the targets and effects (in order of speed)
		var entities = new List<IFieldEntity>(triggerList.Keys);
		// Entities are sorted by their index in speedOrder. One that is absent gets -1 and goes
		// first, so a just-played actor missing from the queue fires before units at indices 0, 1
		// and so on.
		entities.Sort(delegate(IFieldEntity x, IFieldEntity y) {
			if(x == y) return 0;
			var xi = speedOrder.FindIndex((speedData =>speedData.Slot == x));
			var yi = speedOrder.FindIndex((speedData => speedData.Slot == y));
			return xi.CompareTo(yi);
		});
		foreach(var target in entities) {
			if(target is CombatFieldSlot) {
				yield return StartCoroutine(DoCombatActions(CombatUtils.GetActionsFor(target as CombatFieldSlot, triggerList[target])));
			}
		}
		yield return null;
	}

	/// <summary>
	/// Gathers every other slot on the field for team-up triggers. Allies and enemies appear twice,
	/// once as OnAnyTeamUp and once under their side's trigger, and the actor itself is excluded.
	/// </summary>
	public IEnumerator DoOnTeamUpTriggers(CombatFieldSlot actor) {
		var targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.both, CombatTargetLane.all, CombatTargetRow.all));
		List<FieldEntityTriggerPair> pairs = new List<FieldEntityTriggerPair>();


		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				if(slot == actor) continue;
				pairs.Add(new FieldEntityTriggerPair(slot, CardSkillTrigger.OnAnyTeamUp));
			}
		}
		targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.ally, CombatTargetLane.all, CombatTargetRow.all));
		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				if(slot == actor) continue;
				pairs.Add(new FieldEntityTriggerPair(slot, CardSkillTrigger.OnAllyTeamUp));
			}
		}

		targets = CombatUtils.FindTargetsFor(actor, new CombatTargeting(CombatTargetTeam.enemy, CombatTargetLane.all, CombatTargetRow.all));
		if(!targets.IsNullOrEmpty()) {
			foreach(var slot in targets) {
				if(slot == actor) continue;
				pairs.Add(new FieldEntityTriggerPair(slot, CardSkillTrigger.OnEnemyTeamUp));
			}
		}
		// Then get the targets and effects (in order of speed)
		pairs.Sort(delegate(FieldEntityTriggerPair x, FieldEntityTriggerPair y) {
			var xi = speedOrder.FindIndex((speedData =>speedData.Slot == x.Entity));
			var yi = speedOrder.FindIndex((speedData => speedData.Slot == y.Entity));
			// Ties in turn order, such as one slot holding two triggers, are broken by the trigger
			// enum's order.
			var compare = xi.CompareTo(yi);
			if(compare == 0) {
				compare = x.Trigger.CompareTo(y.Trigger);
			}
			return compare;
		});
		foreach(var target in pairs) {
			if(target.Entity is CombatFieldSlot) {
				yield return StartCoroutine(DoCombatActions(CombatUtils.GetActionsFor(target.Entity as CombatFieldSlot, target.Trigger)));
			}
		}
		yield return null;
	}

	/// <summary>
	/// Runs the actions one after another, skipping nulls, and stops at the first check after the
	/// match has been decided.
	/// </summary>
	public IEnumerator DoCombatActions(List<CombatAction> actions) {
		if(actions.IsNullOrEmpty()) {
			yield break;
		}
		foreach (CombatAction action in actions) {
			if(action == null) {
				continue;
			}
            while (IsMatchPaused)
            {
                yield return null;
            }
            if (IsMatchComplete)
				break;
			yield return StartCoroutine(DoCombatAction(action));
		}
	}


	/// <summary>
	/// Plays one action in stages: it broadcasts the start, picks or loads the effect, moves and
	/// animates the actor, waits for the effect's delay plus duration, starts one coroutine per
	/// target, waits for all queued instructions, unhooks the animation event, and finishes deaths.
	/// </summary>
	public IEnumerator DoCombatAction(CombatAction action) {
		Dictionary<CombatActionEffect, List<YieldInstruction>> combatEffects = new Dictionary<CombatActionEffect, List<YieldInstruction>>();
		List<CombatActionEffect> actionTargetEffects = CombatUtils.GetCombatActionTargetEffects(action);
		// Key under which actor-side waits and effects are grouped, separate from the per-target
		// entries.
		CombatActionEffect EmptyActionEffect = new CombatActionEffect();
		SkillEffect effectData = null;
		CombatFieldSlot actor = (CombatFieldSlot)action.ActingEntity;

		Messenger<CombatAction>.Broadcast("COMBAT_ACTION_STARTED", action);
		// Load the effect data if it will be used
		switch (action.Kind) {
			case CombatActionType.Attack:
				// Always use the attack effect from the card's starting Skills
				yield return StartCoroutine(Managers.Card.LoadCardSkillRoutine(action.ActorData.UnitID, 0, (SkillEffect effect) => {
					effectData = effect;
				}));
				break;
			case CombatActionType.Death:
				effectData = DeathEffect;
				break;
			case CombatActionType.Play:
				effectData = actor.IsPlayerSlot ? PlayEffect : PlayEnemyEffect;
				break;
			case CombatActionType.Skill:
				if (actionTargetEffects.IsNullOrEmpty()) {
					// A skill with no target effects returns here, after the start broadcast but
					// before any visuals or the animation hook.
					yield break; // Get outta here and don't even trigger the VFX / SFX
				}
				yield return StartCoroutine(Managers.Card.LoadCardSkillRoutine(action.ActorData.UnitID, action.Skill.Index, (SkillEffect effect) => {
					effectData = effect;
				}));
				break;
			case CombatActionType.Trample:
				effectData = TrampleEffect;
				break;
			default:
				if(action.EffectAssetPath == null) {
					yield break; // Get outta here and don't even trigger the VFX / SFX
				}
				// Any other action type loads its effect from its own asset path under
				// "SkillVFX/"; without a path, nothing is shown.
				yield return StartCoroutine(AssetUtils.LoadAsync<SkillEffect>(action.EffectAssetPath, (SkillEffect data) => {
					effectData = data;
				}, "SkillVFX/"));
				break;
		}

		CharacterAnimatorEvent aniEvent = (actor != null && actor._visual != null) ?
			actor._visual.GetComponentInChildren<CharacterAnimatorEvent>() : null;
		// HACK: currently the only interesting / important animation triggering is character death
		// This prevents an awkard race condition from occuring - potentially handle this flow in the CombatFieldSlot and/or CardVisual as this makes use
		// of a lot of logic from deep in the hierarchy
		if (aniEvent) {
			// Hooked before any animation starts and unhooked near the end; the early returns
			// above all happen before this line, so none leaves the handler attached.
			aniEvent.onSomethingHappened += actor.AnimationHitTrigger;
		}

		// Run the effect
		if(effectData) {
			// Movement styles aim at the first target effect that has a target.
			CombatActionEffect actionTarget = actionTargetEffects.IsNullOrEmpty() ? null :
				actionTargetEffects.Find(te => te.Target != null);
			switch(effectData.style) {
				case SkillEffect.AttackStyle.FallToTargetRow:
					if(actionTarget != null) {
						var jumpto = actionTarget.Target.GetJumpPointTarget();
						// The fall keeps the actor's own height and depth and takes only the
						// target's x, so the actor drops along its row.
						jumpto.y = actor.transform.position.y;
						jumpto.z = actor.transform.position.z;
						CombatUtils.FallTo(actor._visual, jumpto, effectData.delay, effectData.duration);
						CombatUtils.AddElement(combatEffects, EmptyActionEffect, new WaitForSeconds(effectData.delay + effectData.duration));
					}
					break;
				case SkillEffect.AttackStyle.JumpToCenter:
					Vector3 center = GetFieldCenter();
					center.y = actor.transform.position.y;
					center.z = actor.transform.position.z;
					CombatUtils.JumpTo(actor._visual, center, effectData.delay, effectData.duration, effectData.hold);
					// The queued wait covers delay, duration and hold, plus 0.1 seconds of margin.
					CombatUtils.AddElement(combatEffects, EmptyActionEffect, new WaitForSeconds(effectData.delay + effectData.duration + effectData.hold + 0.1f));
					break;
				case SkillEffect.AttackStyle.JumpToTarget:
					if(actionTarget != null) {
						var jumpToward = actionTarget.Target.GetJumpPointTarget();
						CombatUtils.JumpTo(actor._visual, jumpToward, effectData.delay, effectData.duration, effectData.hold);
						CombatUtils.AddElement(combatEffects, EmptyActionEffect, new WaitForSeconds(effectData.delay + effectData.duration + effectData.hold + 0.1f));
					}
					break;
				case SkillEffect.AttackStyle.NONE:
					break;
			}

			// Trigger the Actor's Effect
			if(effectData.actorEffect != null) {
				EffectData effectDataVFX = new EffectData {
					actor = actor,
					target = null,
					cardCausingSkill = action.ActorData,
					effect = effectData.actorEffect
				};
				CombatUtils.AddElement(combatEffects, EmptyActionEffect, StartCoroutine(CombatUtils.PlayEffect(actor, effectData.actorEffect, effectDataVFX)));
			}

			if (!string.IsNullOrEmpty(effectData.AnimationName)) {
				actor._visual.SetAnimation(effectData.AnimationName);
			}

			// This causes a delay between showing the animation and actually doing damage
			yield return new WaitForSeconds(effectData.delay + effectData.duration);
		}

		// HACK: Team up Attack, wait for like 2 full seconds
		if (action.Skill != null && action.Skill.Trigger == CardSkillTrigger.TeamUp) {
			// Team-up skills wait a further 2 seconds before their targets are processed.
			yield return new WaitForSeconds(2.0f);
		}

		// run effects for targets
		if (!actionTargetEffects.IsNullOrEmpty()) {
			foreach (CombatActionEffect target in actionTargetEffects) {
				// Every target coroutine is started before any is awaited, so target visuals play
				// in parallel.
				CombatUtils.AddElement(combatEffects, target, StartCoroutine(ShowTargetVFX(aniEvent, target, effectData, actor)));
			}
		}

		// for achievement tracking purposes
		CardDidSkill(actor.IsPlayerSlot, action);

		// wait for combat effects to run
		foreach (KeyValuePair<CombatActionEffect, List<YieldInstruction>> kvp in combatEffects) {
			foreach (YieldInstruction instruction in kvp.Value) {
				yield return instruction;
			}
		}

		// Unhook the animation event
		if(aniEvent) {
			aniEvent.onSomethingHappened -= actor.AnimationHitTrigger;
		}

		// Finalize death
		switch (action.Kind) {
			case CombatActionType.Attack:
			case CombatActionType.Skill:
			case CombatActionType.Play:
				break;
			case CombatActionType.Trample:
			case CombatActionType.Death:
				// Trample and Death actions end with the actor's death; the other kinds leave the
				// actor alone.
				actor.Death();	// Need to do this asynchronously but basically fire and forget - since it runs past the end of the turn
				break;
		}
	}

    /// <summary>
    /// Plays each target visual whose status index matches this effect's, then applies the effect
    /// to the target.
    /// </summary>
    private IEnumerator ShowTargetVFX(CharacterAnimatorEvent aniEvent, CombatActionEffect targetEffect, SkillEffect effectData, CombatFieldSlot actor)
	{
        if (targetEffect.Target != null &&
            effectData != null &&
            !effectData.targetEffects.IsNullOrEmpty())
        {
            foreach (SkillEffect.EffectVisual targetVFX in effectData.targetEffects)
            {
                if (targetVFX.StatusIndex == targetEffect.StatusIndex)
                {
                    EffectData ed = new EffectData {
                        actor = actor,
                        target = targetEffect.Target as CombatFieldSlot,
                        cardCausingSkill = actor.CardData,
                        effect = targetVFX.effect,
                    };

                    if (targetVFX.effect.isProjectile)
                    {
                        // Projectile visuals wait for the actor's animation event or 2 seconds of
                        // level time, whichever comes first. The flag is a shared field, so one
                        // event releases every target coroutine waiting at that moment.
                        if (aniEvent) aniEvent.onSomethingHappened += AnimationTriggered;
                        animationTriggered = false;
                        float bounceTime = Time.timeSinceLevelLoad + 2f;
                        while (!animationTriggered && bounceTime > Time.timeSinceLevelLoad)
                        {
                            yield return null;
                        }
                        if (aniEvent) aniEvent.onSomethingHappened -= AnimationTriggered;
                    }

                    yield return StartCoroutine(CombatUtils.PlayEffect(targetEffect.Target, targetVFX.effect, ed));
                }

                // This extra wait of the projectile's duration plus delay sits outside the match
                // check, so it applies to every projectile visual in the list.
                if (targetVFX.effect.isProjectile)
                {
                    yield return new WaitForSeconds(targetVFX.effect.duration + targetVFX.effect.delay);
                }
            }
        }
        // Apply effect to the target

        yield return StartCoroutine(ApplyActionEffectTo(targetEffect, actor, effectData));
	}

	[SerializeField] private SkillEffect PlayEffect;
	[SerializeField] private SkillEffect PlayEnemyEffect;
	[SerializeField] private SkillEffect DeathEffect;
	[SerializeField] private SkillEffect TrampleEffect;

	/// <summary>
	/// Set by AnimationTriggered through the animator event and reset before each projectile wait.
	/// </summary>
	private bool animationTriggered;
	private void AnimationTriggered() {
		animationTriggered = true;
	}

	/// <summary>
	/// Highlights the target, waits for the hit timing, applies the effect, shows floating text,
	/// runs any follow-on actions, then removes the highlight.
	/// </summary>
	public IEnumerator ApplyActionEffectTo(CombatActionEffect actionEffect, CombatFieldSlot actor, SkillEffect effectData) {
		// Tint the target a little
		CombatFieldSlot target = actionEffect.Target as CombatFieldSlot;
		if(target != null) {
			target.SetActiveHighlight(true);
		}

		if (effectData != null) {
			// Trigger skill's Hit effect
			// HACK: spin until someone calls AnimationTriggered, 2.5s timeout
			if (effectData.HasTrigger) {
				// Uses real time, so the 2.5-second limit holds whatever the time scale.
				float timer = Time.realtimeSinceStartup + 2.5f;
				while (!actor.AnimationTriggered && timer > Time.realtimeSinceStartup) {
					yield return null;
				}
			}
			// Target visuals without DontWait are waited for one after another; two visuals of 0.3
			// + 0.5 seconds each add 1.6 seconds.
			foreach (var visual in effectData.targetEffects) {
				if (!visual.effect.DontWait) {
					yield return new WaitForSeconds(visual.effect.delay + visual.effect.duration);
				}
			}
		}

		List<CombatAction> triggeredActions = new List<CombatAction>();
		if(actionEffect != null) {
			// Applying an effect can produce follow-on actions, which are collected here and run
			// below.
			CombatUtils.ApplyActionEffect(actionEffect, ref triggeredActions);
		}

		#region ShowDamage
		if (actionEffect.StatusDefinition != null) {
			// The text appears only after the status icon loads; attack damage shows no status
			// name.
			AssetUtils.Load<Sprite>(actionEffect.StatusDefinition.Icon, (Sprite sprite) => {
				SpawnStatusEffectText(actionEffect.X, actionEffect.Target, sprite, null, (actionEffect.StatusDefinition.StatusID == "attack")
					? string.Empty : actionEffect.StatusDefinition.Name);
			});
		}

		#region Triggered Actions
		if (!triggeredActions.IsNullOrEmpty()) {
			// Follow-on actions run through DoCombatActions, so their own follow-ons nest the same
			// way before this target's highlight is removed.
			yield return StartCoroutine(DoCombatActions(triggeredActions));
		}
		#endregion
		#endregion Has dmg text

		if (target != null) {
			target.SetActiveHighlight(false);
		}
	}

	private int GetIndexInTurnOrder(int combatUID)
	{
        // Returns -1 when no entry carries the UID.
        return speedOrder.FindIndex((speedData =>speedData.CombatUID == combatUID));
	}
	#endregion
}
