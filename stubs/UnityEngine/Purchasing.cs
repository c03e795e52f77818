// Part of the stand-in for the Unity engine: the billing stand-in for Unity IAP (UnityEngine.Purchasing). The store
// knows the products the game adds and answers every purchase as not paid (PaymentDeclined); only a test may make
// it pay (EngineHost.StorePays), and then a purchase comes back with a receipt the next frame.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}

		public string id { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get { return ""; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Every product reports that it can be bought here. In Unity IAP the store decides whether
		/// a product is available.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> m_Products = new List<Product>();

		public Product[] all { get { return m_Products.ToArray(); } }

		public Product WithID(string id) { return m_Products.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; private set; }
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection m_Products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (m_Products.WithID(id) == null) m_Products.m_Products.Add(new Product(new ProductDefinition(id, type)));
			return this;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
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
		internal static bool s_Pays;
		static int s_Orders;

		class Store : IStoreController, IExtensionProvider
		{
			internal IStoreListener m_Listener;
			internal ProductCollection m_Products;

			public ProductCollection products { get { return m_Products; } }

			public void InitiatePurchase(string productId) { InitiatePurchase(m_Products.WithID(productId)); }

			public void InitiatePurchase(Product product)
			{
				Engine.NextFrame(() =>
				{
					if (product == null) return;
					if (!s_Pays)
					{
						m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					string order = "order-" + ++s_Orders;
					product.transactionID = order;
					product.receipt = "{\"orderId\":\"" + order + "\",\"purchaseToken\":\"token-" + s_Orders + "\"}";
					// The result of ProcessPurchase is ignored, so returning Pending leaves
					// nothing pending here, unlike Unity IAP.
					m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}

			/// <summary>
			/// Does nothing in this stub. In Unity IAP it finishes a purchase that was left
			/// pending.
			/// </summary>
			public void ConfirmPendingPurchase(Product product) { }
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { m_Listener = listener, m_Products = builder.m_Products };
			// OnInitialized is called at once, inside Initialize. Unity IAP initializes
			// asynchronously and may report a failure instead.
			listener.OnInitialized(store, store);
		}

		internal static void Reset()
		{
			s_Pays = false;
			s_Orders = 0;
		}
	}
}
