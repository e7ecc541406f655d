// Stand-in for the app store (Unity's in-app purchasing, namespace UnityEngine.Purchasing): not the
// real store. It answers unpaid: a purchase fails, unless a test's own call sets TestAccepts.
// Initialization fails while the stand-in network is offline. No store prices the products here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product item, PurchaseFailureReason r);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}

	public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class StandardPurchasingModule
	{
		public FakeStoreUIMode useFakeStoreUIMode;
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class IDs : IEnumerable
	{
		readonly List<string> stores = new List<string>();
		/// <summary>
		/// Store names are ignored here, unlike Unity, where IDs keeps a product id for each store
		/// named.
		/// </summary>
		public void Add(string id, params string[] storeNames) { stores.Add(id); }
		public IEnumerator GetEnumerator() { return stores.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id;
	}

	public class ProductMetadata
	{
		public string localizedPriceString = "";
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public string receipt;
	}

	public class ProductCollection
	{
		public Product[] all;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Set only by a test's own call: the store then accepts purchases.</summary>
		public static bool TestAccepts;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
			EngineHost.NextFrame(() =>
			{
				if (EngineHost.offline)
					listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
				else
					listener.OnInitialized(store, store);
			});
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(Product product)
			{
				Debug.Log("Store: purchase " + product.definition.id);
				EngineHost.NextFrame(() =>
				{
					if (!TestAccepts)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
						return;
					}
					product.receipt = "test receipt " + product.definition.id;
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				});
			}

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
			/// <summary>
			/// Answers true at once and restores nothing, unlike Unity, which calls ProcessPurchase
			/// for each earlier purchase before the callback.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}

namespace UnityEngine.Purchasing.Security { }
