/*
 * Registers the game's asset bundles under numeric IDs and loads single assets from them through a
 * cache that the caller supplies. Setup must run before any bundle is loaded, because it maps each
 * ID to a path under the current platform's folder. GetCachedOrLoadAsync treats a null value in
 * the dictionary as an in-progress marker. The first request for a key inserts that marker and
 * starts the load. Later requests for the same key poll through WaitForOtherLoadCallToComplete
 * until the first load replaces or removes the marker.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.AbstractManagers;

public class AssetSingleton : SynapseBehaviourSingleton<AssetSingleton>
{
	/// <summary>
	/// Bundle IDs are registered once each in Setup, each with its own path, and the load calls
	/// below use them.
	/// </summary>
	public const int kPreloadedAssetsBundleID = 1;
	public const int kControlScenesBundleID = 2;
	public const int kPopupsBundleID = 3;

	public const int kDebugScenesBundleID = 99;

	public const int kCardFTUArt = 5000;
	public const int kHideoutArt = 6000;

	//do not change
	public const int kStoreAssets = 3000;
	public const int kStoreAssets_001 = 3001;

	//change whenever assets that need an update are added
	public const int kCards_001 = 1000;
	public const int kBuildings_001 = 2000;
	public const int kIcons_001 = 100;
	public const int kUI_001 = 300;
	public const int kRiftNodes_001 = 200;
	public const int kAirships_001 = 400;
	public const int kVehicleEquipment_001 = 500;
	
	//---------------------------------------------------------

	/// <summary>
	/// Needs to be initialized before usage.
	/// </summary>
	public static void Setup()
	{
		// Every bundle path below begins with this platform folder, for example platform combined
		// with "debug_scenes".
		string platform = AssetBundleManager.PlatformNameForAssetBundles;

		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kDebugScenesBundleID, Path.Combine( platform, "debug_scenes" )
			)
		);

		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kPreloadedAssetsBundleID, Path.Combine( platform, "preloaded_assets" )
			)
		);

		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kControlScenesBundleID, Path.Combine( platform, "control_scenes" )
			)
		);

		// From here on, most bundle names also take AppInfo.AssetBundlePrefix, so ID 300 maps to
		// the platform folder plus prefix + "ui_001". The card FTU and hideout bundles further
		// down do not take the prefix.
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kUI_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "ui_001" )
			)
		);

		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kPopupsBundleID, Path.Combine( platform, AppInfo.AssetBundlePrefix + "popups" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kStoreAssets, Path.Combine( platform, AppInfo.AssetBundlePrefix + "store_assets" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kRiftNodes_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "riftnodes_001" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kCards_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "cards_001" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kBuildings_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "buildings_001" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kIcons_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "icons_001" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kAirships_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "airships_001" )
			)
		);		
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kStoreAssets_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "store_001" )
			)
		);	
        
        AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kVehicleEquipment_001, Path.Combine( platform, AppInfo.AssetBundlePrefix + "vehicleequipment_001" )
			)
		);
		
		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kCardFTUArt, Path.Combine( platform, "card_art_ftu_001" )
			)
		);

		AssetBundles.setupBundle( new ServiceAssetBundleData(
				AssetSingleton.kHideoutArt, Path.Combine( platform, "hideout_spaces" )
			)
		);


	}
	
	//-------------------------------------

	public void GetCachedOrLoadAsync<TKey, TAssetType>( ServiceAssetPrefabData data, System.Action<TAssetType> OnLoaded, TKey key, Dictionary<TKey, TAssetType> cache, TAssetType placeholderAsset = null ) where TAssetType : UnityEngine.Object
	{
		// A key that is already present means the asset is either loaded or still being loaded by
		// an earlier call.
		if(cache.TryGetValue( key, out TAssetType asset ) )
		{
			if(asset != null)
			{
				OnLoaded( asset );
			}
			else
			{
				// A null entry is the in-progress marker, so this caller waits for the first load
				// instead of starting a second one.
				StartCoroutine( WaitForOtherLoadCallToComplete( OnLoaded, key, cache ) );
			}
		}
		else 
		{
			// The marker is inserted before loading so that calls made while the load is pending
			// take the waiting branch above.
			cache.Add( key, null );
			// The bundle is requested before LoadAsset asks it for data.assetName.
			AssetBundles.loadBundle( data.assetBundleID, true, false );
			AssetBundles.LoadAsset<TAssetType>( data.assetName, data.assetBundleID, delegate(TAssetType obj)
			{
				// If the load fails, the placeholder is cached instead. If there is no
				// placeholder, the entry is removed so waiters receive null and a later call
				// can load again.
				TAssetType newObj = obj ?? placeholderAsset;
				if(newObj == null)
					cache.Remove( key );
				else
					cache[key] = newObj;
				// Waiting callers read the result from the cache, so this callback notifies only
				// the caller that started the load.
				OnLoaded( newObj );
			});
		}
	}

	/// <summary>
	/// Polls once per frame until the first load fills in or removes the entry, then passes that same
	/// asset (or null) to this caller.
	/// </summary>
	IEnumerator WaitForOtherLoadCallToComplete<TKey, TAssetType>( System.Action<TAssetType> OnLoaded, TKey key, Dictionary<TKey, TAssetType> cache )
	{
		TAssetType loaded;
		// When the entry has been removed, TryGetValue returns false and sets loaded to null,
		// which ends the loop and is the value passed on.
		while(cache.TryGetValue( key, out loaded ) && loaded == null)
		{
			yield return null;
		}

		OnLoaded( loaded );
	}

}
