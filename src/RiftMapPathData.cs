using DorvaDex.AbstractManagers;
using UnityEngine;

/// <summary>
/// One trip of a ship on the rift map: out from the player's base to a node between the ship's
/// launch and arrival times, then back home until its return time. The line runs from LineFrom to
/// To: base to node on the way out, node to base on the way home, so the whole route is drawn on
/// both legs.
/// </summary>
public class RiftMapPathData {
	public ServiceUserVehicleData Vehicle { get; private set; }
	public string Destination { get; private set; }
	public Vector3 ShipFrom { get; private set; }
	public Vector3 To { get; private set; }
	public Vector3 LineFrom { get; private set; }
	public long StartTime { get; private set; }
	public long EndTime { get; private set; }
	public bool IsReturning { get; private set; }

	private readonly Vector3 destination;

	/// <summary>
	/// A trip already past its arrival (a ship seen again after a restart) starts on its way home.
	/// </summary>
	public RiftMapPathData(ServiceRiftMapNode destinationNode, ServiceUserVehicleData vehicle) {
		Vehicle = vehicle;
		Destination = destinationNode.Name;
		ServiceRiftMapNode home = Managers.RiftMap.CurrentUser;
		LineFrom = home != null ? home.WorldLocation : Managers.RiftMap.GetPosition(vehicle.CurrentX, vehicle.CurrentY);
		destination = destinationNode.WorldLocation;
		ShipFrom = LineFrom;
		To = destination;
		StartTime = vehicle.LaunchTime;
		EndTime = vehicle.ArrivalTime;
		if (EndTime <= GameTime.seconds)
			ReturnToBase(false);
	}

	/// <summary>
	/// Turns the ship home. On arrival it leaves the destination at the arrival time and is home at
	/// the ship's return time (or, when that is not later, after as long as the way out took). When
	/// recalled it turns where it is now and is home after as long as it has been out.
	/// </summary>
	public void ReturnToBase(bool recalled) {
		long now = GameTime.seconds;
		ServiceUserVehicleData latest = Managers.Vehicle.GetUserVehicle(Vehicle.ID);
		if (latest != null)
			Vehicle = latest;
		if (IsReturning)
			return;
		if (recalled) {
			float done = EndTime > StartTime ? Mathf.Clamp01((float)(now - StartTime) / (EndTime - StartTime)) : 1f;
			ShipFrom = Vector3.Lerp(ShipFrom, To, done);
			long outFor = System.Math.Max(0L, now - StartTime);
			StartTime = now;
			EndTime = now + outFor;
		}
		else {
			long outFor = EndTime - StartTime;
			ShipFrom = destination;
			StartTime = EndTime;
			EndTime = Vehicle.ReturnTime > StartTime ? Vehicle.ReturnTime : StartTime + outFor;
		}
		To = LineFrom;
		LineFrom = destination;
		IsReturning = true;
	}
}
