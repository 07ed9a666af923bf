/*
 * Holds the Mentor settings: app credentials, client version, platform, debug flags, revenue cut,
 * and the limits and location for caching events before they are sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace SoltaVex.Mentor
{
	public class MentorConfig
	{
		public const int MAX_EVENTS_PER_BATCH = 100;
		public string appId = "YOUR_APP_ID";
		public string appSecret = "YOUR_APP_SECRET";
		public string clientVersion = "INVALID";
		public bool showDebugEvents = false;
		public bool showEventResponse = false;
		public bool showInternalLogs = false;
		public bool isDevGame = false;
		public string platform = "android";
		public float platformRevenueCutPercent;

		public System.Action<List<Hashtable>> cachedEventPreSendHandler;

		private int _maxSavedCachedEvents = 100000;
		public int maxSavedCachedEvents
		{
			get { return _maxSavedCachedEvents; }
			// Never lower than MAX_EVENTS_PER_BATCH: setting 50 stores 100, so the cache can
			// always hold at least one full batch.
			set { _maxSavedCachedEvents = Mathf.Max( value , MAX_EVENTS_PER_BATCH ); }
		}
		
		/// <summary>
		/// The cache file goes in Unity's persistent data folder, joined with the platform's path
		/// separator.
		/// </summary>
		public string cachedEventsFilePath = Application.persistentDataPath + Path.DirectorySeparatorChar + "eventCache.dat";
		
		public float cacheSendAttemptSeconds = 5;
		
		public MentorConfig()
		{
		}
	}
}
