/*
 * Shows a scouting vehicle travelling a NavMesh route and back, driven entirely by the game clock.
 * Populate stores the scouting data and path, loads the corners into two line renderers, sums the
 * route length and shows the vehicle. Each frame, Update works out the current phase from
 * StartTime, ArrivalDelay, Duration and ReturnDelay. It places the vehicle with GetPointAlongPath,
 * trims the travel line with DrawPath and writes the remaining time. The requiresReOrientation
 * flag carries across phases: it makes the first moving frame snap the rotation and turn the lines
 * on, and the stay at the destination sets it again for the return leg.
 */
using DorvaDex.AbstractManagers;
using UnityEngine;
using UnityEngine.AI;

public class VehicleNavigator : MonoBehaviour {
	[SerializeField]
	private float rotationSpeed;
	[SerializeField]
	private LineRenderer totalPath;
	[SerializeField]
	private LineRenderer travelPath;
	[SerializeField]
	private Transform vehicle;
	[SerializeField]
	private Transform vehicleHUD;
	[SerializeField]
	private TMPro.TextMeshProUGUI timeRemainingLabel;

	private ServiceScoutingData scouting;

	private NavMeshPath pathing;
	private float pathingTotalDistance;
	private bool requiresReOrientation = true;


	private void Start() {
		if (vehicle != null) {
			vehicle.gameObject.SetActive(false);
		}

		if (vehicleHUD != null) {
			vehicleHUD.gameObject.SetActive(false);
		}

		// Asks a listener to create a world-to-canvas follower for the HUD under its parent. The
		// tap callback later uses whatever scouting data is set by the time of the tap.
		Messenger<Transform, Transform>.Broadcast("MAP_CREATE_WTC_FOLOWER", vehicleHUD, vehicleHUD.parent);

		var nodeHud = vehicleHUD.GetComponent<MapNodeHudElement>();
		if (nodeHud != null) {
			nodeHud.TappedCallback = () => {
				// Casting to object compares references, bypassing any equality operator the data
				// type may define.
				if ((object)scouting != null) {
					Messenger<string>.Broadcast("MAP_POINT_SELECTION", scouting.LocationID);
				}
			};
		}
	}

	private void OnDisable() {
		if (vehicleHUD != null) {
			// Keeps the HUD visible only while the vehicle object is active.
			vehicleHUD.gameObject.SetActive(vehicle.gameObject.activeSelf);
		}
	}

	public void Populate(ServiceScoutingData scout, NavMeshPath path) {
		scouting = scout;
		pathing = path;
		requiresReOrientation = true;

		totalPath.positionCount = pathing.corners.Length;
		travelPath.positionCount = pathing.corners.Length + 1; // NOTE: for x,z -> x,z,1 in shader
		for (int i = 0; i < pathing.corners.Length; ++i) {
			// Corners go in reverse order, so the outbound lines run from the destination back to
			// the start and DrawPath can cut off the travelled end.
			totalPath.SetPosition(i, pathing.corners[pathing.corners.Length - i - 1]);
			travelPath.SetPosition(i, pathing.corners[pathing.corners.Length - i - 1]);
		}

		// hack to make path visible immediately
		var scroller = travelPath.GetComponent<TextureScroller>();
		if (scroller != null) {
			scroller.GetMat();
		}

		pathingTotalDistance = 0f;
		// Sums the segment lengths: corners (0,0,0), (3,0,4) and (3,0,10) give 5 + 6 = 11.
		for (int i = 1; i < pathing.corners.Length; ++i) {
			pathingTotalDistance += (pathing.corners[i] - pathing.corners[i - 1]).magnitude;
		}

		vehicle.gameObject.SetActive(true);
		if (vehicleHUD != null) {
			vehicleHUD.gameObject.SetActive(true);
		}
	}

	private void Update() {
		if (scouting == null) {
			// not populated. this is saving us unnecessary checks
			return;
		}

		long remaining = 0L;

		// Example with StartTime 100, ArrivalDelay 20, Duration 30 and ReturnDelay 20: waiting
		// before 100, outbound until 120, at the destination until 150, returning until 170, then
		// home. Waiting and home leave the countdown at 0.
		if (GameTime.seconds < scouting.StartTime) {
			// waiting to go
			transform.localPosition = pathing.corners[0];
			totalPath.enabled = false;
			travelPath.enabled = false;
		}
		else if (GameTime.seconds < scouting.StartTime + scouting.ArrivalDelay) {
			// moving to destination
			float percentage = (GameTime.seconds - scouting.StartTime) / (float)scouting.ArrivalDelay;
			GetPointAlongPath(pathingTotalDistance, percentage, pathing, out Vector3 pos, out Vector3 dir, out int index);
			transform.position = pos;

			if (requiresReOrientation) {
				totalPath.enabled = true;
				travelPath.enabled = true;
				transform.rotation = Quaternion.LookRotation(dir);
				requiresReOrientation = false;
			} else {
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), rotationSpeed * Time.deltaTime);
			}

