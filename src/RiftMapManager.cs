using System.Collections.Generic;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Holds the rift map: the player's own base ("rift_map_home"), the nodes around it
/// ("rift_map_nodes") and the grid area fetched so far ("rift_map_bounds", widened by the nodes
/// and by each fetch at the camera's edge). Grid cells are tileSize world units apart. It also
/// sends ships out and home, rebuilds the trips of ships already under way, and fetches another
/// player's base for a visit ("player_base_data").
/// </summary>
public class RiftMapManager : AbstractManager {
	[SerializeField]
	private float tileSize = 20f;
	[SerializeField]
	private float secondsPerTile = 60f;
	[SerializeField]
	private int fetchSize = 10;

	private List<ServiceRiftMapNode> nodes = new List<ServiceRiftMapNode>();
	private List<ServiceRiftMapNode> newNodes = new List<ServiceRiftMapNode>();
	private bool hasArea;
	private int xMin, yMin, xMax, yMax;
	private bool fetching;
	private bool restorePaths;

	public ServiceRiftMapNode CurrentUser { get; private set; }
	public ServiceRiftMapNode ViewingUser { get; private set; }
	public List<ServiceHideoutCellData> PlayerCells { get; private set; }
	public string PlayerName { get; private set; }

	/// <summary>
	/// The nodes the map screen has not placed yet.
	/// </summary>
	public List<ServiceRiftMapNode> NewNodes { get { return newNodes; } }
	public bool HasExistingNodes { get { return nodes.Count > 0; } }

