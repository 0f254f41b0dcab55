/*
 * Shows one card inside a slot and, when ShowTask is on, a progress bar and countdown for that
 * card's HeroAssignment task. Populate rebuilds the card view from scratch each time and looks up
 * the task. Update then redraws the timer and fill every frame for as long as a task is set.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

public class CardContainer : MonoBehaviour, IDataElement
{
    #region PrivateData
    [SerializeField] protected Transform CardSlot = null;
    [SerializeField] protected CardUI CardPrefab = null;
    protected CardUI _card = null;

    [SerializeField] protected GameObject progressGroup;
    [SerializeField] protected Image progressFill;
    [SerializeField] protected SynTextMeshPro progressTimer;

    /// <summary>
    /// When off, no task is looked up, so the progress group stays hidden.
    /// </summary>
    [SerializeField] protected bool ShowTask = true;
    #endregion

    #region PublicData
    public ServiceTaskData Task { get; protected set; }

    public ServiceCardData Unit { get; protected set; }
    #endregion

    #region PublicMethods
    public virtual void Populate(DataObject data)
    {
        if (_card != null)
        {
            // The previous card view is destroyed on every Populate, so a new one is created for
            // each non-null data.
            Destroy(_card.gameObject);
            _card = null;
        }
        if (data != null)
        {
            // Data that is not a ServiceCardData leaves Unit null, but a card view is still
            // created and given that null.
            Unit = data as ServiceCardData;

            if (_card == null)
            {
                _card = AssetUtils.CreateChild(CardSlot, CardPrefab);
            }
            _card.Load(Unit);
        }
        else
        {
            Unit = null;
        }

        // The task is found by the unit's ID in the second ID slot. Passing null data clears both
        // Unit and Task.
        Task = ShowTask && Unit != null ? Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, id2: Unit.UnitID) : null;

        if(Task != null)
        {
            if (progressGroup)
            {
                progressGroup.SetActive(true);
            }
        }
        else
        {
            if (progressGroup)
            {
                progressGroup.SetActive(false);
            }
        }
    }
    #endregion

    #region IData
    GameObject IDataElement.gameObject
    {
        get { return gameObject; }
    }
    #endregion

    #region Update
    private void Update()
    {
        if (Task == null)
        {
            return;
        }

        // Re-activates the progress group every frame while a task is set.
        progressGroup.SetActive(true);

        long timeRemaining = Task.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
        if (progressTimer)
        {
            progressTimer.text = FormatUtils.TimeDigital(timeRemaining);
        }
        
        if (progressFill)
        {
            // Elapsed fraction of the task; for example, 60 of 240 seconds left gives 1 - 0.25 =
            // 0.75.
            progressFill.fillAmount = 1 - ((float)timeRemaining / (float)(Task.EndTime - Task.StartTime));
        }
    }
    #endregion
}
