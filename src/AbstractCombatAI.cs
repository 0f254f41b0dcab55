/*
 * Base class for choosing which card to play and where. A subclass's SelectCardToPlay coroutine
 * sets the card UID and the slot. CardPlayed then sends that pair to the panel's controller and
 * clears the slot.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class AbstractCombatAI
{
    protected CombatPanel panel;

    public abstract int NextCombatUIDToPlay { get; }

    public CombatFieldSlot NextSlotToPlayTo { get; protected set; }

    public List<IFieldEntity> SelectedTargets { get; protected set; }

    public abstract IEnumerator SelectCardToPlay();

    public abstract IEnumerator SelectTargetsFor(CombatFieldSlot slot);

    public virtual void CardPlayed()
    {
        // This reads NextCombatUIDToPlay before any subclass clears its card, and it needs
        // NextSlotToPlayTo set, because SlotID is read from it.
        panel.Controller.AddPlayEvent(NextCombatUIDToPlay, NextSlotToPlayTo.SlotID);
        NextSlotToPlayTo = null;
    }

    protected AbstractCombatAI() { }

    public AbstractCombatAI(CombatPanel panel)
    {
        this.panel = panel;
    }
}
