using UnityEngine;

public static class CameraExtensions
{
	/// <summary>
	/// True when the camera renders the object's layer.
	/// </summary>
	public static bool IsInCullingMask(this Camera camera, GameObject gameObject)
	{
		return (camera.cullingMask & (1 << gameObject.layer)) != 0;
	}

	/// <summary>
	/// True when the centre of bounds is in front of the camera and inside its viewport.
	/// </summary>
	public static bool IsInFrustrum(this Camera camera, Bounds bounds)
	{
		Vector3 viewport = camera.WorldToViewportPoint(bounds.center);
		return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
	}
}
