// Stand-in for VoxelBusters.NativePlugins' billing (in-app purchases): Billing with its static
// events, BillingProduct, BillingTransaction and their state enums. The store here is unpaid: a
// product request answers with the products given in NPSettings.Billing, and a purchase fails
// unless a test has set Billing.purchasesSucceed. Every answer comes on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED
	}

	public enum eBillingTransactionVerificationState
	{
		NOTCHECKED,
		SUCCESS,
		FAILED
	}

	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);
		public delegate void ProductPurchaseCompletion(BillingTransaction _transaction);

		public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;
		public static event ProductPurchaseCompletion DidFinishProductPurchaseEvent;

		/// <summary>For tests only: when true a purchase succeeds. Nothing else may set it.</summary>
		public static bool purchasesSucceed = false;

		private const string UnpaidError = "The purchase could not be made: this store takes no payment.";

		private readonly List<BillingTransaction> purchased = new List<BillingTransaction>();

		public void RequestForBillingProducts(BillingProduct[] _products)
		{
			BillingProduct[] requested = _products ?? new BillingProduct[0];
			Debug.Log("Billing.RequestForBillingProducts ids=" + string.Join(",", requested.Select(p => p == null ? "null" : p.ProductIdentifier)));
			var found = new List<BillingProduct>();
			var unknown = new List<string>();
			foreach (BillingProduct p in requested)
			{
				BillingProduct known = p == null ? null : Find(p.ProductIdentifier);
				if (known != null) found.Add(known.StoreCopy());
				else unknown.Add(p == null ? "null" : p.ProductIdentifier);
			}
			string error = unknown.Count == 0 ? null : "Unknown product ids: " + string.Join(",", unknown);
			BillingProduct[] answer = found.ToArray();
			NPCallbacks.Later(() => DidFinishRequestForBillingProductsEvent?.Invoke(answer, error));
		}

		public void BuyProduct(BillingProduct _product)
		{
			string id = _product == null ? null : _product.ProductIdentifier;
			var transaction = new BillingTransaction(id);
			if (Find(id) == null)
				transaction.Fail("Unknown product id: " + id.GetPrintableString());
			else if (!purchasesSucceed)
				transaction.Fail(UnpaidError);
			else
				purchased.Add(transaction);
			Debug.Log("Billing.BuyProduct id=" + id.GetPrintableString() + " state=" + transaction.TransactionState
				+ (transaction.Error == null ? "" : " error=" + transaction.Error));
			NPCallbacks.Later(() => DidFinishProductPurchaseEvent?.Invoke(transaction));
		}

		/// <summary>
		/// Only logs: unlike a real store, which answers a restore by reporting the earlier
		/// purchases, no restored transaction is sent to any listener.
		/// </summary>
		public void RestoreCompletedTransactions()
		{
			Debug.Log("Billing.RestoreCompletedTransactions count=" + purchased.Count);
		}

		/// <summary>
		/// Purchases are known only from this instance's list in memory, so they do not persist
		/// past a restart as store-owned purchases would.
		/// </summary>
		public bool IsProductPurchased(string _productIdentifier)
		{
			return purchased.Any(t => t.ProductIdentifier == _productIdentifier);
		}

		private static BillingProduct Find(string id)
		{
			if (id == null || NPSettings.Billing.Products == null) return null;
			return NPSettings.Billing.Products.FirstOrDefault(p => p != null && p.ProductIdentifier == id);
		}
	}

	[Serializable]
	public class BillingProduct
	{
		public string Name;
		public string Description;
		public string ProductIdentifier;
		public float Price;
		public string CurrencyCode;
		/// <summary>The price as the store shows it; the store fills it when the settings leave it empty.</summary>
		public string LocalizedPrice;

		internal BillingProduct StoreCopy()
		{
			var copy = (BillingProduct)MemberwiseClone();
			if (string.IsNullOrEmpty(copy.LocalizedPrice))
				copy.LocalizedPrice = (Price.ToString("0.00", CultureInfo.InvariantCulture) + " " + CurrencyCode).Trim();
			return copy;
		}

		public override string ToString()
		{
			return string.Format("BillingProduct: id={0} name={1} price={2} {3} localizedPrice={4}",
				ProductIdentifier, Name, Price.ToString(CultureInfo.InvariantCulture), CurrencyCode, LocalizedPrice);
		}
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; private set; }
		public string TransactionIdentifier { get; private set; }
		public string TransactionReceipt { get; private set; }
		public DateTime TransactionDateUTC { get; private set; }
		public DateTime TransactionDateLocal { get { return TransactionDateUTC.ToLocalTime(); } }
		public eBillingTransactionState TransactionState { get; private set; }
		public eBillingTransactionVerificationState VerificationState { get; private set; }
		public string Error { get; private set; }

		internal BillingTransaction(string productIdentifier)
		{
			ProductIdentifier = productIdentifier;
			TransactionDateUTC = DateTime.UtcNow;
			TransactionState = eBillingTransactionState.PURCHASED;
			VerificationState = eBillingTransactionVerificationState.NOTCHECKED;
			TransactionIdentifier = Guid.NewGuid().ToString("N");
			TransactionReceipt = "{\"productId\":\"" + productIdentifier + "\",\"transactionId\":\"" + TransactionIdentifier + "\"}";
		}

		internal void Fail(string error)
		{
			TransactionState = eBillingTransactionState.FAILED;
			VerificationState = eBillingTransactionVerificationState.FAILED;
			TransactionIdentifier = null;
			TransactionReceipt = null;
			Error = error;
		}

		/// <summary>The game's own receipt check is done: records its verdict.</summary>
		public void OnCustomVerificationFinished(eBillingTransactionVerificationState _newState)
		{
			VerificationState = _newState;
			Debug.Log("Billing.OnCustomVerificationFinished transaction=" + TransactionIdentifier + " state=" + _newState);
		}
	}
}
