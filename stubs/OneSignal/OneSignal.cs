// Stand-in for the OneSignal push notification SDK: OneSignal.StartInit's builder with its
// NotificationOpened handler, and OSNotificationOpenedResult. The builder records the set-up and
// EndInit prints it; no push arrives here, so the handler is kept but never called.
using UnityEngine;

public class OneSignal
{
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	public class UnityBuilder
	{
		public string appID;
		public string googleProjectNumber;
		public NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			notificationOpenedDelegate = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit()
		{
			Debug.Log("OneSignal.Init appId=" + appID + " googleProjectNumber=" + googleProjectNumber
				+ " notificationOpened=" + (notificationOpenedDelegate != null ? "handled" : "none"));
		}
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
	}
}

/// <summary>What a tapped notification hands its handler; the project reads none of it.</summary>
public class OSNotificationOpenedResult
{
}
