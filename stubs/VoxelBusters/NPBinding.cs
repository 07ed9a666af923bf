// Stand-in for VoxelBusters.NativePlugins' NPBinding: the plugin's entry point to billing, game
// services, local notifications and rate-my-app (Utility.RateMyApp), and the hidden object whose
// coroutines deliver the plugin's callbacks on a later frame, as the native side does.
using System;
using System.Collections;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public static class NPBinding
	{
		private static readonly Billing billing = new Billing();
		private static readonly GameServices gameServices = new GameServices();
		private static readonly NotificationService notificationService = new NotificationService();
		private static readonly Utility utility = new Utility();

		public static Billing Billing { get { return billing; } }
		public static GameServices GameServices { get { return gameServices; } }
		public static NotificationService NotificationService { get { return notificationService; } }
		public static Utility Utility { get { return utility; } }
	}

	public class Utility
	{
		private readonly RateMyApp rateMyApp = new RateMyApp();

		public RateMyApp RateMyApp { get { return rateMyApp; } }
	}

	/// <summary>The store review prompt: it records each time it is shown.</summary>
	public class RateMyApp
	{
		private int timesAsked;

		public bool CanAskForReview()
		{
			return NPSettings.Utility.RateMyApp.IsEnabled;
		}

		public void AskForReviewNow()
		{
			timesAsked++;
			Debug.Log("RateMyApp.AskForReviewNow shown=" + timesAsked);
		}
	}

	// Runs the plugin's callbacks on the next frame, on a hidden object that survives scene loads
	// (made again if it was destroyed).
	internal static class NPCallbacks
	{
		private class Runner : MonoBehaviour { }

		private static Runner runner;

		internal static void Later(Action callback)
		{
			Engine.Hidden(ref runner, "VoxelBusters.NativePlugins").StartCoroutine(Call(callback));
		}

		private static IEnumerator Call(Action callback)
		{
			yield return null;
			callback();
		}
	}
}
