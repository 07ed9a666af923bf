/*
 * Event named achievement that adds achievmentName, with null stored as an empty string, and the
 * integer points to the base event fields.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class AchievmentEvent : MentorEvent
	{
		protected string _achievmentName;
		protected int _points;
		
		public AchievmentEvent(string achievmentName, int points) : base("achievement")
		{
			_achievmentName = achievmentName == null ? "" : achievmentName;
			_points = points;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["achievmentName"] = _achievmentName;
			data["points"] = _points;
		}
	}
}
