/*
 * A Unity component that sets up the Mentor analytics client once at startup and lets a tester
 * fire action events from the keyboard, singly or in bursts. Awake stores the instance, keeps the
 * object alive across scene loads, configures Mentor and then starts connection polling. Each key
 * press in Update goes through SendEvent.
 */
using SoltaVex;
using SoltaVex.Mentor;
using UnityEngine;
using com.adjust.sdk;

public class MentorSimpleBatchTest : MonoBehaviour
{
    public static MentorSimpleBatchTest Instance;

    /// <summary>
    /// This counter is shared by E, R and T, so their event names keep counting up across presses.
    /// Q and W send the same names every time.
    /// </summary>
    int globalCounter;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);

        StartAnalytics();

        ConnectionTester.StartConnectionPolling();
    }

    // Update is called once per frame
    void Update()
    {
        // Only one key is handled per frame, because each branch returns. If several keys go down
        // together, the earliest check wins.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            SendEvent("Q");

            return;
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            for (int i = 0; i < 50; ++i)
                SendEvent("W" + i);

            return;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            SendEvent("E" + globalCounter);
            globalCounter++;
            return;
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            for (int i = 0; i < 10; ++i)
            {
                SendEvent("R" + globalCounter);
                globalCounter++;
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.T))
        {
            // For example, if the counter is 12, a T press sends T12 through T111 and leaves the
            // counter at 112.
            for (int i = 0; i < 100; ++i)
            {
                SendEvent("T" + globalCounter);
                globalCounter++;
            }
            return;
        }

    }



    public void StartAnalytics()
    {
        MentorTestUser user_data = new MentorTestUser();


        MentorConfig config = new MentorConfig();
        config.showDebugEvents = true;
        config.showEventResponse = true;
        config.isDevGame = true;
        config.clientVersion = "MentorTesterDude";
        config.platform = "android";
        config.platformRevenueCutPercent = 0.3f;

        config.maxSavedCachedEvents = 10000;

        Mentor.Instance.Setup(config, user_data);

        Mentor.Instance.AddLogger<MentorLogger>();
    }

    public void SendEvent(string name, string val = null)
    {
        // Every key handler calls this with no second argument, so val stays null for those
        // events.
        Mentor.Instance.SendEvent(new ActionEvent(name, val));
    }

    void OnApplicationPause(bool paused)
    {
        if (Mentor.Instance.canSendEvents)
        {
            if (paused == true)
            {
            }
        }
    }

    public void SendSessionStartEvent()
    {
        Mentor.Instance.SendEvent(new SessionBeginEvent());
    }

    public void SendSessionEndEvent(string stackTrace = "", string exception = "", string reason = "")
    {
        Mentor.Instance.SendEvent(new SessionEndEvent(stackTrace, exception, reason));
    }

}
