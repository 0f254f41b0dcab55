/*
 * Runs the hideout HUD screen. Start builds the room grid and does a full Refresh. OnEnable ties
 * refresh handlers to Messenger data events and OnDisable removes the same pairs, so each data
 * update redraws only the panels it affects. Update polls the notification badges and
 * auto-completes expired tasks, guarded by isCompletingTask, which RefreshProgress clears when
 * task data next changes. HighlighableSelected swaps the current building selection, and the other
 * public methods are button targets that open popups, change screens or handle drag icons and
 * world-space followers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Stores;
using DorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HideoutController : SynapseBehaviourSingleton<HideoutController> 
{
	[Header("HUD")]
	public TMPro.TextMeshProUGUI playerLevelLabel;
	public Image playerLevelFillBar;

    [SerializeField]
    ItemElement cashElement;
    [SerializeField]
    ItemElement scrapElement;
    [SerializeField]
    ItemElement xpElement;
	[SerializeField]
	ItemElement coinElement;
    [SerializeField]
    ItemElement energyElement;

    #region In-Progress
    public GameObject InProgressGroup;
	public DataList InProgressList;
	/// <summary>
	/// Holds two x positions for the sliding in-progress panel rather than a point: x when the
	/// panel is shown, y when it is hidden.
	/// </summary>
	public Vector2 InProgressToggle;

	#endregion

	public Transform BuildingFollowers;
	public Camera uiCamera;
	public Canvas canvas;
	public Transform IPhoneXSafeZone;
	public RectTransform SafeZone;

	[Header("Hideout")]
    public RoomsGrid rooms;
    public DataList roomUIList;
    public GameObject selectionGroup;
    [SerializeField]
    HideoutSelectionUI SelectionUI;
    /// <summary>
    /// The building that is currently highlighted, or null; only HighlighableSelected changes it.
    /// </summary>
    protected IHideoutSelectable selection;

    public QuestElement QuestToast;
    public Animator QuestAnimator;
    
    public GameObject Portal;

    [SerializeField]
    HeroUpgradeNotification UpgradeNotification;
    [SerializeField]
    GameObject StoreNotification;
    [SerializeField]
    StoreItem StoreHighlight;
    [SerializeField]
    GameObject ChestNotification;
	[SerializeField]
	GameObject GuildNotification;
    [SerializeField]
    GameObject SettingsNotification;

    /// <summary>
    /// Records which end of its slide the in-progress panel is heading to; ToggleProgressBars flips
    /// it.
    /// </summary>
    private bool progressBarsShown = true;

    /// <summary>
    /// Set once Update has sent task completions and cleared only in RefreshProgress, so expired
    /// tasks are not completed again every frame before the task data is refreshed.
    /// </summary>
    bool isCompletingTask;

    #region Start/Enable/Disable
    void Start () 
	{
		if(rooms)
        	rooms.CreateGrid(4, 7);

		Refresh();

		ShowProgressBars(true);

		Managers.Audio.PlayMusic(AudioKeys.MUSIC_MAIN);

		// Only an exact 2436 by 1125 screen moves SafeZone under IPhoneXSafeZone. The zeroed
		// horizontal offsets and an x scale of 1 make it span that parent's full width while
		// keeping its vertical layout.
		if(Screen.width == 2436 && Screen.height == 1125)
        {
			SafeZone.SetParent(IPhoneXSafeZone);
			SafeZone.offsetMin = new Vector2(0, SafeZone.offsetMin.y);
			SafeZone.offsetMax = new Vector2(0, SafeZone.offsetMax.y);
			SafeZone.localScale = new Vector3(1, SafeZone.localScale.y, SafeZone.localScale.z);
		}

		//make a broadcast to adaptive quality to test device
		Messenger.Broadcast("HANDLE_QUALITY_TEST");
    }

    private void OnEnable()
    {
        // Each PlayerPrefs flag is cleared before navigating, so its cutscene plays once per win.
        // If both flags are set, both navigations are requested, the boss cutscene last.
        if (PlayerPrefs.GetInt("FirstWin") == 1)
        {
            PlayerPrefs.SetInt("FirstWin", 0);
            Managers.Display.NavigateTo(TScreen.InvasionCutscene);

        }

		if(PlayerPrefs.GetInt("FirstBossWin") == 1)
        {
            PlayerPrefs.SetInt("FirstBossWin", 0);
            Managers.Display.NavigateTo(TScreen.VictoryCutscene);
        }

        if (Portal)
          	Portal.SetActive(Managers.Missions.GetMission(1) != null);

        // Every AddListener here has a matching RemoveListener in OnDisable, so the two lists must
        // change together. UPDATED_DATA_BUILDINGS, UPDATED_DATA_USER and UPDATED_DATA_TASKS each
        // drive two handlers.
        Messenger.AddListener("UPDATED_DATA_BUILDINGS", RefreshBuildings);
        Messenger.AddListener("UPDATED_DATA_USER", RefreshPlayerLevel);
		Messenger.AddListener("UPDATED_DATA_USER", RefreshItems);
        Messenger.AddListener("UPDATED_DATA_TASKS", RefreshProgress);
        Messenger.AddListener("UPDATED_DATA_BUILDINGS", RefreshSelection);
        Messenger.AddListener("UPDATED_DATA_TASKS", RefreshSelection);
        Messenger.AddListener("UPDATED_DATA_QUESTS", RefreshQuest);
        Messenger.AddListener("UPDATED_DATA_INVENTORY", RefreshItems);

        Messenger<IHideoutSelectable>.AddListener("SELECTED_BUILDING", HighlighableSelected);
        Messenger<IHideoutSelectable>.AddListener("TAPPED_BUILDING", OnBuildingTapped);
		// The key must match the broadcaster's string exactly, including the spelling FOLOWER.
		Messenger<Transform, Transform>.AddListener("MAP_CREATE_WTC_FOLOWER",ConvertToWTCFollower);

		if(Managers.Store)
		{
			Managers.Store.CheckNewItems();
		}

		// The currency counters are filled here rather than in Refresh, so they update every time
		// the screen is enabled.
		RefreshItems();

		// ProfileSyncCheck waits one frame before checking whether an account sync prompt is
		// needed.
		StartCoroutine (ProfileSyncCheck ());
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", RefreshBuildings);
        Messenger.RemoveListener("UPDATED_DATA_USER", RefreshPlayerLevel);
        Messenger.RemoveListener("UPDATED_DATA_USER", RefreshItems);
        Messenger.RemoveListener("UPDATED_DATA_TASKS", RefreshProgress);
        Messenger.RemoveListener("UPDATED_DATA_BUILDINGS", RefreshSelection);
        Messenger.RemoveListener("UPDATED_DATA_TASKS", RefreshSelection);
        Messenger.RemoveListener("UPDATED_DATA_QUESTS", RefreshQuest);
        Messenger.RemoveListener("UPDATED_DATA_INVENTORY", RefreshItems);

        Messenger<IHideoutSelectable>.RemoveListener("SELECTED_BUILDING", HighlighableSelected);
        Messenger<IHideoutSelectable>.RemoveListener("TAPPED_BUILDING", OnBuildingTapped);

		Messenger<Transform, Transform>.RemoveListener("MAP_CREATE_WTC_FOLOWER",ConvertToWTCFollower);

    }
    #endregion

    #region Refresh
    /// <summary>
    /// The full redraw used by Start; item counters are left to OnEnable and the data events.
    /// </summary>
    private void Refresh()
    {
        RefreshPlayerLevel();
        RefreshBuildings();
        RefreshSelection();
        RefreshProgress();
        RefreshQuest();
		RefreshStoreHighlight();
    }

    private void RefreshPlayerLevel()
    {
        if (playerLevelLabel)
            playerLevelLabel.text = Managers.User.GetLevel().ToString();

        if (playerLevelFillBar)
            playerLevelFillBar.fillAmount = Managers.User.GetLevelProgress();
    }

	void RefreshBuildings()
    {

        if(roomUIList)
            roomUIList.Populate(Managers.Hideout.Cells);
    }

    void RefreshSelection()
    {
        
        // The selection panel shows, and the quest toast animator hides, only while the selection
        // has a cell. SelectionUI is populated even when the selection is null.
        if (selectionGroup)
            selectionGroup.SetActive(selection != null && selection.Cell != null);

        if (QuestAnimator)
            QuestAnimator.SetBool("isHidden", selection != null && selection.Cell != null);

        SelectionUI.Populate(selection);
    }
    void RefreshQuest()
    {
        if (QuestToast)
        {
            ServiceQuestData quest = Managers.Quests.GetToastedQuest();
            QuestToast.gameObject.SetActive(quest != null);
            QuestToast.Populate(quest);
        }
    }

    void RefreshProgress()
    {
		// Clearing the flag lets Update auto-complete tasks again now that the task list has been
		// refreshed.
		isCompletingTask = false;
        InProgressList.Populate(Managers.Task.Tasks);
        bool shouldShow = Managers.Task.Tasks != null && Managers.Task.Tasks.Count > 0;
        InProgressGroup.SetActive(shouldShow);
        // A non-empty task list reopens a collapsed panel. An empty list hides the group but
        // leaves the slide state as it is.
        if (shouldShow && !progressBarsShown)
        {
            ShowProgressBars(true);
        }
    }

    void RefreshItems()
    {
        // Counter item IDs: energy 1, scrap 2, cash 3, coin 4, XP 5. ClaimGenerator uses the same
        // IDs.
        cashElement.Populate(Managers.Inventory.GetItem(3));
        scrapElement.Populate(Managers.Inventory.GetItem(2));
        xpElement.Populate(Managers.Inventory.GetItem(5));
        coinElement.Populate(Managers.Inventory.GetItem(4));
        energyElement.Populate(Managers.Inventory.GetItem(1));
    }

    void RefreshStoreHighlight()
    {
        if (StoreHighlight == null)
            return;

        // The highlight banner is hidden when the store has no highlighted item.
        ServiceStoreItemData highlightedItem = Managers.Store.GetStoreHighlightItem();
        if (highlightedItem != null)
        {
            StoreHighlight.Populate(highlightedItem);
            StoreHighlight.gameObject.SetActive(true);
        }
        else
        {
            StoreHighlight.gameObject.SetActive(false);
        }
    }

    public void OnStoreHighlightPressed()
    {
        GoToStore();
    }
    #endregion

    #region In-Progress
    public void ToggleProgressBars()
    {
        ShowProgressBars(!progressBarsShown);
    }

    void ShowProgressBars(bool isShown)
    {
        progressBarsShown = isShown;

        // Tweens the panel's anchoredPosition.x from where it is now to the target over 0.2
        // seconds, so a toggle in mid-slide reverses smoothly. iTween calls ProgressBarsUpdate by
        // its name on this object at each step, so renaming that method stops the slide.
        iTween.ValueTo(InProgressGroup.gameObject, iTween.Hash(
            "time", 0.2f,
            "to", progressBarsShown ? InProgressToggle.x : InProgressToggle.y,
            "from", (InProgressGroup.transform as RectTransform).anchoredPosition.x,
            "onupdatetarget", this.gameObject,
            "onupdate", "ProgressBarsUpdate",
            "easetype", iTween.EaseType.easeInOutCubic));
    }

    void ProgressBarsUpdate(float f)
    {
        // Only x is replaced; the y of the anchored position is kept.
        Vector2 pos = (InProgressGroup.transform as RectTransform).anchoredPosition;
        pos.x = f;
        (InProgressGroup.transform as RectTransform).anchoredPosition = pos;
    }
    #endregion

    void OnBuildingTapped(IHideoutSelectable building)
    {
        building.OnTapped();
    }

    void HighlighableSelected(IHideoutSelectable highlightable)
    {
        // Selecting the building that is already selected fires OnHighlighted again without a
        // deselect. Choosing another one deselects the old one first, and passing null just clears
        // the selection.
        if (selection == highlightable)
        {
            if (selection != null)
                selection.OnHighlighted();
        }
        else
        {

            if (selection != null)
                selection.OnDeselected();

            selection = highlightable;

            if (selection != null)
                selection.OnHighlighted();
        }

        RefreshSelection();
        
    }

	IEnumerator ProfileSyncCheck()
	{

		// Waiting a frame lets the rest of this frame's enable and start work finish before any
		// sync prompt.
		yield return null;

		if (Managers.Authentication.RequiresSync) {
			Managers.Authentication.PromptAccountSync();
		}

	}

    #region Navigation
    void Update()
    {
        // The store badge shows while the StoreNotif preference equals 1.
        if (StoreNotification)
            StoreNotification.SetActive(PlayerPrefs.GetInt("StoreNotif") == 1);

        // Every task past its EndTime that can auto-complete is sent to Complete in this pass. The
        // flag then blocks further passes until RefreshProgress clears it, so a task is not
        // completed again on every frame.
        if(!isCompletingTask && Managers.Task.Tasks != null && !AssetUtils.IsNullOrEmpty(Managers.Task.Tasks))
        {
            foreach(ServiceTaskData task in Managers.Task.Tasks)
            {

                if (task.EndTime < AbstractManagers.GameTime.seconds && task.CanAutoComplete())
                {
                    isCompletingTask = true;
                    Managers.Task.Complete(task);
                }
            }
        }
        UpgradeNotification.gameObject.SetActive(Managers.Deck.CanUpgradeHeroInDeck());
        if (ChestNotification)
            ChestNotification.SetActive(Managers.Safes.CanAnySafeBeOpened());
        if(GuildNotification)
            GuildNotification.SetActive(Managers.Guild.HasInvites());
        if (SettingsNotification)
            SettingsNotification.SetActive(Managers.Mailbox.HasUnreadMail);
    }

    public void GoToMainMenu()
    {
        ResourcePopup.StaticLoadAndOpenPopup<SettingsPopup>();
    }

    public void GoToMission()
    {
        ResourcePopup.StaticLoadAndOpenPopup<MissionSelectionPopup>();
    }

    public void GoToStore()
    {
        // The store opens on its featured tab.
        GoToStoreTab(ServiceStoreCategoryData.FEATURED_TAB);
    }

    public void GoToStoreTab(int index)
    {
        StorePopup popup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
        popup.OnTabSelected(index);
    }

    public void GoToStoreResourcesTab(int id)
    {
        StorePopup popup = ResourcePopup.StaticLoadAndOpenPopup<StorePopup>();
        popup.OnTabSelected(ServiceStoreCategoryData.RESOURCES_TAB);
        // The scroll runs as a coroutine on this controller, after the resources tab has been
        // selected.
        StartCoroutine(popup.ScrollToId(id));
    }

    public void GoToVehicleMission()
    {
		Managers.Display.NavigateTo(TScreen.WorldMap);
    }

    public void GoToEditDeck()
    {
        ResourcePopup.StaticLoadAndOpenPopup<EditDeckPopup>();
    }

    public void GoToQuests()
    {
        ResourcePopup.StaticLoadAndOpenPopup<QuestPopup>();
    }
		
    public void GoToRiftMap()
    {
        Managers.Display.NavigateTo(TScreen.RiftMap);
    }

    public void GoToRewards()
    {
        Managers.Safes.LoadSafesPopup();
    }

	public void GoToLeaderboards()
	{
		ResourcePopup.StaticLoadAndOpenPopup<LeaderboardPopup> ();
	}

	public void GoToGuildScreen()
	{
		// Guild members get their guild popup filled with GuildData; everyone else gets the guild
		// search popup.
		if (Managers.Guild.IsInGuild) {
			GuildPopup guildPopup = ResourcePopup.StaticLoadAndOpenPopup<GuildPopup> ();
			if (guildPopup != null) {
				guildPopup.Populate (Managers.Guild.GuildData);
			}
		} else {
			GuildSearchPopup guildSearchPopup = ResourcePopup.StaticLoadAndOpenPopup<GuildSearchPopup> ();
			if (guildSearchPopup != null) {
				guildSearchPopup.Populate ();
			}
		}
	}

    #endregion

    public void ClaimGenerator(ServiceItemDefinition item)
    {
        Transform target;
        // The HUD icon that is punched matches the claimed item's ID, and any other ID punches the
        // scrap icon.
        switch(item.ItemID)
        {
            case 2:
                target = scrapElement.Icon.transform;
                break;
            case 3:
                target = cashElement.Icon.transform;
                break;
            case 4:
                target = coinElement.Icon.transform;
                break;
            default:
                target = scrapElement.Icon.transform;
                break;
        }
        iTween.PunchScale(target.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.0f);
    }
    #region Drag & Drop
    [SerializeField]
    private Canvas worldSpaceCanvas;
    [SerializeField]
    private MapCameraController camController;
    [SerializeField]
    private Transform HUDElementGroup;

    // The object that is being dragged. 
    GameObject m_DraggingIcon;
    // The rectangle that the object is being dragged on. 
    RectTransform m_DraggingPlane;

    // Indicates whether the object can be dragged against the surfaces of objects in the world space.
    public bool dragOnSurfaces = true;

    // The method that is called when beginning to drag the object. 
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The containing canvas. 
        var canvas = GetComponentInParent<Canvas>();
        // This local canvas hides the canvas field. It is whichever Canvas sits above this object,
        // and the drag does nothing without one.
        if (canvas == null)
            return;

        // Generate an object to serve as a drag indicator. 
        m_DraggingIcon = new GameObject("icon");

        // Parenting without keeping the world position and moving the icon to last sibling draws
        // it on top of the rest of the canvas.
        m_DraggingIcon.transform.SetParent(canvas.transform, false);
        m_DraggingIcon.transform.SetAsLastSibling();

        var image = m_DraggingIcon.AddComponent<Image>();

        // The icon copies this object's own Image sprite at native size, so this object needs an
        // Image.
        image.sprite = GetComponent<Image>().sprite;
        image.SetNativeSize();

        // With dragOnSurfaces the icon starts on this object's rect and then follows whatever rect
        // the pointer enters; otherwise it stays on the canvas plane.
        if (dragOnSurfaces)
            m_DraggingPlane = transform as RectTransform;
        else
            m_DraggingPlane = canvas.transform as RectTransform;

        SetDraggedPosition(eventData);
    }

    // The method that is called when dragging the object. 
    public void OnDrag(PointerEventData data)
    {
        if (m_DraggingIcon != null)
            SetDraggedPosition(data);
    }

    // The method that is called when setting the position.
    private void SetDraggedPosition(PointerEventData data)
    {
        // The entered object becomes the plane only if its transform is a RectTransform.
        if (dragOnSurfaces && data.pointerEnter != null && data.pointerEnter.transform as RectTransform != null)
            m_DraggingPlane = data.pointerEnter.transform as RectTransform;

        RectTransform rt = m_DraggingIcon.GetComponent<RectTransform>();
        Vector3 globalMousePos;
        // The pointer is projected onto the plane through the press camera. When the projection
        // fails, the icon keeps its last position and rotation.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlane, data.position, data.pressEventCamera, out globalMousePos))
        {
            rt.position = globalMousePos;
            rt.rotation = m_DraggingPlane.rotation;
        }
    }

    // The method that is called when specifying the end of the drag. 
    public void OnEndDrag(PointerEventData eventData)
    {
        // Unity treats a destroyed object as null, so OnDrag does nothing until the next
        // OnBeginDrag.
        if (m_DraggingIcon != null)
            Destroy(m_DraggingIcon);
    }
    #endregion

    public void DebugAddItem(int itemID)
    {
        // Each call adds 100 of the given item.
        Managers.Inventory.AddUserItem(itemID, 100);
    }

    public void OnCashAddButtonPressed()
    {
        // Each add button opens the resources tab scrolled to a fixed store ID, while the coin
        // button opens the gem tab instead.
        GoToStoreResourcesTab(501);
    }

    public void OnScrapAddButtonPressed()
    {
        GoToStoreResourcesTab(511);
    }

    public void OnXPAddButtonPressed()
    {
        GoToStoreResourcesTab(521);
    }

    public void OnCoinAddButtonPressed()
    {
        GoToStoreTab(ServiceStoreCategoryData.GEM_TAB);
    }
    public void ConvertToWTCFollower(Transform follower, Transform target)
    {
        if(follower == null || target == null)
        {
            Debug.LogWarning("Unable to convert to WCTFollower because of null transform.");
            return;
        }
        // The follower moves under the world-space canvas at unit scale; target is only checked
        // for null.
        follower.SetParent(worldSpaceCanvas.transform);
        follower.localScale = Vector3.one;
    }
    public void CreateHUDFollower(GameObject target)
    {
        // A new anchor object named after the target is placed at the origin of BuildingFollowers.
        GameObject heroPopupFollower = new GameObject(target.name);
        heroPopupFollower.transform.parent = BuildingFollowers;
        heroPopupFollower.transform.localPosition = Vector3.zero;

        var existingWTC = target.GetComponent<WorldToCanvasFollower>();
        // A target that already has a WorldToCanvasFollower just gets the new anchor. Otherwise a
        // new follower ties the anchor and target through the screen canvas and the UI camera.
        if(existingWTC)
        {
            // The previous follower object is destroyed after one second.
            if (existingWTC.follower)
                Destroy(existingWTC.follower.gameObject, 1);
            existingWTC.follower = heroPopupFollower.transform;
        }
        else
            WorldToCanvasFollower.CreateFollower(heroPopupFollower.transform, target.transform, canvas, uiCamera);
        
    }
}
