/*
 * Runs one side of a realtime battle: mana that refills over time, and card UIDs moved between
 * deck, hand and played lists. Awake creates the lists and Setup must run before the rest. Setup
 * loads the deck, moves cards already placed on the map to Played and fills the hand. Mana is
 * spent at a flat cost per card, by the human side through the play-card message and by an AI side
 * inside UpdateMana, and these mana-paid plays pass the UID to the battle controller. Killed cards
 * return to the end of the deck, and the hand refills after each play or kill.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class RealtimePlayerController : MonoBehaviour {
    public const float STARTING_MANA = 10.0f;
    /// <summary>
    /// At this rate an empty pool needs 20 seconds to refill to 10.
    /// </summary>
    public const float MANA_PER_SECOND = 0.5f;
    public const int PLAY_UNIT_MANA = 5;
    public const int MAX_MANA = 10;

    private const float PLAYER_COMMANDER_SFX_DELAY = 0.35f;
    private const float OTHER_COMMANDER_SFX_DELAY = 1.75f;

    [SerializeField]
    private CombatHand _hand;

    [SerializeField]
    private RealtimeBattleController _controller;

    [SerializeField]
    private ManaBar manaBar;

    [SerializeField]
    private CardVisual CardPrefab;

    [SerializeField]
    private Transform IntroCommanderSlot;

    [SerializeField]
    private RiftStone riftstone;

    public enum CombatCardStatus {
        InDeck,
        Drawn,
        Played = 3,
        Dead,
    }

    /// <summary>
    /// Each UID sits in one list at a time; moves between statuses remove it from one list and add
    /// it to the other.
    /// </summary>
    protected Dictionary<CombatCardStatus, List<int>> cards = new Dictionary<CombatCardStatus, List<int>>();
    protected bool _isPlayer;
    protected bool _isAI;

    public CombatHand Hand {
        get { return _hand;  }
    }

    public RiftStone Riftstone
    {
        get { return riftstone; }
    }

    public RealtimeBattleController Controller {
        get { return _controller; }
    }

    public AbstractCombatAI AI { get; protected set; }

    private float mana;
    private int _commanderID;

    public Transform StatusTextSpawnPoint {
        get {
            return transform;
        }
    }

	void Awake(){
		// A list for every status means indexing cards never throws for a missing key.
		foreach(CombatCardStatus status in System.Enum.GetValues( typeof( CombatCardStatus ) ) ) {
			cards[status] = new List<int>();
		}
	}

    void OnEnable() {
        // Paired with the removal in OnDisable, so a disabled controller receives no play
        // requests.
        Messenger<int>.AddListener("COMBAT_CARD_PLAY_CARD_ENDED", OnPlayCard);
	}
	
    void OnDisable() {
        Messenger<int>.RemoveListener("COMBAT_CARD_PLAY_CARD_ENDED", OnPlayCard);
	}

    /// <summary>
    /// Adds MANA_PER_SECOND per second of timeDelta, e.g. 4 seconds adds 2 mana, and clamps the
    /// result to STARTING_MANA. An AI side then plays the first card of its hand as soon as it has
    /// the mana a human player would need.
    /// </summary>
    public void UpdateMana(float timeDelta) {
        mana += MANA_PER_SECOND * timeDelta;
        if(mana > STARTING_MANA) {
            mana = STARTING_MANA;
        }
        // Mana must be strictly above the cost, so after spending 5 of 10 the AI waits until mana
        // passes 5 again.
        if (_isAI && mana > PLAY_UNIT_MANA && cards[CombatCardStatus.Drawn].Count > 0 && !Controller.IsMatchComplete) {
            mana -= PLAY_UNIT_MANA;
            Controller.PlayCard(cards[CombatCardStatus.Drawn][0]);
        }
        if (manaBar != null) {
            manaBar.SetMana(mana);
        }
    }

    /// <summary>
    /// Counts a card that entered the field without being played from the hand (the enemy's
    /// starting units) as played, so it is not played again while it lives.
    /// </summary>
    public void SetOnField(int uid) {
        cards[CombatCardStatus.InDeck].Remove(uid);
        if (cards[CombatCardStatus.Drawn].Contains(uid)) {
            PlayCard(uid);
        } else if (!cards[CombatCardStatus.Played].Contains(uid)) {
            cards[CombatCardStatus.Played].Add(uid);
        }
    }

    public ReadOnlyCollection<int> GetCardsWithStatus(CombatCardStatus status) {
        return cards[status].AsReadOnly();
    }

    public void Setup(bool isPlayer, bool isAI, ReadOnlyCollection<int> cardUIDs, int health, ServiceCombatCardData commanderData) {
        this._isPlayer = isPlayer;
        this._isAI = isAI;

        this.mana = STARTING_MANA;
        if (manaBar != null) {
            manaBar.Setup(MAX_MANA);
        }

        // Copies the UIDs, so later moves do not change the caller's collection.
        cards[CombatCardStatus.InDeck] = new List<int>(cardUIDs);

        this.riftstone.Initialize(isPlayer, health, this);

        //remove commanders and cards that have already been summoned
        for(int i = cards[CombatCardStatus.InDeck].Count-1; i >= 0; --i)
        {
            var pm = Controller.CombatData.PlayMap.Find(p => { return p.UID == cards[CombatCardStatus.InDeck][i]; });
            // Map entries with a turn of zero or less count as already played and never reach the
            // hand.
            if (pm != null && pm.Turn <= 0)
            {
                cards[CombatCardStatus.InDeck].Remove(pm.UID);
                cards[CombatCardStatus.Played].Add(pm.UID);

            }
        }

        DrawCards();

        RefreshHealth();
    }

    void InitializeVsCommander() {
        if (IntroCommanderSlot) {
            Managers.Card.LoadHeroModel(IntroCommanderSlot.gameObject, _commanderID);
            var animator = IntroCommanderSlot.GetComponentInChildren<Animator>();
            animator.transform.Identity();
            animator.gameObject.SetLayer(13, true);
            animator.CrossFade("VS", 0);
        }
    }

    void RefreshHealth() {
    }

    public void RefreshHealthBars(float percent) {
    }

    public void OnPlayCard(int cardUID) {
        if (!_isPlayer) {
            return;
        }

        // With too little mana nothing happens and the card stays in the hand.
        if(mana > PLAY_UNIT_MANA) {
            mana -= PLAY_UNIT_MANA;
            Controller.PlayCard(cardUID);
        }
    }


    public void UpdateBars(float p) {
    }

    public int GetHealth() {
        return riftstone.Health;
    }

    public void DrawCards()
    {
		// Draws from the front of the deck until the hand reaches the manager's hand size or the
		// deck runs out.
		while(cards[CombatCardStatus.Drawn].Count < Managers.Combat.HandSize && cards[CombatCardStatus.InDeck].Count > 0)
		{
			int combatUID = cards[CombatCardStatus.InDeck][ 0 ];
			cards[CombatCardStatus.InDeck].Remove( combatUID );
			cards[CombatCardStatus.Drawn].Add( combatUID );

			Debug.Log("DrawCard: " + combatUID, this );

			if(Hand)
			{
				// Hand visuals are optional; without a hand only the UID lists change.
				Hand.AddCardToHand(Controller.CombatData.CardMap[combatUID]);
			}
		}
    }

    /// <summary>
    /// Used when a card leaves the hand for the field; the refill keeps the hand full while the
    /// deck lasts.
    /// </summary>
    public void PlayCard(int uid) {
        cards[CombatCardStatus.Drawn].Remove(uid);
        cards[CombatCardStatus.Played].Add(uid);
        if(Hand)
        {
            Hand.RemoveCardForPlay(uid);
        }
        DrawCards();
    }

    public IEnumerator SelectCardToPlay() {
        yield return StartCoroutine(AI.SelectCardToPlay());
    }

    public IEnumerator PlayCard() {
        // Returns without changes when the AI chose no slot.
        if(AI.NextSlotToPlayTo == null) {
            yield break;
        }

        var cardUID = AI.NextCombatUIDToPlay;
        var laneID = AI.NextSlotToPlayTo.LaneID;
        var slotID = AI.NextSlotToPlayTo.SlotID;

        // Unlike PlayCard(int), this path spends no mana, leaves the hand visuals and the next
        // hand draw to other code, and does not pass the UID to the controller.
        cards[CombatCardStatus.Drawn].Remove(cardUID);
        cards[CombatCardStatus.Played].Add(cardUID);

        Managers.Audio.PlaySound(AudioKeys.COMBAT_CARD_PLAYED);

        //play card sound
        if (Controller.CombatData.CardMap.ContainsKey(cardUID)) {
            var data = Controller.CombatData.CardMap[cardUID];
            Managers.Card.PlayCardSFX(data.UnitID, CardSFXType.Play, 0.25f);
        }
    }

    /// <summary>
    /// A killed card goes back to the end of the deck, not to Dead, and the hand is refilled, so it can be drawn again.
    /// </summary>
    public void KillCard(int combatUID) {
        cards[CombatCardStatus.Played].Remove(combatUID);
        cards[CombatCardStatus.InDeck].Add(combatUID);
        DrawCards();
    }

    public IEnumerator HitFlash(Transform t) {
        var col = new Color(1.0f, 0.9f, 0.8f, 1.0f);
        // Children flash one after another, so the flash lasts 0.2 seconds per child.
        foreach(Transform child in t) {
            var renderers = child.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers) {
                // Reading Renderer.material gives each renderer its own material instance, so only
                // this unit changes colour.
                renderer.material.SetColor("_HitFlash", col);
            }

            yield return new WaitForSeconds(0.2f);

            renderers = child.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers) {
                renderer.material.SetColor("_HitFlash", Color.clear);
            }
        }
    }

    public CardVisual CreateTeamUpCharacter(Transform spawnRef, ServiceCombatCardData cardData)
    {
        var visual = spawnRef.CreateChild(CardPrefab);
        // Art is mirrored for the side that is not the player.
        visual.FlipArt(!_isPlayer);
        visual.name = "Linker " + cardData.CombatUID;
        return visual;
    }
}
