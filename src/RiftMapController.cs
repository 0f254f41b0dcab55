/*
 * Drives the rift map screen. OnEnable subscribes to data messages and refreshes the quest toast,
 * then either marks the manager's existing nodes as new or requests map data. After that it builds
 * node objects, centers the camera, draws vehicle paths and fits the camera bounds, in that order.
 * Nodes and paths are spawned by cloning template objects in the scene, each with a label clone
 * that follows it. OnDisable removes the same six listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RiftMapController : MonoBehaviour
{
    [SerializeField]
    private MapCameraController camController;
    [SerializeField]
    private Transform IPhoneXSafeZone;

    [SerializeField]
    private RectTransform safeGroup;

    [SerializeField]
    private QuestElement Quest;
    [SerializeField]
    private Transform ColliderPlane;
    [SerializeField]
    private GameObject RiftNodeElement;
    [SerializeField]
    private GameObject RiftNodeLabelElement;
    [SerializeField]
    private GameObject LinePath;

    private Dictionary<string, RiftMapNode> mapNodes;
    /// <summary>
    /// Added to each horizontal axis of the collider plane scale in RefreshBoundary.
    /// </summary>
    private int buffer = 100;


    private void Start()
    {
        // For Iphone X Specifically, shift GUI
        if (Screen.width == 2436 && Screen.height == 1125)
        {
            // The safe group is reparented under the safe-zone transform with its left and right
            // offsets zeroed, so its horizontal edges sit on its anchors, and its x scale reset to
            // 1.
            safeGroup.SetParent(IPhoneXSafeZone);
            safeGroup.offsetMin = new Vector2(0f, safeGroup.offsetMin.y);
            safeGroup.offsetMax = new Vector2(0f, safeGroup.offsetMax.y);
            safeGroup.localScale = new Vector3(1f, safeGroup.localScale.y, safeGroup.localScale.z);
        }

    }

    void OnEnable()
    {
        // The spawned-node map starts empty on each enable, so RefreshMapNodes below treats every
        // node in NewNodes as not yet spawned.
        mapNodes = new Dictionary<string, RiftMapNode>();

        Messenger.AddListener("UPDATED_DATA_QUESTS", this.RefreshQuest);
        Messenger.AddListener("RIFT_MAP_UPDATE_DATA", this.RefreshMapNodes);
        Messenger.AddListener("RIFT_MAP__UPDATE_BOUNDARY", this.RefreshBoundary);
        Messenger<Vector3>.AddListener("MAP_CAMERA_BOUND_REACHED", Managers.RiftMap.HandleBoundReached);
        Messenger.AddListener("RIFT_MAP_UPDATE_PATHS", this.RefreshPaths);
        Messenger<RiftMapPathData>.AddListener("RIFT_MAP_ADD_PATH", this.PopulateAirshipPath);
        
        RefreshQuest();

		// HasExistingNodes decides between reusing cached nodes and requesting fresh data.
		// RefreshMapNodes runs right after either way, using whatever NewNodes holds at that
		// point.
		if (Managers.RiftMap.HasExistingNodes)
		{
			Managers.RiftMap.SetAllNodesNew();
		}
		else
		{
			Managers.RiftMap.GetMapData();
		}
		
        RefreshMapNodes();
        CenterMap();
        RefreshPaths();
        RefreshBoundary();
    }

    void CenterMap()
    {
        // The camera pans to the first target available: a viewing user (cleared after use), then
        // the current user, then the first new node. With none of these, the camera is left as is.
        if (Managers.RiftMap.ViewingUser != null)
        {
            // after battle, camera should pan in to your current node
            Messenger<Vector3>.Broadcast("PAN_IMMEDIATE_TO_RIFT_NODE", Managers.RiftMap.ViewingUser.WorldLocation);

            // clear the viewing user information
            Managers.RiftMap.ClearViewingUser();
        }
        else if (Managers.RiftMap.CurrentUser != null)
        {
            // upon opening the map, center in on your character
            // Really just makes the app seem more dynamic
            Messenger<Vector3>.Broadcast("PAN_IMMEDIATE_TO_RIFT_NODE", Managers.RiftMap.CurrentUser.WorldLocation);
        }
        else if (!Managers.RiftMap.NewNodes.IsNullOrEmpty())
        {
            Messenger<Vector3>.Broadcast("PAN_IMMEDIATE_TO_RIFT_NODE", Managers.RiftMap.NewNodes[0].WorldLocation);
        }
    }

    void OnDisable()
    {
        Messenger.RemoveListener("UPDATED_DATA_QUESTS", this.RefreshQuest);
        Messenger.RemoveListener("RIFT_MAP_UPDATE_DATA", this.RefreshMapNodes);
        Messenger.RemoveListener("RIFT_MAP__UPDATE_BOUNDARY", this.RefreshBoundary);
        Messenger<Vector3>.RemoveListener("MAP_CAMERA_BOUND_REACHED", Managers.RiftMap.HandleBoundReached);
        Messenger.RemoveListener("RIFT_MAP_UPDATE_PATHS", this.RefreshPaths);
        Messenger<RiftMapPathData>.RemoveListener("RIFT_MAP_ADD_PATH", this.PopulateAirshipPath);
    }

    public void RefreshMapNodes()
    {
        if (RiftNodeElement)
        {
            // Nodes already keyed in mapNodes are skipped, so repeated RIFT_MAP_UPDATE_DATA
            // messages only add new ones.
            foreach (ServiceRiftMapNode node in Managers.RiftMap.NewNodes)
            {
                if (node != null && !mapNodes.ContainsKey(node.Id))
                {
                    // No node is spawned on the current user's own tile. With no current user,
                    // every node is spawned.
                    if (Managers.RiftMap.CurrentUser == null || node.X != Managers.RiftMap.CurrentUser.X || node.Y != Managers.RiftMap.CurrentUser.Y)
                    {
                        // Clones share the template's parent. The label clone is attached as the
                        // node's follower before it is populated.
                        GameObject gameObject = Instantiate(RiftNodeElement, RiftNodeElement.transform.parent);
                        RiftMapNode riftNode = gameObject.GetOrAddComponent<RiftMapNode>();
                        riftNode.Populate(node);
                        if (riftNode && RiftNodeLabelElement)
                        {
                            GameObject labelObject = Instantiate(RiftNodeLabelElement, RiftNodeLabelElement.transform.parent);
                            RiftMapNodeLabel riftNodeLabel = labelObject.GetOrAddComponent<RiftMapNodeLabel>();
                            riftNode.Follower = labelObject.transform;
                            riftNodeLabel.Populate(node);
                        }
                        mapNodes[node.Id] = riftNode;
                    }
                }
            }
        }
    }

    public void RefreshBoundary()
    {
        // The collider plane is centered on the bounds in x and z, keeping its height, and each
        // horizontal scale is a quarter of the extent plus buffer. For example, extents.x 400
        // gives 400 / 4 + 100 = 200.
        camController.CamBounds = (Managers.RiftMap.CameraBounds);
        ColliderPlane.position = new Vector3(Managers.RiftMap.CameraBounds.center.x, ColliderPlane.position.y, Managers.RiftMap.CameraBounds.center.z);
        ColliderPlane.localScale = new Vector3(Managers.RiftMap.CameraBounds.extents.x / 4 + buffer, ColliderPlane.localScale.y, Managers.RiftMap.CameraBounds.extents.z / 4 + buffer);
    }

    public void RefreshPaths()
    {
        // Each call spawns one path object per current vehicle path, whether or not that path was
        // drawn before.
        foreach (RiftMapPathData path in Managers.Vehicle.UserVehiclePaths)
        {
            PopulateAirshipPath(path);
        }
    }

    void PopulateAirshipPath(RiftMapPathData path)
    {
        if (LinePath)
        {
            // Each path gets its own label clone, which is set as the path's follower before both
            // are populated.
            GameObject obj = Instantiate(LinePath, LinePath.transform.parent);
            RiftMapPath riftPath = obj.GetComponent<RiftMapPath>();

            GameObject labelObject = Instantiate(RiftNodeLabelElement, RiftNodeLabelElement.transform.parent);
            RiftMapNodeLabel riftNodeLabel = labelObject.GetOrAddComponent<RiftMapNodeLabel>();

            riftPath.SetFollower(riftNodeLabel.transform);

            riftNodeLabel.Populate(riftPath);
            riftPath.Populate(path, true);
        }
    }

    public void OnTapBackButton()
    {
        Managers.Display.NavigateTo(TScreen.Hideout);
    }

    void RefreshQuest()
    {
        // The quest element is hidden when no quest is toasted, but it still receives Populate
        // with null.
        if (Quest)
        {
            ServiceQuestData questData = Managers.Quests.GetToastedQuest();
            Quest.gameObject.SetActive(questData != null);
            Quest.Populate(questData);
        }
    }
}
