// Stand-in for Unity In-App Purchasing (UnityEngine.Purchasing; service not available here). The store
// answers unpaid: every purchase fails with PaymentDeclined, unless the caller's own test first calls
// StandInStore.PayNext for that product. Prices are Unity's fake-store "$0.01". Callbacks run at once.
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType {
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult {
		Complete,
		Pending
	}

	public enum PurchaseFailureReason {
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason {
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider {
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() => s_instance;
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// Both modules are ignored here.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition {
		internal ProductDefinition(string id, ProductType type) {
			this.id = id;
			this.type = type;
		}

		public string id { get; }
		public ProductType type { get; }
	}

	public class ProductMetadata {
		public string localizedPriceString { get; internal set; }
	}

	public class Product {
		internal Product(ProductDefinition definition) {
			this.definition = definition;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata { localizedPriceString = "$0.01" };
		/// <summary>
		/// Always true here, where Unity reports whether the store can sell the product.
		/// </summary>
		public bool availableToPurchase => true;
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection {
		readonly List<Product> m_products = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> definitions) {
			foreach (ProductDefinition d in definitions) {
				m_products.Add(new Product(d));
			}
		}

		public Product[] all => m_products.ToArray();

		public Product WithID(string id) => m_products.Find(p => p.definition.id == id);
	}

	public class PurchaseEventArgs {
		internal PurchaseEventArgs(Product product) {
			purchasedProduct = product;
		}

		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing {
		/// <summary>
		/// The listener is called before Initialize returns, where Unity IAP reports initialization
		/// later, asynchronously.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var controller = new StandInStore(listener, new ProductCollection(builder.products));
			listener.OnInitialized(controller, controller);
		}
	}

	/// <summary>
	/// The store behind the stand-in. Stand-in only: PayNext lets a test pay for the next purchase of a product.
	/// </summary>
	public sealed class StandInStore : IStoreController, IExtensionProvider {
		static readonly List<string> s_paid = new List<string>();
		static int s_transactions;

		readonly IStoreListener m_listener;
		readonly List<Product> m_pending = new List<Product>();

		internal StandInStore(IStoreListener listener, ProductCollection products) {
			m_listener = listener;
			this.products = products;
		}

		/// <summary>The next purchase of this product is paid (stand-in only; for tests).</summary>
		public static void PayNext(string productId) {
			s_paid.Add(productId);
		}

		public ProductCollection products { get; }

		public void InitiatePurchase(Product product) {
			if (product == null || products.WithID(product.definition.id) != product) {
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (m_pending.Contains(product)) {
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
				return;
			}
			// Each PayNext entry pays for exactly one purchase of that id and is removed here;
			// without one, the purchase is declined.
			if (!s_paid.Remove(product.definition.id)) {
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = "standin." + (++s_transactions);
			product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"ThisIsFakeReceiptData\"}";
			if (m_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) {
				m_pending.Add(product);
			}
		}

		public void ConfirmPendingPurchase(Product product) {
			m_pending.Remove(product);
		}
	}
}
