/*
 * Moves a map camera rig made of a panner on the ground plane, a zoomer whose local height follows
 * a zoom value, and an optional rotater whose pitch follows a curve of that value. Update gates
 * input on interactability, UI under the pointer and shadowed popups. It then turns a pinch into
 * zoom, a one-finger drag into a raycast pan, and no touch into a pull back inside CameraBounds.
 * Messenger events and the public pan methods move the rig from outside.
 */
using UnityEngine;
using System;
using DorvaDex;

public class MapCameraController : MonoBehaviour 
{
	[Header("***** SET UP WITH RES 2732x2048 *****")]
	public Camera mapCam = null;
	[SerializeField] private Transform mapCamRotater = null;
	[SerializeField] private Transform mapCamPanner = null;
	[SerializeField] private Transform mapCamZoomer = null;
	/// <summary>
	/// Zoomer local heights at zoom 1 (x) and zoom 0 (y), interpolated linearly by RefreshWithZoom.
	/// </summary>
	[SerializeField] private Vector2 posYMapCam = new Vector2(46515f, 2633f);
	[SerializeField] private AnimationCurve rotXMapCamCurve = null;
	/// <summary>
	/// Update tests the panner against this box with y flattened to 0, so the box must span y = 0
	/// for any position to count as inside.
	/// </summary>
	[SerializeField] public Bounds CameraBounds;

	[Header("General")]
	[SerializeField] private AnimationCurve PanSpeedMod;
	[SerializeField] private AnimationCurve ZoomSpeedMod;
	[SerializeField] private AnimationCurve ZoomEffectOnPan;
	[SerializeField] private bool HaltPanBehindPopups = false;
	/// <summary>
	/// At 0, AllowClick is false for the whole drag; above 0, a drag whose last per-frame move is
	/// shorter than this still allows clicks.
	/// </summary>
	[SerializeField] private float PanningThreshold = 0.00f;
	public Action<float> ZoomChange;
	/// <summary>
	/// When set, leaving the bounds broadcasts MAP_CAMERA_BOUND_REACHED and halts the pull-back
	/// until RIFT_MAP_UPDATE_DATA arrives.
	/// </summary>
	[SerializeField] private bool sendBoundaryMessage = false;


	public Bounds CamBounds
	{
		get {
			return CameraBounds;
		}
		set {
			CameraBounds = value;
		}
	}

	// Desktop
	[Header("Desktop")]
	[SerializeField] private float PCZoomSpeed = 1f;
	[SerializeField] private float PCScrollSpeed = 100f;

	// Mobile
	[Header("Mobile")]
	[SerializeField] private float MobileZoomSpeed = 0.05f;
	[SerializeField] private float Elasticity = 25f;
	[SerializeField] private float ReturnPanSpeed = 5f;
	[SerializeField] private float StartZoom = 0.5f;

	/// <summary>
	/// Pinch zoom in [0,1]; ZoomAndPanTo does not update it, so a later pinch resumes from here.
	/// </summary>
	private float t = 0.5f;
	private bool isPanning = false;
	private Vector3 prevMousePosition = Vector3.zero;
	private Vector2 resScaler = Vector3.one;
	private Transform panTracker;
	[SerializeField]
	private bool isInteractable = true;

	private Vector3 direction = Vector3.zero;

	/// <summary>
	/// Cleared when the boundary message is sent and set again only by OnRiftMapUpdateData; while
	/// false the pull-back into bounds is skipped.
	/// </summary>
	private bool enablePanning = true;

	public bool AllowClick
	{
		get
		{
			return !isPanning || (PanningThreshold > 0f && direction.magnitude < PanningThreshold);
		}
	}

	public float zoomAndPanZoom = 0.5f;

	void Awake()
	{
		RefreshWithZoom(StartZoom);
		SetupRes();
	}

	void OnEnable()
	{
		Messenger<MapNode>.AddListener("PAN_TO_CELL", PanCallback);
		Messenger<Vector3>.AddListener("PAN_IMMEDIATE_TO_RIFT_NODE", PanImmediateCallback);
		Messenger<Vector3>.AddListener("PAN_TO_RIFT_NODE", PanCallback);
		Messenger.AddListener("RIFT_MAP_UPDATE_DATA", OnRiftMapUpdateData);
		Messenger<bool>.AddListener("DIALOGUE_POPUP_HIDDEN", SetInteractable);
		// Picks up a dialogue already showing, which the hidden event cannot report.
		if (DialogueController.HasInstance)
		{
			this.SetInteractable(!DialogueController.Instance.DialogueShowing);
		}
	}

