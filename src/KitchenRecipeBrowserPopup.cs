/*
 * Lists every kitchen recipe, tracks one selected recipe and hands it to a callback supplied by
 * the caller on confirm. Start fills the list and hooks each element's tap event to SelectRecipe.
 * SelectRecipe updates the detail panel and the Craft button, which is enabled only when the
 * inventory can create the required items. It also sets the highlight on every element by matching
 * RecipeID.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DorvaDex.UI;

public class KitchenRecipeBrowserPopup : MonoBehaviour {

	#region Static Methods and Properties
	public static string ResourcePath {
		get {
			return "Kitchen Recipe Browser Popup";
		}
	}
	#endregion Static |

	#region Member Variables
	public KitchenRecipeElement recipeInfo;
	public DataList recipesList;

	[SerializeField]
	Button CraftButton;
	KitchenRecipe selection;
	System.Func<KitchenRecipe, bool> callback;
	#endregion Member |

	#region Member Properties


	#endregion Properties

	#region Public Methods

	void Start() {
		if (recipeInfo) {
			recipeInfo.Populate (null);
		}
		if (recipesList) {
			recipesList.Populate<KitchenRecipe>(Managers.Kitchen.Recipes);

			foreach(IDataElement item in recipesList.Elements) {
				var element = item as KitchenRecipeElement;
				if(element != null) {
					element.TapForwarder.AddListener(SelectRecipe);
				}
			}
		}
		RefreshButton ();
	}
	void OnEnable() {
		// Reapplying the stored selection on enable restores the highlight and button state when
		// the popup is shown again.
		SelectRecipe (selection);
	}
	public void SetConfirmationCallback(System.Func<KitchenRecipe, bool> callback) {
		this.callback = callback;
	}
	public void SelectRecipe(KitchenRecipe recipe) {
		if (recipeInfo) {
			recipeInfo.Populate (recipe);
		}
		this.selection = recipe;
		RefreshButton ();

		foreach (IDataElement item in recipesList.Elements) {
			var element = item as KitchenRecipeElement;
			if (element != null) {
				element.SetSelected(recipe != null && element.Recipe != null && (element.Recipe.RecipeID == recipe.RecipeID));
			}
		}
	}
	void RefreshButton() {
		if (CraftButton) {
			CraftButton.interactable = selection != null 
				&& Managers.Inventory.CanCreateFrom(selection.RequiredItems);
		}
	}
	/// <summary>
	/// Called by the Confirm Button.
	/// </summary>
	public void ConfirmRecipe() {
		// The popup closes only when a callback exists and returns true; otherwise it stays open
		// for another choice.
		if(callback != null && callback.Invoke(selection)) {
			OnClose ();
		}
	}

	/// <summary>
	/// Called when the "X" button at the top right of the Screen is tapped.
	/// </summary>
	public void OnClose() {
		GetComponent<SynapsePopup>().TriggerClosePopup();
	}

	#endregion Public |

}
