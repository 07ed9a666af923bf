/*
 * Event named sessionEnd that adds the session duration, call stack, exception and reason. It also
 * resets Mentor's session start after it builds its data.
 */
using SoltaVex.Mentor;
using System.Collections;

namespace SoltaVex.Mentor
{
    public class SessionEndEvent : MentorEvent
	{

		protected string _stackTrace;
		protected string _exception;
		protected string _reason;

        public SessionEndEvent(string stackTrace, string exception, string reason) : base("sessionEnd")
		{
			_stackTrace = stackTrace == null ? "" : stackTrace;
			_exception = exception == null ? "" : exception;
			_reason = reason == null ? "" : reason;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			
			long sessionEndTime = TimeUtils.GetUnixTimeStampInSeconds();
			// Duration in seconds is measured from the start recorded by SessionBeginEvent: a
			// start of 1000 and an end of 1600 gives 600.
			data["duration"] = sessionEndTime - Mentor.Instance.sessionStartTime;
			data["callStack"] = _stackTrace;
			data["exception"] = _exception; 
			data["reason"] = _reason;
			
			// Marks the session as closed once the duration has been taken.
			Mentor.Instance.sessionStartTime = -1;
		}
	}
}