	void OnDisable()
	{
		Messenger<MapNode>.RemoveListener("PAN_TO_CELL", PanCallback);
		Messenger<Vector3>.RemoveListener("PAN_IMMEDIATE_TO_RIFT_NODE", PanImmediateCallback);
		Messenger<Vector3>.RemoveListener("PAN_TO_RIFT_NODE", PanCallback);
		Messenger.RemoveListener("RIFT_MAP_UPDATE_DATA", OnRiftMapUpdateData);
		Messenger<bool>.RemoveListener("DIALOGUE_POPUP_HIDDEN", SetInteractable);
	}

	private void OnRiftMapUpdateData()
	{
		enablePanning = true;
	}

	private void PanCallback(MapNode node)
	{
		TweenPanTo(node.transform.position);
	}

	private void PanImmediateCallback(Vector3 pos)
	{
		PanTo(pos);
	}

	private void PanCallback(Vector3 pos)
	{
		TweenPanTo(pos);
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(this.CameraBounds.center, this.CameraBounds.size);
	}

	public void SetInteractable(bool isInteractable)
	{
		this.isInteractable = isInteractable;
	}

	void Update()
	{
		if(!isInteractable)
			return;

		// When all touches, or with no touches the mouse, are over UI, the drag is dropped so the
		// map does not move under it.
		if(HaltPanBehindPopups && ((Input.touchCount > 0 && Array.TrueForAll(Input.touches, t => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(t.fingerId))) || 
			(Input.touchCount == 0 && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())))
		{
			isPanning = false;
			return;
		}

		if(panTracker == null)
		{
			panTracker = new GameObject("Pan Tracker").transform;
			panTracker.position = mapCamPanner.position;
		}

		if(AbstractManagers.Popup && AbstractManagers.Popup.IsAnyPopupOpen())
		{
			bool lockMovement = false;
			// One open popup that uses a shadow is enough to freeze the camera.
			AbstractManagers.Popup.ForEachPopupInList((popup) => { lockMovement |= popup.UsePopupShadow; });

			if(lockMovement)
			{
				prevMousePosition = Input.mousePosition;
				return;
			}
		}

		// Spreading fingers lowers t. Example: 280 px apart last frame and 300 now give 20; if
		// ZoomSpeedMod(20) is 1, times 0.05 gives 1, and t of 0.5 becomes Clamp01(0.5 - 1) = 0.
		if(Input.touches.Length == 2)
		{
			isPanning = false;
			Touch touchZero = Input.touches[0];
			Touch touchOne = Input.touches[1];

			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
			
			// Find the magnitude of the vector (distance) between the touches in each frame.
			float prevTouchDeltaMag = Vector3.Magnitude(touchZeroPrevPos - touchOnePrevPos);
			float touchDeltaMag = Vector3.Magnitude(touchZero.position - touchOne.position);
			
			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;
			deltaMagnitudeDiff *= ZoomSpeedMod.Evaluate(deltaMagnitudeDiff) * MobileZoomSpeed;

			t = Mathf.Clamp01(t - deltaMagnitudeDiff);
            RefreshWithZoom(t);

		}
		else if(Input.touches.Length == 1)
		{
			Touch touch = Input.touches[0];
			if(touch.phase == TouchPhase.Moved)
			{
				PanRaycast(touch.position);
			}
		}
		else 
		{
			Vector3 next = mapCamPanner.position;
			next.y = 0;
			// While no finger is down, the panner returns toward the nearest point of the bounds
			// by up to ReturnPanSpeed units per frame, unscaled by frame time.
			if(!CameraBounds.Contains(next))
			{
				if(sendBoundaryMessage)
				{
					Messenger<Vector3>.Broadcast("MAP_CAMERA_BOUND_REACHED", next);
					enablePanning = false;
				}
				if(enablePanning)
				{
					PanTo(Vector3.MoveTowards(mapCamPanner.position, CameraBounds.ClosestPoint(next), ReturnPanSpeed));
				}
			}

			isPanning = false;
		}
	}

