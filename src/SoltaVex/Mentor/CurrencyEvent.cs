/*
 * Event named currency that adds no fields of its own; its currency data comes only from the base
 * AddCurrencyIn and AddCurrencyOut.
 */
using UnityEngine;

namespace SoltaVex.Mentor
{
	public class CurrencyEvent : MentorEvent 
	{
		public CurrencyEvent() : base( "currency" )
		{
		}
	}
}
