/*
 * Shows one hero's card in the battle results and animates the XP it gained. Populate loads the
 * card visual and, when the matching inventory hero is below the level cap, pulses the element and
 * starts CountUpXP. CountUpXP reveals the XP holder, starts the card's XP gain with LeveledUp as
 * the callback, and counts the label up through iTween. LeveledUp applies the new level to the
 * shown card data and reloads the visual.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using TMPro;
using UnityEngine;

public class HeroXPElement : MonoBehaviour, IDataElement
{
    public Transform CardSlot;
    public TextMeshProUGUI XPLabel;
    public CardVisual CardPrefab;
    public GameObject XPHolder;
    [SerializeField]
    private GameObject levelUpEffect;
    private CardVisual _visual;
    [SerializeField]
    private float XPdelay = 0.5f;
    [SerializeField]
    private float XPCountTime = 1.0f;

    GameObject IDataElement.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }

    private CombatResultsPopup.HeroXPData xpData;

    public void Populate(DataObject data)
    {
        xpData = data as CombatResultsPopup.HeroXPData;

        LoadCardVisual();

        List<ServiceCardData> cards = new List<ServiceCardData>(Managers.Deck.Inventory);
        ServiceCardData card = null;
        if (cards != null)
        {
            // The cap check uses the inventory hero with the same UnitID, not the card data passed
            // in.
            card = cards.Find(c => c.UnitID == xpData.CardData.UnitID);
        }

        if (card.Level < Managers.User.GetMaxHeroLevel())
        {
            StartCoroutine(CountUpXP(xpData.XP));
            // The element grows to 1.4 over 0.5 s, then the second tween shrinks it back to 1 over
            // 0.6 s, starting after XPdelay.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.4f, 1.4f, 1.4f), "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.6f, "easetype", iTween.EaseType.easeInCubic, "delay", XPdelay));
        }
        else
        {
            XPHolder.SetActive(false);
        }
    }

    private void LoadCardVisual()
    {
        if (_visual == null)
        {
            // The visual is created once and placed first under CardSlot; later calls only reload
            // it with the current card data.
            _visual = CardSlot.CreateChild(CardPrefab);
            _visual.transform.SetSiblingIndex(0);
        }
        _visual.Load(xpData.CardData, true);
    }

    private IEnumerator CountUpXP(int xp)
    {
        XPHolder.SetActive(false);
        yield return new WaitForSeconds(1);
        XPHolder.SetActive(xp > 0);
        iTween.MoveTo(XPHolder, iTween.Hash("position", Vector3.zero, "time", XPdelay, "islocal", true));
        yield return new WaitForSeconds(0.1f);
        (_visual as CardUI).GainXP(xp, LeveledUp);
        Managers.Audio.PlaySound(AudioKeys.COMBAT_XP_TICKER, false);
        if (XPLabel)
        {
            // iTween calls OnTextUpdateCallback by name on this object with each value from 0 to
            // xp, starting after XPdelay and running over XPCountTime.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", xp, "onupdate", "OnTextUpdateCallback", "delay", XPdelay, "time", XPCountTime));
        }
    }

    public void OnTextUpdateCallback(float value)
    {
        if (XPLabel)
        {
            // N0 rounds to a whole number with group separators, so 1234.6 gives +1,235 in
            // cultures that use commas.
            XPLabel.text = "+" + value.ToString("N0");
        }
    }

    public void OnTapped()
    {
        if (this.xpData != null && this.xpData.CardData != null)
        {
            CardDetailPopup popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
            if (popup)
            {
                popup.Populate(xpData.CardData);
            }
        }
    }

    public void LeveledUp()
    {
        Transform _levelUpEffect = CardSlot.CreateChild(levelUpEffect.transform);
        _levelUpEffect.SetAsFirstSibling();
        iTween.PunchScale(CardSlot.gameObject, new Vector3(0.4f, 0.4f, 0.4f), 0.8f);

        // The data levels up before the visual reloads, so the card shows its new level.
        xpData.CardData.LevelUp();
        LoadCardVisual();
        Managers.Audio.PlaySound(AudioKeys.LEVEL_UP, false);
    }
}
