using System.Linq;
using UnityEngine;
using Xunit;

public class KlondikeHostTests
{
	[Fact]
	public void RoundDrawsPlaysToTheFoundationsUndoesAndEndsWithTheTimeBonusInTheSummary()
	{
		HostApp.Start(AppModel.GameConfig.Klondike, false);
		HostApp.Execute("press HomeScreenController.PlayCurrent");
		HostApp.Wait(1f);
		SolitaireGameController game = SolitaireGameController.instance;
		// a new deck shuffled with the inspector seed, as Awake does; the cards are gathered in its
		// order when the help closes: the table tops are KS AD 7H 9D JH 5S 2S, the first draw 3H 5D AC
		game.deck = null;
		game.forcedDeckSeed = 9;
		game.prepareDeck();
		HostApp.Execute("press InstructionsView.hideInstructions");
		HostApp.Wait(3f);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, game.tableStacks.Select(s => s.numCards()));
		Assert.All(game.tableStacks, s => Assert.True(s.cards.Last().faceUp));
		Assert.Equal(24, game.drawStack.numCards());

		HostApp.Execute("tap drawStack");
		Assert.Equal(21, game.drawStack.numCards());
		Assert.Equal("3H 5D AC", string.Join(" ", game.wasteStack.cards.Where(c => c.faceUp).Select(c => HostApp.CardName(c.model))));

		HostApp.Execute("tap AC");
		Assert.Equal(120f, game.game.score);	// waste to foundation: 20 + 10 x 10
		HostApp.Execute("press SolitaireGameController.undoLastAction");
		Assert.Equal(0f, game.game.score);
		Assert.Equal("AC", HostApp.CardName(game.wasteStack.cards.Last().model));
		HostApp.Execute("tap AC");
		HostApp.Execute("drag AD foundationStacks[1]");
		Assert.Equal(1, game.foundationStacks[1].numCards());
		Assert.True(game.tableStacks[1].cards.Last().faceUp);
		Assert.Equal(240f, game.game.score);	// 120 + table to foundation 100 + the flip 20

		HostApp.Execute("press SolitaireGameController.requestEndGame");
		HostApp.Execute("press SolitaireGameController.confirmEndGame 2");
		Assert.True(game.game.scoreFromTime > 0f);
		Assert.Equal(240f + game.game.scoreFromTime, game.game.score);
		int final = (int)Mathf.Round(game.game.score);
		Assert.Equal(Formatter.commaSep(final), game.scoreSummaryView.finalValue.text);
		Assert.Equal(final, PlayerPrefs.GetInt("HIGHSCORE_klondike"));

		// a new game gathers the face-down cards left on the table too: none keeps its front shown
		HostApp.Execute("press ScoreSummaryView.newGame");
		HostApp.Wait(3f);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, game.tableStacks.Select(s => s.numCards()));
		Assert.All(game.tableStacks.Append(game.drawStack).SelectMany(s => s.cards).Where(c => !c.faceUp), c => Assert.False(c.front.gameObject.activeSelf));
	}
}
