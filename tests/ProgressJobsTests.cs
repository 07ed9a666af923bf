/*
 * Sets GameState fields directly, then drives buttons and System calls through Program.Run and
 * checks both the state and the text on screen. Several tests make strain 1 automatic with 10
 * owned, which the inline notes give as 600 every 3 s, so expected cash follows from elapsed
 * seconds. Tests that restart pass the old persistent data path to GameSupport.Start, so the new
 * start reads the earlier saves.
 */
using System.IO;
using SoltaVex.Mentor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Up in Smoke, gold shop and guano, gem upgrades, offline earnings and saving, through the game
// as example/ runs it.
public class ProgressJobsTests : InvariantCultureTests
{
	/// <summary>
	/// Returns the text shown at a scene path, or null when nothing shows there. The reset checks
	/// rely on the null.
	/// </summary>
	private static string Screen(string path) { return GameSupport.Screen(path); }

	[Fact]
	public void UpInSmokeResetsStrainsKeepsPlayerValuesAddsPuffAndCountsEveryReset()
	{
		GameController game = GameSupport.Start();
		GameState s = game.gameState;
		s.tutorialStep = GameController.TutorialStep.Done;
		s.lifetimeEarnings = 1e13; // 150 * sqrt(0.01) = 15 puff
		s.totalCash = 5000;
		s.gems = 40;
		s.businesses[1].baseAmount = 5;
		// One buy takes strain 1 from 5 to 6, so the reset has owned units to clear.
		Program.Run("click Strains/Row1/buyBtn");
		Assert.Equal("6", Screen("Strains/Row1/unlocked/currentAmtLabel"));

		Program.Run("call System OpenPuffPuf");
		// The claim text shows the puff on offer before the reset takes place.
		Assert.Equal("15", Screen("System/puffpuff/BigPuff/ResetBtn/ClaimTxt"));
		Program.Run("call System ResetAll");
		Program.Run("click System/confirmPuff/ResetBtn");

		// Re-reads the state, because the checks after the reset read the game's current
		// GameState.
		s = game.gameState;
		Assert.Equal(15, s.ppp);
		Assert.Equal(0, s.totalCash);
		Assert.Equal(0, s.businesses[1].baseAmount);
		Assert.Null(Screen("Strains/Row1/unlocked/currentAmtLabel"));
		// Gems and the reset counter survive the reset.
		Assert.Equal(40, s.gems);
		Assert.Equal(1, s.numResets);

		// The gem version keeps the strains and cash: 150 * sqrt(0.04) = 30, 15 already held.
		s.lifetimeEarnings = 4e13;
		s.totalCash = 700;
		// Gem upgrade 1 is this reset. It costs 30 gems (40 down to 10) and adds only the puff not
		// yet held, for 30 in total.
		Program.Run("call System BuyGemUpgrade 1");
		Program.Run("click System/confirmGem/BuyBtn");
		Assert.Equal(30, s.ppp);
		Assert.Equal(10, s.gems);
		Assert.Equal(700, s.totalCash);
		Assert.Equal(2, s.numResets);

		// No puff left: the reset is refused and nothing changes.
		Program.Run("call System ResetAll");
		// With lifetime earnings unchanged, the puff due equals the 30 already held, so there is
		// nothing to claim.
		Assert.Equal("Dude! No Puff Puff!", Screen("System/confirmSmall/Title"));
		Assert.Equal(700, game.gameState.totalCash);
		Assert.Equal(2, game.gameState.numResets);
	}

