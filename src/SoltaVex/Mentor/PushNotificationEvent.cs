/*
 * Event named pushNotification that records a notification being set or claimed, along with its
 * name and source.
 */
using SoltaVex.Mentor;
using System.Collections;

namespace SoltaVex.Mentor
{
	public class PushNotificationEvent : MentorEvent
	{
		public enum NotificationType
		{
			Set,
			Claim
		}
		
		protected NotificationType _notificationType;
		protected string _name;
		protected string _source;
		
		
		public PushNotificationEvent(NotificationType notificationType, string name, string source) : base("pushNotification")
		{
			_notificationType = notificationType;
			_name = name == null ? "" : name;
			_source = source == null ? "" : source;
		}

		override public void AddEventData(Hashtable data)
		{
			base.AddEventData(data);
			data["type"] = GetNotificationTypeAsString(); 
			data["name"] = _name;
			data["source"] = _source;
		}
		
		/// <summary>
		/// Maps Claim to "claim" and Set to "set"; any other value gives an empty string.
		/// </summary>
		protected string GetNotificationTypeAsString()
		{
			switch (_notificationType)
			{
			case NotificationType.Claim:
				return "claim";
			case NotificationType.Set:
				return "set";
			}
			return "";
		}

	}
}
