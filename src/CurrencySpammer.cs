/*
 * Sets up Mentor with a dev configuration and a test user, deletes any cached events file on disk,
 * attaches a logger, then sends the same currency event over and over on a timer. Start does these
 * steps in that order and hands SendEvents to Task as a coroutine, so sending begins only after
 * the cache file has been removed.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Mentor;
using SoltaVex;

public class CurrencySpammer : MonoBehaviour
{
    void Start()
    {
        ConnectionTester.showDebugLogs = false;

        MentorTestUser testUser = new MentorTestUser();
        MentorConfig config = new MentorConfig();
        config.showDebugEvents = true;
        config.showEventResponse = true;
        config.showInternalLogs = false;
        config.clientVersion = "MentorUnityTest";
        config.platform = "android";
        config.platformRevenueCutPercent = 0.3f;
        config.maxSavedCachedEvents = 10000;
        config.isDevGame = true;
        Mentor.Instance.Setup(config, testUser);

        // Delete cached events
        if (System.IO.File.Exists(Mentor.Instance.config.cachedEventsFilePath))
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
        WaitForSeconds wait = new WaitForSeconds(10);
        // Each pass sends one event and then waits on the single reused WaitForSeconds, so 100
        // passes at 10 seconds each take about 1000 seconds, with the last wait coming after the
        // final event.
        for (int i = 0; i < 100; ++i)
        {
            // Send a currency event
            CurrencyEvent currencyEvent = new CurrencyEvent();
            currencyEvent.AddCurrencyOut("coins", 10000, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
            currencyEvent.AddCurrencyIn("premium", 100, "testSource", "testSubSource", "testItemType", "testItemSubType", "testItemName", 1, 1, "testItemDisplayname");
            Mentor.Instance.SendEvent(currencyEvent);

            yield return wait;
        }
    }
}
