/*
 * Event named abTest that records the group a user was placed in for a named test, sent as
 * testName and groupName, with null names stored as empty strings.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class ABTestEvent : MentorEvent
	{
		protected string _testName;
		protected string _groupName;
		
		public ABTestEvent(string testName, string groupName) : base("abTest")
		{
			_testName = testName == null ? "" : testName;
			_groupName = groupName == null ? "" : groupName;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["testName"] = _testName;
			data["groupName"] = _groupName;
		}
	}
}
