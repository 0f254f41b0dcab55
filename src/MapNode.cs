/*
 * Shows one mission location on the world map. Populate stores the mission, and Refresh rebuilds
 * three things: the node's 3D visual, its HUD element and, for V2 nodes, its state animation and
 * reward model. A click becomes a MAP_POINT_SELECTION broadcast carrying LocationID, which
 * MapNodeHudElement instances listen for. Awake must run first, because it creates FollowPoint and
 * finds any HUD element already among the children.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapNode : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	protected string id = string.Empty;
	[SerializeField]
	protected bool V2 = false;
	[SerializeField]
	protected Transform rewardParent;

	protected Transform visual;
	protected bool interactable = true;

	protected MapNodeHudElement hudElement;
	private ServiceMissionDefinition _mission;

	private GameObject rewardObject;

    public string LocationID
    {
        get
        {
           return this.id;
        }
    }

    public Transform FollowPoint { get; protected set; }
	public MapManager.MapPointType MapPointType
	{
		get
		{
			return _mission == null ? MapManager.MapPointType.NONE : (MapManager.MapPointType)_mission.BattleType;
		}
	}

    protected void Awake()
    {
        GameObject point = new GameObject("Follow Point");
        this.FollowPoint = point.transform;
        this.FollowPoint.SetParent(this.transform);
        this.FollowPoint.Identity();
        this.FollowPoint.localPosition = Vector3.up*13f;

		hudElement = GetComponentInChildren<MapNodeHudElement>();
    }

	public ServiceMissionDefinition GetMissionData()
	{
		return _mission;
	}

	public virtual void Populate(DorvaDex.Data.DataObject data)
	{
		// Data that is not a ServiceMissionDefinition, including null, leaves _mission null. That
		// makes the node non-interactable, sets its type to NONE and hides its HUD element.
		_mission = data as ServiceMissionDefinition;
		Refresh ();
	}

	protected virtual void Refresh()
	{
		// The previous visual is destroyed first, so a repeated Refresh replaces it rather than
		// adding a second one.
		if (visual != null)
			Destroy(visual.gameObject);
		
		interactable = _mission != null;
		
		ServiceAssetPrefabData prefabData = Managers.Map.GetMapPointPrefab(MapPointType);
		if (prefabData != null)
		{
			// Loading works by callback: visual is assigned only when the callback runs, and the
			// HUD and mission state below are refreshed without waiting for it.
			AssetUtils.Load<Transform>(prefabData,
				delegate(Transform trans)
				{
					visual = AssetUtils.CreateChild<Transform>(transform, trans, true);
				});
		}

		RefreshHudElement ();
		RefreshMissionState ();
	}

	private void RefreshHudElement()
	{
		if (MapPointType == MapManager.MapPointType.NONE)
		{
			if (hudElement != null)
				hudElement.gameObject.SetActive(false);
			return;
		}

		// Generate the Hud element!
		if (!V2 && hudElement == null)
		{
			// A non-V2 node without a HUD element asks a listener to create one, then looks it up
			// through the follower of its WorldToCanvasFollower child. If nothing is found,
			// hudElement stays null and the block below is skipped.
			Messenger<MapNode>.Broadcast("MAP_CREATE_HUD_ELEMENT", this);
			WorldToCanvasFollower wtcf = GetComponentInChildren<WorldToCanvasFollower>();
			if (wtcf != null && wtcf.follower != null)
				hudElement = wtcf.follower.GetComponentInChildren<MapNodeHudElement>();
		}

		if (hudElement)
		{
			hudElement.gameObject.SetActive(true);
			hudElement.Populate(LocationID, _mission);
		}
	}
	
	private void RefreshMissionState()
	{
		// Only V2 nodes with a mission play a state animation: Node_Done when completed,
		// Node_Active for the manager's latest incomplete mission, and Node_Off otherwise.
		if (V2 && _mission != null)
		{
			Animator animator = GetComponentInChildren<Animator>();
			string anim;
			if (_mission.IsCompleted)
			{
				anim = "Node_Done";
			}
			else
			{
				// if we are the latest incomplete mission for the world.
				if (_mission.MissionID == Managers.Missions.GetLatestIncompleteMission().MissionID)
					anim = "Node_Active";
				else
					anim = "Node_Off";
			}

			animator.Play(anim);
			LoadRewards();
		}
	}
	
	void LoadRewards()
	{
		if (rewardObject != null || rewardParent == null)
			return;
		
		if (!_mission.IsCompleted)
		{
			int cardID = _mission.GetUnitReward();
			if (cardID > 0)
			{
				Card card = Managers.Card.GetCard(cardID);
				Managers.Card.LoadHeroModel(rewardParent.gameObject, cardID,
				                            delegate(Transform art)
				                            {
					rewardObject = art.gameObject;
					art.localScale = 3 * Vector3.one;
				});
			}
		}
	}

	#region Pointer Events

	public void OnPointerClick(PointerEventData pointerEventData)
	{
		if (!interactable)
			return;

		OnTapped();
	}
	
	public void OnTapped()
	{
		Messenger<string>.Broadcast("MAP_POINT_SELECTION", LocationID);
	}

	public void ToggleHudElement()
	{
		if (hudElement != null)
			hudElement.gameObject.SetActive(!hudElement.gameObject.activeSelf);
	}

	#endregion
}
