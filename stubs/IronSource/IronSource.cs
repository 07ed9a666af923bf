// Stand-in for the ironSource ads SDK: IronSource.Agent (init, rewarded video, pause),
// IronSourceEvents, IronSourceAdUnits, IronSourceError and IronSourcePlacement. After init a
// rewarded video is available; showing it plays and reports opened, started, ended, rewarded
// (with a placement) and closed through IronSourceEvents, each on a later frame. A test may set
// closedBeforeReward: the player then closes the video before its end, and no reward comes.
using System;
using System.Collections;
using UnityEngine;

public class IronSource
{
	private class Runner : MonoBehaviour { }

	private static readonly IronSource agent = new IronSource();
	private static Runner runner;

	public static bool closedBeforeReward;
	private bool rewardedVideoLoaded;
	private bool playing;

	public static IronSource Agent { get { return agent; } }

	public void init(string appKey, params string[] adUnits)
	{
		Debug.Log("IronSource.init appKey=" + appKey + " adUnits=" + string.Join(",", adUnits ?? new string[0]));
		if (adUnits != null && Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0 && !rewardedVideoLoaded)
			Later(LoadRewardedVideo());
	}

	public bool isRewardedVideoAvailable()
	{
		return rewardedVideoLoaded && !playing;
	}

	public void showRewardedVideo()
	{
		if (!isRewardedVideoAvailable())
		{
			Debug.Log("IronSource.showRewardedVideo: no video to show");
			Later(ShowFailed(new IronSourceError(1, "No rewarded video to show")));
			return;
		}
		Debug.Log("IronSource.showRewardedVideo");
		playing = true;
		Later(PlayRewardedVideo(new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1)));
	}

	public void onApplicationPause(bool isPaused)
	{
		Debug.Log("IronSource.onApplicationPause paused=" + isPaused);
	}

	private IEnumerator LoadRewardedVideo()
	{
		yield return null;
		rewardedVideoLoaded = true;
		IronSourceEvents.AvailabilityChanged(true);
	}

	private IEnumerator ShowFailed(IronSourceError error)
	{
		yield return null;
		IronSourceEvents.ShowFailed(error);
	}

	// The video plays over a few frames; the next one is loaded once it closes.
	private IEnumerator PlayRewardedVideo(IronSourcePlacement placement)
	{
		yield return null;
		rewardedVideoLoaded = false;
		IronSourceEvents.AvailabilityChanged(false);
		IronSourceEvents.Opened();
		yield return null;
		IronSourceEvents.Started();
		yield return null;
		IronSourceEvents.Ended();
		yield return null;
		if (!closedBeforeReward)
		{
			Debug.Log("IronSource rewarded " + placement);
			IronSourceEvents.Rewarded(placement);
			yield return null;
		}
		playing = false;
		IronSourceEvents.Closed();
		yield return LoadRewardedVideo();
	}

	// Runs on a hidden object that survives scene loads (made again if it was destroyed).
	private static void Later(IEnumerator routine)
	{
		Engine.Hidden(ref runner, "IronSource").StartCoroutine(routine);
	}
}

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedvideo";
}

public static class IronSourceEvents
{
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	internal static void AvailabilityChanged(bool available) { Each(onRewardedVideoAvailabilityChangedEvent, h => ((Action<bool>)h)(available)); }
	internal static void Opened() { Each(onRewardedVideoAdOpenedEvent, h => ((Action)h)()); }
	internal static void Started() { Each(onRewardedVideoAdStartedEvent, h => ((Action)h)()); }
	internal static void Ended() { Each(onRewardedVideoAdEndedEvent, h => ((Action)h)()); }
	internal static void Rewarded(IronSourcePlacement placement) { Each(onRewardedVideoAdRewardedEvent, h => ((Action<IronSourcePlacement>)h)(placement)); }
	internal static void Closed() { Each(onRewardedVideoAdClosedEvent, h => ((Action)h)()); }
	internal static void ShowFailed(IronSourceError error) { Each(onRewardedVideoAdShowFailedEvent, h => ((Action<IronSourceError>)h)(error)); }

	// A handler's exception is logged and the other handlers and the later events still run.

	private static void Each(Delegate handlers, Action<Delegate> call)
	{
		if (handlers == null) return;
		foreach (Delegate h in handlers.GetInvocationList())
		{
			try { call(h); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}

public class IronSourceError
{
	private readonly int code;
	private readonly string description;

	public IronSourceError(int errorCode, string errorDescription)
	{
		code = errorCode;
		description = errorDescription;
	}

	public override string ToString() { return code + " : " + description; }
}

public class IronSourcePlacement
{
	private readonly string placementName;
	private readonly string rewardName;
	private readonly int rewardAmount;

	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
	{
		this.placementName = placementName;
		this.rewardName = rewardName;
		this.rewardAmount = rewardAmount;
	}

	public override string ToString() { return placementName + " : " + rewardName + " : " + rewardAmount; }
}
