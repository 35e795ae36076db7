using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class KlondikeRulesTests
{
	static Card c(string name)
	{
		return new Card(Card.StringToVal(name[0]), Card.StringToSuit(name[1]));
	}

	[Fact]
	public void MovesScoreByRankAndTheirReversalsTakeTheSameBackDownToZero()
	{
		SolitaireGameSession game = new SolitaireGameSession();
		Assert.Equal(120f, game.scoreCardWasteToFoundation(c("AS")));	// 20 + 10 x (11 - 1)
		Assert.Equal(80f, game.scoreCardWasteToFoundation(c("5H")));	// 20 + 10 x 6
		Assert.Equal(30f, game.scoreCardWasteToFoundation(c("TD")));	// 20 + flat 10 from Ten up
		Assert.Equal(90f, game.scoreCardTableToFoundation(c("2C")));	// no base from the table
		Assert.Equal(10f, game.scoreCardTableToFoundation(c("KC")));
		game.scoreCardWasteToTable(c("9H"));
		game.scoreCardTableFlip(c("3S"));
		Assert.Equal(370f, game.score);

		game.scoreCardFoundationToWaste(c("AS"));
		game.scoreCardFoundationToTable(c("2C"));
		game.scoreCardTableToWaste(c("9H"));
		game.undoScoreCardTableFlip(c("3S"));
		Assert.Equal(120f, game.score);
		game.scoreCardFoundationToWaste(c("AS"));
		game.scoreCardFoundationToTable(c("KC"));
		Assert.Equal(0f, game.score);

		// the controller's undo puts back the score saved before the move
		game.undoScore(370f);
		Assert.Equal(370f, game.score);
	}

	[Fact]
	public void ThreeRedrawsAreFreeThenEachCostsTwentyAndANewRoundFreesThemAgain()
	{
		SolitaireGameSession game = new SolitaireGameSession();
		game.score = 30f;
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(0f, game.scoreWasteToHand());
		}
		Assert.Equal(0, game.freeDrawsLeft());
		Assert.Equal(20f, game.scoreWasteToHand());
		Assert.Equal(10f, game.score);
		game.scoreWasteToHand();
		Assert.Equal(0f, game.score);
		Assert.Equal(-2, game.freeDrawsLeft());

		game.resetScore();
		Assert.Equal(3, game.freeDrawsLeft());
	}

	[Fact]
	public void TimeBonusIsFourPointsASecondWeightedByTheCardsOnTheFoundations()
	{
		SolitaireGameSession game = new SolitaireGameSession();
		Assert.Equal(0f, game.computeTimeBonus(100f, 600f, 0));
		Assert.Equal(350f, game.computeTimeBonus(100f, 600f, 26), 3);	// 400 x (1 - 0.5^3)
		game.score = 500f;
		Assert.Equal(400f, game.scoreBonusTime(100f, 600f, 52), 3);
		Assert.Equal(900f, game.score, 3);
		Assert.Equal(400f, game.scoreFromTime, 3);
	}

	[Fact]
	public void MatchRulesSetThisRoundsTimeAndMissingRulesKeepTheDefaults()
	{
		EngineHost.Reset();
		EngineHost.RegisterAsset(ScriptableObject.CreateInstance<TetherBuildConfig>(), "TetherBuildConfig");
		SolitaireGameSession game = new SolitaireGameSession();
		game.setDefaultParams();
		game.addSolitaireParams(-1, 120f, -1f, -1f, -1f, -1f, -1f, -1f, 50f, -1f, 0, -1, -1);
		Assert.Equal(120f, game.roundTime);
		Assert.Equal(3, game.drawCards);
		Assert.Equal(50f, game.scoreWasteToHand());
		Assert.Equal(120f, game.scoreCardWasteToFoundation(c("AS")));

		// the next round starts from the defaults again
		game.setDefaultParams();
		Assert.Equal(300f, game.roundTime);
	}

	// A stack of cards bottom to top; a leading '-' marks a face-down card.
	static CardStack stack(CardStack.Rule rule, params string[] names)
	{
		GameObject go = new GameObject("stack");
		go.SetActive(false);
		CardStack s = go.AddComponent<CardStack>();
		s.rule = rule;
		s.cards = new List<PlayingCard>();
		foreach (string name in names)
		{
			GameObject cgo = new GameObject(name);
			cgo.SetActive(false);
			PlayingCard pc = cgo.AddComponent<PlayingCard>();
			pc.faceUp = name[0] != '-';
			pc.model = c(name.TrimStart('-'));
			s.cards.Add(pc);
		}
		return s;
	}

	static SolitaireSolver solver(CardStack draw, CardStack waste, params CardStack[] table)
	{
		SolitaireSolver s = new SolitaireSolver();
		s.setupStacks(new CardStack[0], table, draw, waste);
		return s;
	}

	[Fact]
	public void BoardIsCompleteOnlyWithTheDrawPileEmptyAndEverythingFaceUpAndDescending()
	{
		EngineHost.Reset();
		CardStack.Rule t = CardStack.Rule.AlternatingColors, r = CardStack.Rule.Random;
		Assert.True(solver(stack(r), stack(r, "KH", "9C", "2D"), stack(t, "KS", "QH", "JC"), stack(t)).checkGameComplete());
		Assert.False(solver(stack(r, "-2D"), stack(r), stack(t, "KS", "QH")).checkGameComplete());
		Assert.False(solver(stack(r), stack(r, "2D", "9C"), stack(t, "KS")).checkGameComplete());
		Assert.False(solver(stack(r), stack(r), stack(t, "-3S", "KS", "QH")).checkGameComplete());
		Assert.False(solver(stack(r), stack(r), stack(t, "QH", "KS")).checkGameComplete());
	}

	[Fact]
	public void DeckIsDeadWhenNoTableTopAndNoCardADrawStepReachesCanMove()
	{
		EngineHost.Reset();
		CardStack.Rule t = CardStack.Rule.AlternatingColors, r = CardStack.Rule.Random;
		CardStack[] table = { stack(t, "-4C", "9H"), stack(t, "-5D", "7H"), stack(t, "2S") };
		// draw 3 from four cards reaches indexes 1 and 0 only: the 8C on top is never turned up
		Assert.True(solver(stack(r, "QD", "JD", "4H", "8C"), stack(r), table).checkDeadDeck(3));
		Assert.False(solver(stack(r, "QD", "JD", "4H", "8C"), stack(r), table).checkDeadDeck(1));
		Assert.False(solver(stack(r, "QD", "AD", "4H", "8C"), stack(r), table).checkDeadDeck(3));
		// a table top that fits another column, or an Ace on top, is a move
		Assert.False(solver(stack(r), stack(r), stack(t, "9H"), stack(t, "8S")).checkDeadDeck(3));
		Assert.False(solver(stack(r), stack(r), stack(t, "-9H", "AS")).checkDeadDeck(3));
	}
}
