/*
 * Event named purchase that records a real-money sale. It stores cost, revenue after the
 * platform's cut, the transaction id and item details, and adds them after the base fields.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class PurchaseEvent : MentorEvent
	{
		protected string _currencyCode;
		protected float _cost;
		protected float _revenue;
		protected string _transactionId;
		protected string _itemType;
		protected string _itemSubType;
		protected string _itemName;
		protected int _numPurchases;
		protected int _itemCountPerPurchase;
		protected string _itemDisplayName;

		//itemCount = itemsPerPurchase
		//itemAmount = numpurchases
		public PurchaseEvent(string currencyCode, float cost, string transactionId, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName ) : base("purchase" )
		{
			_currencyCode = currencyCode == null ? "" : currencyCode;
			_cost = cost;
			// The cut is read from the config at construction and treated as a fraction: with cost
			// 4.99 and a cut of 0.3, revenue is 4.99 × 0.7 = 3.493.
			_revenue = cost * (1 - Mentor.Instance.config.platformRevenueCutPercent);
			_transactionId = transactionId == null ? "" : transactionId;
			_itemType = itemType == null ? "" : itemType;
			_itemSubType = itemSubType == null ? "" : itemSubType;
			_itemName = itemName == null ? "" : itemName;
			_numPurchases = numPurchases;
			_itemCountPerPurchase = itemCountPerPurchase;
			// A null display name falls back to itemName; an empty string is kept as it is.
			_itemDisplayName = itemDisplayName == null ? _itemName : itemDisplayName;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);

			data["currency"] = _currencyCode;
			// Cost and revenue are sent as strings with a '.' decimal, whatever the device's culture.
			data["cost"] = _cost.ToString(System.Globalization.CultureInfo.InvariantCulture);
			data["revenue"] = _revenue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			data["transactionId"] = _transactionId;
			data["itemType"] = _itemType;
			data["itemSubtype"] = _itemSubType;
			data["itemName"] = _itemName;
			// itemAmount carries the number of purchases and itemCount the items per purchase.
			data["itemAmount"] = _numPurchases;
			data["itemCount"] = _itemCountPerPurchase;
			data["itemDisplayName"] = _itemDisplayName;
		}
	}
}
