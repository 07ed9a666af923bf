/*
 * Event named sessionBegin with no extra fields. Building its data records the current Unix time
 * in seconds as Mentor's session start.
 */
using SoltaVex.Mentor;
using System.Collections;

namespace SoltaVex.Mentor
{
    public class SessionBeginEvent : MentorEvent
    {

        public SessionBeginEvent() : base("sessionBegin")
		{
		}
		
		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			// This runs each time the data is built, not when the event is constructed.
			Mentor.Instance.sessionStartTime = TimeUtils.GetUnixTimeStampInSeconds();
		}
	}
}