	[Fact]
	public void GoldIsTradedForCashAndBuysGuanoWhichBoostsAStrainAcrossAReset()
	{
		GameController game = GameSupport.Start();
		GameState s = game.gameState;
		s.tutorialStep = GameController.TutorialStep.Done;
		s.totalCash = 3e36;

		// Two gold: 10^33, then 999 times that.
		Program.Run("call System OpenCloseShopGold");
		Program.Run("call System IncrementGold");
		// One increment makes the shop offer 2 gold.
		Assert.Equal("2", Screen("System/shopGold/GoldArea/TotalGold"));
		Program.Run("call System TradeGold");
		Assert.Equal(2, s.gold);
		// The 1e22 tolerance allows for double rounding near 3e36.
		Assert.Equal(3e36 - 1e33 - 999e33, s.totalCash, 1e22);

		// The next gold costs 999^2 * 10^33: more than the cash left.
		Program.Run("call System OpenCloseShopGold");
		Program.Run("call System TradeGold");
		Assert.Equal("You don't have enough cash to make that deal!", Screen("System/confirmSmall/Container/Subtext"));
		Assert.Equal(2, s.gold);
		Program.Run("call System CloseConfirm");

		// One guano for 10 gold, then too little gold for another.
		s.gold = 12;
		// Guano 0 costs 10 gold: 12 leaves 2, which is too little for a second one.
		Program.Run("call System BuyGuano 0");
		Program.Run("click System/confirmGem/BuyBtn");
		Assert.Equal(1, s.guano);
		Assert.Equal(2, s.gold);
		Program.Run("call System BuyGuano 0");
		Assert.Equal("Not Enough Gold", Screen("System/confirmSmall/Title"));
		Assert.Equal(1, s.guano);

		Program.Run("call System OpenCloseShopGuano true");
		// Activating guano on strain 0 uses the single guano and sets its profit per cycle to
		// 7.77.
		Program.Run("call Strains/Row0 ActivateGuano");
		Assert.Equal(0, s.guano);
		Assert.Equal(7.77, s.businesses[0].profitPerCycle, 5);

		// The reset keeps strain 0's guano flag and boosted profit, and the gold as well.
		Program.Run("call System UpInSmoke false");
		Assert.True(game.gameState.businesses[0].guano);
		Assert.Equal(7.77, game.gameState.businesses[0].profitPerCycle, 5);
		Assert.Equal(2, game.gameState.gold);
	}

	[Fact]
	public void GemUpgradesBuyTheMultiplierATimeWarpTheSuitAndARelightAndAreRefusedWhenGemsAreShort()
	{
		GameController game = GameSupport.Start();
		GameState s = game.gameState;
		s.tutorialStep = GameController.TutorialStep.Done;
		s.businesses[1].baseAmount = 10; // 600 every 3 s, automatic
		s.businesses[1].automatic = true;

		s.gems = 30;
		Program.Run("call System BuyGemUpgrade 0");
		// Upgrade 0 costs more than 30 gems, so it is refused, and gems and the multiplier stay
		// unchanged.
		Assert.Equal("Not Enough Gems", Screen("System/confirmSmall/Title"));
		Assert.Equal(30, s.gems);
		Assert.Equal(1, s.profitMultiplier);
		Program.Run("call System CloseConfirm");

		s.gems = 200;
		Program.Run("call System BuyGemUpgrade 0");
		Program.Run("click System/confirmGem/BuyBtn");
		// With 200 gems it is bought for 50, and the profit multiplier goes from 1 to 3.
		Assert.Equal(3, s.profitMultiplier);
		Assert.Equal(150, s.gems);

		double cash = s.totalCash;
		Program.Run("call System BuyGemUpgrade 2");
		Program.Run("click System/confirmGem/BuyBtn");
		// The time warp pays one day: 86400 / 3 = 28800 cycles of strain 1 at 1800 each, which is
		// 600 times the multiplier of 3.
		Assert.Equal(cash + 86400 / 3 * 1800, s.totalCash);
		Assert.Equal("You travelled 1 day into the future!", Screen("System/confirmSmall/Container/Subtext"));
		Program.Run("call System CloseConfirm");

		Program.Run("call System BuyGemUpgrade 5");
		Program.Run("click System/confirmGem/BuyBtn");
		// The suit also switches the second avatar on.
		Assert.True(s.weedSuit);
		Assert.True(game.gui.avatar2.activeSelf);

		s.bongTimerCooldown = true;
		Program.Run("call System BuyBongRelight");
		Program.Run("click System/confirmGem/BuyBtn");
		Assert.False(s.bongTimerCooldown);
		// Gems fall from 150 to 95 across the time warp, the suit and the relight.
		Assert.Equal(95, s.gems);
	}

