/*
 * Quest event with the name questBegin; every field comes from QuestEvent.
 */
using UnityEngine;

namespace SoltaVex.Mentor
{
	public class QuestBeginEvent : QuestEvent
	{
		public QuestBeginEvent(string questName, string chainName, int chainStepNumber, int chainTotalSteps) : base("questBegin", questName, chainName, chainStepNumber, chainTotalSteps)
		{
		}
	}
}
