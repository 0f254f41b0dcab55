/*
 * The screen-space HUD icon for a map node. Populate stores the location and mission, loads the
 * icon sprite asynchronously and hides the selection reticle. While enabled, it listens for
 * MAP_POINT_SELECTION broadcasts to mark the selected location, and it can scale with camera zoom.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapNodeHudElement : MonoBehaviour, IMapZoomHandler
{
	[SerializeField]
	private Image Icon = null;
	[SerializeField]
	private Image SelectedReticule = null;

	[SerializeField]
	private bool ScaleWithZoom = false;
	[SerializeField]
	private AnimationCurve ZoomEffect = new AnimationCurve(new Keyframe(0, 2), new Keyframe(1, 1));

	private string LocationID;
	private ServiceMissionDefinition _missionData;
    public System.Action TappedCallback;

	public static string ResourcePath
	{
		get { return "MapNodes/UI/HUD Icon Template"; }
	}

	private void OnEnable()
	{
		Messenger<string>.AddListener("MAP_POINT_SELECTION", OnSelected);
	}
	
	private void OnDisable()
	{
		Messenger<string>.RemoveListener("MAP_POINT_SELECTION", OnSelected);
	}

	public void Populate(string locationID, ServiceMissionDefinition missionData)
	{
		LocationID = locationID;
		_missionData = missionData;
		Refresh();
	}

	private void Refresh()
	{
		if (Icon != null)
		{
			ServiceAssetImageData iconAsset = Managers.Map.GetMapPointIcon(_missionData);
			AssetUtils.Load<Sprite>(iconAsset,
				delegate (Sprite sprite)
				{
					Icon.sprite = sprite;
				});
		}

		if (SelectedReticule != null)
		{
			SelectedReticule.enabled = false;
		}
	}

	public void ZoomDistanceChange(float zoom)
	{
		if (ScaleWithZoom)
		{
			// Scale is (1 - zoom) * curve(zoom) + 1. With the default curve, zoom 0 gives 1 * 2 +
			// 1 = 3 and zoom 1 gives 0 * 1 + 1 = 1.
			transform.localScale = Vector3.one * (1 - zoom) * ZoomEffect.Evaluate(zoom) + Vector3.one;
		}
	}

	public void OnSelected(string mapPointName)
	{
		// Selecting the same location again toggles its reticle off, and any other selection turns
		// it off.
		if (SelectedReticule != null)
		{
			// Enable the reticle if this is the selected one.
			if (mapPointName == LocationID)
				SelectedReticule.enabled = !SelectedReticule.enabled;
			else
				SelectedReticule.enabled = false;
		}
	}

	public void OnTapped()
	{
		if (TappedCallback != null)
			TappedCallback();
	}
}
