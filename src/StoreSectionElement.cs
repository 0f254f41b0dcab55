/*
 * A store tab button: Populate copies a category's name, ID and icon into it, and a tap asks the
 * popup to show that category.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using DorvaDex.Data;

public class StoreSectionElement : MonoBehaviour, IDataElement
{
    [SerializeField] private TextMeshProUGUI NameLabel = default;
    [SerializeField] private Image Icon = default;

    public int ID;
    ServiceStoreCategoryData storeCategory;

    public void Populate(DataObject data) {
        storeCategory = data as ServiceStoreCategoryData;

        if (NameLabel != null) {
            NameLabel.text = storeCategory.Name;
        }

        ID = storeCategory.ID;

        if (Icon != null && storeCategory.ImageAsset != null) {
            AssetUtils.Load<Sprite>(storeCategory.ImageAsset, (Sprite sprite) => {
                Icon.sprite = sprite;
            });
        }

        // Removing first keeps repeated Populate calls from stacking OnTap handlers.
        GetComponent<Button>().onClick.RemoveListener(OnTap);
        GetComponent<Button>().onClick.AddListener(OnTap);
    }

    /// <summary>
    /// Finds the popup as the target of the button's first persistent onClick listener, so that
    /// listener must be set in the editor and point at a StorePopup.
    /// </summary>
    public void OnTap() {
        (GetComponent<Button>().onClick.GetPersistentTarget(0) as StorePopup).OnTabSelected(storeCategory.ID);
    }
    
    GameObject IDataElement.gameObject {
        get { return gameObject; }
    }
}
