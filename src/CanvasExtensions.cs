using UnityEngine;

public static class CanvasExtensions
{
	/// <summary>
	/// Projects a world position through cam (Camera.main when null) into the canvas's local
	/// space, measured from the canvas centre in canvas units: the viewport centre maps to
	/// (0, 0) and the top right corner to half the canvas size.
	/// </summary>
	public static Vector2 WorldToCanvasPosition(this Canvas canvas, Vector3 worldPosition, Camera cam)
	{
		if (cam == null) {
			cam = Camera.main;
		}
		if (canvas == null || cam == null) {
			return Vector2.zero;
		}

		Vector3 viewport = cam.WorldToViewportPoint(worldPosition);
		Vector2 size = ((RectTransform)canvas.transform).rect.size;
		return new Vector2((viewport.x - 0.5f) * size.x, (viewport.y - 0.5f) * size.y);
	}
}
