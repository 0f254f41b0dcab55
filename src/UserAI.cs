/*
 * Lets the user choose the card, the slot and the target through the panel. SelectCardToPlay shows
 * the grid and gives the hand a callback that accepts an owned slot that is empty or allows
 * team-up. It then waits a frame at a time until that callback records a choice or the match ends.
 * SelectTargetsFor marks each manual target as clickable, waits for a click, then clears the
 * marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class UserAI : AbstractCombatAI
{
    private CombatHandCard NextCardToPlay;

    public override int NextCombatUIDToPlay
    {
        // Returns -1 when no card is held, which is the same no-choice value CombatAI uses.
        get { return (NextCardToPlay != null) ? NextCardToPlay.CardData.CombatUID : -1; }
    }

    public override IEnumerator SelectCardToPlay()
    {
        NextCardToPlay = null;
        NextSlotToPlayTo = null;
        if (panel.IsFieldFull)
        {
            yield break;
        }
        var drawnCards = panel.GetCardsWithStatus(CombatPanel.CombatCardStatus.Drawn);
        if (drawnCards.Count <= 0)
        {
            yield break;
        }
        panel.ShowGrid(true);
        panel.Hand.SelectCardToPlay((CombatHandCard handCard, IFieldSlot slot) =>
        {
            var fieldSlot = (CombatFieldSlot)slot;
            // Rejects a drop outside any slot, or onto a living card that cannot team up.
            if (slot == null || (fieldSlot.IsCardAlive && !fieldSlot.CanTeamUp))
            {
                return false;
            }

            if (panel.OwnsSlot(fieldSlot))
            {
                NextCardToPlay = handCard;
                NextSlotToPlayTo = fieldSlot;
                return true;
            }
            return false;
        });
        // The callback sets both fields together, so this loop waits until a drop is accepted.
        while (NextCardToPlay == null && NextSlotToPlayTo == null)
        {
            // Stops waiting if the match finishes before any choice is made.
            if (panel.Controller.IsMatchComplete)
            {
                panel.Hand.MatchEnded();
                yield break;
            }
            yield return null;
        }
        panel.ShowGrid(false);
        yield break;
    }

    /// <summary>
    /// Records the play (the base class reads the card) before clearing the card.
    /// </summary>
    public override void CardPlayed()
    {
        base.CardPlayed();
        NextCardToPlay = null;
    }

    public override IEnumerator SelectTargetsFor(CombatFieldSlot slot)
    {
        SelectedTargets = null;
        List<IFieldEntity> possibleTargets = CombatUtils.FindManualTargetsFor(slot);
        // With no possible targets, SelectedTargets stays null.
        if (AssetUtils.IsNullOrEmpty(possibleTargets))
        {
            yield break;
        }
        foreach (IFieldEntity target in possibleTargets)
        {
            target.SetTargetable(TargetSelected);
        }
        // Only TargetSelected, run by a clicked target, ends this wait.
        while (SelectedTargets == null)
        {
            yield return null;
        }
        foreach (IFieldEntity ent in possibleTargets)
        {
            ent.RemoveTargetable();
        }
    }

    private void TargetSelected(IFieldEntity slot)
    {
        // A click selects exactly one target.
        SelectedTargets = new List<IFieldEntity> { slot };
    }

    private UserAI() { }

    public UserAI(CombatPanel panel) : base(panel) { }
}
