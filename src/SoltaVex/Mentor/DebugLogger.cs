/*
 * Logger that writes each event as JSON to the Unity console. A batch is logged one event at a
 * time, with each event's data enriched with app fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace SoltaVex.Mentor
{
	public class DebugLogger : Logger
	{
		public DebugLogger()
		{
		}
		
		public override void LogEvent(MentorEvent mentorEvent)
		{
			Debug.Log(JsonMapper.ToJson(GetEventData(mentorEvent)));
		}

		public override void LogBatchEvents(List<MentorEvent> mentorEvents)
		{
			for (int i = 0; i < mentorEvents.Count; i++) {
				LogEvent(mentorEvents[i]);
			}
		}
		
		private Hashtable GetEventData( MentorEvent mentorEvent )
		{
			Hashtable data = mentorEvent.GetEventData();
			// The app fields come from Mentor.Instance.config, so the Mentor instance must exist
			// before anything is logged. The timestamp is sent as a string in milliseconds.
			data["appId"] = Mentor.Instance.config.appId;
			data["platform"] = Mentor.Instance.config.platform;
			data["appVersion"] = Mentor.Instance.config.clientVersion;
			data["timestamp"] = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();
			return data;
		}
	}
}
