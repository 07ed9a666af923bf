/*
 * Base for all analytics events. It stores the event name and any currency entries, and builds the
 * payload through AddEventData. Subclasses override AddEventData, call the base first, and then
 * add their own keys. GetEventData creates a new Hashtable and fills it this way. Every event must
 * have userData assigned before its data is built, because user stats are read and checked at that
 * point.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace SoltaVex.Mentor
{
	public class MentorEvent 
	{
		protected string _eventName;
		protected List<Hashtable> _currencyIn;
		protected List<Hashtable> _currencyOut;
		
		public IMentorUserData userData;
		
		protected MentorEvent(string eventName)
		{
			_eventName = eventName;
			_currencyIn = new List<Hashtable>();
			_currencyOut = new List<Hashtable>();
		}

		/// <summary>
		/// Each call adds one entry, and repeated calls are kept as separate entries. Null strings
		/// become empty strings, and the two counts default to 1.
		/// </summary>
		public void AddCurrencyIn( string name, int amount, string source, string subsource , string itemType = null , string itemSubType = null , string itemName = null , int numPurchases = 1 , int itemCountPerPurchase = 1 , string displayName = null )
		{
			Hashtable data = new Hashtable();
			data.Add( "currencyName" , name == null ? "" : name );
			data.Add( "amount", amount );
			data.Add( "source" , source == null ? "" : source );
			data.Add( "subsource" , subsource == null ? "" : subsource );
			data.Add( "itemType" , itemType == null ? "" : itemType );
			data.Add( "itemSubType" , itemSubType == null ? "" : itemSubType );
			data.Add( "itemName" , itemName == null ? "" : itemName );
			data.Add("itemAmount", numPurchases);
			data.Add("itemCount", itemCountPerPurchase);
			data.Add("itemDisplayName", displayName == null ? "" : displayName );
			
			_currencyIn.Add( data );
		}
		
		/// <summary>
		/// Builds the same fields as AddCurrencyIn, but adds the entry to the currencyOut list.
		/// </summary>
		public void AddCurrencyOut( string name , int amount , string source , string subsource , string itemType = null , string itemSubType = null , string itemName = null , int numPurchases = 1 , int itemCountPerPurchase = 1 , string displayName = null)
		{
			Hashtable data = new Hashtable();
			data.Add("currencyName" , name == null ? "" : name);
			data.Add("amount", amount);
			data.Add( "source" , source == null ? "" : source );
			data.Add( "subsource" , subsource == null ? "" : subsource );
			data.Add( "itemType" , itemType == null ? "" : itemType );
			data.Add( "itemSubType" , itemSubType == null ? "" : itemSubType );
			data.Add( "itemName" , itemName == null ? "" : itemName );
			data.Add("itemAmount", numPurchases);
			data.Add("itemCount", itemCountPerPurchase);
			data.Add("itemDisplayName", displayName == null ? "" : displayName );

			_currencyOut.Add( data );
		}


		virtual public void AddEventData( Hashtable data )
		{
			data["event"] = _eventName;

			// userData must be set at this point. The returned stats must contain id and level, or
			// an exception is thrown and no payload is built.
			Hashtable genericUserStats = userData.GetUserStats();
			if (genericUserStats["id"] == null) {
				throw new System.Exception("User stats are missing required key: id");
			}
			if (genericUserStats["level"] == null) {
				throw new System.Exception("User stats are missing required key: level");
			}

			Hashtable typesafeUserStats = new Hashtable();
			// Every key must be a string, because the loop casts each key to string.
			foreach (string key in genericUserStats.Keys) {
				// Float values are widened to double, so 2.5f is stored as 2.5 as a double. All
				// other values are copied as they are.
				if (genericUserStats[key] is float) {
					typesafeUserStats[key] = Convert.ToDouble(genericUserStats[key]);
				} else {
					typesafeUserStats[key] = genericUserStats[key];
				}
			}
			data["user"] = typesafeUserStats;
			
			// The currency keys appear only when at least one entry was added; otherwise they are
			// left out of the payload.
			if( _currencyIn.Count > 0 )
			{
				data["currencyIn"] = _currencyIn;
			}
			
			if( _currencyOut.Count > 0 )
			{
				data["currencyOut"] = _currencyOut;
			}
		}
		
		
		/// <summary>
		/// Builds a new table on every call, so a subclass's side effects in AddEventData run each
		/// time.
		/// </summary>
		public Hashtable GetEventData()
		{
			Hashtable data = new Hashtable();
			AddEventData( data );
			
			return data;
		}
	}
}
