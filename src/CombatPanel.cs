/*
 * Represents one side of a battle: the commander's health, that side's deck and hand, and six
 * field slots. Awake creates one card-UID list per CombatCardStatus plus the status tracker. Setup
 * must come after it: it fills the deck, builds the slots, and moves cards the play map starts at
 * turn 0 or earlier straight onto the field. DrawCards, SelectCardToPlay and PlayCard move UIDs
 * from InDeck to Drawn to Played, with the AI picking the card and slot; KillCard moves them on to
 * Dead. Commander health is recomputed from the tracker's Health statuses after each ApplyStatus,
 * and several effects run on iTween callbacks that name this object's public methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class CombatPanel : MonoBehaviour, IFieldEntity
{
	/// <summary>
	/// Delay in seconds passed to PlayCardSFX when the intro commander model appears.
	/// </summary>
	private const float PLAYER_COMMANDER_SFX_DELAY	= 0.35f;
	private const float OTHER_COMMANDER_SFX_DELAY	= 1.75f;
	
	/// <summary>
	/// Value 2 is skipped, but Awake loops over Enum.GetValues, so every declared value gets its
	/// own list.
	/// </summary>
	public enum CombatCardStatus
	{
		InDeck,
		Drawn,
		Played = 3,
		Dead = 4
	}
    
	[SerializeField] private CombatHand _hand;
	[SerializeField] private BattleController _controller;
	[SerializeField] private CardVisual		CardPrefab;
	[SerializeField] private Transform      CommanderSlot;
	[SerializeField] private BattleCommander Commander;
	
	[SerializeField] private List<Transform> Slots;
	[SerializeField] private CombatFieldSlot SlotTemplate;

	[SerializeField] private TextMeshProUGUI    HealthLabel;
	[SerializeField] private Image              HealthBar;

    [SerializeField] private Transform      IntroCommanderSlot;

	[SerializeField]
	public DataList ActivatedSkills;
	
	[SerializeField] private GameObject commanderDeathEffect;

	[SerializeField] private GameObject summonProjectileTemplate;
	
	public int Health { get; private set; }

	public int StartingHealth { get; private set; }
	
	public CombatHand Hand { get { return _hand; } }
	public BattleController Controller { get { return _controller; } }
	public Transform StatusTextSpawnPoint { get { return CommanderSlot; } }

	/// <summary>
	/// True when GetSlots finds no slot without a live card, that is, when all slots hold a living
	/// unit.
	/// </summary>
	public bool IsFieldFull { get { return AssetUtils.IsNullOrEmpty(GetSlots(s => !s.IsCardAlive)); } }

	protected SkillInstanceTracker statusTracker;
	SkillInstanceTracker IFieldEntity.Tracker { get { return statusTracker; } }

	private GameObject summonProjectile;
	
	protected bool _isPlayer;

	private int _commanderID;
	
	/// <summary>
	/// A card UID sits in one list at a time. The methods move it with Remove followed by Add.
	/// </summary>
	protected Dictionary<CombatCardStatus, List<int> > cards = new Dictionary<CombatCardStatus, List<int> >();

	protected List<CombatFieldSlot> CardSlots = new List<CombatFieldSlot>();
	
	public bool OwnsSlot(CombatFieldSlot slot) {
		return CardSlots.Contains(slot);
	}

	public AbstractCombatAI AI { get; protected set; }

	private void Awake()
	{
		// Creates every status key up front, so GetCardsWithStatus and the moves in Setup,
		// DrawCards and PlayCard never hit a missing key.
		foreach (CombatCardStatus status in Enum.GetValues(typeof(CombatCardStatus)))
		{
			cards[status] = new List<int>();
		}

		if (statusTracker == null)
		{
			statusTracker = gameObject.GetOrAddComponent<SkillInstanceTracker>();
			// Calls into _controller, so the inspector reference must be set before Awake runs.
			statusTracker.SetTurnFunc(_controller.GetTurn);
		}
	}

	private void Start()
	{
		Debug.LogWarning("Slot count: " + CardSlots.Count);

		// The reticle stays hidden until SetTargetable asks for a target.
		if (TargetReticle != null)
		{
			TargetReticle.SetActive(false);
		}
	}

	public ReadOnlyCollection<int> GetCardsWithStatus(CombatCardStatus status) {
		// Returns a read-only view of the live list, so later moves between statuses show up in
		// it.
		return cards[status].AsReadOnly();
	}
	
	public void Setup(bool isPlayer, bool isAI, ReadOnlyCollection<int> cardUIDs, int health, ServiceCombatCardData commanderData)
	{
		_isPlayer		= isPlayer;
		// The side whose isPlayer matches the host flag gets -1 and the other gets -2. For
		// example, when the player is host, the player panel gets -1.
		CombatUID		= Controller.CombatData.IsPlayerHost == isPlayer ? -1 : -2;
		StartingHealth	= health;
		Health 			= StartingHealth;

		// Copies the UIDs, so the removals below do not touch the caller's collection.
		cards[CombatCardStatus.InDeck] = new List<int>(cardUIDs);

		ToggleAI(isAI);

		if (Commander != null)
		{
			Commander.Populate(isPlayer, commanderData);
		}
		
		
		int slotPosIdx = 0;
		
		// Two lines of three slots give overall indexes 0 to 5, so Slots needs at least six
		// transforms. Setup receives both the position within the line (0 to 2) and the overall
		// index.
		for (int line = 0; line < 2; ++line)
		{
			for (int slot = 0; slot < 3; ++slot)
			{
				var card = AssetUtils.CreateChild(Slots[slotPosIdx], SlotTemplate, true, Vector2.zero);

				// Zeroing sizeDelta makes the slot's size come only from its anchors within the
				// parent transform.
				if (card.transform as RectTransform != null)
				{
					(card.transform as RectTransform).sizeDelta = Vector2.zero;
				}
				
				CardSlots.Add(card);
				card.name = String.Format("Combat Slot [{0}]", slotPosIdx);
				card.Setup(Controller, slot, slotPosIdx, isPlayer);
				card.gameObject.SetActive(true);

				slotPosIdx++;
			}
		}

		
		// Walks backwards because cards that start on the field are removed from this same list
		// during the loop.
		for (int i = cards[CombatCardStatus.InDeck].Count - 1; i >= 0; i--) {

			// The play map's Slot is used directly as an index into CardSlots, so it must be 0 to
			// 5.
			ServiceCombatPlayMapData playMapEntry = Controller.CombatData.PlayMap.Find(pm => pm.UID == cards[CombatCardStatus.InDeck][i]);
			
			// If there is a play map entry for this card and it starts isntantly
			if (playMapEntry != null && playMapEntry.Turn <= 0) {
				
				//Remove the card from the deck
				cards[CombatCardStatus.InDeck].Remove(playMapEntry.UID); 
				
				//Add it to played
				cards[CombatCardStatus.Played].Add(playMapEntry.UID);
				
				//Setup the card slot
				CardSlots[playMapEntry.Slot].SetInitailUnit( Controller.CombatData.CardMap[ playMapEntry.UID ] );
				
				//Add play event
				Controller.AddPlayEvent( playMapEntry.UID, playMapEntry.Slot );
			}
		}
		
		// Runs once at the end of Setup, so the label and bar start at full starting health.
		RefreshHealth();
	}

	private void InitializeVsCommander()
	{
		if (IntroCommanderSlot)
		{
			// Loads the hero model for _commanderID into the intro slot, with no completion
			// callback.
			Managers.Card.LoadHeroModel(IntroCommanderSlot.gameObject, _commanderID, null);
			
			Managers.Card.PlayCardSFX(CardData.UnitID, CardSFXType.Play, PLAYER_COMMANDER_SFX_DELAY);

			
			// Resets the model's transform, puts it and its children on layer 13, and jumps to the
			// "VS" state with a zero-length transition.
			var animator 			= IntroCommanderSlot.GetComponentInChildren<Animator>();
			animator.transform.Identity();
			animator.gameObject.SetLayer(13, true);
			
			animator.CrossFade("VS", 0);
		}
	}
	
	private void RefreshHealth()
	{
		if (HealthLabel) {

			// The count turns red at a quarter of the starting health or less.
			HealthLabel.text = (((float)Health / StartingHealth > 0.25f) ? Health.ToString() : "<color=#ff0000>" + Health.ToString() + "</color>") + " / " + StartingHealth.ToString();
		}
		if (HealthBar)
        {
			// The label turns red at 25% or less. For example, with a starting health of 40, a
			// health of 10 gives exactly 0.25, which is not above 0.25, so it shows red.
			RefreshHealthBars((float)Health / (float)StartingHealth);
        }
	}

	public void RefreshHealthBars(float percent)
	{
		// Unlike CombatHealthBar, this always starts a 0.5 s tween, even when the fill already
		// matches.
		float currentPercent = HealthBar.fillAmount;

		iTween.ValueTo(gameObject, iTween.Hash("from", currentPercent,
			"to", percent,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear,
			"onupdate", "UpdateBars",
			"onupdatetarget", gameObject
		));
	}

	public void UpdateBars(float p)
	{
		// iTween calls this by name each frame of the tween started in RefreshHealthBars.
		HealthBar.fillAmount = p;
	}
	
	public int CombatUID { get; private set; }
	public ServiceCombatCardData	CardData { get; private set; }
	
	public void ApplyStatus(CombatActionEffect actionEffect, out List<CombatAction> responses) {
		// No responses are produced here; callers always get null.
		responses = null;
		
		statusTracker.AddStatus(actionEffect);

		if (actionEffect.StatusDefinition.Attribute == CombatAttribute.Health)
		{
		}
		
		StartCoroutine(HitFlash(CommanderSlot));
		Animator ani = CommanderSlot.gameObject.GetComponentInChildren<Animator>();
		if (ani)
		{
			ani.CrossFade("Hit", 0);
		}


		// Health is not reduced by the effect's amount. It is re-derived through GetHealth from
		// every Health status now in the tracker, including the one just added.
		Health = GetHealth();
		if (Health <= 0) {
			Health = 0;

			if (ani)
			{
				ani.gameObject.SetActive(false);				
			}
			
			AssetUtils.CreateChild(CommanderSlot, commanderDeathEffect.transform);
			
			// A dead player commander means the enemy won, and a dead enemy commander means the
			// player won.
			Controller.SetOutcomeStatus(_isPlayer
				? CombatTrackingData.CombatStatus.EnemyWon
				: CombatTrackingData.CombatStatus.PlayerWon);
		}

		// Below 30% and still alive (re)starts the one looping red pulse.
		if (((float) Health / StartingHealth) < 0.3f && Health > 0)
		{
			// For example, with a starting health of 40, a health of 11 gives 0.275, so the red
			// pulse starts; a health of 0 skips it.
			LowHealthRedLight();
		}

		RefreshHealth();
	}

	public void ApplyDormantStatuses() {
		
		//Apply statuses for commanders
		statusTracker.ApplyDormantStatuses();
		
		//Apply statuses for all cards
		for (int i = 0; i < CardSlots.Count; ++i) {
			CardSlots[i].ApplyDormantStatuses();
		}
	}
	
	public Vector3 GetJumpPointTarget()
	{
		Vector3 offsetMult = _isPlayer ? Vector3.left : Vector3.right;
		
		// Vector3.Scale with left or right keeps only the offset's x, negated on the player side,
		// and zeroes y and z. For example, an offset of (2,1,0) gives (-2,0,0) for the player and
		// (2,0,0) for the enemy.
		return CommanderSlot.position + Vector3.Scale(CombatFieldSlot.JumpToTargetOffset, offsetMult);
	}

	[SerializeField]
	private GameObject	TargetReticle;
	private Action<IFieldEntity> callback;

	/// <summary>
	/// The callback fires at most once, through OnTappedAsTarget.
	/// </summary>
	public void SetTargetable(Action<IFieldEntity> callback)
	{
		this.callback = callback;

		if (TargetReticle != null)
		{
			TargetReticle.SetActive(true);
		}
	}

	public void RemoveTargetable()
	{
		callback = null;

		if (TargetReticle != null)
		{
			TargetReticle.SetActive(false);
		}
	}

	public void OnTappedAsTarget()
	{
		if (callback != null)
		{
			callback(this);
			// Clearing the callback stops a second tap from firing it again. The reticle stays as
			// it is; RemoveTargetable is what hides it.
			callback = null;
		}
	}

	/// <summary>
	/// Starts at StartingHealth, adds each Health status's X and caps at StartingHealth after each
	/// addition, then floors the result at 0. With a start of 40, applying -10 then +20 gives 30
	/// then 40; applying +20 then -10 gives 40 (capped) then 30.
	/// </summary>
	public int GetHealth() {
		
		int health 		= StartingHealth;
		int maxHealth 	= StartingHealth;

		statusTracker.ForEach(status => {
			if (status.X != 0 && status.StatusDefinition.Attribute == CombatAttribute.Health) {
				health = Mathf.Min(health + status.X, maxHealth);
			}
		});

		return Mathf.Max(health, 0);
	}
	
	public void ToggleAI(bool isOn) {

		AbstractCombatAI newBrain;
		if (isOn) {
			// CombatAI is used for an AI-controlled side and UserAI otherwise; either one replaces
			// the previous brain.
			newBrain = new CombatAI(this);
		}
		else {
			newBrain = new UserAI(this);
		}

		AI = newBrain;
	}
	
	public IEnumerator DrawCards() {

		// Draws in one frame until the hand reaches HandSize or the deck is empty. For example,
		// with HandSize 5, three cards drawn and one left in the deck, it draws one card.
		while (cards[CombatCardStatus.Drawn].Count < Managers.Combat.HandSize && cards[CombatCardStatus.InDeck].Count > 0) {

			// Always takes the front of the deck, in the order Setup received the UIDs.
			int cardUID = cards[CombatCardStatus.InDeck][0];
			cards[CombatCardStatus.InDeck].Remove(cardUID);
			cards[CombatCardStatus.Drawn].Add(cardUID);

			Debug.Log("DrawCard: " + cardUID, this);

			if (Hand)
			{
				Hand.AddCardToHand(Controller.CombatData.CardMap[cardUID]);
			}
		}

		yield return null;
	}

	public IEnumerator SelectCardToPlay() {
		// Waits for the AI's selection, which sets NextCombatUIDToPlay and NextSlotToPlayTo for
		// PlayCard.
		yield return StartCoroutine(AI.SelectCardToPlay());
	}

	public IEnumerator PlayCard() {

		//No cards were found to play or no slots to play on - leave here
		if (AI.NextSlotToPlayTo == null) {
			// Leaves here without moving any UID between lists.
			yield break;
		}
		
		int uid = AI.NextCombatUIDToPlay;
		int lane = AI.NextSlotToPlayTo.LaneID;
		// SlotID is used below as the index into CardSlots.
		int slot = AI.NextSlotToPlayTo.SlotID;

		//Move the card from the draw to the field

		cards[CombatCardStatus.Drawn].Remove(uid);
		// The UID moves to Played even when CardMap has no entry and nothing is animated.
		cards[CombatCardStatus.Played].Add(uid);

		Managers.Audio.PlaySound(AudioKeys.COMBAT_CARD_PLAYED);
		
		if (Controller.CombatData.CardMap.ContainsKey(uid))
		{
			var card = Controller.CombatData.CardMap[uid];

			Managers.Card.PlayCardSFX(card.UnitID, CardSFXType.Play, 0.25f);
			
			// Waits for the slot's play coroutine. The callback tells the AI a card was played and
			// removes that card from the visible hand.
			yield return StartCoroutine(CardSlots[slot].PlayCard(card, true, () => {
				AI.CardPlayed();
					
				if (Hand)
				{
					Hand.RemoveCardForPlay(uid);
				}
			}));
		}
		

		//Check for affinities from the last card played
		UpdateAffinities();
	}
	
	/// <summary>
	/// Recomputes affinities on all six slots, empty ones included.
	/// </summary>
	public void UpdateAffinities() {
		foreach (var slot in CardSlots) {
			slot.UpdateAffinities();
		}
	}

	public void KillCard(int combatUID) {
		// Moves the UID from Played to Dead, then refreshes every slot's affinities.
		cards[CombatCardStatus.Played].Remove(combatUID);
		cards[CombatCardStatus.Dead].Add(combatUID);
		
		UpdateAffinities();
	}
	
	public CombatFieldSlot GetSlot(Predicate<CombatFieldSlot> predicate = null)
	{
		List<CombatFieldSlot> slotsList 	= GetSlots(predicate);
		// Picks a random match, or returns null when none match.
		return (slotsList.Count == 0) ? null : slotsList[UnityEngine.Random.Range(0, slotsList.Count)];
	}

	/// <summary>
	/// Returns a new list on both paths, so callers can change it without touching CardSlots.
	/// </summary>
	public List<CombatFieldSlot> GetSlots(Predicate<CombatFieldSlot> predicate = null)
	{
		List<CombatFieldSlot> slotsList = null;

		if (predicate == null)
		{
			slotsList = new List<CombatFieldSlot>(CardSlots);
		} 
		else
		{
			slotsList = CardSlots.FindAll(predicate);
		}
		
		return slotsList;
	}

	public IEnumerator HitFlash(Transform t) {

		Color col = new Color(1, 0.9f, 0.8f, 1);

		// Flashes one child at a time for 0.2 s each, so a transform with three children takes 0.6
		// s.
		foreach (Transform child in t) {
			foreach (var ren in child.GetComponentsInChildren<Renderer>())
			{
				ren.material.SetColor("_HitFlash", col);
			}
			
			yield return new WaitForSeconds(0.2f);
			
			foreach (var ren in child.GetComponentsInChildren<Renderer>())
			{
				ren.material.SetColor("_HitFlash", Color.clear);
			}
		}
	}

	public CardVisual CreateTeamUpCharacter(Transform spawnRef, ServiceCombatCardData cardData) {
		var card = AssetUtils.CreateChild(spawnRef, CardPrefab);
		
		//Flip the character model if it's not the player's
		card.FlipArt(!_isPlayer);

		card.gameObject.name = "Linker " + cardData.CombatUID;
		
		return card;
	}

	public void ShowGrid(bool isShown)
	{
		foreach (CombatFieldSlot slot in CardSlots) {
			slot.ShowGrid(isShown);
		}
	}
	
	public void LowHealthRedLight(){
		// Stopping the tween by name first means repeated low-health hits keep a single looping
		// pulse instead of stacking them.
		iTween.StopByName(gameObject, "LowHealthRedLight");
		// Ping-pongs f between 0 and 1 every 0.6 s and calls OnRedFlashUpdate by name.
		iTween.ValueTo(this.gameObject, iTween.Hash("name", "LowHealthRedLight", "from", 0, "to", 1, 
			"time", 0.6f, "easetype", iTween.EaseType.linear, 
			"onupdate", "OnRedFlashUpdate", 
			"onupdatetarget", this.gameObject,
			"looptype", iTween.LoopType.pingPong
		));
	}

	public void OnRedFlashUpdate(float f) {
		Color col = new Color(1, 0, 0, 0.7f);
		if (CommanderSlot)
		{
			foreach (Transform child in CommanderSlot.transform) {
				foreach (var ren in child.GetComponentsInChildren<Renderer>())
				{
					// At f = 0 the flash is clear, and at f = 1 it is red at 0.7 alpha.
					ren.material.SetColor("_HitFlash", Color.Lerp(Color.clear, col, f));
				}
			}			
		}
		else
		{
			// Without a commander slot, this stops every iTween running on this GameObject.
			iTween.Stop(this.gameObject);
		}
	}
	
	
	public void OnSummonHeroFromPortal(Transform target) {
		// Spawns the projectile under the commander slot, one unit above it.
		summonProjectile = Instantiate(summonProjectileTemplate);
		summonProjectile.transform.SetParent(CommanderSlot);
		summonProjectile.transform.Identity();
		summonProjectile.transform.position += Vector3.up * 1;
		
		// Flies for 0.4 s to half a unit above the target, then OnSummonTargetReached runs.
		iTween.MoveTo(summonProjectile, iTween.Hash(
			"position", target.position + Vector3.up * 0.5f,
			"time", 0.4f,
			"oncompletetarget", gameObject,
			"oncomplete", "OnSummonTargetReached",
			"easetype", iTween.EaseType.linear));
	}

	public void OnSummonTargetReached()
	{
		// Drops one unit in 0.1 s before OnSummonComplete removes it.
		iTween.MoveTo(summonProjectile, iTween.Hash(
			"position", summonProjectile.transform.position + Vector3.down * 1,
			"time", 0.1f,
			"oncompletetarget", gameObject,
			"oncomplete", "OnSummonComplete",
			"easetype", iTween.EaseType.linear));
	}

	public void OnSummonComplete()
	{
		Destroy(summonProjectile);
		// Clears the shared field so a later summon starts from nothing.
		summonProjectile = null;
	}
}
