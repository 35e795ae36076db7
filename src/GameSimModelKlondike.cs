/*
 * Plays a greedy game of Klondike on private copies of a dealt deck to judge whether the deal can
 * be finished. checkDeckSolvable calls setup to deal, then asks findNextMove for one move at a
 * time, checking checkGameComplete after each, until no move is found or 512 moves pass.
 * findNextMove tries table moves first, then cycles the draw and waste piles, and last pulls
 * foundation cards back onto the table. The search changes the shared stacks, so a returned
 * MoveType names a move that has already been applied.
 */
using UnityEngine;

public class GameSimModelKlondike
{
	public enum MoveType
	{
		None,
		Draw,
		WasteToTable,
		WasteToFoundation,
		TableToFoundation,
		TableToTable
	}

	public MoveType nextMove = MoveType.None;

	/// <summary>
	/// Set by simTableMove to the table index being examined, so after a table move it names the
	/// source stack.
	/// </summary>
	public int nextStack;

	/// <summary>
	/// Number of cards moved from draw to waste per turn; setup replaces it.
	/// </summary>
	private int drawCards = 1;

	private SimCardStack[] simFoundation;

	private SimCardStack[] simTable;

	private SimCardStack simDraw;

	private SimCardStack simWaste;

	/// <summary>
	/// Fixed pool of 52 cards reused by every setup, so a deck must hold no more than 52 cards.
	/// </summary>
	private SimCard[] simCards;

	public GameSimModelKlondike()
	{
		simFoundation = new SimCardStack[4];
		for (int i = 0; i < simFoundation.Length; i++)
		{
			simFoundation[i] = new SimCardStack();
			simFoundation[i].rule = CardStack.Rule.SuitInOrderAK;
			simFoundation[i].allowAnyRoot = false;
		}
		simTable = new SimCardStack[7];
		for (int j = 0; j < simTable.Length; j++)
		{
			simTable[j] = new SimCardStack();
			simTable[j].rule = CardStack.Rule.AlternatingColors;
			simTable[j].allowAnyRoot = false;
		}
		simDraw = new SimCardStack();
		simDraw.rule = CardStack.Rule.Random;
		simDraw.allowAnyRoot = true;
		simWaste = new SimCardStack();
		simWaste.rule = CardStack.Rule.Random;
		simWaste.allowAnyRoot = true;
		simCards = new SimCard[52];
		for (int k = 0; k < 52; k++)
		{
			simCards[k] = new SimCard();
		}
	}

	private void clearStacks()
	{
		for (int i = 0; i < simFoundation.Length; i++)
		{
			simFoundation[i].removeAll();
		}
		for (int j = 0; j < simTable.Length; j++)
		{
			simTable[j].removeAll();
		}
		simDraw.removeAll();
		simWaste.removeAll();
	}

	/// <summary>
	/// Pass j puts one face-up card on table j and one face-down card on each later table, so table
	/// j ends with j face-down cards under one face-up card, 28 dealt in all; the rest stay in the
	/// draw pile, and empty draws are skipped.
	/// </summary>
	public void setup(int drawCardsNew, CardDeck deck)
	{
		// Stacks are emptied first because the same instance and cards are reused between checks.
		clearStacks();
		int numCards = deck.numCards();
		for (int i = 0; i < numCards; i++)
		{
			simCards[i].copy(deck.cardAt(i));
			simDraw.addCard(simCards[i], forced: true);
		}
		drawCards = drawCardsNew;
		for (int j = 0; j < simTable.Length; j++)
		{
			SimCard card = simDraw.topCard(removeCard: true);
			if (card != null)
			{
				card.faceUp = true;
				simTable[j].addCard(card, forced: true);
			}
			for (int k = j + 1; k < simTable.Length; k++)
			{
				card = simDraw.topCard(removeCard: true);
				if (card != null)
				{
					card.faceUp = false;
					simTable[k].addCard(card, forced: true);
				}
			}
		}
	}

