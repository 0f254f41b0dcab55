using UnityEngine;

/// <summary>
/// Transform helpers: reset, deep search by name, and hierarchy path.
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// Resets local position, rotation and scale.
	/// </summary>
	public static void Identity(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Depth-first search of the descendants (inactive ones too) for the first one named name.
	/// The transform itself is not checked. Returns null when none matches.
	/// </summary>
	public static Transform FindInHierarchy(this Transform transform, string name)
	{
		if (transform == null) {
			return null;
		}

		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child.name == name) {
				return child;
			}
			Transform found = child.FindInHierarchy(name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Names from the root down, joined by '/', e.g. "Root/Child/Leaf".
	/// </summary>
	public static string GetPath(this Transform transform)
	{
		if (transform == null) {
			return string.Empty;
		}

		string path = transform.name;
		for (Transform parent = transform.parent; parent != null; parent = parent.parent) {
			path = parent.name + "/" + path;
		}
		return path;
	}
}
