/*
 * Drives one hideout map cell: the building art for its building and level, a selection marker, a
 * HUD, construction or upgrade visuals, and a claimable item for generator buildings. Populate
 * binds the cell data and builds the size-based pieces, then Refresh loads the building
 * definition, swaps the level art when the building id or level changes and updates generator,
 * hero and animation state; broadcast messages rerun Refresh or HardRefresh. Taps bounce the art
 * and broadcast TAPPED_BUILDING and SELECTED_BUILDING; OnTapped claims generated items into the
 * inventory, and OnHighlighted opens the building's popup on a second highlight.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using DorvaDex.Data;
using DorvaDex.AbstractManagers;

public class HideoutBuilding : MonoBehaviour, INodeScript, IHideoutSelectable, IDraggable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    /// <summary>
    /// Generator item display, created by UpdateGeneratorStatus the first time items are waiting
    /// and then reused.
    /// </summary>
    HideoutGeneratorItem item;
    /// <summary>
    /// Item generation data for the current level, set by Refresh; null when the cell is not
    /// constructed or its level generates nothing.
    /// </summary>
    ServiceHideoutGeneratorDefinition generatorData;

    /// <summary>
    /// Selection art per cell size; Populate picks the entry whose size matches the cell's
    /// Category.
    /// </summary>
    [SerializeField]
    private List<HideoutSpaceArtDefinition.BuildingLevelDefinition> Selections = new List<HideoutSpaceArtDefinition.BuildingLevelDefinition>();

    [SerializeField]
    private Transform VisualSlot;

    [SerializeField]
    private HideoutBuildingUI HUDPrefab;
    [SerializeField]
    private Transform UpgradePrefab;
    [SerializeField]
    private Transform ConstructionPrefab;
    [SerializeField]
    private TextMeshProUGUI label;
    [SerializeField]
    private HideoutGeneratorItem hideoutGeneratorItemPrefab;
    [SerializeField]
    private Transform itemSlot;
    [SerializeField]
    private Transform Corner;
    [SerializeField]
    private BoxCollider buildingCollider;

    HideoutBuildingUI buildingUI;

    /// <summary>
    /// Building id and level last seen by Refresh; -1 makes the first Refresh treat the art as
    /// changed.
    /// </summary>
    int lastSpaceID = -1;
    int lastLevel = -1;

    /// <summary>
    /// Cleared for the length of a drag so the release does not count as a tap.
    /// </summary>
    bool isTappable = true;

    public bool IsGenerator { get { return generatorData != null; } }

    public Transform ParentIfDropped { get; set; }

    public Transform ParentToReturnTo { get; set; }

    public HideoutBuildingUI BuildingUI { get { return buildingUI; } }

    private Transform _visual;
    private Animator _visualAnimator;
    private Transform _upgradeVisual;
    private Transform _constructionVisual;
    private Transform _selection;
    /// <summary>
    /// Cached lazily; Unity's == treats a destroyed component as null, so once the old visual is
    /// destroyed the next access looks the animator up again, and without a visual it stays null.
    /// </summary>
    public Animator VisualAnimator { get { if (_visualAnimator == null) { _visualAnimator = _visual != null ? _visual.GetComponentInChildren<Animator>() : null; } return _visualAnimator; } }

    private void Start()
    {
        HideoutCSystem.Register(this);
        // Listeners are removed in OnDestroy, not OnDisable, so they keep firing while the object
        // is inactive.
        Messenger.AddListener("UPDATED_DATA_BUILDINGS", HardRefresh);
        Messenger.AddListener("UPDATED_DATA_TASKS", Refresh);
        Messenger<int>.AddListener("SELECTED_CELL_ID", OnReceivedSelectedMessage);
    }

    private void OnEnable()
    {
        // Reapplies the active animation bool each time the object is enabled again.
        RefreshAnimationState();
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", HardRefresh);
        Messenger.RemoveListener("UPDATED_DATA_TASKS", Refresh);
        Messenger<int>.RemoveListener("SELECTED_CELL_ID", OnReceivedSelectedMessage);
    }

    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so VisualSlot
        // defaults to this transform.
        VisualSlot = transform;
    }

    /// <summary>
    /// Calls to this method take effect only when the named conditional symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("NDS_I_DONT_THINK_WE_NEED_THIS")]
    public void SetBuildingUIPosition()
    {
        buildingUI.transform.position = Corner.position;
    }

    public void UpdateGeneratorStatus()
    {
        long num = Cell.GetCurrentItemAmount();

        if (itemSlot != null)
        {
            if(VisualAnimator != null && this.isActiveAndEnabled)
            {
                // The fill fraction is the held amount over the generator cap, e.g. 25 of a cap of
                // 100 gives 0.25.
                VisualAnimator.SetFloat("fill", num / (float)generatorData.buildingCap);
            }
            // With no items waiting, an existing display is left as it is.
            if (num > 0)
            {
                if (item == null)
                {
                    item = itemSlot.CreateChild(hideoutGeneratorItemPrefab);
                    if (item)
                    {
                        // The item is registered as a follower of itemSlot before it is populated.
                        Messenger<Transform, Transform>.Broadcast("MAP_CREATE_WTC_FOLOWER", item.transform, itemSlot);
                        ServiceItemDefinition genItem = Managers.Inventory.GetItem(generatorData.itemID);
                        item.Populate(num, genItem);
                    }
                }
                else
                {
                    item.Refresh(num);
                }
            }
        }
    }

    public void SetConstructionStatus(bool hasConstuctionStatus)
    {
        // Each visual is created on first need and afterwards only shown or hidden; an
        // unconstructed cell uses the construction art, a constructed one the upgrade art.
        if(hasConstuctionStatus)
        {
            // Construction visuals
            if(!Cell.IsContructed)
            {
                if (_constructionVisual == null)
                {
                    _constructionVisual = VisualSlot.CreateChild(ConstructionPrefab);
                }
                _constructionVisual.gameObject.SetActive(true);
            }
            // Upgrade visuals
            else
            {
                if (_upgradeVisual == null)
                {
                    _upgradeVisual = VisualSlot.CreateChild(UpgradePrefab);
                }
                _upgradeVisual.gameObject.SetActive(true);
            }
        }
        else
        {
            // Turn off Construction visuals
            if (_constructionVisual != null)
            {
                _constructionVisual.gameObject.SetActive(false);
            }

            // Turn off Upgrade visuals
            if (_upgradeVisual != null)
            {
                _upgradeVisual.gameObject.SetActive(false);
            }
        }
    }

    public void Populate(DorvaDex.Data.DataObject data, bool interactable = true)
    {
        // Null data unbinds the cell and removes the level art; lastLevel -1 makes a later
        // Populate load it again.
        if (data == null)
        {
            Cell = null;
            Building = null;
            lastLevel = -1;
            if (_visual != null)
            {
                Destroy(_visual.gameObject);
            }
            return;
        }

        // Data of any other type leaves Cell null, so only the HUD, item slot and follow point are
        // set up and the Refresh call returns early.
        Cell = data as ServiceHideoutCellData;

        if(_selection != null)
        {
            Destroy(_selection.gameObject);
        }

        if(Cell != null)
        {
            HideoutSpaceArtDefinition.BuildingLevelDefinition selection = Selections.Find(s => s.size == Cell.Category);
            if (selection != null)
            {
                _selection = base.transform.CreateChild(selection.buildingPrefab);

                // Set the building's collider to use the same values as the art
                if (buildingCollider != null)
                {
                    buildingCollider.size = selection.colliderSize;
                    // Centers the box at half its height so its base sits at local y 0; a size of
                    // (4, 2, 4) gives a center of (0, 1, 0).
                    buildingCollider.center = new Vector3(0, selection.colliderSize.y / 2.0f, 0);
                }                
            }
        }
        
        if (itemSlot)
        {
            // In a non-interactable map the generator item slot is hidden.
            itemSlot.gameObject.SetActive(interactable);
        }

        // The HUD is created once under Corner and reused by later Populate calls.
        if (buildingUI == null)
        {
            buildingUI = Corner.CreateChild(HUDPrefab);
            if(buildingUI)
            {
                Messenger<Transform, Transform>.Broadcast("MAP_CREATE_WTC_FOLOWER", buildingUI.transform, Corner);
            }
        }

        AddFollowPoint();
        Refresh();
        OnDeselected();
    }

    private void AddFollowPoint()
    {
        if (HideoutController.HasInstance)
        {
            HideoutController.Instance.CreateHUDFollower(this.gameObject);
        }
    }

    protected void HardRefresh()
    {
        if (Cell == null)
        {
            return;
        }

        // Fetches the cell again from Managers.Hideout by id before refreshing, so the stored data
        // is replaced with what the manager now returns.
        Cell = Managers.Hideout.GetCell(Cell.CellID);
        Refresh();
    }

    protected void Refresh()
    {
        if (Cell == null)
        {
            return;
        }

        Building = Managers.Hideout.GetBuilding(Cell.BuildingID);

        // For example, a cell with BuildingID 0 and category Major is named "HideoutBuilding: "
        // plus the building name plus " Large"; other ids add no suffix.
        name = "HideoutBuilding: " + Building.Name + (Cell.BuildingID == 0 ? (Cell.Category == BuildingSizeCategory.Major ? " Large" : " Small") : string.Empty);

        ServiceTaskData cellConstruction = Managers.Task.GetTask(ServiceTaskData.TaskType.Construction, Cell.CellID);
        // While an unconstructed cell has a construction task, its level art is removed; it is
        // rebuilt only when the building id or level next changes, since only those mark the art
        // dirty.
        if ( cellConstruction != null && _visual != null && !Cell.IsContructed)
        {
            Destroy(_visual.gameObject);
            _visual = null;
        }

        bool dirty = lastSpaceID != Cell.BuildingID || lastLevel != Cell.Level;
        lastSpaceID = Cell.BuildingID;
        lastLevel = Cell.Level;

        // Loading is asynchronous; the callback destroys whatever art is present when it runs,
        // then creates the prefab for the cell's level and category, leaving no art if none
        // exists.
        if (dirty && VisualSlot != null)
        {
            AssetUtils.Load<HideoutSpaceArtDefinition>(Building.PrefabData, def =>
            {
                if(_visual != null)
                {
                    Destroy(_visual.gameObject);
                    _visual = null;
                }
                var prefab = def.GetPrefabFor(Cell.Level, Cell.Category);
                if (prefab != null)
                {
                    _visual = VisualSlot.CreateChild(prefab);
                }
            },
            "Hideout/RoomData/");
        }

        ServiceBuildingUpgradeDefinition spaceLevel = Cell.IsContructed ? Building.GetLevel(Cell.Level) : null;
        generatorData = spaceLevel && spaceLevel.ItemGen != null ? spaceLevel.ItemGen : null;

        // TaskID2 of the assignment task is passed on as the hero's unit id.
        ServiceTaskData heroAssignment = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID);
        if(heroAssignment != null)
        {
            HeroAssigned(heroAssignment.TaskID2);
        }

        RefreshAnimationState();

        if (buildingUI)
        {
            buildingUI.Populate(Cell);
        }
    }

    void RefreshAnimationState()
    {
        if (Cell == null)
        {
            return;
        }

        ServiceTaskData active = null;
        // Three building ids each pair with a task type; the animator's active bool mirrors
        // whether such a task exists, and is set only while the animator's object is active.
        switch (Cell.BuildingID)
        {
            case 301:
                if (VisualAnimator && VisualAnimator.gameObject.activeInHierarchy)
                {
                    active = Managers.Task.GetTask(ServiceTaskData.TaskType.VehicleConstruction);
                    VisualAnimator?.SetBool("active", active != null);
                }
                break;
            case 302:
                if (VisualAnimator && VisualAnimator.gameObject.activeInHierarchy)
                {
                    active = Managers.Task.GetTask(ServiceTaskData.TaskType.EquipmentUpgrade);
                    VisualAnimator.SetBool("active", active != null);
                }
                break;
            case 401:
                if (VisualAnimator && VisualAnimator.gameObject.activeInHierarchy)
                {
                    active = Managers.Task.GetTask(ServiceTaskData.TaskType.Research);
                    VisualAnimator.SetBool("active", active != null);
                }
                break;
        }
    }
    
    private void HeroAssigned(int unitID)
    {
        ServiceTaskData heroAssignment = Managers.Task.GetTask(ServiceTaskData.TaskType.HeroAssignment, Cell.CellID, unitID);
        if(heroAssignment != null)
        {
            // The hero model is loaded onto the training point only when the level art holds a
            // HideoutHeroController that has not loaded one yet.
            HideoutHeroController hhc = _visual != null ? _visual.GetComponentInChildren<HideoutHeroController>() : null;
            if (hhc != null && !hhc.heroLoaded)
            {
                Managers.Card.LoadHeroModel(hhc.trainingPoint.gameObject, unitID, (Transform h) =>
                {
                    hhc.Train(h.gameObject);
                    hhc.TrainingAction(true);
                });
            }
        }
    }

    bool Claim()
    {
        // Only generator buildings with a bound cell and a positive item amount can be claimed;
        // the result is that of HandleClaimResources.
        if (Building != null && Building.IsGenerator && Cell != null && HasResourcesToClaim())
        {
            Managers.Hideout.ClaimResources(Cell);
            Cell.GenerateItems();
            return HandleClaimResources();
        }
        return false;
    }

    bool HasResourcesToClaim()
    {
        return Cell.GetCurrentItemAmount() > 0;
    }

    bool HandleClaimResources()
    {
        int itemID = Cell.GetGeneratedItemID();
        long itemGen = Cell.GetCurrentItemAmount();
        long itemMax = Managers.User.GetResourceCapacity(itemID);
        long itemCur = Managers.Inventory.GetNumUserItem(itemID);

        // A claim is cut to the free space in the inventory; for example 80 generated, 950 held
        // and a cap of 1000 yields 50, and a negative result becomes 0. A cap of -1 means none.
        if (itemMax >= 0 && itemCur + itemGen > itemMax)
        {
            itemGen = itemMax - itemCur;
            if (itemGen < 0)
            {
                itemGen = 0;
            }
        }

        // True is returned only when items were moved to the inventory and the item display exists
        // to receive ClaimReward.
        if (itemGen > 0)
        {
            Cell.RemoveItems(itemGen);
            Managers.Inventory.AddUserItem(itemID, itemGen);

            if (item != null)
            {
                item.ClaimReward(transform);
                return true;
            }            
        }
        return false;
    }

    public void DroppedInZone(DraggableDropzone zone)
    {
    }

    public void EnteredZone(DraggableDropzone zone)
    {
    }

    public void ExitedZone(DraggableDropzone zone)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Unity's input module sends the click for a release before OnEndDrag, so the release that
        // ends a drag still finds isTappable false.
        isTappable = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isTappable = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isTappable)
        {
            return;
        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject, eventData);

        // Bumps the art to 1.1 scale over 0.2 seconds; ScaleReset then returns it to 1 over 0.4
        // seconds.
        iTween.ScaleTo(VisualSlot.gameObject, iTween.Hash("scale", Vector3.one * 1.1f,
            "time", 0.2f, "oncomplete", "ScaleReset", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeOutExpo));

        // GetComponentInParent checks this object first, so this building is sent;
        // SELECTED_BUILDING also makes HeadquartersController pan to the cell.
        Messenger<IHideoutSelectable>.Broadcast("TAPPED_BUILDING", GetComponentInParent<IHideoutSelectable>());
        Messenger<IHideoutSelectable>.Broadcast("SELECTED_BUILDING", GetComponentInParent<IHideoutSelectable>());
    }

    public void ScaleReset()
    {
        iTween.ScaleTo(VisualSlot.gameObject,
                iTween.Hash("scale", Vector3.one, "time", 0.4f));

    }

    #region IHideoutSelectable Interface
    public bool IsHighlighted { get; private set; }

    public ServiceHideoutCellData Cell { get; private set; }

    public ServiceHideoutBuildingDefinition Building { get; private set; }

    public void OnTapped()
    {
        // The claim sound plays only when Claim reports success.
        if (Claim())
        {
            Managers.Audio.PlaySound(AudioKeys.CLAIM_GENERATOR);
        }
    }

    public void OnHighlighted()
    {
        // Play "Select/Tap" Sound
        Managers.Audio.PlaySound(AudioKeys.UI_GENERAL);

        // Are we Already selected?
        if (IsHighlighted)
        {
            // highlighted actions
            if (Building == null)
            {
                // Returning here leaves IsHighlighted and the selection art as they were.
                return;
            }
            // Only a second highlight opens a popup: the building's own popup type if set,
            // populated with the cell when it implements IPopulateFromCell, else an upgrade popup
            // for a constructed cell below MaxLevel.
            if (Building.PopupType != null)
            {
                // Create Popup with the specific Callback to Call
                SynapsePopup popup = null;
                IPopulateFromCell callback = ResourcePopup.LoadPopup(Building.PopupType, out popup) as IPopulateFromCell;
                Popup.OpenPopup(popup);
                if (callback != null)
                {
                    callback.Populate(Cell);
                }
            }
            else if (Cell != null && Cell.IsContructed)
            {
                // Show Upgrade Popup
                if(Cell.Level < Building.MaxLevel)
                {
                    BuildingUpgradePopup popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
                    if (popup)
                    {
                        popup.Populate(Cell);
                    }
                }
            }
        }

        // The first highlight only marks the building and shows its selection art.
        IsHighlighted = true;

        if (_selection)
        {
            _selection.gameObject.SetActive(IsHighlighted);
        }
    }

    public void OnDeselected()
    {
        IsHighlighted = false;
        if (_selection)
        {
            _selection.gameObject.SetActive(IsHighlighted);
        }
    }

    public void OnReceivedSelectedMessage(int cellID)
    {
        if(Cell != null && cellID == Cell.CellID)
        {
            // Rebroadcasts as SELECTED_BUILDING for the matching cell, reaching the same listeners
            // as a tap's selection but without TAPPED_BUILDING.
            Messenger<IHideoutSelectable>.Broadcast("SELECTED_BUILDING", this);
        }
    }
    #endregion
}
