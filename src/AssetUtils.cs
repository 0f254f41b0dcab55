using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers to build object hierarchies from templates and to load the assets named by
/// ServiceAssetPrefabData. Most are extensions, so both AssetUtils.X(a, ...) and a.X(...) work.
/// </summary>
public static class AssetUtils
{
	/// <summary>
	/// Clones template under parent, keeping the template's local transform unless
	/// resetTransform is set. The clone keeps the template's active state.
	/// </summary>
	public static T CreateChild<T>(this Transform parent, T template, bool resetTransform = false) where T : Component
	{
		if (template == null) {
			Debug.LogWarning("AssetUtils.CreateChild: no template given.");
			return null;
		}

		T child = UnityEngine.Object.Instantiate(template, parent, false);
		if (resetTransform) {
			child.transform.Identity();
		}
		return child;
	}

	/// <summary>
	/// As above, then places the clone at position: its anchoredPosition for a RectTransform,
	/// otherwise its localPosition.
	/// </summary>
	public static T CreateChild<T>(this Transform parent, T template, bool resetTransform, Vector2 position) where T : Component
	{
		T child = CreateChild(parent, template, resetTransform);
		if (child == null) {
			return null;
		}

		RectTransform rect = child.transform as RectTransform;
		if (rect != null) {
			rect.anchoredPosition = position;
		} else {
			child.transform.localPosition = position;
		}
		return child;
	}

	/// <summary>
	/// Destroys every child of parent. Plain Destroy waits for the end of the frame, so the
	/// children are still counted until then; immediate removes them at once.
	/// </summary>
	public static void DestroyChildren(this Transform parent, bool immediate = false)
	{
		if (parent == null) {
			return;
		}

		for (int i = parent.childCount - 1; i >= 0; i--) {
			GameObject child = parent.GetChild(i).gameObject;
			if (immediate) {
				UnityEngine.Object.DestroyImmediate(child);
			} else {
				UnityEngine.Object.Destroy(child);
			}
		}
	}

	public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		if (component == null) {
			component = gameObject.AddComponent<T>();
		}
		return component;
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		return component.gameObject.GetOrAddComponent<T>();
	}

	public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	public static void SetLayer(this GameObject gameObject, int layer, bool recursive)
	{
		gameObject.layer = layer;
		if (!recursive) {
			return;
		}

		foreach (Transform child in gameObject.transform) {
			child.gameObject.SetLayer(layer, true);
		}
	}

	/// <summary>
	/// Loads pathPrefix + data.assetName. A bundle id above 0 asks the asset bundle first, and a
	/// miss there (or bundle id 0) falls back to Resources. onLoaded gets null when nothing is
	/// found; it may run at once or on a later frame.
	/// </summary>
	public static void Load<T>(ServiceAssetPrefabData data, Action<T> onLoaded, string pathPrefix = "") where T : UnityEngine.Object
	{
		if (data == null || string.IsNullOrEmpty(data.assetName)) {
			if (onLoaded != null) {
				onLoaded(null);
			}
			return;
		}

		string path = (pathPrefix ?? string.Empty) + data.assetName;
		if (data.assetBundleID > 0) {
			DorvaDex.AbstractManagers.AssetBundles.LoadAsset<T>(path, data.assetBundleID, delegate (T asset) {
				Loaded(asset != null ? asset : Resources.Load<T>(path), path, onLoaded);
			});
		} else {
			Loaded(Resources.Load<T>(path), path, onLoaded);
		}
	}

	/// <summary>
	/// Coroutine form of Load: it ends once onLoaded has run.
	/// </summary>
	public static IEnumerator LoadAsync<T>(this ServiceAssetPrefabData data, Action<T> onLoaded, string pathPrefix = "") where T : UnityEngine.Object
	{
		bool done = false;
		T result = null;
		Load<T>(data, delegate (T asset) {
			result = asset;
			done = true;
		}, pathPrefix);

		while (!done) {
			yield return null;
		}

		if (onLoaded != null) {
			onLoaded(result);
		}
	}

	private static void Loaded<T>(T asset, string path, Action<T> onLoaded) where T : UnityEngine.Object
	{
		if (asset == null) {
			Debug.LogWarning("AssetUtils.Load: asset not found: " + path);
		}
		if (onLoaded != null) {
			onLoaded(asset);
		}
	}
}
