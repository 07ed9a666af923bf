/*
 * Event named action that adds name and source to the base fields; source may be left out and is
 * then sent as an empty string.
 */
using UnityEngine;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class ActionEvent : MentorEvent
	{
		protected string _actionName;
		protected string _source;
		
		public ActionEvent(string actionName, string source = null) : base("action")
		{
			_actionName = actionName == null ? "" : actionName;
			_source = source == null ? "" : source;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["name"] = _actionName;
			data["source"] = _source;
		}
	}
}
