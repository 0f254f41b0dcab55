/*
 * Drives the research station popup: a category list, the research tree of the selected category,
 * and the detail and next-level cost of the selected research. Data update events, category
 * changes and LoadToResearch only set requiresFullRefresh, and LateUpdate turns any number of them
 * in one frame into a single Refresh. Cost detail button events start normal or instant research
 * for the selection and then close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using System.Collections;

[BuildingPopupAttribute]
public class ResearchPopup : MonoBehaviour {
	[SerializeField] private DirectionalGrid ResearchGrid = null;
	[SerializeField] private DataList CategoryList = null;
	[SerializeField] private ResearchableElement Selection = null;
	[SerializeField] private CostDetail Cost = null;
    [SerializeField] private ScrollRect ScrollRect = null;

    private DirectionalTree directionalTree;
	private ServiceResearchableDefinition selectedResearch;
	private string selectedCategory;
	private bool requiresFullRefresh;

    public static string ResourcePath { get { return "Research Station Popup"; } }

    #region Unity Event Overloads

    /// <summary>
    /// Every listener added here is removed in OnDisable, so the two lists must stay paired. The
    /// selection fields are not reset, so reopening the popup keeps the last selection.
    /// </summary>
    void OnEnable() {
		Messenger.AddListener( MessengerEvents.UPDATED_DATA_TASKS, DataUpdateRefresh );
        Messenger.AddListener( MessengerEvents.UPDATED_DATA_BUILDINGS, DataUpdateRefresh );
        Messenger.AddListener( MessengerEvents.UPDATED_DATA_INVENTORY, DataUpdateRefresh );
		Messenger.AddListener( MessengerEvents.UPDATED_DATA_RESEARCH, DataUpdateRefresh );
        Messenger.AddListener( MessengerEvents.COST_DETAIL_ACTION_BUTTON_PRESSED, OnResearch );
        Messenger.AddListener( MessengerEvents.COST_DETAIL_FINISH_BUTTON_PRESSED, OnResearchInstant );

		// The loop takes only the first category; with no categories, selectedCategory stays null.
		if (selectedCategory == null) {
			foreach (var researchCat in Managers.Research.ResearchCategories) {
				selectedCategory = researchCat.Value;
				break;
			}
		}

		requiresFullRefresh = true;
	}

	void OnDisable() {
		Messenger.RemoveListener( MessengerEvents.UPDATED_DATA_TASKS, DataUpdateRefresh );
		Messenger.RemoveListener( MessengerEvents.UPDATED_DATA_BUILDINGS, DataUpdateRefresh );
        Messenger.RemoveListener( MessengerEvents.UPDATED_DATA_INVENTORY, DataUpdateRefresh );
		Messenger.RemoveListener( MessengerEvents.UPDATED_DATA_RESEARCH, DataUpdateRefresh );
        Messenger.RemoveListener( MessengerEvents.COST_DETAIL_ACTION_BUTTON_PRESSED, OnResearch );
        Messenger.RemoveListener( MessengerEvents.COST_DETAIL_FINISH_BUTTON_PRESSED, OnResearchInstant );
    }

	#endregion

	void Refresh() {
		requiresFullRefresh = false;

		// The category refresh runs first because it repopulates ResearchGrid, whose elements
		// RefreshSelectedReseach then walks.
		RefreshSelectedCategory();
		RefreshSelectedReseach();
	}

	void DataUpdateRefresh() {
		requiresFullRefresh = true;
	}

	void LateUpdate() {
		if (requiresFullRefresh) {
			Refresh();
		}
	}

	void RefreshSelectedCategory() {
		directionalTree = (selectedCategory == null) ? null : Managers.Research.GetResearchTree(selectedCategory);
		ResearchGrid.Populate(directionalTree);

		CategoryList.Populate(Managers.Research.ResearchCategories);
		var elements = CategoryList.Elements;
		foreach (IDataElement element in elements) {
			var categoryElement = element as ResearchCategoryElement;
			bool highlighted = string.Compare(categoryElement?.Category, selectedCategory) == 0;
			(element as ResearchCategoryElement)?.Toggle(highlighted);

			if (highlighted) {
				// Moves the grid root to just after the highlighted category element. With the
				// root at 2 and the element at 5, the root goes to index 5, where the element has
				// shifted to 4; with the root at 6 and the element at 3, it goes to index 4.
				int siblingA = ResearchGrid.Root.GetSiblingIndex();
				int siblingB = element.gameObject.transform.GetSiblingIndex();
				ResearchGrid.Root.SetSiblingIndex(siblingA > siblingB ? siblingB + 1 : siblingB);
				StartCoroutine(Bounce(element.gameObject.transform));
			}
		}
	}

    /// <summary>
    /// Waits one frame before scrolling, so the jump runs after the sibling move.
    /// </summary>
    IEnumerator Bounce(Transform transform) {
        yield return null;

        ScrollRect.JumpToTransform(transform);
    }

	void RefreshSelectedReseach() {
        ServiceUserResearchableData userData = null;
        ServiceResearchableLevelDefinition currLevelData = null;
        if (selectedResearch != null) {
            userData = Managers.Research.GetUserResearch(selectedResearch.ResearchID);
            // Shows the cost of the next level: user level 2 looks up level 3, no user record
            // looks up level 1, and a missing level leaves the cost empty.
            selectedResearch.Levels.TryGetValue((userData != null) ? userData.Level + 1 : 1, out currLevelData);
        }

		Selection.Populate(selectedResearch);
		Cost.Populate(currLevelData != null ? currLevelData.Cost : null);

		var directionalTreeElements = ResearchGrid.Elements;
		// Each grid element is cast to ResearchableElement, and the match is by reference to the
		// selected definition.
		foreach (ResearchableElement element in directionalTreeElements) {
			element.SetHightlight(element.ResearchDefinition == selectedResearch);

			if (element.ResearchDefinition == selectedResearch) {
                ScrollRect.ScrollToTransform(element.transform);
			}
		}
	}

	/// <summary>
	/// Refreshes at once, rebuilding only the selection, the cost and the highlights, not the
	/// category list.
	/// </summary>
	public void OnResearchSelection(ResearchableElement element) {
		selectedResearch = element.ResearchDefinition;
		RefreshSelectedReseach();
	}

	/// <summary>
	/// Selects both the research and its category; the rebuild waits for the next LateUpdate.
	/// </summary>
	public void LoadToResearch(ServiceResearchableDefinition researchableDefinition) {
		selectedResearch = researchableDefinition;
		selectedCategory = researchableDefinition.Category;
		requiresFullRefresh = true;
	}

	public void OnCategorySelection(ResearchCategoryElement element) {
		// Pressing the selected category again clears it, so the grid is populated with no tree;
		// either branch also clears the selected research.
		if (string.Compare(element.Category, selectedCategory) == 0) {
			selectedCategory = null;
			selectedResearch = null;
			requiresFullRefresh = true;
		} else {
			selectedCategory = element.Category;
			selectedResearch = null;
			requiresFullRefresh = true;
		}
	}

	public void OnResearch() {
        // Needs a selected research; StartResearch always returns true, so the popup closes right
        // after the request starts.
        if (Managers.Research.StartResearch(selectedResearch.ResearchID))
            Close();
	}

    public void OnResearchInstant() {
        if (Managers.Research.InstantResearch(selectedResearch.ResearchID))
            Close();
    }

	public void OnShowBonuses() {
		ResourcePopup.StaticLoadAndOpenPopup<ResearchBonusPopup>();
	}

	void Close() {
		SynapsePopup popup = GetComponent<SynapsePopup>();
		if (popup == null)
			return;

        popup.TriggerClosePopup();
	}
}
