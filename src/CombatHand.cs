/*
 * Keeps a pool of hand-card views under this transform and sits between them and the combat flow.
 * A cleared card, one whose CardData is null, is reused before a new one is made from the
 * template, and each new card is wired to this hand's drop, zone and drag callbacks.
 * SelectCardToPlay stores an acceptance callback and makes every card draggable. A drop, or a card
 * tap followed by a slot tap, then runs OnCardConfirmed, which asks that callback and, on
 * acceptance, clears the pending choice, hides the hand and turns dragging off again. The
 * Animator's integer "state" parameter receives HandAnimState values cast to int.
 */
using Midgard.Feathers;
using Midgard.Scripting;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombatHand : MonoBehaviour
{
    [SerializeField] Animator HandAnimator;
    [SerializeField] CombatHandCard HandCardTemplate;
    [SerializeField] GameObject TutorialSignal;
    [SerializeField] List<CombatHandCard> HandCards;
    /// <summary>
    /// Cast to int for the Animator's "state" parameter: Hidden is 0, Tucked is 1 and Shown is 2.
    /// </summary>
    enum HandAnimState
    {
        Hidden,
        Tucked,
        Shown
    }

    /// <summary>
    /// Set by SelectCardToPlay and cleared on acceptance or MatchEnded; while null, a non-realtime
    /// confirmation is always rejected.
    /// </summary>
    Func<CombatHandCard, IFieldSlot, bool> setSelectedUID;
    /// <summary>
    /// True only between SelectCardToPlay and an accepted confirmation; OnCardDragging ignores drag
    /// changes while it is false.
    /// </summary>
    bool hasChoiceToMake;
    /// <summary>
    /// Lets an exit from an older slot be ignored once another slot has been entered, so entering B
    /// before leaving A does not tuck the hand.
    /// </summary>
    IFieldSlot lastEnteredSlot;
    /// <summary>
    /// Set from the play-started broadcast, so a later slot tap can confirm the card without a
    /// drag.
    /// </summary>
    CombatHandCard selectedHandCard;

    void Awake()
    {
        // Replaces any serialized list, so only cards made by GetOrCreateHandCard are tracked.
        HandCards = new List<CombatHandCard>();
        setSelectedUID = null;
    }

    void OnEnable()
    {
        Messenger<int>.AddListener("COMBAT_CARD_PLAY_CARD_STARTED", CardSelected);
        Messenger<TacticsCombatFieldSlot>.AddListener("COMBAT_FIELD_SLOT_TAPPED", FieldSlotSelected);
    }

    void OnDisable()
    {
        Messenger<int>.RemoveListener("COMBAT_CARD_PLAY_CARD_STARTED", CardSelected);
        Messenger<TacticsCombatFieldSlot>.RemoveListener("COMBAT_FIELD_SLOT_TAPPED", FieldSlotSelected);
    }

    void OnDestroy()
    {
        // Cards may outlive this hand, so their delegates are cleared to stop them calling into a
        // destroyed component.
        foreach (var card in HandCards)
        {
            if (card != null)
            {
                card.OnDropNotifier = null;
                card.OnTriggerZoneNotifier = null;
                card.OnDragNotifier = null;
            }
        }
    }

    /// <summary>
    /// Gets the next available hand card or creates a new one if none are available.
    /// </summary>
    protected CombatHandCard GetOrCreateHandCard()
    {
        // ClearCard nulls CardData, which marks a card as free to reuse.
        var card = HandCards.Find(element => element.CardData == null);

        if (card == null)
        {
            card = AssetUtils.CreateChild(transform, HandCardTemplate);
            card.OnDropNotifier = OnCardConfirmed;
            card.OnTriggerZoneNotifier = OnCardTriggeredZone;
            card.OnDragNotifier = OnCardDragging;
            // New cards stay inert until SelectCardToPlay enables dragging.
            card.SetDraggable(false);
            HandCards.Add(card);
        }

        return card;
    }

    /// <summary>
    /// Adds a card to the hand that can be used in combat.
    /// </summary>
    public void AddCardToHand(ServiceCombatCardData cardData)
    {
        var cardController = GetOrCreateHandCard();
        cardController.gameObject.SetActive(true);
        cardController.LoadCard(cardData);
        // An earlier accepted drop leaves the card parented to a drop zone, so it is moved back
        // under the hand before being placed.
        cardController.transform.SetParent(transform, false);
        cardController.transform.Identity();
    }

    public void RemoveCardForPlay(int combatUID)
    {
        var card = HandCards.Find(element => element.CardData != null && element.CardData.CombatUID == combatUID);
        card.gameObject.SetActive(false);
        card.ClearCard();
    }

    public void SelectCardToPlay(Func<CombatHandCard, IFieldSlot, bool> SetSelectedUID)
    {
        hasChoiceToMake = true;

        foreach (var card in HandCards)
        {
            card.SetDraggable(true);
        }

        this.setSelectedUID = SetSelectedUID;
        TutorialSignal.SetActive(true);
        HandAnimator.SetInteger("state", (int)HandAnimState.Shown);
        Managers.Audio.PlaySound(AudioKeys.COMBAT_HAND_SLIDE);
    }

    /// <summary>
    /// Callback for card being dropped
    /// </summary>
    protected bool OnCardConfirmed(CombatHandCard card, IFieldSlot slot)
    {
        // Realtime mode skips the acceptance callback: it only announces the end of play and
        // leaves the hand state and the selection as they are.
        if (card != null && Managers.Combat.GetCombatMode() == CombatMode.Realtime)
        {
            if (card.CardData == null)
            {
                return false;
            }

            Messenger<int>.Broadcast("COMBAT_CARD_PLAY_CARD_ENDED", card.CardData.CombatUID);
            Managers.Audio.PlaySound(AudioKeys.COMBAT_HAND_SLIDE);
            return true;
        }

        // A null card yields null here, so no end broadcast is sent. ForceReturn also lands here
        // with a null slot, which passes that null slot to the callback.
        int? cardUid = card?.CardData?.CombatUID;

        if (setSelectedUID != null)
        {
            if (!setSelectedUID(card, slot))
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        // Accepted: the pending choice is consumed, so later drops are rejected until
        // SelectCardToPlay runs again.
        selectedHandCard = null;
        setSelectedUID = null;
        hasChoiceToMake = false;

        if (cardUid != null)
        {
            Messenger<int>.Broadcast("COMBAT_CARD_PLAY_CARD_ENDED", cardUid.Value);
        }

        TutorialSignal.SetActive(false);
        HandAnimator.SetInteger("state", (int)HandAnimState.Hidden);
        SetCardElevation(false);
        Managers.Audio.PlaySound(AudioKeys.COMBAT_HAND_SLIDE);

        foreach (var card2 in HandCards)
        {
            card2.SetDraggable(false);
        }

        return true;
    }

    /// <summary>
    /// Callback for dragging over a slot with a card.
    /// Used for animating the card in the hand.
    /// </summary>
    protected void OnCardTriggeredZone(CombatHandCard card, IFieldSlot slot, bool isEntry)
    {
        if (isEntry)
        {
            lastEnteredSlot = slot;
        }
        else
        {
            if (lastEnteredSlot != slot)
            {
                return;
            }
        }

        // Entering a valid target hides the hand; an exit, or entering an invalid target, tucks
        // it.
        HandAnimator.SetInteger("state", (int)((isEntry && slot.IsValidDragTarget) ? HandAnimState.Hidden : HandAnimState.Tucked));
    }

    protected void OnCardDragging(CombatHandCard card, bool isDragging)
    {
        if (!hasChoiceToMake)
        {
            return;
        }

        // Starting a drag tucks the hand; ending one shows it again.
        HandAnimator.SetInteger("state", (int)(isDragging ? HandAnimState.Tucked : HandAnimState.Shown));
        SetCardElevation(false);
    }

    private void SetCardElevation(bool isElevated)
    {
        foreach (var card in HandCards)
        {
            card.Elevate(isElevated);
        }
    }

    public void MatchEnded()
    {
        setSelectedUID = null;
        HandAnimator.SetInteger("state", (int)HandAnimState.Hidden);
        SetCardElevation(false);
    }

    public void CardSelected(int cardUID)
    {
        // The pattern match skips null cards and cards without data instead of throwing.
        selectedHandCard = HandCards.Find(card => card?.CardData?.CombatUID is int val && val == cardUID);
    }

    public bool FieldSlotSelected(CombatFieldSlot fieldSlot)
    {
        return FieldSlotSelected((IFieldSlot)fieldSlot);
    }

    /// <summary>
    /// A void overload matching the Messenger listener signature; both typed overloads funnel into
    /// the IFieldSlot version.
    /// </summary>
    public void FieldSlotSelected(TacticsCombatFieldSlot fieldSlot)
    {
        FieldSlotSelected((IFieldSlot)fieldSlot);
    }

    public bool FieldSlotSelected(IFieldSlot fieldSlot)
    {
        // Returns true only when a selected card is rejected. The preview is then cleared, the
        // selection dropped and the hand shown again. It returns false on acceptance or when
        // nothing is selected.
        if (selectedHandCard != null)
        {
            if (!OnCardConfirmed(selectedHandCard, fieldSlot))
            {
                Messenger<ServiceCombatCardData, IFieldSlot>.Broadcast("COMBAT_PREVIEW_TURN_ORDER", null, null);
                selectedHandCard = null;
                OnCardDragging(selectedHandCard, false);
                return true;
            }
        }

        return false;
    }
}
