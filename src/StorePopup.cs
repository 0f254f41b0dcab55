/*
 * Drives the store screen: on enable it requests fresh store data, listens for store and in-app
 * updates, and redraws tabs and offers from StoreManager's cache. OnTabSelected marks the matching
 * tab button and fills the offer list for that category, sorted by priority. The first Refresh
 * runs on whatever is cached; the broadcast after the new reply triggers another.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using TMPro;
using System;
using DorvaDex.Data;

public class StorePopup : MonoBehaviour
{
    [SerializeField] private DataList StoreSections = default;
    [SerializeField] private DataList StoreItems = default;
    [SerializeField] private ScrollRect scrollRect = default;
    [SerializeField] private ItemElement gemElement = default;

    /// <summary>
    /// 0 means no tab chosen yet; Refresh then opens tab 1 unless RememberStoreTab was called.
    /// </summary>
    int CategorySelected = 0;

    List<ToggleButton> Buttons = new List<ToggleButton>();
    List<ServiceStoreItemData> ItemData = new List<ServiceStoreItemData>();

    bool rememberStoreTab = false;

    public static string ResourcePath {
        get { return "Store Popup"; }
    }

    void OnEnable() {
        Managers.Store.GetStoreData();
        Messenger.AddListener("UPDATED_DATA_IAP", Refresh);
        Messenger.AddListener("UPDATED_DATA_STORE", Refresh);
        Refresh();
    }

    /// <summary>
    /// Listeners are removed here so a hidden popup does not redraw.
    /// </summary>
    void OnDisable() {
        Messenger.RemoveListener("UPDATED_DATA_IAP", Refresh);
        Messenger.RemoveListener("UPDATED_DATA_STORE", Refresh);
    }

    void Refresh() {
        StoreSections.Populate(Managers.Store.StoreCategories);
        ItemData = Managers.Store.GetItemsForCategory(CategorySelected);
        // The selected tab is kept; category 1, the featured tab, is the first one shown.
        OnTabSelected(rememberStoreTab || CategorySelected > 0 ? CategorySelected : 1, true);
        gemElement.Populate(Managers.Inventory.GetItem(4));
    }

    /// <summary>
    /// Unless forced, selecting the current tab does nothing; the button list is rebuilt from the
    /// section elements each time, since Refresh repopulates them.
    /// </summary>
    public void OnTabSelected(int index, bool forceRefresh = false) {
        if (forceRefresh || CategorySelected != index) {
            scrollRect.horizontalNormalizedPosition = 0;
            Buttons.Clear();

            for (int i = 0; i < StoreSections.Count; i++) {
                Buttons.Add(StoreSections.Elements[i].gameObject.GetComponent<ToggleButton>());
            }

            foreach (ToggleButton Toggle in Buttons) {
                Toggle.SetSelected(Toggle.GetComponent<StoreSectionElement>().ID == index);
            }

            CategorySelected = index;
            RefreshStoreList();
        }
    }

    public void EmptyFunctionButton() {
    }

    /// <summary>
    /// Waits one second, then on tab 7 scrolls to the end nearer the item: index 3 of 10 gives 0.3
    /// and the left end, index 6 the right; an unknown ID gives -1 and the left.
    /// </summary>
    public IEnumerator ScrollToId(int itemId) {
        yield return new WaitForSeconds(1.0f);

        if (CategorySelected == 7) {
            if (scrollRect) {
                int totalItems = ItemData.Count;
                int itemIndex = ItemData.FindIndex(item => (item.ID == itemId));

                scrollRect.horizontalNormalizedPosition = (float) itemIndex / (float) totalItems < 0.5f ? 0.0f : 1.0f;
            }
        }
    }

    void RefreshStoreList() {
        ItemData = Managers.Store.GetItemsForCategory(CategorySelected);

        if (ItemData != null) {
            ItemData.Sort(Managers.Store.StoreItemSort);
            StoreItems.Populate(ItemData);

            // Viewing any list clears the new-offer flag set by StoreManager.CheckNewItems.
            PlayerPrefs.SetInt("StoreNotif", 0);
        }
    }

    public void RememberStoreTab() {
        rememberStoreTab = true;
    }

    public void SelectTab(int index) {
        OnTabSelected(index, false);
    }
}
