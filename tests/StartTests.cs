using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameLoadsAndATapOnRowZeroEarns()
	{
		GameController game = GameSupport.Start();
		Assert.Equal(GameController.TutorialStep.ClickHomeGrown, game.gameState.tutorialStep);
		double before = game.gameState.totalCash;
		Program.Run("click Strains/Row0/startBtn");
		Assert.True(TestSupport.StepUntil(() => game.gameState.totalCash > before, 5), "tapping row 0 earned nothing");
	}
}
