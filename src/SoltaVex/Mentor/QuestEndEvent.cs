/*
 * Quest event whose name depends on success: questEnd on success and questFail on failure.
 */
using UnityEngine;

namespace SoltaVex.Mentor
{
	public class QuestEndEvent : QuestEvent
	{
		public QuestEndEvent(string questName, string chainName, int chainStepNumber, int chainTotalSteps, bool success) : base(success ? "questEnd" : "questFail", questName, chainName, chainStepNumber, chainTotalSteps)
		{
		}
	}
}
