/*
 * Drives the events screen with Program.Run commands on a game that StartDone has taken past its
 * privacy notice and tutorial, then checks game state and on-screen text. Event 4 is GOS: a cash
 * unlock that starts a three-day timer, a gem speed-up, and a trip that swaps the strain list.
 * MODE_GOT and SPECIAL_EVENT are static flags, so they outlive each game and the trip test resets
 * them itself. Event 2 is the Love event, which only reports that it is over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The special events from the events screen: GOS (unlock, timer, speed-up, the trip, a trophy,
// back home) and the Love event, whose dates (July to August 2017) are past.
public class EventsTests
{
	// A player past the tutorial who has agreed to the privacy notice.
	private static GameController StartDone()
	{
		GameController game = GameSupport.Start();
		// The notice appears only after some frames, so the engine is stepped, for at most 5
		// seconds, before the notice is agreed to.
		Assert.True(TestSupport.StepUntil(() => game.gui.privacyPopup.activeSelf, 5), "no privacy notice");
		Program.Run("call System AgreedPrivacy");
		// Setting the step directly skips the tutorial, which otherwise limits what the player can
		// click.
		game.gameState.tutorialStep = GameController.TutorialStep.Done;
		return game;
	}

	private static string TextAt(GameObject parent, string path)
	{
		// Find takes a slash-separated child path; a missing child ends in an exception here, not
		// a null text.
		return parent.transform.Find(path).GetComponent<Text>().text;
	}

	[Fact]
	public void GosUnlocksForCashAndItsTimerCountsDownToReady()
	{
		GameController game = StartDone();
		game.gameState.totalCash = 2e33;
		Program.Run("call System OpenEvents");
		Program.Run("call System PlayEvent 4");
		// The unlock takes 1e33 of the 2e33. The check allows an error of 1e20 because doubles
		// this large are not exact to the unit.
		Assert.Equal(1e33, game.gameState.totalCash, 1e20);
		// GOSUnlockTimeLeft holds the unix time at which the timer ends, not the seconds left:
		// three days (3 * 86400 s) after now, less up to 5 s for the commands.
		Assert.InRange(game.gameState.GOSUnlockTimeLeft - GameController.UnixTimeNow(), 3 * 86400 - 5, 3 * 86400);
		Engine.Step(0.02f);
		// One short frame refreshes the countdown; three days less a few seconds reads 02d:23:59.
		Assert.StartsWith("02d:23:59", game.gui.eventCountdownTextGOS.text);

		// An end one second in the past makes the next frame finish the timer, which sets -1 and
		// shows READY!.
		game.gameState.GOSUnlockTimeLeft = GameController.UnixTimeNow() - 1;
		Engine.Step(0.02f);
		Assert.Equal("READY!", game.gui.eventCountdownTextGOS.text);
		Assert.Equal(-1, game.gameState.GOSUnlockTimeLeft);
	}

	[Fact]
	public void GosSpeedUpTakesADayForFifteenGems()
	{
		GameController game = StartDone();
		double end = GameController.UnixTimeNow() + 3 * 86400;
		game.gameState.GOSUnlockTimeLeft = end;
		game.gameState.gems = 20;
		Program.Run("call System OpenEvents");
		Program.Run("call System PlayEvent 4");
		// The confirm moves the end from three days to two (end - 86400) and takes 15 of the 20
		// gems, leaving 5.
		Program.Run("click System/confirmGem/BuyBtn");
		Assert.Equal(5, game.gameState.gems);
		Assert.Equal(end - 86400, game.gameState.GOSUnlockTimeLeft);
	}

	[Fact]
	public void GosTripEarnsATrophyAndBackHomeRestoresTheMainGame()
	{
		GameController game = StartDone();
		try
		{
			game.gameState.totalCash = 1e10;
			// One of each of the first three strains gives the main game progress that must
			// survive the trip.
			for (int i = 0; i < 3; i++) Program.Run("click Strains/Row" + i + "/buyBtn");
			// -1 is the finished-timer value, so PlayEvent 4 starts the trip rather than the
			// unlock.
			game.gameState.GOSUnlockTimeLeft = -1;
			// Game services sign-on, which the game makes 10 s after start.
			Program.Run("call System AuthenticateUser");
			double cash = game.gameState.totalCash;
			// Cash and each strain's owned count before the trip, for comparison after coming
			// home.
			int[] owned = game.gameState.businesses.Select(b => b.baseAmount).ToArray();

			Program.Run("call System PlayEvent 4");
			// Arrival takes frames; it shows as MODE_GOT together with the first strain renamed,
			// and the trip starts with no cash.
			Assert.True(TestSupport.StepUntil(() => GameController.MODE_GOT && game.gameState.businesses[0].name == "Dragonbreath", 10), "the trip to GOS did not arrive");
			Assert.Equal(0, game.gameState.totalCash);

			// The arrival settles (buying goes back to one at a time), then buy ten at a time.
			TestSupport.StepUntil(() => false, 0.3f);
			game.UpdateCash(1e25);
			Program.Run("call System changeAmountMultiplier");
			Engine.Step(0.02f);
			var log = TestSupport.CaptureLog(() =>
			{
				for (int round = 0; round < 3; round++)
				{
					for (int i = 0; i < 10; i++) Program.Run("click Strains/Row" + i + "/buyBtn");
					Engine.Step(0.02f);
				}
				// Three rounds of ten of each strain earn the bronze level a few frames later, so
				// the log is captured until then.
				TestSupport.StepUntil(() => game.gameState.badgeGOSLevel == 1, 5);
			});
			Assert.Equal(1, game.gameState.badgeGOSLevel);
			Assert.StartsWith("You secured a bronze egg!", TextAt(game.gui.badgePopup, "Container/Subtext"));
			Assert.Contains(log, l => l.Contains("achievement=gos_bronze"));

			Program.Run("call System PlayEvent 4");
			Assert.True(TestSupport.StepUntil(() => !GameController.MODE_GOT && game.gameState.businesses[0].name == "Home Grown", 10), "did not come back home");
			// Coming home restores the cash and counts from before the trip, while the trophy
			// level earned on it stays.
			Assert.Equal(cash, game.gameState.totalCash);
			Assert.Equal(owned, game.gameState.businesses.Select(b => b.baseAmount).ToArray());
			Assert.Equal(1, game.gameState.badgeGOSLevel);

			// The next visit finds the GOS progress where it was left.
			Program.Run("call System PlayEvent 4");
			Assert.True(TestSupport.StepUntil(() => GameController.MODE_GOT && game.gameState.businesses[0].name == "Dragonbreath", 10), "the second trip did not arrive");
			Assert.True(game.gameState.businesses.All(b => b.baseAmount >= 30), "GOS strains were not kept");
		}
		finally
		{
			// The flags are static, so a failed assertion must not leave later tests in GOS mode.
			GameController.MODE_GOT = false;
			GameController.SPECIAL_EVENT = false;
		}
	}

	[Fact]
	public void TheLoveEventIsOverAndItsTileCountsLoveTrophies()
	{
		GameController game = StartDone();
		game.gameState.badgeLoveLevel = 2;
		Program.Run("call System OpenEvents");
		// The tile shows the love trophy level over three.
		Assert.Equal("2 / 3", game.gui.eventCountdownTextSpecialEvent.text);

		Program.Run("call System PlayEvent 2");
		Assert.Equal("Bummer!", TextAt(game.gui.confirmSmall, "Title"));
		Engine.Step(0.02f);
		Assert.False(GameController.SPECIAL_EVENT);
		// A frame after the Bummer! notice nothing is loaded: SPECIAL_EVENT stays off and
		// loadSpecialEvent stays 0.
		Assert.Equal(0, game.loadSpecialEvent);
	}
}
