/*
 * Loads popup prefabs by type. Each popup class exposes a public static ResourcePath property that
 * is read by reflection; the asset at that path is loaded from AssetBundles and handed to
 * Popup.LoadPopup. The component of the requested type is then taken from the resulting
 * SynapsePopup.
 */
using UnityEngine;
using System.Reflection;
using DorvaDex;
using DorvaDex.AbstractManagers;
using System;
using UnityEngine.EventSystems;
using DorvaDex.UI;
using Object = UnityEngine.Object;

public class ResourcePopup
{
	/// <summary>
	/// Both wrappers call StaticLoadPopup and discard the SynapsePopup it outputs, returning only
	/// the typed component.
	/// </summary>
	public static T StaticLoadAndOpenPopup<T>() where T : MonoBehaviour
	{
		SynapsePopup genPopup;
		var popup = StaticLoadPopup<T>(out genPopup);
		return popup;
	}

	public static T StaticLoadAndDontOpenPopup<T>() where T : MonoBehaviour
	{
		SynapsePopup genPopup;
		var popup = StaticLoadPopup<T>(out genPopup);
		return popup;
	}

	public static T StaticLoadPopup<T>(out SynapsePopup outGenericPopup) where T : MonoBehaviour
	{
		outGenericPopup = null;
		// A type without a public static ResourcePath property leaves pathInfo null, and GetValue
		// then throws a NullReferenceException.
		PropertyInfo pathInfo = typeof(T).GetProperty("ResourcePath", BindingFlags.Public | BindingFlags.Static);
		string path = pathInfo.GetValue(null, null) as string;
		GameObject popupResource = AssetBundles.LoadAssetImmediate<GameObject>(path, 3);
		outGenericPopup = Popup.LoadPopup(popupResource);
		T typedPopup = null;
		// When Popup.LoadPopup returns null, the result is null rather than an exception.
		if (outGenericPopup != null)
		{
			typedPopup = outGenericPopup.GetComponent<T>();
		}
		return typedPopup;
	}

	/// <summary>
	/// The non-generic form of StaticLoadPopup, for callers that only have a Type at run time.
	/// </summary>
	public static Component LoadPopup(Type t, out SynapsePopup outGenericPopup)
	{
		PropertyInfo pathInfo = t.GetProperty("ResourcePath", BindingFlags.Public | BindingFlags.Static);
		string path = pathInfo.GetValue(null, null) as string;
		GameObject popupResource = AssetBundles.LoadAssetImmediate<GameObject>(path, 3);
		outGenericPopup = Popup.LoadPopup(popupResource);
		Component typedPopup = null;
		if (outGenericPopup != null)
		{
			typedPopup = outGenericPopup.GetComponent(t);
		}
		return typedPopup;
	}
}