	[Fact]
	public void ASaveStoppedHoursAgoPaysAtStartAndWelcomesBackWithTimeAndAmount()
	{
		GameController game = GameSupport.Start();
		string dir = Application.persistentDataPath;
		game.gameState.businesses[1].baseAmount = 10; // 600 every 3 s, automatic
		game.gameState.businesses[1].automatic = true;
		// A stopTime three hours back makes the next start count 3 h away.
		game.gameState.stopTime = GameController.UnixTimeNow() - 3 * 3600;
		GameSupport.SaveToPlayFab();

		game = GameSupport.Start(dir);
		double earned = 3600 * 600; // 3 h / 3 s cycles
		// The upper bound leaves room for five more cycles during the start.
		Assert.InRange(game.gameState.totalCash, earned, earned + 5 * 600);
		Assert.True(TestSupport.StepUntil(() => Screen("Canvas/Panels/WelcomeBack/TimeAway") != null, 3), "no welcome back");
		// The day format is used, and the last digit of the seconds may vary.
		Assert.StartsWith("00d:03:00:0", Screen("Canvas/Panels/WelcomeBack/TimeAway"));
		// 2,160,000 earned shows as 2.16, with Million in its own label.
		Assert.Equal("2.16", Screen("Canvas/Panels/WelcomeBack/BigPuff/AmtPanel/TotalWelcome"));
		Assert.Equal("Million", Screen("Canvas/Panels/WelcomeBack/BigPuff/TotalWelcomeSuffix"));
	}

	[Fact]
	public void APauseSavesEndsTheSessionAndPaysTheTimeAwayOnReturn()
	{
		GameController game = GameSupport.Start();
		game.gameState.businesses[1].baseAmount = 10; // 600 every 3 s, automatic
		game.gameState.businesses[1].automatic = true;
		string items = Path.Combine(Application.persistentDataPath, "platformItems.gd");
		// Removing the platform items file lets the test see that the pause writes it again.
		File.Delete(items);
		double cash = game.gameState.totalCash;
		// A DebugLogger is added only for the pause, so the session end event reaches the log.
		Mentor.Instance.AddLogger<DebugLogger>();
		var log = TestSupport.CaptureLog(() => Program.Run("pause 3"));
		Mentor.Instance.RemoveLogger<DebugLogger>();

		Assert.True(File.Exists(items));
		Assert.True(PersistancePays.Load().stopTime > 0);
		Assert.Contains(log, l => l.Contains("sessionEnd") && l.Contains("Lost Focus"));
		// Three seconds away pay one 3 s cycle of strain 1, which is 600.
		Assert.Equal(600, game.gameState.totalCash - cash);
		// A second resume, with nothing paused between, pays nothing more.
		Engine.SendToAll("OnApplicationPause", false);
		Assert.Equal(600, game.gameState.totalCash - cash);
	}

	[Fact]
	public void SavesAreWrittenOnPlayAndQuitAndARestartLoadsBoth()
	{
		GameController game = GameSupport.Start();
		string dir = Application.persistentDataPath;
		string save = Path.Combine(dir, "savedGames.gd");

		// Autosave: a payout saves the local copy.
		File.Delete(save);
		// While no saved cash is found, each check also clicks the start button to earn a payout.
		Assert.True(TestSupport.StepUntil(() => (File.Exists(save) && PersistancePays.Load().totalCash > 0) || Program.Run("click Strains/Row0/startBtn") < 0, 5), "a payout did not save");

		game.gameState.totalCash = 1234;
		game.gameState.gold = 7;
		game.gameState.gems = 9;
		game.gameState.businesses[2].baseAmount = 3;
		Program.Run("call System AgreedPrivacy");
		Program.Run("call System ToggleAudio");
		// The privacy agreement and the audio toggle are saved with the other values and must come
		// back after the restart.
		GameSupport.SaveToPlayFab();
		GameSupport.Quit();
		// The quit leaves the local file holding the cash that was set.
		Assert.Equal(1234, PersistancePays.Load().totalCash);

		game = GameSupport.Start(dir);
		GameState s = game.gameState;
		Assert.Equal(1234, s.totalCash);
		Assert.Equal(7, s.gold);
		Assert.Equal(9, s.gems);
		Assert.Equal(3, s.businesses[2].baseAmount);
		Assert.True(game.gui.showedPrivacy);
		// The start applies the saved audio setting.
		Assert.False(game.GetComponent<AudioSource>().enabled);
	}
}
