/*
 * Keeps one shared instance that holds a config, user data and a list of loggers. Setup must run
 * first: it creates the logger list and adds a DebugLogger when the config asks for debug events.
 * Each event is stamped with the stored user data and then passed to every registered logger,
 * singly or as a batch. Sending before Setup, or with no loggers, only writes a Unity debug
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Mentor {
	public class Mentor {
		protected Mentor() {}

		private static Mentor _instance;

		/// <summary>
		/// Creates the instance on first read and returns that same one afterward.
		/// </summary>
		public static Mentor Instance {
			get {
				if(_instance == null) {
					_instance = new Mentor();
				}
				return _instance;
			}
		}

		private List<Logger> _loggers;
		[HideInInspector]
		public long sessionStartTime = -1;

		private IMentorUserData _userData;
		private MentorConfig _config;

		public bool isSessionStarted {
			get {
				return sessionStartTime != -1;
			}
			private set { }
		}

		public bool canSendEvents {
			get {
				return _loggers != null && _loggers.Count > 0; 
			}
		}

		public MentorConfig config {
			get {
				return _config;
			}
			private set { }
		}

		/// <summary>
		/// Calling Setup again replaces the logger list, dropping loggers added earlier.
		/// </summary>
		public void Setup(MentorConfig config, IMentorUserData userData) {
			_config = config;
			_userData = userData;
			_loggers = new List<Logger>();

			if(_config.showDebugEvents) {
				AddLogger<DebugLogger>();
			}
		}

		/// <summary>
		/// Needs Setup first, since _loggers is null until then. Because `is T` also matches
		/// subclasses, a logger derived from T already in the list blocks adding T.
		/// </summary>
		public void AddLogger<T>() where T : Logger, new() {
			for(int i = 0; i < _loggers.Count; i++) {
				if(_loggers[i] is T) {
					UnityEngine.Debug.Log("Please only add one logger of a specific type.");
					return;
				}
			}
			T newLogger = new T();
			_loggers.Add(newLogger);

		}

		/// <summary>
		/// Removes only the first logger that matches T.
		/// </summary>
		public void RemoveLogger<T>() where T : Logger {
			for(int i = 0; i < _loggers.Count; i++) {
				Logger logger = _loggers[i];

				if(logger is T) {
					_loggers.Remove(logger);
					break;
				}
			}
		}

		public void SendEvent(MentorEvent mentorEvent) {
			// The event gets the user data before the guards, so it is stamped even when nothing
			// is sent.
			mentorEvent.userData = _userData;

			if(_loggers == null) {
				Debug.Log ("You must call Mentor.Instance.Setup() before attempting to send events.");
				return;
			}

			if(_loggers.Count == 0) {
				Debug.Log("You must add at least one logger before attempting to send events.");
				return;
			}
			for(int i = 0; i < _loggers.Count; i++) {
				_loggers[i].LogEvent(mentorEvent);
			}
		}

		public void SendBatchEvents(List<MentorEvent> mentorEvents){
			if(_loggers == null) {
				Debug.Log ("You must call Mentor.Instance.Setup() before attempting to send events.");
				return;
			}
			
			if(_loggers.Count == 0) {
				Debug.Log("You must add at least one logger before attempting to send events.");
				return;
			}

			// Every event is stamped before any logger receives the list.
			for(int i = 0; i < mentorEvents.Count; i++) {
				mentorEvents[i].userData = _userData;
			}

			for(int i = 0; i < _loggers.Count; i++) {
				_loggers[i].LogBatchEvents(mentorEvents);
			}
		}
	}
}