			// With reversed lines, corners.Length - index keeps the part from the destination to
			// the vehicle. With three corners and the vehicle on the second segment (index 2),
			// this gives two points: destination, then vehicle.
			DrawPath(pos, (pathing.corners.Length - index));

			// update the scroll texture
			travelPath.material.mainTextureScale = new Vector2((index + 1) * 3, 1);

			// display remaining time for current action
			remaining = ((scouting.StartTime + scouting.ArrivalDelay) - GameTime.seconds);
		}
		else if (GameTime.seconds < scouting.StartTime + scouting.ArrivalDelay + scouting.Duration) {
			// at destination
			transform.localPosition = pathing.corners[pathing.corners.Length - 1];

			// display remaining time for current action
			remaining = (scouting.StartTime + scouting.ArrivalDelay + scouting.Duration) - GameTime.seconds;

			if (!requiresReOrientation) {
				totalPath.enabled = false;
				travelPath.enabled = false;
				requiresReOrientation = true;
			}
		}
		else if (GameTime.seconds < scouting.StartTime + scouting.ArrivalDelay + scouting.Duration + scouting.ReturnDelay) {
			// returning to base
			float percentage = 1f - (GameTime.seconds - (scouting.StartTime + scouting.ArrivalDelay + scouting.Duration)) /
				(float)scouting.ReturnDelay;
			// The percentage falls from 1 to 0, so the lookup walks the route backwards; at time
			// 160 in the example above it is 0.5. The direction is flipped because the vehicle
			// heads toward corner 0.
			GetPointAlongPath(pathingTotalDistance, percentage, pathing, out Vector3 pos, out Vector3 dir, out int index);
			dir *= -1f;
			transform.position = pos;

			if (requiresReOrientation) {
				totalPath.enabled = true;
				travelPath.enabled = true;
				// The lines are reloaded in forward order, so DrawPath(pos, index) keeps the home
				// end up to the vehicle.
				totalPath.positionCount = pathing.corners.Length;
				travelPath.positionCount = pathing.corners.Length + 1;
				for (int i = 0; i < pathing.corners.Length; ++i) {
					totalPath.SetPosition(i, pathing.corners[i]);
					travelPath.SetPosition(i, pathing.corners[i]);
				}

				transform.rotation = Quaternion.LookRotation(dir);
				requiresReOrientation = false;
			} else {
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir), rotationSpeed * Time.deltaTime);
			}

			DrawPath(pos, index);

			// update the scroll texture
			travelPath.material.mainTextureScale = new Vector2((index + 1) * 3, 1);

			// display remaining time for current action
			remaining = (scouting.StartTime + scouting.ArrivalDelay + scouting.Duration + scouting.ReturnDelay) - GameTime.seconds;
		}
		else {
			// at home
			transform.localPosition = pathing.corners[0];
			totalPath.enabled = false;
			travelPath.enabled = false;
		}

		timeRemainingLabel.text = FormatUtils.TimeDigital(remaining);
	}

	private static void GetPointAlongPath(float pathingTotalDistance, float travelPercentage, NavMeshPath pathing, out Vector3 position,
		out Vector3 direction, out int cornerIndex) {
		position = Vector3.zero;
		direction = Vector3.forward;
		cornerIndex = 0;
		// Finds the segment containing this distance, and cornerIndex is that segment's end
		// corner. On the 11-unit route at 0.7, the distance 7.7 passes the first 5-unit segment
		// and lands 2.7 of 6 into the second, giving (3, 0, 6.7) with index 2. With fewer than two
		// corners, the outputs stay zero, forward and 0.
		float distanceToTravel = pathingTotalDistance * travelPercentage;
		float accumulatedDistance = 0;
		for (int i = 1; i < pathing.corners.Length; ++i) {
			direction = pathing.corners[i] - pathing.corners[i - 1];
			float distance = direction.magnitude;
			float t = (distanceToTravel - accumulatedDistance) / distance;
			position = pathing.corners[i - 1] + (direction * t);
			cornerIndex = i;
			if (accumulatedDistance + distance > distanceToTravel) {
				break;
			}

			accumulatedDistance += distance;
		}
	}

	private void DrawPath(Vector3 position, int index) {
		// Truncating to index + 1 points and overwriting the last one makes the vehicle the moving
		// end of the line.
		travelPath.positionCount = index + 1; // NOTE: for shader input of x,z,1
		travelPath.SetPosition(index, position);

		// hack to get around incorrect initial height and texture scale
		travelPath.material.mainTextureScale = new Vector2(pathing.corners.Length * -3, 1);
	}

	public void OnToggleHUD() {
		vehicleHUD.gameObject.SetActive(!vehicleHUD.gameObject.activeSelf);
	}
}
