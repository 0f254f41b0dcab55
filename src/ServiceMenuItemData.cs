/*
 * Holds one menu entry: a name read from JSON or empty by default, plus a notification counter, a
 * tap action and an icon that are set only at runtime, since the JSON constructor does not read
 * them.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using System;

public class ServiceMenuItemData : ServiceData
{
	public String	Name;
						
	// State
	public Func<int>	NotifUpdate;
	public System.Action OnTap;
	public Sprite Icon;
	
	public ServiceMenuItemData()
	{
		this.Name		= string.Empty;
	}
		
    public ServiceMenuItemData(JSONObject json)
    {
        // A missing "name" field falls back to an empty string.
        json.FieldValue("name", out this.Name, String.Empty);
    }

	/// <summary>
	/// Factory reached through IServiceData; it builds a fresh instance from the JSON.
	/// </summary>
	public override DorvaDex.Data.IServiceData Create(JSONObject json)
	{
		return new ServiceMenuItemData(json);
	}
}
