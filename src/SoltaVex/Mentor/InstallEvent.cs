/*
 * Event named install that records whether this is a new install or a reactivation, along with its
 * source and subsource.
 */
using SoltaVex.Mentor;
using System;
using System.Collections;

namespace SoltaVex.Mentor
{
    public class InstallEvent : MentorEvent
	{

		public enum InstallType
		{
			New,
			Reactivate
		}

		private InstallType _type;
		private string _source;
		private string _subsource;


        public InstallEvent(InstallType type, string source, string subsource) : base("install")
		{
			_type = type;
			_source = source == null ? "" : source;
			_subsource = subsource == null ? "" : subsource;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			// The enum name is lowercased, so New is sent as "new" and Reactivate as "reactivate".
			data["type"] = _type.ToString().ToLower();
			data["source"] = _source;
			data["subsource"] = _subsource;
		}
	}
}
