using UnityEngine;
using DorvaDex.Data;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// Shows one recipe's dish, description, ingredients and cook time. With no recipe it shows
/// placeholders.
/// </summary>
public class KitchenRecipeElement : MonoBehaviour, IDataElement {
	
	#region Static Methods and Properties


	#endregion Static |

	#region Member Variables
	[SerializeField]
	TextMeshProUGUI title;
	[SerializeField]
	TextMeshProUGUI desc;
	[SerializeField]
	TextMeshProUGUI duration;
	[SerializeField]
	GameObject durationElement;
	[SerializeField]
	ItemImageLoader icon;
	[SerializeField]
	DataList buffs;
	[SerializeField]
	DataList ingredients;
	[SerializeField]
	TextMeshProUGUI cookTimer;
	[SerializeField]
	TextMeshProUGUI buttonLabel;
	[SerializeField]
	GameObject SelectionBox;
	#endregion Member |

	#region Member Properties
	public KitchenRecipe Recipe {
		get {
			return recipe;
		}
	}
	#endregion Properties

	#region Implemented Interfaces

	#region IDataElement implementation
	GameObject IDataElement.gameObject {
		get {
			return this.gameObject;
		}
	}
	#endregion IDataElement implementation

	#endregion Implemented Interfaces

	#region Unity Methods

	/// <summary>
	/// Starts unselected; the browser popup turns the highlight on through SetSelected.
	/// </summary>
	void Start() {
		if (SelectionBox) {
			SelectionBox.SetActive (false);
		}
	}

	#endregion Unity |
	KitchenRecipe recipe;
	ServiceItemDefinition itemDef;

	/// <summary>
	/// Populates the UI with the specified data.
	/// </summary>
	/// <remarks>
	/// All [UI].Populate methods are intended to cast the DataObject to the appropriate type,
	/// pull the information they need from it, then call their primary Populate.
	/// This is done to improve the streamlined nature of data lists, but you should see if
	/// you can leverage it for your own uses.
	/// 
	/// The Populate method does not get called for detail UIs, you will receive the proper
	/// type in the Populate method.
	/// </remarks>
	public void Populate(DataObject data) {
		recipe = data as KitchenRecipe;
		// Item definition for the dish; stays null when there is no recipe, and every field below
		// checks for that.
		itemDef = recipe == null ? null : Managers.Inventory.GetItem (recipe.ItemID);
		Refresh ();
	}

	void Refresh() {
		if (title) {
			title.text = itemDef == null ? "Empty" : itemDef.Name;
		}
		if (desc) {
			desc.text = itemDef == null ? string.Empty : itemDef.Desc;
		}
		if (icon) {
			icon.Populate (itemDef);
		}
		// Always empty, so the buffs list is cleared on every refresh.
		List<ServiceIconLabelData> list = new List<ServiceIconLabelData> ();
		if (buffs) {
			buffs.Populate (list);
		}


		if (durationElement) {
			durationElement.SetActive(itemDef != null);
		}
		if (duration) {
			// Shows the item's Duration. This value is separate from the recipe's CookTime shown
			// by cookTimer.
			duration.text = FormatUtils.TimeDigital (itemDef == null ? 0 : itemDef.Duration);
		}

		if (ingredients) {
			// Receives an empty list rather than null when there is no recipe, so old ingredients
			// are cleared.
			ingredients.Populate (recipe == null ? new List<ServiceUserItemData> () : recipe.RequiredItems);
		}
		if (buttonLabel) {
			buttonLabel.text = recipe == null ? "Select" : "Cook";
		}

		if (cookTimer) {
			cookTimer.text = recipe == null 
				? "Select a recipe to cook."
						: FormatUtils.TimeDigital (recipe.CookTime);
		}
	}
	public RecipeForwarder TapForwarder = new RecipeForwarder();
	public class RecipeForwarder : UnityEngine.Events.UnityEvent<KitchenRecipe> { }

	/// <summary>
	/// Forwards the tapped recipe, which may be null, to listeners such as the recipe browser.
	/// </summary>
	public void OnTapped() {
		if (TapForwarder != null) {
			TapForwarder.Invoke (recipe);
		} else {
			Debug.LogError ("Tap Forward event is null.");
		}
	}

	public void OnSpeedup() {
		Debug.LogWarning ("Not yet implemented.");
	}
	public void SetSelected(bool value) {
		if (SelectionBox) {
			SelectionBox.SetActive (value);
		}
	}

}
