/*
 * Moves a ship model along a straight line between two map points in step with the game clock, and
 * handles its return leg. Populate caches the endpoints and times from RiftMapPathData, draws the
 * route and places the ship where the elapsed time puts it. It also derives a speed that brings
 * the ship to the end at EndTime, and Update then advances it each frame. When time runs out, the
 * path either removes itself together with its label, or turns the data toward base and
 * repopulates.
 */
using System.Collections.Generic;
using UnityEngine;

public class RiftMapPath : MonoBehaviour {
	[SerializeField]
	private LineRenderer line;
	[SerializeField]
	private Transform shipObject;
	[SerializeField]
	private WorldToCanvasFollower WtCF;

	private GameObject label;
	private Vector3 start;
	private Vector3 end;
	private Vector3 direction;
	private float distance;
	private long startTime;
	private long endTime;

	private float speed;
	private RiftMapPathData path;

	public RiftMapPathData PathData => path;

	void Start() {
		if (WtCF && !WtCF.follower) {
			WtCF.enabled = false;
		}
	}

	public void SetFollower(Transform follower) {
		if (WtCF != null) {
			WtCF.follower = follower;
			WtCF.enabled = true;
		}
	}

	public void SetLabel(GameObject shipLabel) {
		label = shipLabel;
	}

	public void Populate(RiftMapPathData pathData, bool populateAsset = true) {
		path = pathData;
		start = path.ShipFrom;
		end = path.To;
		distance = Vector3.Distance(start, end);
		// Points from end back to start, and the ship is first turned to face this way. The 180
		// degree turn below then faces it toward end. Because the rotation is set outright first,
		// repeated Populate calls do not stack turns.
		direction = (start - end).normalized;

		List<Vector3> positions = new List<Vector3> {
			new Vector3(path.LineFrom.x, -5, path.LineFrom.z),
			new Vector3(end.x, -5, end.z)
		};
		line.SetPositions(positions.ToArray());

		startTime = path.StartTime;
		endTime = path.EndTime;

		shipObject.rotation = Quaternion.LookRotation(direction);
		shipObject.position = GetShipStart();
		if (populateAsset) {
			Managers.Vehicle.LoadModel(Managers.Vehicle.GetVehicle(pathData.Vehicle.TypeID).Prefab, shipObject, true);
		}
		shipObject.Rotate(0f, 180f, 0f);

		// Remaining distance over remaining seconds: 80 units left with 40 seconds to go gives 2
		// units per second, and MoveTowards in Update never steps past end.
		speed = Vector3.Distance(shipObject.transform.position, end) / (endTime - DorvaDex.AbstractManagers.GameTime.seconds);

		gameObject.SetActive(true);
	}

	void Update() {
		if (DorvaDex.AbstractManagers.GameTime.seconds <= endTime) {
			float step = Time.deltaTime * speed;
			// Note: this goes in the direction of from start to end. Repeatedly performed for return too.
			shipObject.transform.position = Vector3.MoveTowards(shipObject.transform.position, end, step);
		}
		else {
			// Reached destination; a trip the manager has turned home already goes on to its return leg
			if (path.IsReturning && path.EndTime <= endTime) {
				// The cached endTime is compared with the data's EndTime, so a returning trip
				// whose data now ends later is repopulated instead of removed.
				RemovePath();
			}
			else {
				path.ReturnToBase(false);
				Populate(path, false);
			}
		}
	}

	public void Recall() {
		path.ReturnToBase(true);
		Populate(path, false);
	}

	private Vector3 GetShipStart() {
		if (DorvaDex.AbstractManagers.GameTime.seconds <= startTime) {
			return start;
		}

		// This is the distance covered so far, not a fraction. A length of 100 that started at 0
		// and ends at 50 gives, at time 10, a point 20 units from start toward end.
		double percent = distance * (DorvaDex.AbstractManagers.GameTime.seconds - startTime) / (endTime - startTime);
		return start - (float)percent * direction;
	}

	private void RemovePath() {
		// Destroy generated label
		if (label) {
			Destroy(label);
		}

		Destroy(gameObject);
	}
}
