using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace DorvaDex.AbstractManagers
{
	/// <summary>
	/// The asset bundles of the game by id: setupBundle tells where a bundle is, loadBundle loads it
	/// (once; it then stays loaded), and the asset loaders read a loaded bundle. An asset the bundle
	/// does not hold, or an id with no bundle (such as 0), is looked up in Resources instead.
	/// The Data and Dialogue bundles are known from the start; the rest are set up by
	/// AssetSingleton.Setup.
	/// </summary>
	public static class AssetBundles
	{
		private static readonly Dictionary<int, string> bundlePaths = new Dictionary<int, string>();
		private static readonly Dictionary<int, AssetBundle> loadedBundles = new Dictionary<int, AssetBundle>();

		static AssetBundles()
		{
			string platform = AssetBundleManager.PlatformNameForAssetBundles;
			bundlePaths[(int)Bundles.Data] = Path.Combine(platform, "data");
			bundlePaths[(int)Bundles.Dialogue] = Path.Combine(platform, "dialogue");
		}

		public static void setupBundle(ServiceAssetBundleData data)
		{
			bundlePaths[data.bundleID] = data.path;
		}

		public static bool isBundleLoaded(int bundleId)
		{
			return loadedBundles.ContainsKey(bundleId);
		}

		/// <summary>
		/// Loads the bundle at once if it is set up and not loaded yet. Bundles stay loaded, so the
		/// two flags the callers pass change nothing.
		/// </summary>
		public static void loadBundle(int bundleId, bool keepLoaded, bool loadAsync = false)
		{
			if (isBundleLoaded(bundleId))
			{
				return;
			}
			string path;
			if (!bundlePaths.TryGetValue(bundleId, out path))
			{
				if (bundleId != 0)
				{
					Debug.LogWarning("AssetBundles: bundle " + bundleId + " is not set up");
				}
				return;
			}
			loadedBundles[bundleId] = AssetBundle.LoadFromFile(Path.Combine(Application.persistentDataPath, path));
		}

		/// <summary>
		/// Loads the bundle if needed, then the scene (added to the open ones when additive).
		/// </summary>
		public static IEnumerator LoadScene(string scene, int bundleId, bool additive)
		{
			loadBundle(bundleId, true);
			yield return SceneManager.LoadSceneAsync(scene, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		}

		/// <summary>
		/// Loads the bundle if it is set up, then returns the named asset, or null.
		/// </summary>
		public static T LoadAssetImmediate<T>(string assetName, int bundleId) where T : Object
		{
			if (bundlePaths.ContainsKey(bundleId))
			{
				loadBundle(bundleId, true);
			}
			T asset = null;
			AssetBundle bundle;
			if (loadedBundles.TryGetValue(bundleId, out bundle) && bundle != null)
			{
				asset = bundle.LoadAsset<T>(assetName);
			}
			if (asset == null)
			{
				asset = Resources.Load<T>(assetName);
			}
			return asset;
		}

		/// <summary>
		/// Calls back with the named asset, or with null when it cannot be found.
		/// </summary>
		public static void LoadAsset<T>(string assetName, int bundleId, Action<T> onLoaded) where T : Object
		{
			T asset = LoadAssetImmediate<T>(assetName, bundleId);
			if (onLoaded != null)
			{
				onLoaded(asset);
			}
		}
	}
}
