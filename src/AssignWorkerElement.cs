/*
 * Drives one hero-assignment panel: it shows a selected card, its mastery cost, a countdown for
 * any running assignment task and a before/after table of stats. Populate is the single entry
 * point; it re-reads the card from the deck, looks up that card's HeroAssignment task and chooses
 * between the progress view and the train/cost view. Update then redraws the countdown every frame
 * while that task is set. Task is only replaced inside Populate, so a caller must populate again
 * to change which task the countdown follows.
 */
using DorvaDex.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AssignWorkerElement : MonoBehaviour, IDataElement
{
    #region Properties
    [SerializeField] protected TextMeshProUGUI trainButtonLabel;
    [SerializeField] protected Button trainButton;
    [SerializeField] protected GameObject trainGroup;

    [SerializeField] protected DataList bonuses;
    [SerializeField] protected Transform cardContainer;
    [SerializeField] protected CardUI cardPrefab;
    /// <summary>
    /// Card view created under cardContainer on the first Populate and reused by each later call.
    /// </summary>
    protected CardUI _cardUI;

    [SerializeField] protected GameObject progressGroup;
    [SerializeField] protected Image progressFill;
    [SerializeField] protected SynTextMeshPro progressTimer;

    [SerializeField] protected Sprite health;
    [SerializeField] protected Sprite attack;
    [SerializeField] protected Sprite mastery;
    [SerializeField] protected Sprite power;

    /// <summary>
    /// Read by GetCost; no code here assigns it.
    /// </summary>
    protected ServiceMasteryUpgradeData upgradeReqs;

    [SerializeField] SynTextMeshPro nameLabel = null;

    [SerializeField] CostDetail CostPanel;
    #endregion

    #region IData
    public ServiceCardData Unit { get; protected set; }
    public ServiceTaskData Task { get; protected set; }
    #endregion

    #region PublicMethods
    public void Populate(DataObject data)
    {
        // Any data that is not a ServiceCardData leaves Unit null, and the lines below then read
        // Unit.UnitID and Unit.Mastery.
        Unit = data as ServiceCardData;
        if(Unit)
        {
            // Swaps the passed card for the deck's copy with the same UnitID, so the panel shows
            // the deck's current mastery and stats rather than a list element's copy.
            Unit = Managers.Deck.GetCardFromID(Unit.UnitID);
        }
        if(_cardUI == null)
        {
            _cardUI = AssetUtils.CreateChild(cardContainer, cardPrefab);
            _cardUI.Load(Unit);
        }
        else
        {
            _cardUI.Load(Unit);
        }

        // The task is matched by the unit's ID in the second ID slot; null means the unit is not
        // on an assignment.
        Task = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, id2: Unit.UnitID);

        // The cost for the card's current mastery level is loaded in both branches and then shown
        // or hidden below.
        CostPanel.Populate(Managers.Card.MasteryLevels[Unit.Mastery]);

        if (Task != null)
        {
            if (progressGroup)
            {
                progressGroup.SetActive(true);
            }
            if(trainGroup)
            {
                trainGroup.SetActive(false);
            }
            if (CostPanel)
            {
                CostPanel.gameObject.SetActive(false);
            }

            // Seconds left until the task ends, measured against the shared game clock.
            long timeRemaining = Task.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
            if (progressTimer)
            {
                progressTimer.text = FormatUtils.TimeDigital(timeRemaining);
            }

            if (progressFill)
            {
                // Fraction of the task already elapsed. Example: StartTime 100, EndTime 400, clock
                // 250 gives 150 seconds left and a fill of 1 - 150/300 = 0.5.
                progressFill.fillAmount = 1 - ((float)timeRemaining / (float)(Task.EndTime - Task.StartTime));
            }
        }
        else
        {
            if (trainButton)
            {
                trainButton.interactable = true;
            }
            if (trainGroup)
            {
                // The train controls appear only for cards that are usable.
                trainGroup.SetActive(Unit.IsUsable);
            }
            if (progressGroup)
            {
                progressGroup.SetActive(false);
            }
            if (CostPanel)
            {
                CostPanel.gameObject.SetActive(true);
            }
        }

        if (nameLabel)
        {
            nameLabel.text = Unit.Definition.Name;
        }
        // Rows are built only for usable cards; otherwise bonuses keeps whatever rows it held
        // before.
        if (bonuses && Unit.IsUsable)
        {
            // Four rows in a fixed order: mastery, power, attack and health. Each row shows the
            // current value and the value at the next mastery level; mastery goes from N to N + 1.
            bonuses.Populate<DataObject>(new List<DataObject>() {
                new CardUpgradeElement.CardUpgradeData{ icon = mastery, label1 = Unit.Mastery.ToString(), label2 = (Unit.Mastery + 1).ToString()},
                new CardUpgradeElement.CardUpgradeData{ icon = power, label1 = Unit.GetValueWithCardMods(Unit.Power).ToString(), label2 = Unit.GetNextValueWithCardMods(Unit.Power).ToString()},
                new CardUpgradeElement.CardUpgradeData{ icon = attack, label1 = Unit.GetValueWithCardMods(Unit.Definition.Attack).ToString(), label2 = Unit.GetNextValueWithCardMods(Unit.Definition.Attack).ToString()},
                new CardUpgradeElement.CardUpgradeData{ icon = health, label1 = Unit.GetValueWithCardMods(Unit.Definition.Health).ToString(), label2 = Unit.GetNextValueWithCardMods(Unit.Definition.Health).ToString()}});
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// Repeats the timer and fill math from Populate every frame so the countdown moves while the
    /// panel stays open.
    /// </summary>
    private void Update()
    {
        if (Task == null)
        {
            return;
        }

        long timeRemaining = Task.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
        if (progressTimer)
        {
            progressTimer.text = FormatUtils.TimeDigital(timeRemaining);
        }

        if (progressFill)
        {
            progressFill.fillAmount = 1 - ((float)timeRemaining / (float)(Task.EndTime - Task.StartTime));
        }
    }
    #endregion

    #region IDataElement
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// Opens the card detail popup for the unit currently shown.
    /// </summary>
    public void OnTapped()
    {
        CardDetailPopup popup = ResourcePopup.StaticLoadAndOpenPopup<CardDetailPopup>();
        if (popup)
        {
            popup.Populate(Unit);
        }
    }

    public void OnDisableTapped()
    {
    }

    public void OnSpeedUpTapped()
    {
        // Passes the task found by the last Populate, which is null when no assignment was
        // running.
        Managers.Task.SpeedUp(Task);
    }

    public ServiceUserItemData GetCost()
    {
        return upgradeReqs.itemReq;
    }
    #endregion
}
