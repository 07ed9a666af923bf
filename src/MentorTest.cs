/*
 * Waits for the first connection status from ConnectionTester, then sets up Mentor, clears its
 * cached events file, adds a logger and runs a timed sequence of test sends. Start subscribes
 * StartMentor and begins polling, and StartMentor does the setup and starts the SendEvents
 * coroutine through Task. SendEvents calls SendTest, then SendBatchTest, then SendErrorEvents,
 * pausing between them. The same set of event types therefore goes out first one call at a time
 * and then as one batch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Services.Debugging;
using SoltaVex.Mentor;
using SoltaVex;
using Debug = UnityEngine.Debug;

public class MentorTest : MonoBehaviour
{
    void Start()
    {
		ConnectionTester.showDebugLogs = true;
		// StartMentor unsubscribes itself, so only the first status update runs the setup and the
		// send sequence.
		ConnectionTester.OnConnectionStatusUpdate += StartMentor;
		// Polling starts only after the handler is attached, so the first status update cannot
		// arrive before StartMentor is listening.
		ConnectionTester.StartConnectionPolling();
    }
    
    void StartMentor(bool isConnected)
    {
		// The status value is only logged, and setup runs whether isConnected is true or false.
		ConnectionTester.OnConnectionStatusUpdate -= StartMentor;
		SoltaVex.Services.Debugging.Debug.Log("Connection = " + isConnected);
				
        MentorTestUser testUser = new MentorTestUser();
        MentorConfig config = new MentorConfig();
        config.showDebugEvents = true;
        config.showEventResponse = true;
        config.showInternalLogs = true;
        config.clientVersion = "MentorUnityTest";
        config.isDevGame = true;
        config.platform = "android";
        config.platformRevenueCutPercent = 0.3f;
        config.maxSavedCachedEvents = 10000;
        Mentor.Instance.Setup(config, testUser);

        // Delete cached events
        if(System.IO.File.Exists(Mentor.Instance.config.cachedEventsFilePath))
        {
            Debug.Log("Deleting cached events: " + Mentor.Instance.config.cachedEventsFilePath);
            System.IO.File.Delete(Mentor.Instance.config.cachedEventsFilePath);
        }
        
		// Start Mentor logger
        Mentor.Instance.AddLogger<MentorLogger>();

        new Task(SendEvents());
    }

    IEnumerator SendEvents()
    {
        // One wait object serves both pauses, and its length follows the polling interval; for
        // example, a pollSeconds of 5 gives 15 seconds between steps.
        WaitForSeconds wait = new WaitForSeconds(ConnectionTester.pollSeconds + 10);
		
		SendTest();
        yield return wait;

        SendBatchTest();
        yield return wait;

        // No yield follows the error test, so the coroutine ends right after it.
        SendErrorEvents();
	}
    
    /// <summary>
    /// Each call passes a newly built event straight to SendEvent, while the currency and purchase
    /// events are filled in first because their entries are added after construction.
    /// </summary>
    public void SendTest()
    {
        Debug.Log("Sending individual events...");

        // Send an ABTest event
        Mentor.Instance.SendEvent(new ABTestEvent("testName", "testGroupName"));
        
        // Send an achievment event
        Mentor.Instance.SendEvent(new AchievmentEvent("testAchievment", 10));
        
        // Send an action event
        Mentor.Instance.SendEvent(new ActionEvent("testAction"));
        
        // Send an award event
        Mentor.Instance.SendEvent(new AwardEvent("testType", "testSubType", "testName", "testDisplayName", 10, 1, "testSource", "testSubSource"));
        
        // Send an install event
        Mentor.Instance.SendEvent(new InstallEvent(InstallEvent.InstallType.New, null, null));

        // Send a push notification event
        Mentor.Instance.SendEvent(new PushNotificationEvent(PushNotificationEvent.NotificationType.Set, "testName", null));
        
        // Send a social push event
        Mentor.Instance.SendEvent(new SocialPushEvent(SocialPushEvent.SocialPushType.RateApp, "testSource", "testSubSource"));

        // Send quest events
        Mentor.Instance.SendEvent(new QuestBeginEvent("testQuest", null, 0, 0));
        Mentor.Instance.SendEvent(new QuestEndEvent("testQuest", null, 0, 0, false));
        // Both values of the quest end flag are sent, false and then true.
        Mentor.Instance.SendEvent(new QuestEndEvent("testQuest", null, 0, 0, true));

        // Send a currency event
        CurrencyEvent currencyEvent = new CurrencyEvent();
        currencyEvent.AddCurrencyOut("coins", 10000, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
        currencyEvent.AddCurrencyIn("premium", 100, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
        Mentor.Instance.SendEvent(currencyEvent);
    
        // Send a purchase event
        PurchaseEvent purchaseEvent = new PurchaseEvent("CAD", 4.99f, "testTransactionId", "currency", "premium", "premium bucks", 100, 1, "Premium Bucks");
        // On top of its constructor values, the purchase event gets a currency-in entry of 100
        // premium before it is sent.
        purchaseEvent.AddCurrencyIn("premium", 100, "purchase", "store");
        Mentor.Instance.SendEvent(purchaseEvent);
    }

    public void SendBatchTest()
    {
        Debug.Log("Sending batch of events...");

        // Batch all above events into a list
        List<MentorEvent> events = new List<MentorEvent>();

        // The twelve events built here match the ones SendTest sends, in the same order, and they
        // all go out in one SendBatchEvents call.
        events.Add(new ABTestEvent ("testName", "testGroupName"));
        events.Add(new AchievmentEvent ("testAchievment", 10));
        events.Add(new ActionEvent("testAction"));
        events.Add(new AwardEvent("testType", "testSubType", "testName", "testDisplayName", 10, 1, "testSource", "testSubSource"));
        events.Add(new InstallEvent(InstallEvent.InstallType.New, null, null));
        events.Add(new PushNotificationEvent(PushNotificationEvent.NotificationType.Set, "testName", null));
        events.Add(new SocialPushEvent(SocialPushEvent.SocialPushType.RateApp, "testSource", "testSubSource"));
        events.Add(new QuestBeginEvent("testQuest", null, 0, 0));
        events.Add(new QuestEndEvent("testQuest", null, 0, 0, false));
        events.Add(new QuestEndEvent("testQuest", null, 0, 0, true));

        CurrencyEvent currencyEvent = new CurrencyEvent();
        currencyEvent.AddCurrencyOut("coins", 10000, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
        currencyEvent.AddCurrencyIn("premium", 100, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
        events.Add(currencyEvent);

        PurchaseEvent purchaseEvent = new PurchaseEvent("CAD", 4.99f, "testTransactionId", "currency", "premium", "premium bucks", 100, 1, "Premium Bucks");
        purchaseEvent.AddCurrencyIn("premium", 100, "purchase", "store");
        events.Add(purchaseEvent);

        // Send the events in this single batch
        Mentor.Instance.SendBatchEvents(events);
    }
    
    public void SendErrorEvents()
    {
        Debug.Log("Testing errors...");

        // Send error; submit all exceptions with an ErrorEvent, so we can diagnose them later
        try
        {
            // The exception is thrown and caught rather than just constructed, so it carries a
            // stack trace when it is handed to ErrorEvent.
            throw new System.Exception("testException");
        }
        catch(System.Exception e)
        {
            ErrorEvent exceptionEvent = new ErrorEvent(e, string.Empty, "testReason", "testUrl", "testSource", "testSubSource");
            Mentor.Instance.SendEvent(exceptionEvent);
        }
    }
}
