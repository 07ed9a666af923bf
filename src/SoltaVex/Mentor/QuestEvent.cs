/*
 * Shared base for quest events. It stores the quest and chain names, with nulls as empty strings,
 * and the step number and total steps. These are sent after the base fields.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class QuestEvent : MentorEvent
	{
		protected string _questName;
		protected string _chainName;
		protected int _chainStepNumber;
		protected int _chainTotalSteps;
		
		/// <summary>
		/// Protected, so the event name is always chosen by a subclass such as QuestBeginEvent or
		/// QuestEndEvent.
		/// </summary>
		protected QuestEvent( string eventName , string questName, string chainName, int chainStepNumber, int chainTotalSteps) : base( eventName )
		{
			_questName = questName == null ? "" : questName;
			_chainName = chainName == null ? "" : chainName;
			_chainStepNumber = chainStepNumber;
			_chainTotalSteps = chainTotalSteps;
		}
		
		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["questName"] = _questName;
			data["chainName"] = _chainName;
			data["chainStepNumber"] = _chainStepNumber;
			data["chainTotalSteps"] = _chainTotalSteps;
		}		
	}
}
