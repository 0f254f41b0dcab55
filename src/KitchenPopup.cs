using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using DorvaDex.UI;
using DorvaDex.AbstractManagers;

/// <summary>
/// Lists every kitchen oven, one element per oven.
/// </summary>
[BuildingPopup]
public class KitchenPopup : MonoBehaviour {

	#region Static Methods and Properties
	public static string ResourcePath {
		get {
			return "Kitchen Popup";
		}
	}
	#endregion Static |

	#region Member Variables

	public DataList brickOvens;

	#endregion Member |

	#region Member Properties


	#endregion Properties

	#region Public Methods

	/// <summary>
	/// The ovens are repopulated every time the popup is shown, so reopening it reflects new ovens
	/// and their state.
	/// </summary>
	void OnEnable() {
		brickOvens.Populate<KitchenOvenData>(Managers.Kitchen.Ovens);
	}
	/// <summary>
	/// Called when the "X" button at the top right of the Screen is tapped.
	/// </summary>
	public void OnClose() {
		GetComponent<SynapsePopup>().TriggerClosePopup();
	}

	#endregion Public |

}
