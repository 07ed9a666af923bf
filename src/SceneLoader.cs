/*
 * Shows a loading screen while the scene with build index scene loads in the background. Start
 * reads the device orientation into GameController.LANDSCAPE, shows the matching background and
 * starts the LoadNewScene coroutine, which stores its AsyncOperation in async. Update then
 * advances the progress bar and cycles the "Loading" dots, at most once per 0.02 s of real time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ProgressBar;

public class SceneLoader : MonoBehaviour
{
    private bool loadScene = false;
    public int scene;
    public ProgressBarBehaviour progressBar;
    public Text text;
    public GameObject logo;
    public GameObject bg;
    public GameObject bgLandscape;

    AsyncOperation async;
    /// <summary>
    /// Percentage last drawn on the bar; it starts at 1 and only grows.
    /// </summary>
    private float lastPct = 1;

    private float lastTime = 0;
    private int loadingTick = 0;

    // Use this for initialization
    void Start()
    {
        // Orientations that are neither landscape nor portrait, such as face up or unknown, leave
        // GameController.LANDSCAPE at whatever value it already had.
        if(Input.deviceOrientation == DeviceOrientation.LandscapeRight || Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            GameController.LANDSCAPE = true;
        }
        else if(Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            GameController.LANDSCAPE = false;
        }
        
        if 
        (
            GameController.LANDSCAPE
        )
        {
            bgLandscape.SetActive(true);
            bg.SetActive(false);
        }
        else
        {
            bgLandscape.SetActive(false);
            bg.SetActive(true);
        }

        StartCoroutine(LoadNewScene());
    }

    IEnumerator LoadNewScene()
    {

        async = SceneManager.LoadSceneAsync(scene);
        // While activation is held back, Unity stops progress at 0.9 and isDone stays false, so
        // the loop has to break on 0.9 instead of waiting for isDone.
        async.allowSceneActivation = false;

        while (!async.isDone)
        {
            // [0, 0.9] > [0, 1]
            if (async.progress >= 0.9f)
            {
                break;
            }
            yield return null;
        }
        async.allowSceneActivation = true;

        // Yielding the operation resumes the coroutine only once the new scene has finished
        // activating.
        yield return async;
    }

    // Update is called once per frame
    void Update()
    {
        float pct = 0;
        // async stays null until the coroutine's first step has run, so pct is 0 until then.
        if (async != null)
        {
            pct = async.progress * (float)100;
        }

        // realtimeSinceStartup ignores Time.timeScale, so the bar and dots keep moving even while
        // game time is paused.
        if (Time.realtimeSinceStartup - lastTime > 0.02)
        {

            // Below 80 the bar gains one point per tick whatever the real progress is. Starting
            // from 1 it reaches 80 after 79 ticks, about 1.6 s, and then follows async.progress *
            // 100 once that is ahead; it never moves back.
            if (pct < 80 && lastPct < 80)
            {
                lastPct += 1;
            }
            else
            {
                // While activation is held, progress tops out at 0.9, so real progress can lift
                // the bar to at most 90 before the scene switches.
                lastPct = Mathf.Max(lastPct, pct);
            }

            progressBar.SetFillerSizeAsPercentage(lastPct, false);

            if (loadingTick == 0)
                text.text = "Loading.";
            else if (loadingTick == 1)
                text.text = "Loading..";
            else
                text.text = "Loading...";

            // The counter runs 0, 1, 2 and then wraps, so the text shows one, two and then three
            // dots before starting again.
            loadingTick++;
            if (loadingTick == 3)
                loadingTick = 0;

            lastTime = Time.realtimeSinceStartup;
        }
    }

    public void ActivateScene()
    {
    }
}
