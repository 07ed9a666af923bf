/*
 * Plays the game through the same Program.Run commands a console user types, clicking a path or
 * calling a method on System, then reads game state and on-screen text. Run lets a tenth of a
 * second of frames pass after each command so the screens are current before they are read.
 * StartPlaying gives a started game set cash and puff puff past its tutorial, and Restart saves,
 * quits and starts again on the same data directory. Between them the tests trace costs, milestone
 * multipliers, manager and upgrade purchases, and the tutorial's steps in the order the game
 * requires.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Tapping and buying strains, milestone unlocks, trimmers and upgraders, cash and puff-puff
// upgrades, and the screens, through the game as example/ runs it.
public class GameJobsTests : InvariantCultureTests
{
	/// <summary>
	/// Cloned list items share one name, so a path adds [n] to pick the n-th clone, as in Trimmers
	/// + "[11]/BTN".
	/// </summary>
	private const string Trimmers = "System/managers/trimmerPanel/ManagerItem(Clone)";
	private const string Upgrades = "System/upgrades/upgradesPanel/UpgradeItem(Clone)";
	private const string PuffUpgrades = "System/upgrades/upgradesPuffPanel/UpgradePuffItem(Clone)";

	/// <summary>
	/// The tests read null from this as text that is not on screen, such as a bought row's locked
	/// label.
	/// </summary>
	private static string Screen(string path) { return GameSupport.Screen(path); }

	// A started game past its tutorial and the privacy popup, with the given cash and puff puff.
	private static GameController StartPlaying(double cash, double ppp = 0)
	{
		GameController game = GameSupport.Start();
		Assert.True(TestSupport.StepUntil(() => Program.Find("System/privacyPopup").activeSelf, 5, 0.02f));
		Program.Run("call System AgreedPrivacy");
		game.gameState.tutorialStep = GameController.TutorialStep.Done;
		game.gameState.totalCash = cash;
		game.gameState.ppp = ppp;
		// Cash and puff puff are set directly rather than earned, so the changed flags are raised
		// and a tenth of a second passes for the displays to show the new values.
		game.moneyChanged = game.puffChanged = true;
		Engine.Run(0.1f);
		return game;
	}

	private static void Run(string command)
	{
		Program.Run(command);
		Engine.Run(0.1f);
	}

	// A forced save that PlayFab stores too, then a quit and a new start on the same data.
	private static GameController Restart()
	{
		// The path is read before quitting because the new start must load the save from this same
		// directory.
		string dir = Application.persistentDataPath;
		GameSupport.SaveToPlayFab();
		GameSupport.Quit();
		return GameSupport.Start(dir);
	}

	[Fact]
	public void ATapPaysOneCycleAndATrimmerKeepsTheStrainRunning()
	{
		GameController game = GameSupport.Start();
		// A tap runs one Home Grown cycle; its cash comes when the cycle completes, some frames
		// later.
		Program.Run("click Strains/Row0/startBtn");
		Assert.True(TestSupport.StepUntil(() => game.gameState.totalCash > 0, 5), "tapping earned nothing");
		Engine.Run(2);
		// Two more seconds add nothing: without a trimmer one tap pays one cycle, here 1 cash.
		Assert.Equal(1, game.gameState.totalCash);

		game.gameState.tutorialStep = GameController.TutorialStep.Done;
		game.gameState.totalCash = 1000;
		Run("call System OpenManagers");
		Assert.Equal("Amy", Screen(Trimmers + "[0]/Title"));
		// Hiring the first trimmer makes Home Grown run on its own, so cash keeps rising without
		// taps.
		Run("click " + Trimmers + "[0]/BTN");
		Assert.True(game.gameState.businesses[0].automatic);
		Engine.Run(2);
		// The 3 is what is left of the 1000 after hiring plus the cycles run in two seconds, shown
		// with two decimals.
		Assert.Equal(3, game.gameState.totalCash, 0);
		Assert.Equal("3.00", Screen("System/totalText"));
	}

	[Fact]
	public void EachMultiplierBuysItsAmountAtTheShownPriceAndTheFirstBuyUnlocksARow()
	{
		GameController game = StartPlaying(100000);
		// The price of the next n is read before buying, since buying raises it.
		double one = game.getCostForNext(0, 1);
		Run("click Strains/Row0/buyBtn");
		// The row starts with one Home Grown, so one buy makes 2 and ten more make 12.
		Assert.Equal(2, game.gameState.businesses[0].baseAmount);
		Assert.Equal(100000 - one, game.gameState.totalCash, 6);

		// Each call moves the multiplier one step: *1, *10, *100, then 0 for as many as the cash
		// allows.
		Run("call System changeAmountMultiplier");
		Assert.Equal("*10", Screen("Strains/Row0/unlocked/buyAmtText"));
		double ten = game.getCostForNext(0, 10);
		Assert.Equal(NumberUtils.GetNumberString(ten, false, true, 1000), Screen("Strains/Row0/unlocked/buyText"));
		double cash = game.gameState.totalCash;
		Run("click Strains/Row0/buyBtn");
		Assert.Equal("12", Screen("Strains/Row0/unlocked/currentAmtLabel"));
		Assert.Equal(cash - ten, game.gameState.totalCash, 6);

		// 100 Maui Waui cost far more than the cash: nothing changes and the row stays locked.
		Run("call System changeAmountMultiplier");
		cash = game.gameState.totalCash;
		Run("click Strains/Row1/buyBtn");
		// A buy of 100 that costs more than the cash is refused whole rather than buying fewer.
		Assert.Equal(0, game.gameState.businesses[1].baseAmount);
		Assert.Equal(cash, game.gameState.totalCash);
		Assert.Equal("Maui Waui", Screen("Strains/Row1/locked/nameLabel"));

		Run("call System changeAmountMultiplier");
		Assert.Equal(0, game.gameState.amountMultiplier);
		// In max mode a buy takes every strain numCanAfford counts, which also unlocks the row, so
		// its locked label reads null.
		int max = game.gameState.businesses[1].numCanAfford;
		Run("click Strains/Row1/buyBtn");
		Assert.True(max > 1);
		Assert.Equal(max, game.gameState.businesses[1].baseAmount);
		Assert.Equal("" + max, Screen("Strains/Row1/unlocked/currentAmtLabel"));
		Assert.Null(Screen("Strains/Row1/locked/nameLabel"));
	}

	[Fact]
	public void AMilestoneDoublesSpeedNotifiesAndIsCountedOnTheUnlockScreens()
	{
		GameController game = StartPlaying(1e6);
		Run("call System changeAmountMultiplier");
		// With *10, two buys take Home Grown to 21 and a third to 31, passing a milestone that
		// halves the cycle from 0.6 to 0.3 seconds.
		Run("click Strains/Row0/buyBtn");
		Run("click Strains/Row0/buyBtn");
		Assert.Equal(0.6, game.gameState.businesses[0].cooldownTime, 6);
		Run("click Strains/Row0/buyBtn");
		Assert.Equal(31, game.gameState.businesses[0].baseAmount);
		Assert.Equal(0.3, game.gameState.businesses[0].cooldownTime, 6);
		Assert.Equal("Home Grown Seedling", Screen("System/notification/Title"));
		Assert.Equal("*2 Speed\nTo Home Grown", Screen("System/notification/Subtitle"));

		Run("call System OpenUnlocks");
		// The total counts milestones reached over all strains; Home Grown's tile shows the count
		// its next milestone needs.
		Assert.Equal("1 / 66", Screen("System/unlocks/TotalAmount"));
		Assert.Equal("*50", Screen("System/unlocks/unlocksMainPanel/Unlock0/Amount"));
		Run("call System OpenUnlockDetails 0");
		Assert.Equal("Home Grown Seedling", Screen("System/unlockDetails/SelectedTxt"));
		// The third detail item is Home Grown's next milestone, a profit doubling.
		Run("click UnlocksPanel1/UnlockItemDetail(Clone)[2]");
		Assert.Equal("Home Grown Budding", Screen("System/unlockDetails/SelectedTxt"));
		Assert.Equal("Profit of Home Grown *2", Screen("System/unlockDetails/SelectedSubtext"));
	}

	[Fact]
	public void AStrainWithNoUnlockLeftShowsDoneAfterARestart()
	{
		GameController game = StartPlaying(1e150);
		game.gameState.businesses[0].baseAmount = 4999;
		// From 4999 one buy reaches 5000, past Home Grown's last milestone, so nextBonusIndex
		// becomes -1.
		Run("click Strains/Row0/buyBtn");
		Assert.Equal(-1, game.gameState.businesses[0].nextBonusIndex);
		// Every Home Grown milestone: speed *2 *2, profit *2 *3 *5 *10.
		Assert.Equal(300, game.gameState.businesses[0].profitPerCycle, 6);
		Assert.Equal(0.15, game.gameState.businesses[0].cooldownTime, 6);

		// The reloaded save shows Done! for Home Grown, while Maui Waui, never bought, still shows
		// its first target of 25.
		game = Restart();
		Run("call System OpenUnlocks");
		Assert.Equal("Done!", Screen("System/unlocks/unlocksMainPanel/Unlock0/Amount"));
		Assert.Equal("*25", Screen("System/unlocks/unlocksMainPanel/Unlock1/Amount"));
	}

	[Fact]
	public void TrimmersTakeCashAnalystsAndUpgradersTakePuffAfterTheConfirm()
	{
		GameController game = StartPlaying(0, 100);
		Run("call System OpenManagers");
		// Not enough cash: the button is off and nothing changes.
		Run("click " + Trimmers + "[0]/BTN");
		Assert.False(game.gameState.businesses[0].automatic);

		Assert.Equal("Lauren", Screen(Trimmers + "[11]/Title"));
		// This trimmer is paid in puff puff, so the click only asks; ppp stays 100 until the
		// confirm takes 10.
		Run("click " + Trimmers + "[11]/BTN");
		Assert.Equal("Want to spend 10 Puff Puff?", Screen("System/confirmGem/Container/Subtext"));
		Assert.Equal(100, game.gameState.ppp);
		Run("click System/confirmGem/BuyBtnCtr");
		// Item 11 gives the tenth strain, index 9, its analyst.
		Assert.True(game.gameState.businesses[9].analyst);
		Assert.Equal(90, game.gameState.ppp);

		// Aunt Floyd: the simple upgrader, which then buys the cheapest cash upgrade.
		Run("click " + Trimmers + "[10]/BTN");
		Run("click System/confirmGem/BuyBtnCtr");
		Assert.True(game.gameState.simpleUpgrader);
		game.gameState.totalCash = 5000;
		game.moneyChanged = true;
		Run("call System CloseManager");
		Assert.Equal("*3", Screen("System/simpleUpgrader/AmtTxt"));
		// With 5000 cash the simple upgrader offers the cheapest upgrade, *3 on Home Grown, and
		// buying it takes all 5000.
		Run("click System/simpleUpgrader");
		Assert.True(game.gameState.upgrades[1]);
		Assert.Equal(3, game.gameState.businesses[0].profitPerCycle);
		Assert.Equal(0, game.gameState.totalCash);

		// Uncle Floyd: the fast purchase upgrader, which buys every affordable cash upgrade.
		game.gameState.ppp = 4e10;
		game.gameState.totalCash = 60000;
		game.moneyChanged = game.puffChanged = true;
		Run("call System OpenManagers");
		Run("click " + Trimmers + "[21]/BTN");
		Run("click System/confirmGem/BuyBtnCtr");
		Assert.True(game.gameState.fastPurchaseUpgrader);
		Run("call System OpenUpgrades");
		// One click buys every affordable cash upgrade, upgrade 2 among them, spending 50000 of
		// the 60000.
		Run("click " + Upgrades + "[0]/BTN");
		Assert.True(game.gameState.upgrades[2]);
		Assert.Equal(10000, game.gameState.totalCash);
	}

	[Fact]
	public void CashAndPuffUpgradesMultiplyProfitAddStrainsAndRaiseEffectiveness()
	{
		GameController game = StartPlaying(1.5e9, 1000);
		Run("call System OpenUpgrades");
		Run("click " + Upgrades + "[1]/BTN");
		Assert.Equal(3, game.gameState.businesses[0].profitPerCycle);
		Assert.Equal("Rolling Papers", Screen(Upgrades + "[7]/Title"));
		Run("click " + Upgrades + "[7]/BTN");
		Assert.Equal(0.03, game.gameState.pppEffectiveness, 6);
		// Upgrade 1 costs 5000 and Rolling Papers 1e9, which the remaining cash shows.
		Assert.Equal(1.5e9 - 5000 - 1e9, game.gameState.totalCash);

		// At most 1% of the puff puff is spent at once; more asks first.
		Run("click " + PuffUpgrades + "[1]/BTN");
		// This puff upgrade adds 25 Home Grown for 1 puff puff, under 1% of 1000, so no confirm is
		// asked.
		Assert.Equal(26, game.gameState.businesses[0].baseAmount);
		Assert.Equal(999, game.gameState.ppp);
		// This price is above 1%, so ppp stays 999 until the confirm, after which profit goes from
		// 3 to 9.
		Run("click " + PuffUpgrades + "[12]/BTN");
		Assert.Equal(999, game.gameState.ppp);
		Run("click System/confirmGem/BuyBtnCtr");
		Assert.Equal(9, game.gameState.businesses[0].profitPerCycle);
		Run("click " + PuffUpgrades + "[11]/BTN");
		Run("click System/confirmGem/BuyBtnCtr");
		Assert.Equal(0.04, game.gameState.pppEffectiveness, 6);
		// The item 11 upgrade takes 45, so 999 becomes 954, and raises pppEffectiveness from 0.03
		// to 0.04.
		Assert.Equal(954, game.gameState.ppp);
		Assert.Equal("*954", Screen("System/upgrades/UpgradesPuff/Tab/ActiveTab/PuffAmtUpgrades"));
	}

	[Fact]
	public void TheStatsTabsAudioToggleLinksAndExitWork()
	{
		GameController game = StartPlaying(0);
		Run("call System OpenStats");
		Assert.Equal("Swag", Screen("System/stats/Bar/TopTitle"));
		Run("call System OpenStatsStatsTab");
		Assert.Equal("Stats", Screen("System/stats/Bar/TopTitle"));
		Assert.Equal("0.00", Screen("System/stats/Tabs/StatsTab/Panel/Panel/CashHandAmtPanel/TotalTEXT"));
		// The help tab's version text is null until that tab is opened.
		Assert.Null(Screen("System/stats/Tabs/HelpTab/Panel/Panel/VersionTxt"));
		Run("call System OpenStatsHelpTab");
		Assert.Equal("Version " + GameController.VERSION, Screen("System/stats/Tabs/HelpTab/Panel/Panel/VersionTxt"));
		// Opening a link only writes a log line, so the captured log shows the address that was
		// asked for.
		var log = TestSupport.CaptureLog(() => Run("call System StatsTwitter"));
		Assert.Contains("Application.OpenURL: https://twitter.com/examplegame/", log);
		Run("call System CloseStats");

		Run("call System OpenCloseSettings");
		Run("call System ToggleAudio");
		Assert.False(game.gameState.audioOn);
		Assert.False(game.GetComponent<AudioSource>().enabled);
		Assert.True(Program.Find("System/AudioOffButton").activeInHierarchy);

		Run("call System OpenCloseExit");
		Assert.True(Program.Find("System/exit").activeInHierarchy);
		Run("call System ExitGameBtn");
		// quitRequested records the quit the exit button asks for; the test process goes on.
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void TheTutorialWalksFromTheFirstTapToDone()
	{
		GameController game = GameSupport.Start();
		Assert.Equal("Tap the Home Grown strain to trim your plant and make cash.", Screen("System/tutorial/Main/Title"));
		// The amount button stays hidden while the tutorial runs and appears once it is done.
		Assert.False(Program.Find("System/AmountButton").activeInHierarchy);
		// Only Home Grown answers until the tutorial allows more.
		Run("click Strains/Row1/buyBtn");
		Assert.Equal(0, game.gameState.businesses[1].baseAmount);
		// Taps repeat each frame, for at most 10 seconds, until the tutorial reaches
		// BuyAnotherHomeGrown.
		Assert.True(TestSupport.StepUntil(() =>
		{
			Program.Run("click Strains/Row0/startBtn");
			return game.gameState.tutorialStep == GameController.TutorialStep.BuyAnotherHomeGrown;
		}, 10));
		Run("click Strains/Row0/buyBtn");
		Assert.Equal("Don’t forget to continue tapping!", Screen("System/tutorial/Main/Title"));
		Run("click Strains/Row0/startBtn");
		Assert.Equal(GameController.TutorialStep.KeepClicking2, game.gameState.tutorialStep);
		// Cash is set directly to reach the steps that wait for it; the tutorial picks it up
		// during the frames that follow.
		game.gameState.totalCash = 70;
		Engine.Run(0.1f);
		Assert.Equal("Let's expand your business. Buy this Maui Waui strain!", Screen("System/tutorial/Main/Title"));
		Run("click Strains/Row1/buyBtn");
		Assert.Equal(1, game.gameState.businesses[1].baseAmount);
		Assert.Equal(GameController.TutorialStep.WaitingForCash, game.gameState.tutorialStep);
		game.gameState.totalCash = 1000;
		Engine.Run(0.1f);
		Assert.Equal("Getting sick of tapping? Hire a trimmer and they’ll do that!", Screen("System/tutorial/Main/Title"));
		Run("call System OpenMenu");
		Assert.Equal(GameController.TutorialStep.ShowTrimmersMenu, game.gameState.tutorialStep);
		Run("call System OpenManagers");
		// Opening the trimmers menu is the last step, which ends the tutorial.
		Assert.Equal(GameController.TutorialStep.Done, game.gameState.tutorialStep);
		Assert.True(Program.Find("System/AmountButton").activeInHierarchy);
	}
}
