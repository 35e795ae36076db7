/*
 * Tests PyramidGameSession scoring on its own: pairs paid by where their cards came from and
 * reversed by undo, redraws that cost once the free ones are used, and end bonuses scaled by the
 * share solved.
 */
using UnityEngine;
using Xunit;

public class PyramidRulesTests
{
	/// <summary>
	/// Makes an inactive card whose origin is a new CardStack of the given type, so scoring can run
	/// without a dealt game.
	/// </summary>
	static PlayingCard from(CardStack.StackType type)
	{
		GameObject go = new GameObject("card");
		go.SetActive(false);
		CardStack stack = go.AddComponent<CardStack>();
		stack.type = type;
		PlayingCard card = go.AddComponent<PlayingCard>();
		card.setOrigin(stack);
		return card;
	}

	[Fact]
	public void PairsScoreByTheirOriginsAndUndoTakesTheSameBack()
	{
		EngineHost.Reset();
		PyramidGameSession game = new PyramidGameSession();
		PlayingCard table1 = from(CardStack.StackType.Table), table2 = from(CardStack.StackType.Table);
		PlayingCard waste1 = from(CardStack.StackType.Waste), waste2 = from(CardStack.StackType.Hand);

		// A table and table pair pays 150, waste and table 100, and two off-table cards 50; a lone
		// card pays 150 from the table and 50 otherwise.
		Assert.Equal(150f, game.scorePair(table1, table2));
		Assert.Equal(100f, game.scorePair(waste1, table2));
		Assert.Equal(50f, game.scorePair(waste1, waste2));
		Assert.Equal(150f, game.scorePair(table1));
		Assert.Equal(50f, game.scorePair(waste1));
		Assert.Equal(500f, game.score);

		Assert.Equal(100f, game.undoScorePair(table1, waste2));
		Assert.Equal(400f, game.score);
		// Undoing a 150 pair from a score of 20 stops at 0.
		game.score = 20f;
		game.undoScorePair(table1, table2);
		Assert.Equal(0f, game.score);
	}

	[Fact]
	public void RedrawsCostOnceTheFreeOnesAreUsedAndUndoGivesOneBack()
	{
		Cards.config();
		PyramidGameSession game = new PyramidGameSession();
		game.addSolitaireParams(-1, -1, -1, -1, -1, -1, -1, -1, -1, 1);
		game.score = 70f;

		// With these parameters the first redraw is free and the second costs 50, taking the score
		// from 70 to 20.
		Assert.Equal(0f, game.scoreWasteToHand());
		Assert.Equal(50f, game.scoreWasteToHand());
		Assert.Equal(20f, game.score);
		game.undoRedraw();
		Assert.Equal(0, game.freeDrawsLeft());
		Assert.Equal(50f, game.scoreWasteToHand());
		Assert.Equal(0f, game.score);
	}

	[Fact]
	public void TimeBonusAndLeftoverCardsScaleWithTheShareOfThePyramidSolved()
	{
		PyramidGameSession game = new PyramidGameSession();
		game.solvedCards = 14;
		// With 14 cards solved, the 200 time bonus and the 25 for leftover cards are both added to
		// the score, giving 225.
		Assert.Equal(200f, game.scoreBonusTime(100f, 600f));
		Assert.Equal(25f, game.scoreCardRemain());
		Assert.Equal(225f, game.score);
	}
}
