/*
 * Chooses the next card from the combat's PlayMap, using the entry for the current turn whose UID
 * is among the drawn cards, and plays it to that entry's slot. In classic PVP mode, or when
 * team-up is locked, a chosen slot that is not empty is swapped for a random empty slot, and the
 * entry is rewritten to match. If no slot is empty, nothing is chosen. Targets are always the
 * standard attack targets.
 */
using System.Collections;
using System.Collections.Generic;

public class CombatAI : AbstractCombatAI
{
    /// <summary>
    /// A value of -1 means no card is chosen.
    /// </summary>
    public int _nextCardUIDToPlay = -1;

    public override int NextCombatUIDToPlay
    {
        get { return _nextCardUIDToPlay; }
    }

    public override IEnumerator SelectCardToPlay()
    {
        // Both values are cleared first, so every early exit leaves no choice behind.
        _nextCardUIDToPlay = -1;
        NextSlotToPlayTo = null;
        if (panel.IsFieldFull)
        {
            yield break;
        }
        var drawnCards = panel.GetCardsWithStatus(CombatPanel.CombatCardStatus.Drawn);
        // Find returns the first match, so when several entries fit this turn, the one earliest in
        // PlayMap wins.
        var playData = panel.Controller.CombatData.PlayMap.Find((ServiceCombatPlayMapData pm) => pm.Turn == panel.Controller.GetTurn() && drawnCards.Contains(pm.UID));
        if (playData == null)
        {
            yield break;
        }
        _nextCardUIDToPlay = playData.UID;
        NextSlotToPlayTo = panel.GetSlot((CombatFieldSlot slot) => slot.SlotID == playData.Slot);
        if (Managers.Combat.GetCombatMode() == CombatManager.CombatMode.ClassicPVP || panel.Controller.IsTeamUpLocked)
        {
            // A slot counts as empty here when it holds no living card.
            List<CombatFieldSlot> emptyCardSlots = panel.GetSlots((CombatFieldSlot slot) => !slot.IsCardAlive);
            if (!AssetUtils.IsNullOrEmpty(emptyCardSlots))
            {
                if (!emptyCardSlots.Contains(NextSlotToPlayTo))
                {
                    // Draws from the combat's own random sequence; the bound is exclusive, so any
                    // empty slot can be picked.
                    int random = panel.Controller.CombatData.GetNextRandom(emptyCardSlots.Count);
                    NextSlotToPlayTo = emptyCardSlots[random];
                    // Writing the slot back means later reads of this PlayMap entry see the slot
                    // that was actually used.
                    playData.Slot = NextSlotToPlayTo.SlotID;
                }
            }
            else
            {
                // With every slot occupied in these modes, the card choice is withdrawn as well.
                _nextCardUIDToPlay = -1;
                NextSlotToPlayTo = null;
                yield break;
            }
        }
        yield return null;
    }

    public override IEnumerator SelectTargetsFor(CombatFieldSlot slot)
    {
        SelectedTargets = CombatUtils.FindTargetsFor(slot, CombatTargeting.StandardAttack);
        yield return null;
    }

    private CombatAI() { }

    public CombatAI(CombatPanel panel) : base(panel) { }
}
