// Stand-in for Unity IAP (UnityEngine.Purchasing): the host engine and the stores are not on this machine; only what the game calls.
// Initialization reports the products the builder was given, on the next frame as a store would. A
// purchase never succeeds (OnPurchaseFailed with PurchasingUnavailable) unless a test sets
// PurchasingTestHooks.approveNextPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
	}

	public enum PurchaseProcessingResult
	{
		Complete,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ProductUnavailable,
	}

	public class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class MacAppStore
	{
		public const string Name = "MacAppStore";
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance() { return instance; }
	}

	/// <summary>A product's id in each store, written { id, storeName } in an initializer.</summary>
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) idByStore[store] = id;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return idByStore.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>Adding an id again replaces the earlier product.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.RemoveAll(p => p.definition.id == id);
			products.Add(new Product(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }

		internal ProductDefinition(string id) { this.id = id; }
	}

	/// <summary>Store texts made from the product id; no store gives prices here.</summary>
	public class ProductMetadata
	{
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string localizedPriceString { get { return "0.00"; } }
		public decimal localizedPrice { get { return 0m; } }
		public string isoCurrencyCode { get { return "USD"; } }

		internal ProductMetadata(string id)
		{
			localizedTitle = id;
			localizedDescription = id;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>Null until the product is bought.</summary>
		public string receipt { get; internal set; }
		/// <summary>Null until the product is bought.</summary>
		public string transactionID { get; internal set; }

		internal Product(string id)
		{
			definition = new ProductDefinition(id);
			metadata = new ProductMetadata(id);
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }

		internal ProductCollection(Product[] all) { this.all = all; }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Calls listener.OnInitialized on the next frame (from the Update of a hidden "UnityPurchasing"
		/// object), with a controller whose products are the builder's.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StoreController controller = new StoreController(listener, new ProductCollection(builder.products.ToArray()));
			GameObject host = new GameObject("UnityPurchasing");
			Object.DontDestroyOnLoad(host);
			host.AddComponent<PurchasingInitializer>().report = () => listener.OnInitialized(controller, controller);
		}
	}

	class PurchasingInitializer : MonoBehaviour
	{
		internal Action report;

		void Update()
		{
			Action r = report;
			report = null;
			Destroy(gameObject);
			if (r != null) r();
		}
	}

	class StoreController : IStoreController, IExtensionProvider
	{
		static int purchaseCount;
		readonly IStoreListener listener;

		public ProductCollection products { get; private set; }

		internal StoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		/// <summary>
		/// Answers at once. An id the builder never had fails with ProductUnavailable. Otherwise the
		/// purchase fails with PurchasingUnavailable, unless PurchasingTestHooks.approveNextPurchase
		/// is set: then it is cleared, the product gets a transaction id and a Google Play style
		/// receipt (see PurchasingTestHooks) and ProcessPurchase is called.
		/// </summary>
		public void InitiatePurchase(string productId)
		{
			Product product = Array.Find(products.all, p => p.definition.id == productId);
			if (product == null) {
				listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!PurchasingTestHooks.approveNextPurchase) {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
				return;
			}
			PurchasingTestHooks.approveNextPurchase = false;
			purchaseCount++;
			product.transactionID = "TEST-ORDER-" + purchaseCount;
			string token = "test-token-" + productId + "-" + purchaseCount;
			string purchase = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + productId + "\",\"purchaseToken\":\"" + token + "\"}";
			string payload = "{\"json\":\"" + Escape(purchase) + "\",\"signature\":\"\"}";
			PurchasingTestHooks.Record(token, productId);
			product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + Escape(payload) + "\"}";
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\"", "\\\""); }
	}

	/// <summary>
	/// TEST-ONLY: nothing in the game or the engine stand-in sets this. A test sets
	/// approveNextPurchase to let the next InitiatePurchase succeed (that call clears it). The n-th
	/// approved purchase of the process gets transactionID "TEST-ORDER-n" and a Google Play style
	/// receipt {"Store","TransactionID","Payload"}, whose Payload is {"json","signature"} and whose
	/// json is {"orderId","productId","purchaseToken"} with purchaseToken "test-token-PRODUCTID-n"
	/// (each nested part a JSON string inside the one around it). The store's record of these
	/// approved orders is what a game's server checks a purchase against (ApprovedProduct).
	/// </summary>
	public static class PurchasingTestHooks
	{
		public static bool approveNextPurchase;

		// Purchase token -> product id of each approved order; read from the backend's thread.
		static readonly Dictionary<string, string> approved = new Dictionary<string, string>();

		internal static void Record(string purchaseToken, string productId)
		{
			lock (approved) approved[purchaseToken] = productId;
		}

		/// <summary>The product of the approved order with this purchase token, or null when the store approved none.</summary>
		public static string ApprovedProduct(string purchaseToken)
		{
			string productId;
			lock (approved) return approved.TryGetValue(purchaseToken ?? string.Empty, out productId) ? productId : null;
		}
	}
}