	/// <summary>
	/// The first Moved frame anchors panTracker at the ground hit under the finger; later frames
	/// shift the panner by the opposite of the flattened anchor-to-hit offset, keeping the anchored
	/// point under the finger. Rays test only the layer named Physics up to 2000 units, and a later
	/// miss leaves the camera still.
	/// </summary>
	void PanRaycast(Vector2 screenPoint)
	{
		direction = Vector3.zero;
		RaycastHit hit;
		bool hitPoint = Physics.Raycast(mapCam.ScreenPointToRay(screenPoint), out hit, 2000f, 1<<LayerMask.NameToLayer("Physics"));
			
		if(!isPanning)
		{
			isPanning = true;
			panTracker.position = hit.point;
		} 
		else if(hitPoint)
		{
			direction = hit.point - panTracker.position;
			direction.y = 0;

		}
		mapCamPanner.position = mapCamPanner.position - (direction);
	}

	/// <summary>
	/// With the default posYMapCam, zoom 0.5 gives (46515 - 2633) * 0.5 + 2633 = 24574; zoom 0
	/// gives 2633 and zoom 1 gives 46515. The rotater keeps its Y and Z angles and takes X from the
	/// curve.
	/// </summary>
	void RefreshWithZoom(float zoom)
	{
		Vector3 localPos = mapCamZoomer.localPosition;
		localPos.y = ((posYMapCam.x - posYMapCam.y) * zoom) + posYMapCam.y;
		mapCamZoomer.localPosition = localPos;

		if(mapCamRotater)
		{
			localPos = mapCamRotater.localRotation.eulerAngles;
			localPos.x = rotXMapCamCurve.Evaluate(zoom);
			mapCamRotater.localRotation = Quaternion.Euler(localPos);
		}

		if(ZoomChange != null)
			ZoomChange(zoom);
	}

	[ContextMenu("Refresh Res Scaler")]
	void SetupRes()
	{
		resScaler = new Vector2(2436f / Screen.currentResolution.width, 1125f / Screen.currentResolution.height);
	}

	void Pan(Vector2 delta)
	{
		float speedMod = ZoomEffectOnPan.Evaluate(t);
		delta.Scale(resScaler);
		Vector3 move = new Vector3(delta.x, delta.y, delta.y);
		move = mapCam.transform.TransformDirection(-move);
		move.y = 0;
		Vector3 position = mapCamPanner.localPosition;
		Vector3 target = CameraBounds.ClosestPoint(position + (move * speedMod)) - mapCamPanner.position;
		if(!CameraBounds.Contains(position + (move * speedMod)))
		{
			speedMod *= Mathf.Lerp(1, 0, target.magnitude / Elasticity);
		} 

		position += (move * speedMod);
		mapCamPanner.localPosition = position;

	}

	/// <summary>
	/// zoom defaults to 0, the posYMapCam.y end of the range; zoom is applied before the pan.
	/// </summary>
	public void ZoomAndPanTo(Vector3 worldPosition, float zoom = 0f)
	{
		RefreshWithZoom(zoom);
		PanTo(worldPosition);
	}

	public void ZoomAndPanTo(MapNode node)
	{
		if(node != null)
		{
			this.ZoomAndPanTo(node.transform.position, this.zoomAndPanZoom);
		}
	}

	/// <summary>
	/// Jumps at once with y set to 0 and no bounds check; the no-touch pull-back in Update brings
	/// an out-of-bounds target back while enablePanning holds.
	/// </summary>
	public void PanTo(Vector3 worldPosition)
	{
		worldPosition.y = 0;
		mapCamPanner.localPosition = worldPosition;
	}

	/// <summary>
	/// Like PanTo, but iTween moves the panner's local position there over 0.75 seconds.
	/// </summary>
	public void TweenPanTo(Vector3 worldPosition)
	{
		worldPosition.y = 0;
		iTween.MoveTo(mapCamPanner.gameObject, iTween.Hash("position", worldPosition, "isLocal", true, "time", 0.75f));
	}
}
