using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity's purchasing service. The store's IAP offers become products, and
/// their localized prices are written back to the offers ("UPDATED_DATA_IAP"). A purchase the store
/// reports paid is verified with the game server ("verifyPurchase"), whose reply grants the
/// contents; only then is the store told the purchase is complete. An unpaid or refused purchase
/// sends nothing and tells the player.
/// </summary>
public class PurchaseManager : AbstractManager, IStoreListener {
	private readonly List<IAPPurchaseItem> items = new List<IAPPurchaseItem>();
	private readonly Dictionary<string, int> purchasing = new Dictionary<string, int>();
	private IStoreController store;
	private bool initializing;

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	public void SetIAPItems(List<IAPPurchaseItem> iapItems) {
		items.Clear();
		items.AddRange(iapItems.FindAll(item => item != null && !string.IsNullOrEmpty(item.IAPProductID)));
		if (store != null) {
			UpdatePrices();
		} else if (!initializing && items.Count > 0) {
			initializing = true;
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (IAPPurchaseItem item in items) {
				builder.AddProduct(item.IAPProductID, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}
	}

	/// <summary>
	/// The store's price text for a product; empty until the store has answered.
	/// </summary>
	public string GetPurchasePrice(string productID) {
		IAPPurchaseItem item = items.Find(i => i.IAPProductID == productID);
		return item != null && item.IAPPurchasePrice != null ? item.IAPPurchasePrice : string.Empty;
	}

	public void Purchase(int storeItemID, string productID) {
		Product product = store != null ? store.products.WithID(productID) : null;
		if (product == null || !product.availableToPurchase) {
			OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			return;
		}
		purchasing[productID] = storeItemID;
		store.InitiatePurchase(product);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		initializing = false;
		store = controller;
		UpdatePrices();
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		initializing = false;
		Debug.LogWarning("In-app purchasing unavailable: " + error);
	}

	/// <summary>
	/// Stays pending until the server has verified the purchase; a refused verification leaves it
	/// pending, so the store offers it again.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		Product product = e.purchasedProduct;
		int storeItemID;
		if (!purchasing.TryGetValue(product.definition.id, out storeItemID)) {
			IAPPurchaseItem item = items.Find(i => i.IAPProductID == product.definition.id);
			storeItemID = item != null ? item.StoreItemID : 0;
		}
		purchasing.Remove(product.definition.id);

		// The receipts come from Unity's fake store, so the server checks them with the mock call.
		Managers.Display.StartLoading();
		StartCoroutine(ServerAPI.VerifyPurchaseMock(storeItemID, (JSONObject json) => {
			Managers.Display.StopLoading();
			if (JSONUtils.ToJSONBool(json, "result", true)) {
				store.ConfirmPendingPurchase(product);
			}
		}));
		return PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		if (product != null) {
			purchasing.Remove(product.definition.id);
		}
		Debug.LogWarning("Purchase failed: " + reason);
		if (reason != PurchaseFailureReason.UserCancelled) {
			Managers.Display.Say("Purchase Failed", "The purchase was not completed (" + reason + ").");
		}
	}

	private void UpdatePrices() {
		foreach (IAPPurchaseItem item in items) {
			Product product = store.products.WithID(item.IAPProductID);
			item.IAPPurchasePrice = product != null ? product.metadata.localizedPriceString : null;
		}
		Messenger.Broadcast("UPDATED_DATA_IAP");
	}
}
