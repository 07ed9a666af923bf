/*
 * Runs the whole game through GameSupport and Program commands and checks how it uses its platform
 * services. Service behaviour is switched by static flags such as Billing.purchasesSucceed and
 * IronSource.closedBeforeReward, or by rewriting the PlayFab JSON store file in the persistent
 * data folder. The flags are put back in finally blocks. Time moves forward through Engine.Step
 * and TestSupport.StepUntil, and captured log lines show which service calls were made.
 * EarnAndSave and Rows are shared helpers for the save and reset tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// Platform services through their stand-ins: PlayFab, billing, rewarded video, game services,
// notifications, review.
public class PlatformTests
{
	// Taps Home Grown until it has earned, then the app goes to the background: a forced save,
	// whose PlayFab upload is waited for.
	private static double EarnAndSave(GameController game)
	{
		Program.Run("click Strains/Row0/startBtn");
		Assert.True(TestSupport.StepUntil(() => game.gameState.totalCash > 0, 5), "tapping earned nothing");
		// The cash is read before the save, so a caller can compare it with a restored game.
		double cash = game.gameState.totalCash;
		GameSupport.SaveToPlayFab(() => Engine.SendToAll("OnApplicationPause", true));
		return cash;
	}

	private static int Rows(GameController game)
	{
		// Counts manager, upgrade and unlock rows, inactive ones included, so a reset that builds
		// the panels a second time shows up as a higher count.
		return game.trimmerPanel.GetComponentsInChildren<ManagerItem>(true).Length
			+ game.upgradesPanel.GetComponentsInChildren<UpgradeItem>(true).Length
			+ game.unlocksPanel.Sum(p => p.GetComponentsInChildren<UnlockItemDetail>(true).Length);
	}

	[Fact]
	public void AGameSavedToPlayFabComesBackInTheNextStart()
	{
		GameController game = GameSupport.Start();
		string dir = Application.persistentDataPath;
		double cash = EarnAndSave(game);
		GameSupport.Quit();
		// Deleting both local files forces the restart to take its state from the uploaded save,
		// so equal cash proves the round trip.
		File.Delete(Path.Combine(dir, "savedGames.gd"));
		File.Delete(Path.Combine(dir, "platformItems.gd"));

		game = GameSupport.Start(dir);
		Assert.Equal(cash, game.gameState.totalCash);
	}

	[Fact]
	public void ALoginThatNeverComesShowsTheOfflineMessage()
	{
		string device = SystemInfo.deviceUniqueIdentifier;
		// An empty device id leaves the login without an answer. The real id is restored in
		// finally so later tests get it back.
		SystemInfo.deviceUniqueIdentifier = "";
		try
		{
			GameSupport.BeginStart();
			Assert.True(TestSupport.StepUntil(() => UnityEngine.Object.FindObjectOfType<GameController>() != null, 10));
			// Fifteen one-second steps give the login wait time to run out and the Offline title
			// time to appear.
			for (int i = 0; i < 15; i++) Engine.Step(1f);
			Assert.Equal("Offline!", Program.Find("System/confirmSmall/Title").GetComponent<UnityEngine.UI.Text>().text);
		}
		finally { SystemInfo.deviceUniqueIdentifier = device; }
	}

	[Fact]
	public void AUserDataFetchThatNeverAnswersStartsTheLocalGameAndSaysSo()
	{
		GameSupport.BeginStart();
		GameController game = null;
		// Waits for a PlayFab id, so the login has finished before the store is broken.
		Assert.True(TestSupport.StepUntil(() => (game = UnityEngine.Object.FindObjectOfType<GameController>()) != null && game.platformUtils != null && !string.IsNullOrEmpty(game.platformUtils.PlayFabId), 15), "no login");
		// Logged in, then the service stops answering.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "playfab-standin.json"), "down");
		// Allows up to 120 one-second steps for the user data wait to end. The game must still
		// load a state and report the connection problem.
		for (int i = 0; i < 120 && !game.loaded; i++) Engine.Step(1f);
		Assert.True(game.loaded, "the game did not load");
		Assert.NotNull(game.gameState);
		Assert.Equal("Problem Connecting!", GameSupport.Screen("System/confirmSmall/Title"));
	}

	private static void SetResetStatistic(string dir)
	{
		string store = Path.Combine(dir, "playfab-standin.json");
		JsonNode json = JsonNode.Parse(File.ReadAllText(store));
		// Sets Reset to 1 for every stored player, so whichever account the game logs in with sees
		// it.
		foreach (var player in json["Players"].AsObject()) player.Value["Statistics"]["Reset"] = 1;
		File.WriteAllText(store, json.ToJsonString());
	}

	[Fact]
	public void AResetStatisticSetBeforeAStartWipesTheGameForGood()
	{
		GameController game = GameSupport.Start();
		string dir = Application.persistentDataPath;
		EarnAndSave(game);
		GameSupport.Quit();
		SetResetStatistic(dir);

		var log = TestSupport.CaptureLog(() => game = GameSupport.Start(dir));
		// Single: the server reset must be applied exactly once during the start.
		Assert.Single(log, l => l == "FULL RESET requested from server.");
		Assert.Equal(0, game.gameState.totalCash);
		// The next save stores the wiped game instead of reloading the old one.
		EarnAndSave(game);
	}

	[Fact]
	public void AResetStatisticSeenAtASaveWipesTheGameWithoutDoubledRows()
	{
		GameController game = GameSupport.Start();
		EarnAndSave(game);
		// Rows counted before the reset at a save, compared afterwards.
		int rows = Rows(game);
		SetResetStatistic(Application.persistentDataPath);
		// The pause starts a save, and that save is where the Reset statistic is seen.
		Engine.SendToAll("OnApplicationPause", true);
		Assert.True(TestSupport.StepUntil(() => game.gameState.totalCash == 0, 5), "the game was not wiped");
		Assert.Equal(rows, Rows(game));
	}

	[Fact]
	public void BuyingGemsIsNotMadeUnpaidAndGrantsThePackWhenPaid()
	{
		GameController game = GameSupport.Start();
		Program.Run("call System OpenCloseShopGems");
		// Purchases fail while Billing.purchasesSucceed is false, so the first buy logs FAILED and
		// leaves gems at 0.
		var log = TestSupport.CaptureLog(() => Program.Run("call System BuyGems 0"), l => l == "Transaction State = FAILED");
		Assert.Contains("Transaction State = FAILED", log);
		Assert.Equal(0, game.gameState.gems);

		Billing.purchasesSucceed = true;
		try
		{
			Program.Run("call System BuyGems 0");
			// Pack 0 grants 20 gems. The grant can arrive on a later frame, hence the wait.
			Assert.True(TestSupport.StepUntil(() => game.gameState.gems == 20, 5), "the paid pack granted no gems");
		}
		finally { Billing.purchasesSucceed = false; }
	}

	[Fact]
	public void WatchingAVideoDoublesProfitAndShowsTheTimer()
	{
		GameController game = GameSupport.Start();
		double profit = game.getProfitPerPeriod(0);
		Program.Run("call System OpenVideoad");
		Program.Run("click System/confirmVideo/YesBtn");
		// Strain 0's profit per period doubles once the reward arrives, and the boost timer is
		// shown.
		Assert.True(TestSupport.StepUntil(() => game.getProfitPerPeriod(0) == 2 * profit, 5), "the video did not double profit");
		Assert.True(game.gui.videoTimer.activeInHierarchy);
	}

	[Fact]
	public void AVideoClosedBeforeItsRewardGivesTheSoundBack()
	{
		GameController game = GameSupport.Start();
		IronSource.closedBeforeReward = true;
		try
		{
			var log = TestSupport.CaptureLog(() =>
			{
				Program.Run("call System OpenVideoad");
				Program.Run("click System/confirmVideo/YesBtn");
			}, l => l == "IronSource Video End");
			Assert.Contains("IronSource Video End", log);
		}
		finally { IronSource.closedBeforeReward = false; }
		// After a video closed early, the sound is back on, the ad-background flag is cleared and
		// no boost timer shows.
		Assert.True(UnityEngine.Object.FindObjectsOfType<AudioSource>()[1].enabled, "the game sound stayed off");
		Assert.False(game.platformUtils.goingToBackgroundForAd);
		Assert.False(game.gui.videoTimer.activeInHierarchy);
	}

	[Fact]
	public void TradedGoldIsReportedAndTheLeaderboardAndAchievementsShow()
	{
		GameController game = GameSupport.Start();
		// The game signs in to game services 10 s after start, once its sync is complete.
		for (int i = 0; i < 40 && !NPBinding.GameServices.LocalUser.IsAuthenticated; i++) Engine.Step(1f);
		Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated, "the game did not sign in to game services");
		// 1e34 cash buys one gold at 1e33, so the gold score reported is 1.
		game.gameState.totalCash = 1e34;
		// The plugin prints each of these when it is called; only its answers come on a later frame.
		var log = TestSupport.CaptureLog(() =>
		{
			Program.Run("call System OpenCloseShopGold");
			Program.Run("call System TradeGold");
			Program.Run("call System ShowLeaderboard 0");
			Program.Run("call System ShowAchievement");
		});
		Assert.Contains("GameServices.ReportScore leaderboard=YOUR_LEADERBOARD_ID_GOLD score=1", log);
		// best=1 shows the reported score comes back as the player's best on the leaderboard.
		Assert.Contains(log, l => l.StartsWith("GameServices.ShowLeaderboardUI leaderboard=YOUR_LEADERBOARD_ID_GOLD") && l.EndsWith("best=1"));
		Assert.Contains(log, l => l.StartsWith("GameServices.ShowAchievementsUI"));
	}

	[Fact]
	public void TheNextStartCancelsTheFiveNotificationsScheduledBefore()
	{
		var log = TestSupport.CaptureLog(() => GameSupport.Start());
		// Takes each scheduled id as the second space-separated word of the line, without its
		// "id=" prefix.
		string[] scheduled = log.Where(l => l.StartsWith("NotificationService.Schedule id=")).Select(l => l.Split(' ')[1].Substring(3)).ToArray();
		Assert.Equal(5, scheduled.Length);
		string dir = Application.persistentDataPath;
		GameSupport.Quit();

		log = TestSupport.CaptureLog(() => GameSupport.Start(dir));
		// The cancels must name the same ids in the same order they were scheduled.
		Assert.Equal(scheduled, log.Where(l => l.StartsWith("NotificationService.Cancel id=")).Select(l => l.Substring("NotificationService.Cancel id=".Length)));
	}

	[Fact]
	public void TheAllStrainsGoalOf25AsksForAReviewAndALaterGoalCountsForAStrainWithNoBonusLeft()
	{
		GameController game = GameSupport.Start();
		game.gameState.tutorialStep = GameController.TutorialStep.Done;
		// Strain 0 has 24 and every other strain 25, so one buy brings all strains to the goal of
		// 25.
		for (int i = 0; i < game.gameState.businesses.Length; i++) game.gameState.businesses[i].baseAmount = i == 0 ? 24 : 25;
		game.gameState.totalCash = 1e12;
		// Flags the cash change and runs a tenth of a second, so the game reacts to the new cash
		// before the click.
		game.moneyChanged = true;
		Engine.Run(0.1f);
		var log = TestSupport.CaptureLog(() => Program.Run("click Strains/Row0/buyBtn"));
		Assert.Contains(log, l => l.StartsWith("RateMyApp.AskForReviewNow"));

		// Strain 0 has earned all its own bonuses; its buy completes the all-strains 50.
		for (int i = 0; i < game.gameState.businesses.Length; i++) game.gameState.businesses[i].baseAmount = i == 0 ? 49 : 50;
		game.gameState.businesses[0].nextBonusIndex = -1;
		Program.Run("click Strains/Row0/buyBtn");
		// The next all-strains goal moving from 50 to 100 shows the goal was taken even though
		// strain 0 had no bonus left.
		Assert.Equal(100, game.gameState.nextEntrepreneurUnlock);
	}
}
