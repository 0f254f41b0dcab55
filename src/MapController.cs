/*
 * Drives the world map screen. It picks which world to show from screen parameters or the saved
 * selection, then loads that world's scene additively, or loads the map picker scene when no world
 * is known. It then fills the scene's MapNodeHandler with the hideout and the world's missions,
 * keyed by placement. Messenger events feed point selection, scouting navigation, HUD element
 * creation and quest refreshes into it. These listeners, the sceneLoaded hook and the static
 * Instance exist only while the component is enabled. LoadScene relies on OnSceneLoaded to find
 * the handler, and POISelection reads the interactablePoints map that LoadScene rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class MapController : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so it is null whenever no enabled map controller
	/// exists.
	/// </summary>
	public static MapController Instance = null;
	#region Inspector data

	[SerializeField]
	private Camera mapCamera;
	[SerializeField]
	private MapCameraController camController;

	[SerializeField]
	private MapNode Hideout;

	[SerializeField]
	private List<POIFilterData> filterButtons;

	[SerializeField]
	private VehicleNavigator vehicleNav;

	[SerializeField]
	private Transform HUDElementGroup;

	[SerializeField]
	private Transform IPhoneXSafeZone;

	[SerializeField]
	private RectTransform filtersGroup;

	[SerializeField]
	private RectTransform safeGroup;

	[SerializeField]
	private GameObject selectionObject;

	[SerializeField]
	private Canvas HudCanvas;

	public QuestElement QuestToast;

	#endregion


	#region Properties
	public WorldMapSelectionController SelectionController { get; set; }

	#endregion

	#region Fields

	private MapNodeHandler mapNodeHandler;
	private List<MapNodeHudElement> hudNodes = new List<MapNodeHudElement>();
	private int worldID;
	private string battleID;
	private ServiceWorldMapData mapData;
	/// <summary>
	/// Keyed by location ID, either the hideout's LocationID or a mission's MissionPlacement;
	/// rebuilt on each LoadScene and read by POISelection to find the data behind a selected point.
	/// </summary>
	private Dictionary<string, ServiceData> interactablePoints = new Dictionary<string, ServiceData>();

	[SerializeField]
	private Canvas hudCanvas;
	public float Distance = 100;

	#endregion

	#region Inner Classes

	[System.Serializable]
	private class POIFilterData
	{
		public int POIType;
		public bool isActive;
		public ToggleButton button;
	}

	#endregion

	#region Getters & Setters

	/// <summary>
	/// A type listed in filterButtons returns its toggle state; a type with no entry returns true,
	/// so unfiltered point types are shown.
	/// </summary>
	public bool IsPOITypeShown(int type)
	{
		foreach (POIFilterData filterData in this.filterButtons)
		{
			if (filterData.POIType == type)
				return filterData.isActive;
		}

		return true;
	}

	public Camera GetCamera()
	{
		return this.mapCamera;
	}

	#endregion

	#region Life Cycle
	private void Start()
	{
		if (this.selectionObject)
			this.selectionObject.SetActive(false);

		// Only this exact resolution triggers the reparenting; each group's horizontal offsets are
		// zeroed and its x scale reset to 1, so it spans the safe zone's width while keeping its
		// vertical layout.
		if (Screen.width == 2436 && Screen.height == 1125) // iphone x
		{
			//move filters to safe zone
			this.filtersGroup.SetParent(this.IPhoneXSafeZone);
			this.filtersGroup.offsetMin = new Vector2(0, this.filtersGroup.offsetMin.y);
			this.filtersGroup.offsetMax = new Vector2(0, this.filtersGroup.offsetMax.y);
			this.filtersGroup.localScale = new Vector3(1, this.filtersGroup.localScale.y, this.filtersGroup.localScale.z);

			//move back button to safe zone
			this.safeGroup.SetParent(this.IPhoneXSafeZone);
			this.safeGroup.offsetMin = new Vector2(0, this.safeGroup.offsetMin.y);
			this.safeGroup.offsetMax = new Vector2(0, this.safeGroup.offsetMax.y);
			this.safeGroup.localScale = new Vector3(1, this.safeGroup.localScale.y, this.safeGroup.localScale.z);
		}

		// Runs the world pick once at startup; the listeners from OnEnable are already registered
		// by then.
		OnSceneParametersUpdated();
	}

	private void OnEnable()
	{
		Messenger<string>.AddListener(MsgConst.MAP_POINT_SELECTION, POISelection);
		Messenger<ServiceScoutingData>.AddListener(MsgConst.MAP_ATTEMPT_MISSION_SELECTION, OnNavToNode);
		Messenger<MapNode>.AddListener(MsgConst.MAP_CREATE_HUD_ELEMENT, OnHUDElementCreated);
		Messenger<Transform, Transform>.AddListener(MsgConst.MAP_CREATE_WTC_FOLOWER, ConvertToWTCFollower);
		Messenger.AddListener(MsgConst.UPDATED_DATA_QUESTS, RefreshQuest);
		SceneManager.sceneLoaded += OnSceneLoaded;

		// In adventure mode V3 the camera bounds widen to half-extents of 300 on x and 500 on z.
		if (Managers.Map.AdventureModeV3)
			this.camController.CameraBounds.extents = new Vector3(300, 0, 500);

		Instance = this;
	}
	private void OnDisable()
	{
		Messenger<string>.RemoveListener(MsgConst.MAP_POINT_SELECTION, POISelection);
		Messenger<ServiceScoutingData>.RemoveListener(MsgConst.MAP_ATTEMPT_MISSION_SELECTION, OnNavToNode);
		Messenger<MapNode>.RemoveListener(MsgConst.MAP_CREATE_HUD_ELEMENT, OnHUDElementCreated);
		Messenger<Transform, Transform>.RemoveListener(MsgConst.MAP_CREATE_WTC_FOLOWER, ConvertToWTCFollower);
		Messenger.RemoveListener(MsgConst.UPDATED_DATA_QUESTS, RefreshQuest);
		SceneManager.sceneLoaded -= OnSceneLoaded;
		// Reporting is paused only when a world was loaded, since the section name comes from
		// mapData.
		if (this.mapData != null)
			Managers.Performance.PauseReporting(Managers.Performance.GetWorldMapSection(this.mapData.Name));

		Instance = null;
	}

	public void OnSceneParametersUpdated()
	{
		// A battle ID passed through screen parameters fixes the world to that battle's world; a
		// missing key leaves battleID null, which LoadScene later replaces with the world's next
		// mission.
		battleID = Managers.Display.ScreenParams.ContainsKey("select_battle_id") ? Managers.Display.ScreenParams["select_battle_id"] as string : null;
		ServiceMissionDefinition battle = Managers.Missions.GetBattle(battleID);

		// Without a battle, the world picked last (also by the older MapSelection picker) is shown.
		if (battle != null)
			worldID = battle.WorldID;
		else if (worldID <= 0)
			worldID = Managers.Map.SelectedMapID;

		// A worldID still at zero or below means neither a battle nor a saved selection named a
		// world, so the picker scene is loaded instead.
		if (worldID <= 0)
			StartCoroutine(LoadSelectionScene());
		else
		{
			mapData = Managers.Map.GetMap(worldID);

			if (mapData == null)
			{
				// A world ID without map data sends the player back to the hideout screen.
				Managers.Display.NavigateTo(TScreen.Hideout);
				return;
			}

			StartCoroutine(LoadScene());
		}
		// Parameters are consumed here so a later call does not reuse the same battle selection.
		Managers.Display.ScreenParams.Clear();
		RefreshQuest();
	}

	public void SelectWorld(int worldID, string battleId = null)
	{
		if (!string.IsNullOrEmpty(battleId))
			this.battleID = battleId;

		// Writing through to Managers.Map.SelectedMapID makes this world the fallback used by
		// OnSceneParametersUpdated when no battle is given.
		this.worldID = Managers.Map.SelectedMapID = worldID;

		if (this.SelectionController)
			this.SelectionController.gameObject.SetActive(false);
		mapData = Managers.Map.GetMap(Managers.Map.SelectedMapID);

		if (mapData == null)
		{
			Managers.Display.NavigateTo(TScreen.Hideout);
			return;
		}

		StartCoroutine(LoadScene());
	}

	IEnumerator LoadSelectionScene()
	{
		yield return SceneManager.LoadSceneAsync("MapSelectionV2", LoadSceneMode.Additive);
		Managers.Performance.MarkLoadCompleted(Managers.Performance.GetWorldMapSection("MapSelectionV2"));
	}

	IEnumerator LoadScene(bool isAdditive = true)
	{
		// An asset bundle ID of 0 means the scene is loaded without a bundle.
		if (mapData.Scene.assetBundleID != 0)
			DorvaDex.AbstractManagers.AssetBundles.loadBundle(mapData.Scene.assetBundleID, true);

		// A world already showing (SelectWorld on the map screen) is repopulated, not loaded again.
		if (!SceneManager.GetSceneByName(mapData.Scene.assetName).isLoaded)
			yield return SceneManager.LoadSceneAsync(mapData.Scene.assetName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);

		// Cleared and rebuilt on each load so points from a previously shown world do not remain.
		interactablePoints.Clear();
		// The hideout entry goes in first, so a mission placed on the hideout's location is
		// skipped by the duplicate check below.
		if (Hideout)
			interactablePoints.Add(Hideout.LocationID, new ServiceHideoutPOIData(true));

		// When several missions share a placement, only the first one returned is kept; later ones
		// are skipped rather than throwing on Add.
		foreach (ServiceMissionDefinition mission in Managers.Missions.GetMissions(mission => mission.WorldID == this.mapData.ID))
		{
			if (interactablePoints.ContainsKey(mission.MissionPlacement))
			{
				continue;
			}
			interactablePoints.Add(mission.MissionPlacement, mission);
		}

		// Waits one frame at a time until OnSceneLoaded has found the MapNodeHandler and it
		// reports ready, so Populate always runs against a ready handler.
		while (mapNodeHandler == null || !mapNodeHandler.IsReady)
		{
			yield return null;
		}

		if (mapNodeHandler)
			mapNodeHandler.Populate(interactablePoints, true);

		// With no battle requested, the world's next mission is selected so the camera and popup
		// open on it.
		if (this.battleID == null)
			this.battleID = Managers.Missions.GetNextMissionByWorld(this.worldID);

		if (!string.IsNullOrEmpty(this.battleID))
			SelectBattleByID(this.battleID);

		Managers.Performance.MarkLoadCompleted(Managers.Performance.GetWorldMapSection(mapData.Scene.assetName));
	}

	// Occurs after playing scene is async loaded and activated
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		// Only the loaded scene whose name matches the current world's scene asset is searched;
		// the loop stops at the first root object carrying a MapNodeHandler, and an already found
		// handler is kept.
		if (mapData != null && mapData.Scene != null && scene.name == mapData.Scene.assetName)
		{
			GameObject[] rootGameObjects = scene.GetRootGameObjects();
			for (int i = 0; mapNodeHandler == null && i < rootGameObjects.Length; i++)
				mapNodeHandler = rootGameObjects[i].GetComponent<MapNodeHandler>();
		}
	}

	private void SelectBattleByID(string battleID)
	{
		//Select latest completed mission or mission set to override to
		ServiceMissionDefinition mission = Managers.Missions.GetBattle(battleID);

		// Falls back to the latest completed mission when the ID names no battle.
		if (mission != null)
			Messenger<string>.Broadcast("MAP_POINT_SELECTION", mission.MissionPlacement);
		else
			Messenger<string>.Broadcast("MAP_POINT_SELECTION", Managers.Missions.GetLatestCompletedMission().MissionPlacement);
	}

	private void POISelection(string selectedLocationID)
	{
		// The marker is hidden first, so an empty location ID simply clears the selection and
		// stops.
		this.selectionObject.SetActive(false);

		if (string.IsNullOrEmpty(selectedLocationID))
			return;

		if ( camController != null)
		{
			MapNode selectedMapNode = this.mapNodeHandler.GetMapNodeFromLocation(selectedLocationID);

			// A location with no node ends here, before any popup is opened or filled.
			if (selectedMapNode == null)
				return;

			camController.TweenPanTo(selectedMapNode.transform.position);

			// The selection marker appears only in adventure modes V2 and V3; other modes get only
			// the camera pan.
			if (Managers.Map.AdventureModeV2 || Managers.Map.AdventureModeV3)
			{
				selectionObject.transform.position = selectedMapNode.transform.position;
				selectionObject.SetActive(true);
			}
		}

		// Unknown location IDs yield null data.
		ServiceData data = this.interactablePoints.ContainsKey(selectedLocationID) ? this.interactablePoints[selectedLocationID] : null;

		// The open details popup is refilled (it ignores a repeat of its mission); one is opened otherwise.
		MapLocationDetailsPopup popup = FindObjectOfType<MapLocationDetailsPopup>();
		if (popup == null)
			popup = ResourcePopup.StaticLoadAndOpenPopup<MapLocationDetailsPopup>();
		if(popup != null)
			popup.Populate(data);
	}

	private void OnNavToNode(ServiceScoutingData scoutingData)
	{
		MapNode dest = this.mapNodeHandler.GetMapNodeFromLocation(scoutingData.LocationID);

		NavMeshPath path = new NavMeshPath();

		NavMeshHit hit = new NavMeshHit();

		Vector3? start = null;
		// Both ends are snapped to the nearest NavMesh point within Distance units (100 by
		// default) of the hideout and of the destination node; if either is farther away, its
		// value stays empty and the error below is logged.
		if (NavMesh.SamplePosition(Hideout.transform.position, out hit, this.Distance, NavMesh.AllAreas))
			start = hit.position;

		Vector3? end = null;
		if (NavMesh.SamplePosition(dest.transform.position, out hit, this.Distance, NavMesh.AllAreas))
			end = hit.position;

		if (start.HasValue && end.HasValue)
		{
			if (NavMesh.CalculatePath(start.Value, end.Value, NavMesh.AllAreas, path))
			{
				// A partial path still passes, since only PathInvalid is rejected; the mission is
				// started before the vehicle is given the path to follow.
				if (path.status != NavMeshPathStatus.PathInvalid)
				{
					scoutingData.StartMission();
					vehicleNav.Populate(scoutingData, path);
				}
			}
		}
		else
		{
			Debug.LogError("Start and End point of navigation are not close enough to NavMesh");
		}
	}

	public Canvas GetHudCanvas()
	{
		return this.hudCanvas;
	}

	private void OnHUDElementCreated(MapNode mapNode)
	{
		MapNodeHudElement hudElement = null;

		MapNodeHudElement elementResource = Resources.Load<MapNodeHudElement>(MapNodeHudElement.ResourcePath);

		if (elementResource != null)
			hudElement = AssetUtils.CreateChild(HUDElementGroup, elementResource);

		if (hudElement == null)
		{
			Debug.LogWarning("Unable to create Map Node HUD Element.");
			return;
		}

		// Tapping the HUD element forwards to the node's own tap handler.
		hudElement.TappedCallback = mapNode.OnTapped;
		this.hudNodes.Add(hudElement);

		if (camController.ZoomChange == null)
			camController.ZoomChange = hudElement.ZoomDistanceChange;
		else
			camController.ZoomChange += hudElement.ZoomDistanceChange;

		// The element was already created under HUDElementGroup, so it is neither reparented nor
		// reset to identity here.
		ConvertToWTCFollower(hudElement.transform, mapNode.FollowPoint, false, false);
	}

	/// <summary>
	/// Two-argument form registered for the MAP_CREATE_WTC_FOLOWER message: it reparents the
	/// follower under HUDElementGroup and resets its scale and rotation.
	/// </summary>
	public void ConvertToWTCFollower(Transform follower, Transform target)
	{ 
		ConvertToWTCFollower(follower, target, true, true); 
	}

	public void ConvertToWTCFollower(Transform follower, Transform target, bool reparent, bool setToIdentity)
	{
		if (follower == null || target == null)
		{
			Debug.LogWarning("Unable to convert to WCTFollower because of null transform.");
			return;
		}

		if (reparent)
			follower.SetParent(HUDElementGroup);

		if (setToIdentity)
		{
			follower.localScale = Vector3.one;
			follower.rotation = Quaternion.identity;
		}

		// The follower is expected to carry an IMapZoomHandler component; its ZoomDistanceChange
		// is added to the camera controller's zoom callback alongside those already registered.
		IMapZoomHandler mapZoomHandler = follower.GetComponent<IMapZoomHandler>();

		if (camController.ZoomChange == null)
			camController.ZoomChange = mapZoomHandler.ZoomDistanceChange;
		else
			camController.ZoomChange += mapZoomHandler.ZoomDistanceChange;

		// Creates the world-to-canvas link that places the follower over target on hudCanvas, as
		// seen from the map camera.
		WorldToCanvasFollower.CreateFollower(follower.transform, target, this.hudCanvas, this.camController.mapCam);
	}

	public void ShowEmptyMapNodes(bool showNodes = true)
	{

	}

	#endregion

	#region Actions

	public void OnTapBackButton()
	{
		Managers.Display.NavigateTo(TScreen.Hideout);
	}

	public void OnTapMapSelectionButton()
	{
		Managers.Display.NavigateTo(TScreen.MapSelection);
	}

	public void OnTapFilterButton(int type)
	{
		// Flips, together, the stored state read by IsPOITypeShown, the button's visual toggle and
		// the handler's HUD elements for that point type; a type with no filter entry does
		// nothing.
		int index = this.filterButtons.FindIndex(b => b.POIType == type);

		if (index >= 0)
		{
			filterButtons[index].isActive = !filterButtons[index].isActive;
			filterButtons[index].button.Toggle();
			this.mapNodeHandler.ToogleHudElements((MapManager.MapPointType)type);
		}
	}

	private void RefreshQuest()
	{
		if (this.QuestToast)
		{
			ServiceQuestData quest = Managers.Quests.GetToastedQuest();
			// The toast is hidden when no quest is toasted, but Populate is still called with the
			// null quest.
			this.QuestToast.gameObject.SetActive(quest != null);
			this.QuestToast.Populate(quest);
		}
	}
	#endregion
}
