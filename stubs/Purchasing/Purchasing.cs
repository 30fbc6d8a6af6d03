// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products it was given,
// prices each at "$0.99" USD and answers unpaid. Every answer comes at once, inside the call:
// Initialize calls OnInitialized, InitiatePurchase calls OnPurchaseFailed(PaymentDeclined),
// RestoreTransactions calls back false. Only a test may make the next purchase go through, with
// StandardPurchasingModule.PayNextPurchase().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stores
{
	// Unity IAP's store namespace; nothing from it is used.
	public static class StoreNames { }
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		internal static bool payNext;

		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

		/// <summary>For tests only: the next InitiatePurchase is paid (ProcessPurchase) instead of declined.</summary>
		public static void PayNextPurchase() { payNext = true; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }

		public ProductMetadata(string priceString, decimal price, string currencyCode)
		{
			localizedPriceString = priceString;
			localizedPrice = price;
			isoCurrencyCode = currencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// Every product gets this fixed price, whatever its store or type; Unity IAP fills
			// metadata from the store's own product listing.
			metadata = new ProductMetadata("$0.99", 0.99m, "USD");
		}
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();

		public Product[] all { get { return list.ToArray(); } }

		public Product WithID(string id)
		{
			return list.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener);
			foreach (ProductDefinition d in builder.products)
				store.products.list.Add(new Product(d));
			Debug.Log("[store stand-in] initialized with " + store.products.list.Count + " products");
			listener.OnInitialized(store, store);
		}
	}

	internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly ProductCollection collection = new ProductCollection();

		internal Store(IStoreListener listener) { this.listener = listener; }

		public ProductCollection products { get { return collection; } }

		public void InitiatePurchase(string productId)
		{
			Product product = collection.WithID(productId);
			if (product == null)
			{
				Debug.Log("[store stand-in] unknown product " + productId);
				listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (StandardPurchasingModule.payNext)
			{
				StandardPurchasingModule.payNext = false;
				Debug.Log("[store stand-in] paid (test hook): " + productId);
				// The PurchaseProcessingResult this returns is dropped, so Pending leaves nothing
				// open here; in Unity IAP a Pending purchase stays open until
				// ConfirmPendingPurchase is called for it.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
				return;
			}
			Debug.Log("[store stand-in] payment declined: " + productId);
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		public void ConfirmPendingPurchase(Product product)
		{
			// Only logs; in Unity IAP this call completes the pending transaction.
			Debug.Log("[store stand-in] confirmed " + product.definition.id);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[store stand-in] restore: nothing paid");
			callback(false);
		}
	}
}
