/*
 * Fills a banner from one of two sources and clears it again. The component-list overload
 * instantiates prefabs under slot transforms and records each instance in prefabs. The
 * dynamic-image overload assigns sprites to five fixed Image layers. Both overloads call
 * ClearBanner first, which destroys the recorded instances and disables all five layers, so only
 * what the new data supplies becomes visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Banner : MonoBehaviour
{
    [Header("Dynamic Asset Slots")]
    [SerializeField]
    private Image BG;
    [SerializeField]
    private Image Left;
    [SerializeField]
    private Image Middle;
    [SerializeField]
    private Image Right;
    [SerializeField]
    private Image FG;


    [SerializeField]
    private List<Transform> bannerSlots = new List<Transform>();
    [SerializeField]
    private List<Transform> prefabs = new List<Transform>();

    public void CreateBanner(List<ServiceBannerComponent> bannerComponents)
    {
        ClearBanner();

        foreach (var component in bannerComponents)
        {
            // An image asset takes precedence. The inventory item's icon is used only when no
            // asset is given and Item_ID is positive. A component with neither is skipped.
            if (component.ImageAsset)
            {
                AssetUtils.Load<Transform>(component.ImageAsset, prefab =>
                {
                    prefabs.Add(AssetUtils.CreateChild<Transform>(bannerSlots[component.Slot], prefab));
                });
            }
            else if (component.Item_ID > 0)
            {
                AssetUtils.Load<Transform>(Managers.Inventory.GetItem(component.Item_ID).icon, prefab =>
                {
                    prefabs.Add(AssetUtils.CreateChild<Transform>(bannerSlots[component.Slot], prefab));
                });
            }
        }
    }

    public void CreateBanner(ServiceStoreDynamicImageAsset asset)
    {
        ClearBanner();

        foreach (var slot in asset.Slots)
        {
            slot.GetAssetSprite(retSprite =>
            {
                // Slot IDs 1 to 5 map to BG, Left, Middle, Right and FG in that order; any other
                // ID discards the returned sprite.
                if (slot.SlotID == 1)
                {
                    BG.sprite = retSprite;
                    BG.enabled = true;
                }
                else if (slot.SlotID == 2)
                {
                    Left.sprite = retSprite;
                    Left.enabled = true;
                }
                else if (slot.SlotID == 3)
                {
                    Middle.sprite = retSprite;
                    Middle.enabled = true;
                }
                else if (slot.SlotID == 4)
                {
                    Right.sprite = retSprite;
                    Right.enabled = true;
                }
                else if (slot.SlotID == 5)
                {
                    FG.sprite = retSprite;
                    FG.enabled = true;
                }
            });
        }
    }

    public void ClearBanner()
    {
        // Recorded instances may already have been destroyed, and Unity's overloaded null check
        // catches those before Destroy is called on them.
        for (int i = prefabs.Count - 1; i >= 0; i--)
            if (prefabs[i] != null)
                Destroy(prefabs[i].gameObject);

        prefabs.Clear();

        BG.enabled = false;
        Left.enabled = false;
        Middle.enabled = false;
        Right.enabled = false;
        FG.enabled = false;
    }
}
