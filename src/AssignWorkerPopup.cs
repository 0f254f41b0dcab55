/*
 * Popup where the player picks a usable hero for a hideout cell and starts, speeds up or instantly
 * finishes that hero's assignment. Populate fills characterList from the deck's usable cards and
 * keeps selectedCard in step with the current selection. Train and instant-train requests arrive
 * as Messenger events from the cost panel, and the listeners are added in OnEnable and removed in
 * OnDisable. After a server action completes, OnUnitAssigned either rebuilds the popup from cell
 * or closes it when no cell is set.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

[BuildingPopup]
public class AssignWorkerPopup : MonoBehaviour, IPopulateFromCell
{
    #region StaticProperties
    public static string ResourcePath
    {
        get { return "Assign Worker Popup"; }
    }
    #endregion

    #region Properties
    [SerializeField] protected DataList characterList;
    [SerializeField] protected AssignWorkerElement selectedCard;
    [SerializeField] protected ScrollRect listScrollRect;
    #endregion

    /// <summary>
    /// Hideout cell the popup acts on; OnEnable repopulates from it, and the train actions use its
    /// building, level and ID.
    /// </summary>
    public ServiceHideoutCellData cell;


    #region UnityMethods
    private void OnEnable()
    {
        if (cell != null)
        {
            Populate(cell);
        }
        if (listScrollRect)
        {
            // Scrolls the hero list back to its left edge each time the popup opens.
            listScrollRect.horizontalNormalizedPosition = 0;
        }

        // Each listener added here is removed in OnDisable, so a hidden popup does not react to
        // purchases or cost panel buttons.
        Messenger.AddListener(GameEvents.RESOURCES_PURCHASED, OnResourcesPurchased);

        Messenger.AddListener(GameEvents.COST_DETAIL_ACTION_BUTTON_PRESSED, TrainTapped);
        Messenger.AddListener(GameEvents.COST_DETAIL_FINISH_BUTTON_PRESSED, InstantTrainTapped);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(GameEvents.RESOURCES_PURCHASED, OnResourcesPurchased);

        Messenger.RemoveListener(GameEvents.COST_DETAIL_ACTION_BUTTON_PRESSED, TrainTapped);
        Messenger.RemoveListener(GameEvents.COST_DETAIL_FINISH_BUTTON_PRESSED, InstantTrainTapped);
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// A call with only a cell binds to this overload, since C# prefers the candidate that needs no
    /// default argument.
    /// </summary>
    public void Populate(ServiceHideoutCellData cell)
    {
        this.cell = cell;

        characterList.Populate(Managers.Deck.GetInventory().FindAll(card => card.IsUsable));

        // With nothing selected yet, the first list entry becomes the selection, so the list must
        // hold at least one usable card. Otherwise the current selection is redrawn to pick up
        // fresh deck data.
        if (selectedCard.Unit == null)
        {
            OnSelectHero(characterList.Elements[0].gameObject);
        }
        else
        {
            selectedCard.Populate(selectedCard.Unit);
        }
    }

    public void Populate(ServiceHideoutCellData cell, ServiceCardData selection = null)
    {
        this.cell = cell;

        characterList.Populate(Managers.Deck.GetInventory().FindAll(card => card.IsUsable));

        // An explicit selection is applied first, so the check below sees it and redraws it
        // instead of falling back to the first entry.
        if(selection)
        {
            selectedCard.Populate(selection);
        }
            
        if (selectedCard.Unit == null)
        {
            OnSelectHero(characterList.Elements[0].gameObject);
        }
        else
        {
            selectedCard.Populate(selectedCard.Unit);
        }
    }

    public void OnSelectHero(GameObject element)
    {
        // The element must carry a CardContainer, whose Unit becomes the selection.
        selectedCard.Populate(element.GetComponent<CardContainer>().Unit);
    }

    public void TrainTapped()
    {
        // At the highest mastery the user can reach, training is replaced by a confirm popup that
        // lists what the cell's building needs for its next level (cell.Level + 1) as a
        // HeroAssignment slot requirement.
        if (selectedCard.Unit.Mastery == Managers.User.GetMaxMasteryLevel())
        {
            ConfirmPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmPopup>();
            if (popup)
            {
                ServiceBuildRequirementDefinition requirement = new ServiceBuildRequirementDefinition(cell.BuildingID, cell.Level + 1);
                ServiceCostRequirementSetData requirementSet = new ServiceCostRequirementSetData(requirement);
                requirementSet.TaskSlotType = ServiceTaskData.TaskType.HeroAssignment;
                popup.PopulateRequirementAction(requirementSet);
            }
            return;
        }

        // Only one hero assignment is handled at a time: if one is already running, the button
        // speeds up the first HeroAssignment task, found through its TaskID2, instead of starting
        // another.
        if (Managers.Task.IsHeroAssigned())
        {
            int unitID = Managers.Task.GetAllTasks(ServiceTaskData.TaskType.HeroAssignment)[0].TaskID2;
            Managers.Task.SpeedUp(Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, id2: unitID));
            return;
        }

        Managers.Hideout.AssignUnit(selectedCard.Unit.UnitID, cell.CellID, OnUnitAssigned);
    }

    public void InstantTrainTapped()
    {
        // Skips the mastery and already-assigned checks that TrainTapped applies.
        Managers.Hideout.InstantTrainUnit(selectedCard.Unit.UnitID, cell.CellID, OnUnitAssigned);
    }

    /// <summary>
    /// Called back after the hideout manager finishes an assign or instant-train request.
    /// </summary>
    private void OnUnitAssigned()
    {
        if(cell != null)
        {
            Populate(cell);
        }
        else
        {
            DorvaDex.SynapsePopup popup = GetComponent<DorvaDex.SynapsePopup>();
            if (popup)
            {
                popup.TriggerClosePopup();
            }
        }
    }

    private void OnResourcesPurchased()
    {
        if(cell != null)
        {
            Populate(cell);
        }
    }
    #endregion
}
