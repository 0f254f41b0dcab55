/*
 * Shows the heroes the deck reports as newly unlocked, one per Continue press, each with its hero
 * model, a card and a header naming it. Populate takes the deck's list and shows the first entry,
 * and each hero shown is removed from the front. OnClose then either shows the next hero or, once
 * the list is empty, clears the deck's list and runs the caller's callback. With no callback, it
 * instead closes the rewards popup and this one. For heroes 7 and 9, Populate shows 7, the first
 * Continue shows 9, and the second Continue closes.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Audio;
using DorvaDex.Core;
using UnityEngine;
using DorvaDex.AbstractManagers;

public class HeroUnlockedPopup : MonoBehaviour,IPopupCloseHandler
{
    public static string ResourcePath
    {
        get
        {
            return "Hero Unlocked Popup";
        }
    }

    [SerializeField]
    SynTextMeshPro headerLabel;
    [SerializeField]
    GameObject artSlot;
    [SerializeField]
    GameObject cardSlot;
    [SerializeField]
    CardUI cardPrefab;
    [SerializeField]
    GameObject VFX;
    CardUI _cardVisual;
    Action onCloseCallback;
    private RewardsPopup rewardsPopup;
    private List<int> unlockedHeroes = new List<int>();

    private void OnEnable()
    {
        if (artSlot && !artSlot.activeSelf)
        {
            artSlot.SetActive(true);
        }
    }

    public void Populate(Action onCloseCallback = null, RewardsPopup rewards = null)
    {
        this.onCloseCallback = onCloseCallback;

        rewardsPopup = rewards;

        // The field is reset before reassignment; it may hold the deck's own list from an earlier
        // call, so it is replaced rather than cleared to leave that shared list intact.
        if (!unlockedHeroes.IsNullOrEmpty())
        {
            unlockedHeroes = new List<int>();
        }

        unlockedHeroes = Managers.Deck.UnlockedHeroes;

        if (!unlockedHeroes.IsNullOrEmpty())
        {
            LoadNextHero();
        }
    }

    void LoadNextHero()
    {
        // VFX is switched off before loading and back on afterwards, so it is re-enabled for each
        // hero shown.
        VFX.SetActive(false);
        int cardID = unlockedHeroes[0];
        LoadArt(cardID);
        ServiceCardData _card = Managers.Deck.GetCardFromID(cardID);
        LoadCard(_card);
        if (headerLabel != null)
        {
            // The header's localization key is set to an already formatted English sentence that
            // contains the hero name.
            headerLabel.LocalizationKey =
                string.Format(
                    "You've unlocked {0}"
                    , _card.Definition.Name
                );
        }

        unlockedHeroes.RemoveAt(0);
        unlockedHeroes.TrimExcess();
        VFX.SetActive(true);
    }

    void LoadCard(ServiceCardData cardData)
    {
        // The card visual is created once under cardSlot and reused for later heroes.
        if (_cardVisual == null)
        {
            _cardVisual = cardSlot.transform.CreateChild<CardUI>(cardPrefab, true);
        }

        if (_cardVisual != null)
        {
            _cardVisual.Load(cardData, true);
            _cardVisual.gameObject.SetActive(true);
            _cardVisual.SetAnimation("GenericCelebration");
        }
    }

    void LoadArt(int cardID, bool flipped = false)
    {

        if (artSlot != null)
        {
            Managers.Card.LoadHeroModel(artSlot, cardID, (art) => {
                Vector3 scale = art.localScale;
                // Sets the x scale to -1 to mirror the model, or to 1 for the normal facing.
                scale.x = flipped ? -1 : 1;
                art.localScale = scale;
            });
        }
    }

    public void OnContinueButtonPressed()
    {
        OnClose();
    }

    public void OnClose()
    {
        if (unlockedHeroes.IsNullOrEmpty())
        {
            Managers.Deck.ClearUnlockedHeroList();
            if (onCloseCallback != null)
            {
                onCloseCallback.Invoke();
            }
            else
            {
                if (rewardsPopup != null)
                    rewardsPopup.GetComponent<DorvaDex.SynapsePopup>().TriggerClosePopup();
                this.GetComponent<DorvaDex.SynapsePopup>().TriggerClosePopup();
            }
        }
        else
        {
            LoadNextHero();
        }
    }
}
