/*
 * Event named award that records items given to the user, with item type, subtype, name, display
 * name, counts, source and subsource added after the base fields. Null strings become empty
 * strings; the counts are stored unchanged.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class AwardEvent : MentorEvent
	{
		protected string _itemType;
		protected string _itemSubType;
		protected string _itemName;
		protected string _itemDisplayName;
		protected int _numPurchases;
		protected int _itemCountPerPurchase;
		protected string _source;
		protected string _subSource;

		//itemCount = itemsPerPurchase
		//itemAmount = numpurchases
		public AwardEvent(string itemType, string itemSubType, string itemName, string itemDisplayName, int numPurchases, int itemCountPerPurchase, string source, string subSource) : base("award" )
		{
			_itemType = itemType == null ? "" : itemType;
			_itemSubType = itemSubType == null ? "" : itemSubType;
			_itemName = itemName == null ? "" : itemName;
			_itemDisplayName = itemDisplayName == null ? "" : itemDisplayName;

			_numPurchases = numPurchases;
			_itemCountPerPurchase = itemCountPerPurchase;
			
			_source = source == null ? "" : source;
			_subSource = subSource == null ? "" : subSource;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);

			data["itemType"] = _itemType;
			// The key is spelled itemSubtype here, unlike itemSubType in the base currency
			// entries.
			data["itemSubtype"] = _itemSubType;
			data["itemName"] = _itemName;
			data["itemDisplayName"] = _itemDisplayName;
			// For example, 3 purchases of 5 items each are sent as itemAmount 3 and itemCount 5.
			data["itemAmount"] = _numPurchases;
			data["itemCount"] = _itemCountPerPurchase;
			data["source"] = _source;
			data["subsource"] = _subSource;
		}
	}
}
