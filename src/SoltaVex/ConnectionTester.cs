/*
 * Checks network reachability on a repeating schedule by fetching connectionCheckUrl with Unity's
 * WWW and treating the reply as connected or not connected. StartConnectionPolling wraps the
 * endless PollConnection coroutine in a Task. Each round starts RunConnectionCheck as its own
 * Task, waits until it stops running, then sleeps for whatever is left of pollSeconds.
 * RunConnectionCheck sets isConnected and raises OnConnectionStatusUpdate after every check.
 * StopConnectionPolling stops the loop and clears it, so a later start builds a new one.
 */
using UnityEngine;
using System.Collections;
using System;

namespace SoltaVex
{
	public static class ConnectionTester 
	{
		public delegate void ConnectionStatusUpdate(bool isConnected);
		public static event ConnectionStatusUpdate OnConnectionStatusUpdate;
		
		//INTERNAL PROPERTIES
		public static float pollSeconds = 10;
		public static string connectionCheckUrl = "https://google.com";
		public static bool showDebugLogs = false;

		
		//PUBLIC PROPERTIES
		public static bool isConnected { get; private set; }
		
		
		//INTERNAL VARIABLES
		private static Task _pollTask;
		
		
		//INTERNAL FUNCTIONS
		public static void StartConnectionPolling()
		{
			// A second start call while a loop exists does nothing, so only one poll loop runs at
			// a time.
			if( _pollTask == null )
			{
				_pollTask = new Task( PollConnection(), true );
			}
		}
		
		public static void StopConnectionPolling()
		{
			if( _pollTask != null )
			{
				_pollTask.Stop();
			}
			// Cleared even if already null, so StartConnectionPolling can always begin a new loop
			// afterwards.
			_pollTask = null;
		}
		
		
		static IEnumerator PollConnection()
		{
			while ( true )
			{
				float startTime = Time.time;
				
				LogInternal("Polling Connection...");
				Task connectionCheckTask = new Task( RunConnectionCheck(), true );
				// The next round does not start until this check has finished.
				while ( connectionCheckTask.Running )
				{
					yield return null;
				}
				
				LogInternal("isConnected: " + isConnected );
				
				// The check's own duration counts toward the interval: with pollSeconds 10 and a
				// 3-second check it waits 7 seconds, and with a 12-second check Max gives 0, so
				// the next poll starts at once.
				float secondsToNextPoll = Mathf.Max( 0 , pollSeconds - ( Time.time - startTime ) );
				if ( secondsToNextPoll > 0 )
				{
					yield return new WaitForSeconds( secondsToNextPoll );
				}
			}
		}
		
		
		static IEnumerator RunConnectionCheck() 
		{
			string html = "";
			WWW www = new WWW(connectionCheckUrl);
			
			LogInternal("...Pinging Google");
			
			// Resumes when the request completes, whether it succeeded or failed.
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				html = www.text;
			}
			else
			{
				LogInternal("Err: " + www.error  + "\nText: " + www.text );
			}

			LogInternal(html);

			// A failed request leaves html empty, which counts as disconnected.
			if(html == "")
			{
				isConnected = false;
			}
			else if( !html.Contains("schema.org/WebPage" ) )
			{
				isConnected = false;
			}
			else
			{
				isConnected = true;
			}

			if(OnConnectionStatusUpdate != null) {
				OnConnectionStatusUpdate(isConnected);
			}

			yield return null;
		}

		
		static void LogInternal( string log )
		{
			if ( showDebugLogs )
			{
				Debug.Log( "[ConnectionTesterInternal] " + log );
			}
		}
	}
}