	/// <summary>
	/// The fetched area in world space, flat (y = 0).
	/// </summary>
	public Bounds CameraBounds {
		get {
			Bounds bounds = new Bounds();
			if (hasArea)
				bounds.SetMinMax(GetPosition(xMin, yMin), GetPosition(xMax, yMax));
			return bounds;
		}
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public override void OnAPIResponse(JSONObject json) {
		bool changed = false;
		JSONObject home;
		if (json.TryGetField("rift_map_home", out home)) {
			int x, y;
			string id;
			home.FieldValue("x", out x, 0);
			home.FieldValue("y", out y, 0);
			home.FieldValue("id", out id, string.Empty);
			CurrentUser = new ServiceRiftMapNode(x, y, id, home.GetField("image_asset"));
			Include(x, y);
			changed = true;
		}
		if (json.HasField("rift_map_nodes")) {
			List<ServiceRiftMapNode> received = new List<ServiceRiftMapNode>();
			json.FieldValue("rift_map_nodes", ref received);
			foreach (ServiceRiftMapNode node in received) {
				nodes.RemoveAll(n => n.Id == node.Id);
				nodes.Add(node);
				newNodes.RemoveAll(n => n.Id == node.Id);
				newNodes.Add(node);
				Include(node.X, node.Y);
				if (CurrentUser == null && node.Type == ServiceRiftMapNode.NodeType.PlayerNode && node.UserId == AbstractManagers.UserID)
					CurrentUser = node;
			}
			changed = true;
		}
		JSONObject area;
		if (json.TryGetField("rift_map_bounds", out area)) {
			int x0, y0, x1, y1;
			area.FieldValue("x_min", out x0, 0);
			area.FieldValue("y_min", out y0, 0);
			area.FieldValue("x_max", out x1, 0);
			area.FieldValue("y_max", out y1, 0);
			Include(x0, y0);
			Include(x1, y1);
			changed = true;
		}
		if (changed || json.HasField("user_vehicle_data"))
			restorePaths = true;
		if (changed) {
			Messenger.Broadcast("RIFT_MAP_UPDATE_DATA");
			Messenger.Broadcast("RIFT_MAP__UPDATE_BOUNDARY");
		}
	}

	/// <summary>
	/// Runs after every manager has read the reply, so the ships and the nodes are both current.
	/// </summary>
	void Update() {
		if (restorePaths) {
			restorePaths = false;
			RestoreVehiclePaths();
		}
	}

	/// <summary>
	/// Gives a trip to each ship that is out (launched, not yet home) and has none, when its
	/// destination node is known.
	/// </summary>
	private void RestoreVehiclePaths() {
		if (Managers.Vehicle == null)
			return;
		foreach (ServiceUserVehicleData vehicle in Managers.Vehicle.UserVehicles) {
			if (vehicle.LaunchTime <= 0 || vehicle.ReturnTime <= GameTime.seconds)
				continue;
			bool hasPath = false;
			foreach (RiftMapPathData path in Managers.Vehicle.UserVehiclePaths)
				hasPath |= path.Vehicle.ID == vehicle.ID;
			ServiceRiftMapNode destination = nodes.Find(n => n.X == vehicle.DestinationX && n.Y == vehicle.DestinationY);
			if (hasPath || destination == null)
				continue;
			RiftMapPathData trip = new RiftMapPathData(destination, vehicle);
			Managers.Vehicle.AddPath(trip);
			Messenger<RiftMapPathData>.Broadcast("RIFT_MAP_ADD_PATH", trip);
		}
	}

	private void Include(int x, int y) {
		if (!hasArea) {
			xMin = xMax = x;
			yMin = yMax = y;
			hasArea = true;
			return;
		}
		xMin = Mathf.Min(xMin, x);
		yMin = Mathf.Min(yMin, y);
		xMax = Mathf.Max(xMax, x);
		yMax = Mathf.Max(yMax, y);
	}

	/// <summary>
	/// Fetches the map around the player ("getRiftMap").
	/// </summary>
	public void GetMapData() {
		StartCoroutine(ServerAPI.GetRiftMap());
	}

	/// <summary>
	/// Marks every known node for placing again (a new map screen has none placed).
	/// </summary>
	public void SetAllNodesNew() {
		newNodes = new List<ServiceRiftMapNode>(nodes);
	}

	public void ClearViewingUser() {
		ViewingUser = null;
	}

	public Vector3 GetPosition(int x, int y) {
		return new Vector3(x * tileSize, 0f, y * tileSize);
	}

	/// <summary>
	/// The camera went past the fetched area: fetch fetchSize more cells on that side
	/// ("getRiftMapData"), then widen the area, which lets the camera pan again. One fetch at a
	/// time.
	/// </summary>
	public void HandleBoundReached(Vector3 position) {
		if (fetching || !hasArea)
			return;
		Bounds bounds = CameraBounds;
		int x0 = position.x < bounds.min.x ? xMin - fetchSize : xMin;
		int x1 = position.x > bounds.max.x ? xMax + fetchSize : xMax;
		int y0 = position.z < bounds.min.z ? yMin - fetchSize : yMin;
		int y1 = position.z > bounds.max.z ? yMax + fetchSize : yMax;
		fetching = true;
		StartCoroutine(ServerAPI.GetRiftMapData(x0, y0, x1, y1, delegate (JSONObject json) {
			fetching = false;
			Include(x0, y0);
			Include(x1, y1);
			Messenger.Broadcast("RIFT_MAP_UPDATE_DATA");
			Messenger.Broadcast("RIFT_MAP__UPDATE_BOUNDARY");
		}));
	}

	/// <summary>
	/// Seconds a ship takes from the player's base to this node.
	/// </summary>
	public long GetTimeToNode(ServiceRiftMapNode node) {
		if (CurrentUser == null || node == null)
			return 0L;
		Vector2 tiles = new Vector2(node.X - CurrentUser.X, node.Y - CurrentUser.Y);
		return (long)Mathf.Ceil(tiles.magnitude * secondsPerTile);
	}

	public void SendVehicleToOutpost(int vehicleID, ServiceRiftMapNode node) {
		StartCoroutine(ServerAPI.SendVehicleToDestination(vehicleID, node.X, node.Y, delegate (JSONObject json) {
			Managers.Vehicle.OnVehicleLaunched(json, node, vehicleID);
		}));
	}

	public void RecallVehicleToHome(RiftMapPath path) {
		if (path == null || path.PathData == null)
			return;
		StartCoroutine(ServerAPI.RecallVehicleToHome(path.PathData.Vehicle.ID, delegate (JSONObject json) {
			if (path)
				path.Recall();
		}));
	}

	/// <summary>
	/// Fetches another player's base ("getPlayerBaseData") and shows it; back on the rift map the
	/// camera starts at that player's node.
	/// </summary>
	public void GetUserBaseData(ServiceRiftMapNode node) {
		StartCoroutine(ServerAPI.GetUserBaseData(node.UserId, delegate (JSONObject json) {
			JSONObject baseData = json.GetField("player_base_data");
			List<ServiceHideoutCellData> cells = new List<ServiceHideoutCellData>();
			string name;
			baseData.FieldValue("buildings", ref cells);
			baseData.FieldValue("name", out name, node.Name);
			PlayerCells = cells;
			PlayerName = name;
			ViewingUser = node;
			Managers.Display.NavigateTo(TScreen.PlayerBase);
		}));
	}

	public void ClearPlayerBaseCells() {
		PlayerCells = null;
		PlayerName = null;
	}

	/// <summary>
	/// Pans the rift map to the outpost nearest the player's base, preferring level 1 outposts.
	/// </summary>
	public void PanToOutpost() {
		ServiceRiftMapNode best = null;
		foreach (ServiceRiftMapNode node in nodes) {
			if (node.Type != ServiceRiftMapNode.NodeType.OutpostNode)
				continue;
			if (best == null || (node.Level == 1 && best.Level != 1)
				|| ((node.Level == 1) == (best.Level == 1) && GetTimeToNode(node) < GetTimeToNode(best)))
				best = node;
		}
		if (best != null)
			Messenger<Vector3>.Broadcast("PAN_TO_RIFT_NODE", best.WorldLocation);
	}
}
