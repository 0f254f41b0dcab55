/*
 * Collects every MapNode in the scene at Start, indexes them by LocationID, and pushes service
 * data to them by location. Populate, the lookup and ToogleHudElements all need Start to have run
 * first, which IsReady reports.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using DorvaDex.Data;

public class MapNodeHandler : MonoBehaviour
{
	List<MapNode> mapNodes;
	Dictionary<string, MapNode> mapNodeLookup;
	List<MapNode> emptyNodes = new List<MapNode>();

	public bool IsReady { get; private set; }

	void Awake ()
	{
        this.IsReady = false;
	}

	void Start ()
	{
		mapNodes = new List<MapNode>(FindObjectsOfType<MapNode>());
		mapNodeLookup = new Dictionary<string, MapNode>();
		StringBuilder builder = new StringBuilder("Found Nodes: \n");
		foreach(MapNode node in mapNodes)
		{
			builder.AppendLine(node.LocationID);
			// Dictionary.Add throws if two nodes share a LocationID.
			mapNodeLookup.Add(node.LocationID, node);
		}

        this.IsReady = true;
	}

	public void Populate(Dictionary<string, ServiceData> interactablePoints, bool interactable = true)
	{
		emptyNodes.Clear();
		foreach(MapNode node in mapNodes)
		{
			// A location missing from the dictionary gets null, which clears that node and records
			// it in emptyNodes.
			ServiceData data = interactablePoints.ContainsKey(node.LocationID) ? interactablePoints[node.LocationID] : null;
			node.Populate(data);
			INodeScript script = node.GetComponentInChildren<INodeScript>();
			if (script != null)
				script.Populate(data, interactable);

			if (data == null)
				emptyNodes.Add(node);
		}
	}
	
	public void ToogleHudElements(MapManager.MapPointType type)
	{
		foreach (MapNode node in mapNodes)
		{
			// This toggles rather than sets: each matching node's HUD flips its current active
			// state.
			if (type == node.MapPointType)
				node.ToggleHudElement();
		}
	}

	public MapNode GetMapNodeFromLocation(string locationID)
	{
		if (mapNodeLookup.ContainsKey(locationID))
			return mapNodeLookup[locationID];

		return null;
	}
}
