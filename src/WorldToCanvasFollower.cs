using UnityEngine;

/// <summary>
/// Sits on a world object (the target, its own transform unless set) and keeps a UI element,
/// the follower, at the target's projected point on a canvas every LateUpdate. A missing canvas
/// is taken from the follower's parents, a missing camera is Camera.main.
/// </summary>
public class WorldToCanvasFollower : MonoBehaviour
{
	[SerializeField] private Transform m_Follower = null;
	[SerializeField] private Transform target = null;
	[SerializeField] private Canvas canvas = null;
	[SerializeField] private Camera worldCamera = null;

	public Transform follower
	{
		get { return m_Follower; }
		set {
			m_Follower = value;
			Refresh();
		}
	}

	/// <summary>
	/// Adds (or reuses) the component on target and makes it move follower.
	/// </summary>
	public static WorldToCanvasFollower CreateFollower(Transform follower, Transform target, Canvas canvas, Camera cam)
	{
		WorldToCanvasFollower component = target.gameObject.GetOrAddComponent<WorldToCanvasFollower>();
		component.target = target;
		component.canvas = canvas;
		component.worldCamera = cam;
		component.follower = follower;
		return component;
	}

	private void LateUpdate()
	{
		Refresh();
	}

	/// <summary>
	/// Moves the follower now instead of waiting for LateUpdate.
	/// </summary>
	public void Refresh()
	{
		if (m_Follower == null) {
			return;
		}
		if (canvas == null) {
			canvas = m_Follower.GetComponentInParent<Canvas>();
		}
		if (canvas == null) {
			return;
		}

		Transform from = target != null ? target : transform;
		Vector2 local = canvas.WorldToCanvasPosition(from.position, worldCamera);
		m_Follower.position = canvas.transform.TransformPoint(local);
	}
}