	/// <summary>
	/// Counts the game won once the draw pile is empty and, in the order each cards collection
	/// lists them, waste values never rise and every table card is face up with values never
	/// rising.
	/// </summary>
	public bool checkGameComplete()
	{
		if (simDraw.numCards() > 0)
		{
			return false;
		}
		Card.Value lastValue = Card.Value.King;
		foreach (SimCard card in simWaste.cards)
		{
			if (card.val > lastValue)
			{
				return false;
			}
			lastValue = card.val;
		}
		for (int i = 0; i < simTable.Length; i++)
		{
			lastValue = Card.Value.King;
			foreach (SimCard card in simTable[i].cards)
			{
				if (!card.faceUp || card.val > lastValue)
				{
					return false;
				}
				lastValue = card.val;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the first foundation index that accepts the card, or -1 for none or a null card;
	/// with performAction false it only probes.
	/// </summary>
	private int simToFoundation(SimCard card, bool performAction)
	{
		if (card != null)
		{
			for (int i = 0; i < simFoundation.Length; i++)
			{
				if (simFoundation[i].canAdd(card))
				{
					if (performAction)
					{
						simFoundation[i].addCard(card);
					}
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Same probe-or-place search as simToFoundation, over the seven tables.
	/// </summary>
	private int simToTable(SimCard card, bool performAction)
	{
		if (card != null)
		{
			for (int i = 0; i < simTable.Length; i++)
			{
				if (simTable[i].canAdd(card))
				{
					if (performAction)
					{
						simTable[i].addCard(card);
					}
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// For each table, first sends the top card to a foundation unless skipFoundation is set, then
	/// looks for a face-up card whose run fits a different table. That move is taken only if it
	/// uncovers a face-down card, exposes a card a foundation accepts, or, when the run is the
	/// whole stack, lands on a non-empty table, so runs are not moved between tables when nothing
	/// is gained.
	/// </summary>
	private MoveType simTableMove(bool skipFoundation = false)
	{
		for (int i = 0; i < simTable.Length; i++)
		{
			SimCardStack tableStack = simTable[i];
			nextStack = i;
			SimCard card = tableStack.topCard();
			if (!skipFoundation && simToFoundation(card, performAction: true) >= 0)
			{
				// The foundation already holds the card, so it is removed here and the newly
				// exposed card is turned face up.
				tableStack.removeCard(card);
				tableStack.flipTop();
				return MoveType.TableToFoundation;
			}
			// Walks the face-up run with peekCard, stopping at the first face-down card.
			for (int j = 0; j < tableStack.numCards(); j++)
			{
				card = tableStack.peekCard(j);
				if (!card.faceUp)
				{
					break;
				}
				int tableIndex = simToTable(card, performAction: false);
				if (tableIndex < 0 || tableIndex == i)
				{
					continue;
				}
				MoveType moveType = MoveType.None;
				SimCard cardBelow = tableStack.peekCard(j + 1);
				if (cardBelow != null)
				{
					if (!cardBelow.faceUp)
					{
						moveType = MoveType.TableToTable;
					}
					else if (simToFoundation(cardBelow, performAction: false) >= 0)
					{
						moveType = MoveType.TableToTable;
					}
				}
				else
				{
					SimCard targetTop = simTable[tableIndex].topCard();
					if (targetTop != null)
					{
						moveType = MoveType.TableToTable;
					}
				}
				if (moveType != 0)
				{
					// The count passed to split is numCards - (j + 1), e.g. with 5 cards and j = 1
					// it is 3.
					int cards = tableStack.numCards() - (j + 1);
					tableStack.split(cards, simTable[tableIndex], true);
					tableStack.flipTop();
					return moveType;
				}
			}
		}
		return MoveType.None;
	}

	private MoveType simWasteMove()
	{
		SimCard card = simWaste.topCard();
		int stackIndex = simToFoundation(card, performAction: true);
		if (stackIndex >= 0)
		{
			simWaste.removeCard(card);
			return MoveType.WasteToFoundation;
		}
		stackIndex = simToTable(card, performAction: true);
		if (stackIndex >= 0)
		{
			simWaste.removeCard(card);
			return MoveType.WasteToTable;
		}
		return MoveType.None;
	}

	/// <summary>
	/// Moves up to drawCards cards face up onto the waste; returns false if the draw pile empties
	/// first.
	/// </summary>
	private bool simDrawToWaste()
	{
		for (int i = 0; i < drawCards; i++)
		{
			SimCard card = simDraw.topCard(removeCard: true);
			if (card != null)
			{
				card.faceUp = true;
				simWaste.addCard(card);
				continue;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Alternates waste moves with draws until a waste move works or the draw pile is empty, so one
	/// call can pass through the whole pile.
	/// </summary>
	private MoveType simNextWasteDrawMove()
	{
		while (true)
		{
			MoveType moveType = simWasteMove();
			if (moveType != 0)
			{
				return moveType;
			}
			if (simDraw.numCards() <= 0)
			{
				break;
			}
			simDrawToWaste();
		}
		return MoveType.None;
	}

	/// <summary>
	/// If a pass through the draw pile finds nothing, the waste is turned back into a face-down
	/// draw pile and one more pass is made.
	/// </summary>
	private MoveType simWasteToRedraw()
	{
		MoveType moveType = simNextWasteDrawMove();
		if (moveType != 0)
		{
			return moveType;
		}
		int numCards = simWaste.numCards();
		for (int i = 0; i < numCards; i++)
		{
			SimCard card = simWaste.peekCard(i);
			card.faceUp = false;
			simDraw.addCard(card);
		}
		// peekCard leaves the cards in the waste, so it is emptied after they are added to the
		// draw pile.
		simWaste.removeAll();
		moveType = simNextWasteDrawMove();
		if (moveType != 0)
		{
			return moveType;
		}
		return moveType;
	}

	/// <summary>
	/// Tries each foundation's top card on the tables; after moving one it looks for a table move
	/// without foundations, so the card is not sent straight back, or a waste move, and returns
	/// that. If none follows, the card stays on the table and the scan restarts at foundation 0; it
	/// ends when no foundation top fits any table. The foundation-to-table move itself is never
	/// returned.
	/// </summary>
	private MoveType simFoundationBackToTable()
	{
		int foundationIndex = 0;
		while (true)
		{
			bool movedCard = false;
			SimCardStack foundationStack = simFoundation[foundationIndex];
			SimCard card = foundationStack.topCard();
			if (card != null)
			{
				for (int i = 0; i < simTable.Length; i++)
				{
					SimCardStack tableStack = simTable[i];
					if (tableStack.canAdd(card))
					{
						foundationStack.removeCard(card);
						tableStack.addCard(card);
						MoveType moveType = simTableMove(skipFoundation: true);
						if (moveType != 0)
						{
							return moveType;
						}
						moveType = simWasteToRedraw();
						if (moveType != 0)
						{
							return moveType;
						}
						movedCard = true;
						break;
					}
				}
			}
			if (movedCard)
			{
				foundationIndex = 0;
			}
			else if (++foundationIndex >= 4)
			{
				break;
			}
		}
		return MoveType.None;
	}

	private MoveType findNextMove()
	{
		MoveType moveType = simTableMove();
		if (moveType != 0)
		{
			return moveType;
		}
		moveType = simWasteToRedraw();
		if (moveType != 0)
		{
			return moveType;
		}
		moveType = simFoundationBackToTable();
		if (moveType != 0)
		{
			return moveType;
		}
		return moveType;
	}

	/// <summary>
	/// moveCount counts loop passes, including the one that finds no move, so a deal with no moves
	/// reports 1. solved is 52 when the game completes, otherwise the number of cards on the
	/// foundations.
	/// </summary>
	public bool checkDeckSolvable(int drawCardsNew, CardDeck deck, ref int moveCount, ref int solved)
	{
		setup(drawCardsNew, deck);
		moveCount = 0;
		int maxMoves = 512;
		solved = 0;
		do
		{
			moveCount++;
			MoveType moveType = findNextMove();
			if (moveType == MoveType.None)
			{
				break;
			}
			if (checkGameComplete())
			{
				UnityEngine.Debug.LogFormat("COMPLETE after {0} moves", moveCount);
				solved = 52;
				return true;
			}
		}
		while (moveCount < maxMoves);
		for (int i = 0; i < 4; i++)
		{
			solved += simFoundation[i].numCards();
		}
		UnityEngine.Debug.LogFormat("FAILED after {0}/{1} moves, {2} solved", moveCount, maxMoves, solved);
		return false;
	}
}
