// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension): a store with no
// money behind it. UnityPurchasing.Initialize answers OnInitialized on the next frame with the products
// that the game added, each with a placeholder price (consumables by the order they were added: $0.99,
// $1.99, $4.99, $9.99, $19.99, $49.99, $99.99; non-consumables $2.99; subscriptions $4.99). A purchase
// answers on the next frame: unpaid (OnPurchaseFailed, PaymentDeclined) unless a test's own call set
// UnityPurchasing.approvePurchases, and then ProcessPurchase gets the product with a Google Play style
// receipt (a non-consumable already owned answers DuplicateTransaction). Before the answer the billing sheet
// comes over the game and goes, as on a phone: OnApplicationFocus(false), OnApplicationPause(true), then
// OnApplicationPause(false) and OnApplicationFocus(true).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;
using StubServices;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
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

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance;

		StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = id;
			this.type = type;
		}

		public override bool Equals(object obj)
		{
			ProductDefinition other = obj as ProductDefinition;
			return other != null && string.Equals(id, other.id, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return id == null ? 0 : id.GetHashCode();
		}
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> ordered = new List<ProductDefinition>();

		public HashSet<ProductDefinition> products { get; private set; }

		ConfigurationBuilder()
		{
			products = new HashSet<ProductDefinition>();
		}

		/// <summary>
		/// This stub ignores the modules passed in and returns an empty builder; in Unity IAP the
		/// modules decide which store the builder configures.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			ProductDefinition definition = new ProductDefinition(id, type);
			if (products.Add(definition))
				ordered.Add(definition);
			return this;
		}

		/// <summary>The products in the order they were added (a HashSet does not promise one).</summary>
		internal List<ProductDefinition> Ordered()
		{
			List<ProductDefinition> list = new List<ProductDefinition>();
			foreach (ProductDefinition definition in ordered)
			{
				if (products.Contains(definition))
					list.Add(definition);
			}
			foreach (ProductDefinition definition in products)
			{
				if (!list.Contains(definition))
					list.Add(definition);
			}
			return list;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }

		internal ProductMetadata(decimal price, string currencyCode)
		{
			localizedPrice = price;
			isoCurrencyCode = currencyCode;
			// The price string always starts with "$" and has two decimals, whatever the currency
			// code; in Unity IAP both the string and the code come from the store.
			localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		public bool hasReceipt
		{
			get { return !string.IsNullOrEmpty(receipt); }
		}

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			// Every product here stays available to purchase; in Unity IAP the store decides this
			// for each product.
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

		public Product[] all { get; private set; }

		internal ProductCollection(List<Product> products)
		{
			all = products.ToArray();
			foreach (Product product in products)
			{
				if (product.definition.id != null)
					byId[product.definition.id] = product;
			}
		}

		public Product WithID(string id)
		{
			Product product;
			if (id != null && byId.TryGetValue(id, out product))
				return product;
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Not part of Unity IAP: a test sets it to have the stand-in store take the payment.
		/// Off, every purchase answers OnPurchaseFailed with PaymentDeclined.
		/// </summary>
		public static bool approvePurchases;

		static readonly decimal[] consumablePrices = { 0.99m, 1.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			ServiceClock.Check();
			List<Product> products = new List<Product>();
			int consumables = 0;
			foreach (ProductDefinition definition in builder.Ordered())
			{
				decimal price;
				switch (definition.type)
				{
					case ProductType.Consumable:
						// Past the seventh consumable the index stays at the last entry; for
						// example, the eighth consumable gets index Min(7, 6) = 6, so $99.99, and
						// so does every consumable after it.
						price = consumablePrices[System.Math.Min(consumables, consumablePrices.Length - 1)];
						consumables++;
						break;
					case ProductType.Subscription:
						price = 4.99m;
						break;
					default:
						price = 2.99m;
						break;
				}
				products.Add(new Product(definition, new ProductMetadata(price, "USD")));
			}
			Debug.Log("UnityPurchasing: initializing with " + products.Count + " products");
			StubStoreController controller = new StubStoreController(listener, new ProductCollection(products));
			ServiceClock.NextFrame(() =>
			{
				if (products.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				listener.OnInitialized(controller, controller);
			});
		}
	}

	/// <summary>The stand-in store: its products, their purchases and the Apple restore.</summary>
	internal class StubStoreController : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		int transactions;

		public ProductCollection products { get; private set; }

		internal StubStoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product)
		{
			ServiceClock.Check();
			string id = product != null ? product.definition.id : "(none)";
			Debug.Log("UnityPurchasing: purchase of " + id + " started");
			ServiceClock.NextFrame(() => Purchase(product));
		}

		void Purchase(Product product)
		{
			Engine.SendAwayAndBack();
			if (product == null || products.WithID(product.definition.id) != product || !product.availableToPurchase)
			{
				Debug.Log("UnityPurchasing: product unavailable");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!UnityPurchasing.approvePurchases)
			{
				Debug.Log("UnityPurchasing: payment for " + product.definition.id + " declined (unpaid)");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			if (product.definition.type != ProductType.Consumable && product.hasReceipt)
			{
				Debug.Log("UnityPurchasing: " + product.definition.id + " is already owned");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
				return;
			}
			transactions++;
			product.transactionID = "GPA.0000-0000-0000-" + transactions.ToString("00000", CultureInfo.InvariantCulture);
			product.receipt = MakeReceipt(product);
			Debug.Log("UnityPurchasing: payment for " + product.definition.id + " approved (" + product.metadata.localizedPriceString + ")");
			// A Pending result leaves the receipt in place, and nothing here finishes that
			// purchase later; in Unity IAP, IStoreController.ConfirmPendingPurchase completes it.
			PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
			// A consumed purchase leaves no receipt behind, so it can be bought again.
			if (result == PurchaseProcessingResult.Complete && product.definition.type == ProductType.Consumable)
				product.receipt = null;
		}

		static string MakeReceipt(Product product)
		{
			string json = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", product.transactionID },
				{ "productId", product.definition.id },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "purchaseToken", "token." + product.transactionID }
			});
			string signature;
			using (SHA256 sha = SHA256.Create())
			{
				signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(json)));
			}
			string payload = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "json", json },
				{ "signature", signature }
			});
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "Store", "GooglePlay" },
				{ "TransactionID", product.transactionID },
				{ "Payload", payload }
			});
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			if (this is T)
				return (T)(object)this;
			return default(T);
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			ServiceClock.Check();
			Debug.Log("UnityPurchasing: restoring purchases");
			ServiceClock.NextFrame(() =>
			{
				foreach (Product product in products.all)
				{
					if (product.definition.type != ProductType.Consumable && product.hasReceipt)
						ServiceClock.Run(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
				}
				if (callback != null)
					callback(true);
			});
		}
	}
}
