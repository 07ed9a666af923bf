// Stand-in for VoxelBusters.NativePlugins' local notifications: NotificationService,
// CrossPlatformNotification (with its iOS and Android properties) and eNotificationRepeatInterval.
// Scheduling records the notification under a new id and prints it; cancelling removes it by id.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum eNotificationRepeatInterval
	{
		NONE
	}

	public class NotificationService
	{
		private readonly Dictionary<string, CrossPlatformNotification> scheduled = new Dictionary<string, CrossPlatformNotification>();

		/// <summary>Records the notification and answers its id.</summary>
		public string ScheduleLocalNotification(CrossPlatformNotification _notification)
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 12);
			scheduled[id] = _notification;
			Debug.Log("NotificationService.Schedule id=" + id + " fireDate=" + _notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss")
				+ " repeat=" + _notification.RepeatInterval + " text=" + _notification.AlertBody);
			return id;
		}

		public void CancelLocalNotification(string _notificationID)
		{
			bool known = _notificationID != null && scheduled.Remove(_notificationID);
			Debug.Log("NotificationService.Cancel id=" + _notificationID + (known ? "" : " (none scheduled with this id)"));
		}

		public void CancelAllLocalNotification()
		{
			Debug.Log("NotificationService.CancelAll count=" + scheduled.Count);
			scheduled.Clear();
		}

		/// <summary>Clears delivered notifications from the tray; none are delivered here.</summary>
		public void ClearNotifications()
		{
			Debug.Log("NotificationService.ClearNotifications");
		}
	}

	public class CrossPlatformNotification
	{
		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public IDictionary UserInfo { get; set; }
		public iOSSpecificProperties iOSProperties { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }

		public class iOSSpecificProperties
		{
			public bool HasAction { get; set; }
			public string AlertAction { get; set; }
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string LargeIcon { get; set; }
		}
	}
}
