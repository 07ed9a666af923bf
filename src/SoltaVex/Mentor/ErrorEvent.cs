/*
 * Event named error that records a failure with source, subsource, type, subtype, reason, url,
 * function and trace fields. There are two constructors: one takes an Exception and one takes a
 * stack trace string. Every null input becomes an empty string.
 */
using System;
using System.Collections;
using UnityEngine;


namespace SoltaVex.Mentor
{
	public class ErrorEvent : MentorEvent 
	{
		protected string _source;
		protected string _subsource;
		protected string _type;
		protected string _subtype;
		protected string _reason;
		
		protected string _url;
		protected string _functionName;
		protected string _stackTrace;
		
		public ErrorEvent(Exception exception, string type, string reason, string url, string source, string subSource) : base("error" )
		{
			_source = source == null ? "" : source;
			_subsource = subSource == null ? "" : subSource;
			// The exception's Message goes into type and the caller's type argument into subtype.
			// The exception's Source is sent as the function.
			_type = exception == null ? "" : exception.Message;
			_subtype = type == null ? "" : type;
			_reason = reason == null ? "" : reason;
			
			_url = url == null ? "" : url;
			_functionName = exception == null ? "" : exception.Source;
			_stackTrace =  exception == null ? "" : exception.StackTrace;
		}
		
		public ErrorEvent(string stackTrace, string type, string reason, string url, string source, string subSource) : base("error" )
		{
			_source = source == null ? "" : source;
			_subsource = subSource == null ? "" : subSource;
			// With a string trace, the caller's type fills both type and subtype, and function is
			// always empty.
			_type = type == null ? "" : type;
			_subtype = type == null ? "" : type;
			_reason = reason == null ? "" : reason;
			
			_url = url == null ? "" : url;
			_functionName = "";
			_stackTrace =  stackTrace == null ? "" : stackTrace;
		}
		
		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["source"] = _source;
			data["subsource"] = _subsource;
			data["type"] = _type;
			data["subtype"] = _subtype;
			data["reason"] = _reason;
			
			data["url"] = _url;
			data["function"] = _functionName;
			data["trace"] = _stackTrace;
		}

	}
}
