/*
 * Drives one store entry. Populate lays out the title, description, contents, banner, stock, end
 * time, cost and a preview prefab from a ServiceStoreItemData. Update then refreshes both
 * countdowns every frame against GameTime.seconds. The buy button is hidden once the offer
 * expires, and it is interactable for a time-based cost only while that cost is available. The
 * instantiated preview is kept in Icon so the next Populate can destroy it before loading a new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.AbstractManagers;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoreItem : MonoBehaviour, IDataElement
{

    [SerializeField]
    private SynTextMeshPro BundleTitleLabel;
    [SerializeField]
    private SynTextMeshPro BundleDescLabel;
    [SerializeField]
    private DataList ContentsLeft;
    [SerializeField]
    private GameObject ContentsLeftRoot;
    [SerializeField]
    private DataList ContentsRight;
    [SerializeField]
    private GameObject RightRoot;
    [SerializeField]
    private Banner BundleBanner;
    [SerializeField]
    private SynTextMeshPro EndTimeLabel;
    [SerializeField]
    private SynTextMeshPro NumRemainingLabel;
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private ItemElement CostElement;
    [SerializeField]
    private Transform AssetPrefabRoot;
    [SerializeField]
    private LayoutElement Layout;

    private ServiceStoreItemData ItemData;

    private Transform Icon;

    private long remainingTime;

    List<DorvaDex.Data.DataObject> contents = new List<DorvaDex.Data.DataObject>();

    public void Populate(DorvaDex.Data.DataObject data)
    {
        // Populate expects a ServiceStoreItemData, because the lines below dereference ItemData
        // without a null check.
        ItemData = data as ServiceStoreItemData;

        contents = ItemData.RewardData.GetAsRewardList();

        // The whole layout switch is skipped unless both Layout and RightRoot are assigned.
        if (Layout != null && RightRoot != null)
        {
            // DisplayContents 2 shows the description with the contents on the right at 840
            // minimum width. 1 shows the contents on the left at 400 with the description cleared.
            // Any other value shows no contents at 400 and keeps the description.
            switch (ItemData.DisplayContents)
            {
                case 2:
                    if (BundleDescLabel != null)
                    {
                        // A null description leaves whatever text the label already held.
                        if (ItemData.Description != null)
                        {
                            BundleDescLabel.text = ItemData.Description;
                        }
                    }
                    ContentsLeftRoot.SetActive(false);
                    Layout.minWidth = 840;
                    RightRoot.SetActive(true);
                    if (contents != null)
                    {
                        ContentsRight.Populate(contents);
                    }
                    break;
                case 1: //"list"
                    if (BundleDescLabel != null)
                    {
                        BundleDescLabel.text = string.Empty;
                    }
                    Layout.minWidth = 400;
                    RightRoot.SetActive(false);
                    // The left list is shown only when the reward list is non-null.
                    ContentsLeftRoot.SetActive(contents != null);
                    if (contents != null)
                    {
                        ContentsLeft.Populate(contents);
                    }
                    break;
                default: //"none"
                    Layout.minWidth = 400;
                    RightRoot.SetActive(false);
                    ContentsLeftRoot.SetActive(false);
                    if (BundleDescLabel != null)
                    {
                        if (ItemData.Description != null)
                        {
                            BundleDescLabel.text = ItemData.Description;
                        }
                    }
                    break;
            }
        }

        if (BundleTitleLabel != null)
        {
            if (ItemData.Name != null)
            {
                BundleTitleLabel.text = ItemData.Name;
            }
        }

        if (BundleBanner != null && ItemData.BannerComponents != null)
        {
            BundleBanner.CreateBanner(ItemData.BannerComponents);
        }

        if (BundleBanner != null && ItemData.DynamicImage != null)
        {
            BundleBanner.CreateBanner(ItemData.DynamicImage);
        }

        if (buyButton != null)
        {
            // The button is re-shown on every Populate; if the offer has already expired,
            // UpdateTime hides it again on the next frame.
            buyButton.gameObject.SetActive(true);
        }

        if (NumRemainingLabel != null)
        {
            // Zero shows no text. For example, NumAvailable 3 gives "3 Remaining".
            if (ItemData.NumAvailable == 0)
                NumRemainingLabel.text = string.Empty;
            else
                NumRemainingLabel.text = ItemData.NumAvailable.ToString() + " Remaining";
        }

        if (EndTimeLabel)
            EndTimeLabel.gameObject.SetActive(ItemData.EndTime > 0);

        if (this.CostElement != null && ItemData.Cost != null)
        {
            // A time cost hides the icon and shows a countdown or "Open". An ItemID of 0 takes its
            // price text from Managers.Purchase for ProductID. Any other cost shows the cost item
            // together with its icon.
            if (ItemData.Cost.Type == "time")
            {
                this.CostElement.Icon.gameObject.SetActive(false);
                UpdateTimeCost();
            }
            else if (ItemData.Cost.ItemID == 0)
            {
                this.CostElement.Quantity.text = Managers.Purchase.GetPurchasePrice(ItemData.ProductID);
                this.CostElement.Icon.gameObject.SetActive(false);
            }
            else
            {
                this.CostElement.Icon.gameObject.SetActive(true);
                this.CostElement.Populate(ItemData.Cost.GetItem());
            }
        }
        // Removes the preview instantiated by the previous Populate, if any, before a new one may
        // load.
        if (Icon != null)
        {
            Destroy(Icon.gameObject);
        }
        if (ItemData.Image != null)
        {
            StartCoroutine(LoadItemImage(ItemData.Image));
        }

    }

    public IEnumerator LoadItemImage(ServiceAssetPrefabData ItemData)
    {
        // A null prefab keeps the current children. A loaded prefab replaces everything under
        // AssetPrefabRoot and is remembered in Icon.
        yield return StartCoroutine(AssetUtils.LoadAsync<GameObject>(ItemData, prefab =>
        {
            if (prefab != null)
            {
                AssetUtils.DestroyChildren(AssetPrefabRoot);
                Icon = AssetUtils.CreateChild<Transform>(AssetPrefabRoot, prefab.transform);
            }
        }));
    }

    public void OnBuyTapped()
    {
        Managers.Store.Purchase(ItemData);
    }

    void Update()
    {
        UpdateTime();
    }

    public void UpdateTime()
    {
        // The cost countdown is refreshed before, and independently of, the end-time checks below,
        // so it keeps ticking for offers with no end time.
        UpdateTimeCost();

        if (EndTimeLabel == null || ItemData == null || ItemData.EndTime <= 0)
            return;

        // Seconds left until EndTime on the game clock. For example, EndTime 1000 at
        // GameTime.seconds 940 leaves 60, which TimeDigital formats for the label.
        remainingTime = ItemData.EndTime - GameTime.seconds;
        if(remainingTime > 0)
        {
            EndTimeLabel.text = FormatUtils.TimeDigital(remainingTime);
        }
        else if(buyButton != null && buyButton.gameObject.activeSelf)
        {
            // Expiry is handled once: the activeSelf check stops this branch from running again
            // after the button is hidden. The label switches to a localization key instead of raw
            // text.
            EndTimeLabel.LocalizationKey = "Bundle Expired";
            buyButton.gameObject.SetActive(false);
        }
    }

    private void UpdateTimeCost()
    {
        if (buyButton == null || this.CostElement == null || ItemData == null || ItemData.Cost == null)
            return;

        // Costs of any other type keep the button interactable at all times.
        if (ItemData.Cost.Type == "time")
        {
            // A positive value is the number of seconds until the time-based cost opens again;
            // zero or below enables the button and shows "Open".
            long availableInSeconds = ItemData.Cost.NextAvailableTime - GameTime.seconds;

            if (availableInSeconds <= 0)
            {
                CostElement.Quantity.text = "Open";
                buyButton.interactable = true;
            }
            else
            {
                CostElement.Quantity.text = FormatUtils.TimeDigital(availableInSeconds);
                buyButton.interactable = false;
            }
        }
        else
            buyButton.interactable = true;
    }

    GameObject IDataElement.gameObject
    {
        get { return this.gameObject; }
    }
}
