/*
 * Base class for event sinks: subclasses implement single and batch logging. LogInternal prints
 * only when the Mentor config enables internal logs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SoltaVex.Mentor
{
	public abstract class Logger
	{	
		public abstract void LogEvent(MentorEvent mentorEvent);
		public abstract void LogBatchEvents(List<MentorEvent> mentorEvents);

		protected Logger()
		{
		}

		protected void LogInternal( string log )
		{
			if (Mentor.Instance.config.showInternalLogs)
				Debug.Log( "[MentorInternal] " + log );
		}
	}
}
