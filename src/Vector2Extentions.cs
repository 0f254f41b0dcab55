using UnityEngine;

public static class Vector2Extentions
{
	/// <summary>
	/// Clamps both components into [extremes.x, extremes.y].
	/// </summary>
	public static Vector2 Clamp(Vector2 v, Vector2 extremes)
	{
		return new Vector2(Mathf.Clamp(v.x, extremes.x, extremes.y), Mathf.Clamp(v.y, extremes.x, extremes.y));
	}

	public static Vector2 Round(Vector2 v)
	{
		return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
	}
}
