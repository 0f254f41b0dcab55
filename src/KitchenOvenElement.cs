/*
 * Shows one oven as a list row. Populate stores the oven data, and Refresh looks up the oven's
 * recipe and fills in the static parts: the prompt or lock text, the cook time, the name and
 * whether the button can be pressed. Refresh also runs whenever a "RECIPE_COMPLETED" message
 * arrives while the component is enabled. Update recomputes the countdown, button label, cooking
 * group and progress bar every frame from GameTime.seconds and the oven's start time. Tapping an
 * empty oven opens a recipe browser whose callback tries to start cooking, and tapping a finished
 * oven collects it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorvaDex.Data;
using DorvaDex.UI;
using DorvaDex.AbstractManagers;

public class KitchenOvenElement : MonoBehaviour, IDataElement {

	#region Static Methods and Properties


	#endregion Static |

	#region Member Variables

	[SerializeField]
	KitchenRecipeElement recipeElement;
	[SerializeField]
	TextMeshProUGUI recipeName;
	[SerializeField]
	TextMeshProUGUI cookTimerLabel;
	[SerializeField]
	TextMeshProUGUI cookTimerAltTextLabel;
	[SerializeField]
	TextMeshProUGUI buttonLabel;
	[SerializeField]
	Button button;

	[Header("Activated Group")]
	[SerializeField]
	GameObject cookingGroup;
	[SerializeField]
	Image cookingIcon;
	[SerializeField]
	Image progressBar;
	[SerializeField]
	TextMeshProUGUI cookingTimer;
	[SerializeField]
	GameObject CookingTimerGroup;
	[SerializeField]
	GameObject CookingTimerAltTextGroup;
	#endregion Member |

	#region Properties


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
	/// The listener is added in OnEnable and removed in OnDisable, so a disabled row is not
	/// refreshed by the message.
	/// </summary>
	void OnEnable() {
		Messenger.AddListener ("RECIPE_COMPLETED", Refresh);
	}
	void OnDisable() {
		Messenger.RemoveListener ("RECIPE_COMPLETED", Refresh);
	}

	#endregion Unity |

	KitchenOvenData ovenData;
	KitchenRecipe recipe;

	public void Populate(DataObject data) {
		ovenData = data as KitchenOvenData;
		Refresh ();
	}
	/// <summary>
	/// Populate must have set ovenData first. The recipe is fetched again on each call, so a change
	/// to the oven's RecipeID shows up here.
	/// </summary>
	void Refresh() {
		recipe = Managers.Kitchen.GetRecipe (ovenData.RecipeID);


		if (recipe == null) {
			if (CookingTimerAltTextGroup) { CookingTimerAltTextGroup.SetActive (true); }
			if (CookingTimerGroup) { CookingTimerGroup.SetActive (false); }

			if (cookTimerAltTextLabel) {
				// The oven counts as unlocked when LevelLock is at or below the user's level. For
				// example, LevelLock 5 with user level 4 shows "Unlock oven at level 5".
				cookTimerAltTextLabel.text = ovenData.LevelLock <= Managers.User.GetLevel()
					? "Select a recipe to cook."
							: string.Format ("Unlock oven at level {0}", ovenData.LevelLock);
			}		
			
		} else {
			if (CookingTimerAltTextGroup) { CookingTimerAltTextGroup.SetActive (false); }
			if (CookingTimerGroup) { CookingTimerGroup.SetActive (true); }
			if (cookTimerLabel) {
				cookTimerLabel.text = FormatUtils.TimeDigital (recipe.CookTime);
			}
		}

		if (recipeElement) {
			recipeElement.Populate (recipe);
		}
		if (recipeName) {
			// With no recipe, item ID 0 is looked up, and a null item shows "Empty Oven".
			var item = Managers.Inventory.GetItem (recipe == null ? 0 : recipe.ItemID);
			recipeName.text = ovenData.LevelLock <= Managers.User.GetLevel() 
				? (item == null ? "Empty Oven" : item.Name)
				: "Locked Oven";
		}
		if (button) {
			button.interactable = ovenData.LevelLock <= Managers.User.GetLevel();
		}

	
	}
	void Update() {
		if (cookingTimer) {
			if (ovenData != null && recipe != null) {
				// This is the number of seconds elapsed since cooking started. For example,
				// CookTime 300 with 120 seconds elapsed displays the remaining 180 in digital time
				// format.
				long currentTime = GameTime.seconds - ovenData.StartCookTime;
				cookingTimer.text = recipe.CookTime <= currentTime
					? "Complete!"
							: FormatUtils.TimeDigital (recipe.CookTime - currentTime);
			} else {
				cookingTimer.text = string.Empty;
			}
		}
		if (buttonLabel) {
			if (recipe == null) {
				buttonLabel.text = "Select";
			} else if(ovenData.StartCookTime > 0 && recipe.CookTime + ovenData.StartCookTime < GameTime.seconds) {
				buttonLabel.text = "Collect";
			} else {
				buttonLabel.text = "Cooking...";
			}
		}
		if (cookingGroup) {
			cookingGroup.SetActive(ovenData.StartCookTime > 0 && recipe.CookTime + ovenData.StartCookTime > GameTime.seconds);
		}
		if (progressBar) {
			// The fill is the elapsed fraction: with CookTime 300 and 60 seconds left, it is 1 -
			// 60/300 = 0.8.
			progressBar.fillAmount = recipe == null
				? 0
						: 1 - (float)(recipe.CookTime + ovenData.StartCookTime - GameTime.seconds) / (float)recipe.CookTime;
		}
	}

	public void OnTapped() {
		if (recipe == null) {
			var popup = ResourcePopup.StaticLoadAndOpenPopup<KitchenRecipeBrowserPopup> ();
			// The callback returns true only when StartCooking succeeds, which lets the browser
			// close itself. On failure, a message popup names the missing items and the browser
			// stays open.
			popup.SetConfirmationCallback(pizza => {
				if (Managers.Kitchen.StartCooking(ovenData, pizza)) {
					Refresh();
					return true;
				} else {
					var msgPopup = ResourcePopup.StaticLoadAndOpenPopup<MessagingPopup> ();
					if(msgPopup) {
						msgPopup.Populate("Seems you are missing some of the required items to create that pizza. Find the missing items by completing missions.");
					}
					return false;
				}
			});
		} else if(ovenData.StartCookTime > 0 && recipe.CookTime + ovenData.StartCookTime < GameTime.seconds) {
			// This uses the same strictly-past-end test as the Collect label, so a tap collects
			// only when Collect is shown.
			ovenData.FinishRecipe ();
		}
	}

	public void OnSpeedup() {
			ovenData.SpeedUpBaking();	
	}

}
