// Stand-in of Unity IAP (UnityEngine.Purchasing), the billing service: there is no store here.
// Initialize reports the configured products to the listener; every purchase answers unpaid
// (OnPurchaseFailed). Only a test's own call to StoreStandIn.ApproveNextPurchase() lets the next
// purchase through to ProcessPurchase. Prices are unknown without a store: 0, no currency code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType { Consumable }

	public enum InitializationFailureReason { }

	public enum PurchaseFailureReason { PaymentDeclined }

	public enum PurchaseProcessingResult { Complete }

	public interface IPurchasingModule { }

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	// Store-specific ids of one product: id -> store names.
	public class IDs : IEnumerable<KeyValuePair<string, string>> {
		private readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

		public void Add(string id, params string[] stores) {
			foreach (string store in stores) ids.Add(new KeyValuePair<string, string>(id, store));
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			definitions.Add(new ProductDefinition(id));
			return this;
		}
	}

	public class ProductDefinition {
		public string id { get; }

		internal ProductDefinition(string id) {
			this.id = id;
		}
	}

	public class ProductMetadata {
		public decimal localizedPrice { get; } = 0m;
		public string isoCurrencyCode { get; } = string.Empty;
	}

	public class Product {
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition) {
			this.definition = definition;
		}
	}

	public class ProductCollection {
		private readonly List<Product> all = new List<Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> definitions) {
			foreach (ProductDefinition d in definitions) all.Add(new Product(d));
		}

		public Product WithID(string id) {
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		internal PurchaseEventArgs() { }
	}

	public static class UnityPurchasing {
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			StoreStandIn store = new StoreStandIn(listener, new ProductCollection(builder.definitions));
			listener.OnInitialized(store, store);
		}
	}

	// The store behind the controller. Not part of Unity IAP.
	public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions {
		private static bool approveNext;
		private static int transactionCount;

		private readonly IStoreListener listener;

		public ProductCollection products { get; }

		internal StoreStandIn(IStoreListener listener, ProductCollection products) {
			this.listener = listener;
			this.products = products;
		}

		// For tests only: the next purchase is paid. Nothing in the game, player/ or a setting calls it.
		public static void ApproveNextPurchase() {
			approveNext = true;
		}

		public void InitiatePurchase(Product product) {
			if (!approveNext) {
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			approveNext = false;
			product.transactionID = "StandIn-" + (++transactionCount);
			listener.ProcessPurchase(new PurchaseEventArgs());
		}

		public T GetExtension<T>() where T : IStoreExtension {
			return this is T extension ? extension : default(T);
		}

		// Nothing was ever paid here, so there is nothing to restore.
		public void RestoreTransactions(Action<bool> callback) {
			callback(true);
		}
	}
}
