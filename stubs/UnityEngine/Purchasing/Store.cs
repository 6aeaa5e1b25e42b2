// Stand-in for Unity IAP's store side (UnityEngine.Purchasing): a catalog the host fills; every purchase ends unpaid unless the host pays the next one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		ProductUnavailable,
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public interface IPurchasingModule
	{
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
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Calls the listener back at once: OnInitialized with the builder's products (those the
		/// catalog lacks are not available), or OnInitializeFailed when the catalog holds none of them.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Product[] products = builder.products.Select(d => StoreStandIn.MakeProduct(d)).ToArray();
			if (!products.Any(p => p.availableToPurchase)) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			listener.OnInitialized(new StoreStandIn.Controller(listener, new ProductCollection(products)), new StoreStandIn.Extensions());
		}
	}

	/// <summary>Host side of the store: its catalog and the switch that pays the next purchase.</summary>
	public static class StoreStandIn
	{
		public class Entry
		{
			public string Title;
			public string Price;
		}

		/// <summary>Product id to its localized title and price string.</summary>
		public static readonly Dictionary<string, Entry> Catalog = new Dictionary<string, Entry>();

		static bool payNext;

		public static void AddProduct(string id, string title, string price)
		{
			Catalog[id] = new Entry { Title = title, Price = price };
		}

		/// <summary>The next purchase of an available product is paid; the switch is then used up.</summary>
		public static void PayNextPurchase()
		{
			payNext = true;
		}

		public static void Reset()
		{
			Catalog.Clear();
			payNext = false;
		}

		internal static Product MakeProduct(ProductDefinition definition)
		{
			Entry entry;
			if (Catalog.TryGetValue(definition.id, out entry))
				return new Product(definition, new ProductMetadata(entry.Price, entry.Title), true);
			return new Product(definition, new ProductMetadata("", ""), false);
		}

		internal class Extensions : IExtensionProvider
		{
		}

		internal class Controller : IStoreController
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; private set; }

			public Controller(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			/// <summary>An id the store does not know fails with a product that is not available.</summary>
			public void InitiatePurchase(string productId)
			{
				Product product = products.WithID(productId);
				if (product == null)
					product = new Product(new ProductDefinition(productId), new ProductMetadata("", ""), false);
				if (!product.availableToPurchase) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!payNext) {
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				payNext = false;
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
