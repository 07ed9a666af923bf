/*
 * Collects logged events in an in-memory cache, persists that cache to a file on thread-pool
 * workers, and posts it to the events server in batches. The constructor checks the config and
 * starts the file load and two repeating loops only when every required field is set. The
 * end-of-frame loop runs on the main thread and is the only place where loaded events join the
 * cache and saves start; it coordinates with the workers through the static saveLocked flag. The
 * sending loop moves batches from the front of the cache into _pendingEvents, and a failed
 * response puts them back.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using LitJson;
using UnityEngine;

namespace SoltaVex.Mentor
{
    public class MentorLogger : Logger
    {
        // The events server's address; a host may point it elsewhere (e.g. a local server).
        public static string MENTOR_URL = "https://mentor.example/api/events/";

        // Static fields

        private static List<Hashtable> _eventsCurrentlySaving = new List<Hashtable>();
        /// <summary>
        /// The load worker fills this list by replacing it outright, and CheckSaveStatus drains it
        /// into _cachedEvents once saveLocked is cleared.
        /// </summary>
        private static List<Hashtable> _newlyLoadedEvents = new List<Hashtable>();

        /// <summary>
        /// This is true while a load or save runs on a worker thread. While it is set,
        /// CheckSaveStatus neither reads the shared lists nor starts a second file operation.
        /// </summary>
        private static bool saveLocked;

        // Instance fields

        public const float MIN_SEND_CACHED_WAIT_TIME = 1.0f;

        /// <summary>
        /// This placeholder's isDone is true from construction, so the send loop can start its
        /// first batch. Each real request replaces it.
        /// </summary>
        private MentorRequest _cachedEventsRequest = new MentorRequest("INVALID", null);

        private List<Hashtable> _cachedEvents = new List<Hashtable>();
        /// <summary>
        /// Holds the events taken out of the cache for the request in flight. OnRequestResponse
        /// either drops them or puts them back.
        /// </summary>
        private List<Hashtable> _pendingEvents = new List<Hashtable>();

        /// <summary>
        /// Every cache change sets this flag, and CheckSaveStatus turns many requests within one
        /// frame into a single save.
        /// </summary>
        private bool pendingSave = false;

        // Constructor

        public MentorLogger()
        {
            // Verify that the config is good
            if (Mentor.Instance.config.appId == "")
            {
                // Each failed check returns before anything is started, so nothing is loaded,
                // saved or sent; LogEvent still adds events to the in-memory cache.
                Debug.Log("Please set your application ID before sending events. See Mentor.Instance.Setup()");
                return;
            }

            if (Mentor.Instance.config.appSecret == "")
            {
                Debug.Log("Please set your application secret before sending events. See Mentor.Instance.Setup()");
                return;
            }

            if (Mentor.Instance.config.clientVersion == "")
            {
                Debug.Log(
                    "Please set a client version before sending events. See Mentor.Instance.Setup()");
                return;
            }

            if (Mentor.Instance.config.platform == "")
            {
                Debug.Log("Please set a platform before sending events. See Mentor.Instance.Setup()");
                return;
            }

            // Setup the logger

            saveLocked = true;

            // The lock is set before the load is queued, so the end-of-frame loop cannot overwrite
            // the file with the new, partial cache before the saved events are read back.
            LogInternal("Loading cached events from " + Mentor.Instance.config.cachedEventsFilePath);

            // LoadProcess clears saveLocked when it finishes, whether or not a file was found or
            // read.
            ThreadPool.QueueUserWorkItem(LoadProcess);

            // Setup monobehaviour functionality
            new Task(SendCachedEventsLoop());
            new Task(EndOfFrameLoop());

            ConnectionTester.StartConnectionPolling();
        }

        private void SaveCachedEventsToDisk()
        {
            // This only flags the save. The write happens later in CheckSaveStatus, on the main
            // thread, once no other file operation is running.
            pendingSave = true;
        }

        private static void LoadProcess(object loadState)
        {
            var cachedEventsFilePath = Mentor.Instance.config.cachedEventsFilePath;

            // If there is no file or the read fails, _newlyLoadedEvents stays as it was and the
            // lock is still released below.
            if (File.Exists(cachedEventsFilePath))
            {
                FileStream stream = null;
                try
                {
                    stream = File.Open(cachedEventsFilePath, FileMode.Open);

                    var binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Binder = new VersionDeserializationBinder();
                    _newlyLoadedEvents = (List<Hashtable>) binaryFormatter.Deserialize(stream);
                }
                catch (System.Exception e)
                {
                    Debug.Log("Could not load cached events: " + e.Message);
                }
                finally
                {
                    if (stream != null) stream.Close();
                }
            }

            saveLocked = false;
        }

        private static void SaveProcess(object saveInfo)
        {
            FileStream stream = null;
            try
            {
                // FileMode.Create truncates the existing file, so a successful write replaces the
                // previous contents with the snapshot.
                stream = File.Open(Mentor.Instance.config.cachedEventsFilePath, FileMode.Create);

                var binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new VersionDeserializationBinder();
                binaryFormatter.Serialize(stream, _eventsCurrentlySaving);
            }
            catch (System.Exception e)
            {
                Debug.Log("Could not save cached events: " + e.Message);
            }
            finally
            {
                if (stream != null) stream.Close();

                // Clearing and unlocking in finally means a failed write still frees the snapshot
                // list and lets later saves start.
                _eventsCurrentlySaving.Clear();

                saveLocked = false;
            }
        }

        private IEnumerator EndOfFrameLoop()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();

                CheckSaveStatus();
            }
        }

        private void CheckSaveStatus()
        {
            // Nothing happens while a worker holds the lock. pendingSave stays set, so the
            // requested save starts on the first frame after unlocking.
            if (!saveLocked)
            {
                if (_eventsCurrentlySaving.Count > 0)
                {
                    LogInternal("Successfully saved. Events on disc: " + JsonMapper.ToJson(_eventsCurrentlySaving));
                    _eventsCurrentlySaving.Clear();
                }

                if (_newlyLoadedEvents.Count > 0)
                {
                    LogInternal("Events loaded from disc: " + JsonMapper.ToJson(_newlyLoadedEvents));
                    // Loaded events go ahead of any events logged since startup, which keeps the
                    // cache oldest-first for trimming and batching.
                    _cachedEvents.InsertRange(0, _newlyLoadedEvents);
                    _newlyLoadedEvents.Clear();
                }

                if (pendingSave)
                {
                    pendingSave = false;

                    // An empty cache is saved too, so events already sent leave the file.
                    saveLocked = true;
                    // The snapshot is a separate list, so the worker serializes it while the main
                    // thread keeps changing _cachedEvents.
                    _eventsCurrentlySaving.AddRange(_cachedEvents);
                    ThreadPool.QueueUserWorkItem(SaveProcess);

                    LogInternal("Saving cached events to disc at " + Mentor.Instance.config.cachedEventsFilePath);
                }
            }
        }

        private void OnRequestResponse(WWW request, Hashtable data)
        {
            // A null or empty error counts as success, and the Clear below then drops the sent
            // events.
            if (string.IsNullOrEmpty(request.error))
            {
                LogInternal("Received Mentor Response without error. Response: " + request.text);
            }
            else
            {
                LogInternal("Received Mentor Response with " + System.Environment.NewLine +
                            "error: " + request.error + System.Environment.NewLine +
                            "text: " + request.text);

                // The batch was not taken: put its events back at the front of the cache.
                _cachedEvents.InsertRange(0, _pendingEvents);
                SaveCachedEventsToDisk();
            }

            _pendingEvents.Clear();
        }

        public override void LogEvent(MentorEvent mentorEvent)
        {
            // App fields and a timestamp are added when the event is logged, so each event records
            // its logging time rather than its send time.
            var eventData = GetEventData(mentorEvent);

            CacheEvent(eventData);
        }

        public override void LogBatchEvents(List<MentorEvent> mentorEvents)
        {
            for (var i = 0; i < mentorEvents.Count; i++)
            {
                var eventData = GetEventData(mentorEvents[i]);

                CacheEvent(eventData);
            }
        }

        private void CacheEvent(Hashtable eventData)
        {
            _cachedEvents.Add(eventData);
            // Offline too, the cache stays within its limit.
            TrimCachedEvents();
            SaveCachedEventsToDisk();
        }

        private void TrimCachedEvents()
        {
            var maxEvents = Mentor.Instance.config.maxSavedCachedEvents;
            // With a limit of 100 and 103 cached events, RemoveRange(0, 3) drops the three oldest.
            // A limit of 0 empties the cache.
            if (_cachedEvents.Count > maxEvents)
            {
                // Remove oldest to stay within the limit for cached events.
                _cachedEvents.RemoveRange(0, _cachedEvents.Count - maxEvents);
            }
        }

        private Hashtable CreateBatchDataFromEvents(List<Hashtable> mentorEventDatas)
        {
            var events = new List<Hashtable>();

            for (var i = 0; i < mentorEventDatas.Count; i++)
            {
                var eventData = mentorEventDatas[i];

                var formattedData = new Hashtable();
                // Signing here adds "signature" to the cached event itself. An event put back
                // after a failed send therefore keeps the signature from its first attempt.
                if (eventData["signature"] == null)
                {
                    HMACAuthenticator.SignData(eventData, Mentor.Instance.config.appSecret);
                }

                // Every value is flattened to a string: lists and dictionaries to JSON, bools to
                // "1" or "0", and anything else through ToString. For example, {score: 5, won:
                // true} becomes {score: "5", won: "1"}.
                foreach (string key in eventData.Keys)
                {
                    if (eventData[key] is IDictionary || eventData[key] is IList)
                    {
                        formattedData[key] = JsonMapper.ToJson(eventData[key]);
                    }
                    else if (eventData[key] is bool)
                    {
                        formattedData[key] = (bool) eventData[key] ? "1" : "0";
                    }
                    else
                    {
                        formattedData[key] = eventData[key].ToString();
                    }
                }

                events.Add(formattedData);
            }

            // The batch carries its own timestamp for the send time, alongside the per-event
            // logging timestamps. MentorRequest.Send later JSON-encodes the events list and signs
            // this whole table.
            var data = new Hashtable
            {
                {"events", events},
                {"appId", Mentor.Instance.config.appId},
                {"platform", Mentor.Instance.config.platform},
                {"appVersion", Mentor.Instance.config.clientVersion},
                {"timestamp", TimeUtils.GetUnixTimeStampInMilliseconds().ToString()},
            };

            return data;
        }

        private IEnumerator SendCachedEventsLoop()
        {
            var waitTime = new WaitForSeconds(Mentor.Instance.config.cacheSendAttemptSeconds);

            if (Mentor.Instance.config.showInternalLogs)
            {
                new Task(StatusCheckLoop());
            }

            while (true)
            {
                // If connection active and have events cached
                if (ConnectionTester.isConnected && _cachedEvents != null && _cachedEvents.Count > 0 &&
                    _cachedEventsRequest.isDone)
                {
                    // A full batch goes out at once, while a smaller one waits first so more
                    // events can gather; the batch size is taken after the wait. If the limit were
                    // 50, 120 cached events would send 50 now and the rest on later passes.
                    if (_cachedEvents.Count < MentorConfig.MAX_EVENTS_PER_BATCH)
                    {
                        LogInternal("Sending Loop - Events found, waiting " + Mentor.Instance.config.cacheSendAttemptSeconds + " seconds before sending request");
                        yield return waitTime;
                    }

                    var eventCount = Mathf.Min(_cachedEvents.Count, MentorConfig.MAX_EVENTS_PER_BATCH);
                    var eventsToSend = _cachedEvents.GetRange(0, eventCount);

                    LogInternal("Sending Loop - Event group created: " + JsonMapper.ToJson(eventsToSend));

                    // The handler receives the copied range and may change it in place. Whatever
                    // it leaves is what gets sent and kept pending.
                    if (Mentor.Instance.config.cachedEventPreSendHandler != null)
                    {
                        Mentor.Instance.config.cachedEventPreSendHandler(eventsToSend);

                        LogInternal("Sending Loop - Event group processed: " +
                                           JsonMapper.ToJson(eventsToSend));
                    }

                    // Pending is filled before the events are removed from the cache, so
                    // OnRequestResponse can recover the batch if the send fails.
                    _pendingEvents.AddRange(eventsToSend);

                    _cachedEvents.RemoveRange(0, eventCount);

                    TrimCachedEvents();

                    // The new request stays not-done until its callback has run, which stops the
                    // check above from starting another batch in the meantime.
                    yield return new Task(SendCachedEvents(eventsToSend));

                    // This save writes the cache without the batch in flight. A failed response
                    // re-adds those events and saves again.
                    SaveCachedEventsToDisk();
                }

                // Yielding on each pass hands control back to Unity, so the loop checks again next
                // frame instead of blocking.
                yield return null;
            }
        }

        private IEnumerator StatusCheckLoop()
        {
            var wait = new WaitForSeconds(2f);
            while (true)
            {
                LogInternal("Connected: " + ConnectionTester.isConnected + "\n" +
                            "Has cached events: " + (_cachedEvents != null && _cachedEvents.Count > 0) + "\n" +
                            "Request Available: " + _cachedEventsRequest.isDone);
                yield return wait;
            }
        }

        private IEnumerator SendCachedEvents(List<Hashtable> mentorEventDatas)
        {
            var batchData = CreateBatchDataFromEvents(mentorEventDatas);

            _cachedEventsRequest = new MentorRequest(MENTOR_URL + "logBatchEvent/", batchData);
            _cachedEventsRequest.onResponseCallback = OnRequestResponse;

            LogInternal("Sending Loop - Sending to endpoint: " + MENTOR_URL + "logBatchEvent/");
            yield return new Task(_cachedEventsRequest.Send());
        }

        private Hashtable GetEventData(MentorEvent mentorEvent)
        {
            var data = mentorEvent.GetEventData();

            data["appId"] = Mentor.Instance.config.appId;
            data["platform"] = Mentor.Instance.config.platform;
            data["appVersion"] = Mentor.Instance.config.clientVersion;
            data["timestamp"] = TimeUtils.GetUnixTimeStampInMilliseconds().ToString();

            return data;
        }

        // Override this binder so our saves from previous versions can be read since prior versions contained entire namespace and classname and was brittle.
        public sealed class VersionDeserializationBinder : SerializationBinder
        {
            /// <summary>
            /// Only the assembly part is swapped for the running assembly's full name, and the
            /// stored type name is kept as is. If either name is empty, null is returned and the
            /// formatter uses its own type lookup.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
                {
                    assemblyName = Assembly.GetExecutingAssembly().FullName;

                    // The following line of code returns the type.
                    return System.Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                }

                return null;
            }
        }
    }
}
