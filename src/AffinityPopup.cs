/*
 * Fills a popup's list with affinity records on Start, taking them from
 * Managers.Card.GetAffinities. Each record is a ServiceAffinityData read from a JSON object's id,
 * name, icon and hidden fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class AffinityPopup : MonoBehaviour
{
	static public string ResourcePath { get { return "Affinity Popup"; } }

	[SerializeField]
	DataList AffinityList;

	public void Start()
	{
		AffinityList.Populate<ServiceAffinityData>(Managers.Card.GetAffinities());
	}
}

public class ServiceAffinityData : DorvaDex.Data.ServiceData, DorvaDex.Data.IServiceData
{
	public readonly string AffinityID;
	public readonly string Name;
	public readonly ServiceAssetPrefabData Icon;
	public readonly bool IsHidden;

	public ServiceAffinityData() : base() { }

	public ServiceAffinityData(DorvaDex.Data.JSONObject json)
	{
		json.FieldValue("id", out AffinityID);
		json.FieldValue("name", out Name);
		json.FieldValue("icon", out Icon);
		// IsHidden is passed by ref, so it starts as false before the hidden field is read.
		json.FieldValue("hidden", ref IsHidden);
	}

	/// <summary>
	/// This factory override builds a new instance from JSON.
	/// </summary>
	override public DorvaDex.Data.IServiceData Create(DorvaDex.Data.JSONObject json) { return new ServiceAffinityData(json); }
}
