/*
 * Ranks poker hands built from card stacks in two ways. getBestHand scores one stack together with
 * the shared stacks. getOptimalHand searches for the best hand the shared cards can make with at
 * most two cards from a candidate list. Both rebuild reused buffers (an all-cards list, one list
 * per suit, one card per value, and per-value counts), then test categories from royal flush down
 * to one pair and stop at the first match, writing the high card and the cards that form the hand
 * into the caller's models list. setupStacks must run first, since it stores the shared stacks and
 * allocates every buffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PokerSolitaireSolver
{
	/// <summary>
	/// Stores the shared stacks by reference and allocates the reused buffers; the capacities are
	/// only starting sizes, as the lists grow when needed.
	/// </summary>
	public void setupStacks(CardStack[] shared)
	{
		this.sharedStacks = shared;
		this.sortedHand = new List<Card>(7);
		this.sortedHandC = new List<Card>(7);
		this.sortedHandD = new List<Card>(7);
		this.sortedHandH = new List<Card>(7);
		this.sortedHandS = new List<Card>(7);
		this.sortedHandUniqueVals = new List<Card>(7);
		this.cardCounts = new int[13];
		this.tempStack = new List<Card>(2);
		this.sortedHandOptimal = new List<Card>(8);
		this.sortedHandCOptimal = new List<Card>(8);
		this.sortedHandDOptimal = new List<Card>(8);
		this.sortedHandHOptimal = new List<Card>(8);
		this.sortedHandSOptimal = new List<Card>(8);
		this.sortedHandUniqueValsOptimal = new List<Card>(8);
		this.cardCountsOptimal = new int[13];
	}

	/// <summary>
	/// Evaluates the cards of stack plus all shared stacks. The first category that matches decides
	/// handType and highCard; with no match the hand is HighCard and models gets only the top card.
	/// Some checks clear models before filling it and others only append, and the combined cards
	/// must number at least one or reading the top card fails.
	/// </summary>
	public void getBestHand(CardStack stack, ref PokerGameSession.HandType handType, ref Card.Value highCard, List<Card> models)
	{
		this.setupSortedHand(stack);
		handType = PokerGameSession.HandType.HighCard;
		// sortedHand is ascending after setupSortedHand, so its last card is the highest; that
		// value is the HighCard answer and the starting value given to each check.
		highCard = this.sortedHand[this.sortedHand.Count - 1].val;
		// Checks receive the scratch val rather than highCard, because handHasSeparateRuns can
		// write its ref argument and still fail; highCard is only taken from a check that
		// succeeded.
		Card.Value val = highCard;
		if (this.handHasRoyalFlush(ref val, models))
		{
			handType = PokerGameSession.HandType.RoyalFlush;
			highCard = val;
		}
		else if (this.handHasStraightFlush(ref val, models))
		{
			handType = PokerGameSession.HandType.StraightFlush;
			highCard = val;
		}
		else if (this.handHasRun(4, ref val, models))
		{
			handType = PokerGameSession.HandType.FourOfAKind;
			highCard = val;
		}
		else if (this.handHasSeparateRuns(2, 3, ref val, models))
		{
			handType = PokerGameSession.HandType.FullHouse;
			highCard = val;
		}
		else if (this.handHasFlush(ref val, models))
		{
			handType = PokerGameSession.HandType.Flush;
			highCard = val;
		}
		else if (this.handHasStraight(ref val, models))
		{
			handType = PokerGameSession.HandType.Straight;
			highCard = val;
		}
		else if (this.handHasRun(3, ref val, models))
		{
			handType = PokerGameSession.HandType.ThreeOfAKind;
			highCard = val;
		}
		else if (this.handHasSeparateRuns(2, 2, ref val, models))
		{
			handType = PokerGameSession.HandType.TwoPair;
			highCard = val;
		}
		else if (this.handHasRun(2, ref val, models))
		{
			handType = PokerGameSession.HandType.OnePair;
			highCard = val;
		}
		else
		{
			models.Add(this.sortedHand[this.sortedHand.Count - 1]);
		}
	}

	private void setupSortedHand(CardStack stack)
	{
		// The same lists and counts are reused on every call, so all of them are emptied first.
		this.sortedHand.Clear();
		this.sortedHandC.Clear();
		this.sortedHandD.Clear();
		this.sortedHandH.Clear();
		this.sortedHandS.Clear();
		this.sortedHandUniqueVals.Clear();
		for (int i = 0; i < this.cardCounts.Length; i++)
		{
			this.cardCounts[i] = 0;
		}
		this.fillSortedStack(stack);
		for (int j = 0; j < this.sharedStacks.Length; j++)
		{
			this.fillSortedStack(this.sharedStacks[j]);
		}
		// The checks below read the highest cards from the end of each list and walk runs
		// downward, so every list must be ascending; the unique-values list keeps the first card
		// seen of each value.
		this.sortedHand.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandC.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandD.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandH.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandS.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandUniqueVals.Sort(new Comparison<Card>(Card.CompareByValue));
	}

	/// <summary>
	/// Adds each card to the all-cards list, to its suit list and, if no card of that value is
	/// listed yet, to the unique-values list. cardCounts is indexed by val minus Ace, so the ace
	/// counts at index 0 and index n holds value n + 1.
	/// </summary>
	private void fillSortedStack(CardStack stack)
	{
		for (int i = 0; i < stack.numCards(); i++)
		{
			Card model = stack.cards[i].model;
			this.sortedHand.Add(model);
			this.cardCounts[model.val - Card.Value.Ace]++;
			// A suit outside these four is still counted but joins no suit list.
			switch (model.suit)
			{
			case Card.Suit.Clubs:
				this.sortedHandC.Add(model);
				break;
			case Card.Suit.Diamonds:
				this.sortedHandD.Add(model);
				break;
			case Card.Suit.Hearts:
				this.sortedHandH.Add(model);
				break;
			case Card.Suit.Spades:
				this.sortedHandS.Add(model);
				break;
			}
			if (!this.containsValue(this.sortedHandUniqueVals, model.val))
			{
				this.sortedHandUniqueVals.Add(model);
			}
		}
	}

	/// <summary>
	/// Compares values only, so cards of different suits match; an empty list gives false.
	/// </summary>
	private bool containsValue(List<Card> list, Card.Value val)
	{
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			if (list[i].val == val)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks for five cards whose PokerValue steps down by exactly one, walking an ascending list
	/// from its top. models is rebuilt to the current run, highest first, and highCard becomes the
	/// run's top value on success. A gap or a repeated value resets the run, which is why the plain
	/// straight check uses the unique-values list; with topCardOnly the first gap ends the search,
	/// so only a run from the top card counts.
	/// </summary>
	private bool stackHasStraight(List<Card> stack, bool topCardOnly, ref Card.Value highCard, List<Card> models)
	{
		int count = stack.Count;
		// Fewer than five cards cannot hold a straight; models and highCard are left untouched.
		if (count < 5)
		{
			return false;
		}
		int runLength = 1;
		Card.Value val = stack[count - 1].val;
		int prevPokerValue = stack[count - 1].PokerValue;
		models.Clear();
		models.Add(stack[count - 1]);
		for (int i = count - 2; i >= 0; i--)
		{
			int pokerValue = stack[i].PokerValue;
			if (prevPokerValue - pokerValue == 1)
			{
				models.Add(stack[i]);
				runLength++;
				if (runLength >= 5)
				{
					highCard = val;
					return true;
				}
			}
			else
			{
				if (topCardOnly)
				{
					return false;
				}
				models.Clear();
				models.Add(stack[i]);
				runLength = 1;
				val = stack[i].val;
			}
			prevPokerValue = pokerValue;
		}
		// Wheel case: the scan ends in a four-card run down to PokerValue 2 with an ace on top, so
		// the ace is appended as the low card and the straight is five-high. Example: 2,3,4,5,A
		// breaks between A and 5, leaves the run 5,4,3,2, then adds the ace.
		if (runLength == 4 && prevPokerValue == 2 && stack[count - 1].val == Card.Value.Ace)
		{
			models.Add(stack[count - 1]);
			highCard = Card.Value.Five;
			return true;
		}
		// Reaching the bottom without a straight empties models.
		models.Clear();
		return false;
	}

	/// <summary>
	/// A royal flush here is a run of five that starts at an ace on top of a single-suit list, with
	/// topCardOnly rejecting any gap below the ace.
	/// </summary>
	private bool stackHasRoyalFlush(List<Card> stack, ref Card.Value highCard, List<Card> models)
	{
		int count = stack.Count;
		if (count < 5 || stack[count - 1].val != Card.Value.Ace)
		{
			return false;
		}
		return this.stackHasStraight(stack, true, ref highCard, models);
	}

	private bool handHasRoyalFlush(ref Card.Value highCard, List<Card> models)
	{
		// Suits are tried clubs, diamonds, hearts, spades, and the first hit wins; highCard is
		// then set to Ace.
		if (this.stackHasRoyalFlush(this.sortedHandC, ref highCard, models) || this.stackHasRoyalFlush(this.sortedHandD, ref highCard, models) || this.stackHasRoyalFlush(this.sortedHandH, ref highCard, models) || this.stackHasRoyalFlush(this.sortedHandS, ref highCard, models))
		{
			highCard = Card.Value.Ace;
			return true;
		}
		return false;
	}

	private bool handHasStraightFlush(ref Card.Value highCard, List<Card> models)
	{
		// The first suit list holding any five-step run wins; highCard comes from stackHasStraight
		// and is Five for a wheel.
		return this.stackHasStraight(this.sortedHandC, false, ref highCard, models) || this.stackHasStraight(this.sortedHandD, false, ref highCard, models) || this.stackHasStraight(this.sortedHandH, false, ref highCard, models) || this.stackHasStraight(this.sortedHandS, false, ref highCard, models);
	}

	/// <summary>
	/// Takes the five highest cards of the first suit with at least five, checking clubs, diamonds,
	/// hearts, then spades; models receives them highest first and highCard is that suit's top
	/// value.
	/// </summary>
	private bool handHasFlush(ref Card.Value highCard, List<Card> models)
	{
		if (this.sortedHandC.Count >= 5)
		{
			for (int i = 0; i < 5; i++)
			{
				models.Add(this.sortedHandC[this.sortedHandC.Count - (1 + i)]);
			}
			highCard = this.sortedHandC[this.sortedHandC.Count - 1].val;
			return true;
		}
		if (this.sortedHandD.Count >= 5)
		{
			for (int j = 0; j < 5; j++)
			{
				models.Add(this.sortedHandD[this.sortedHandD.Count - (1 + j)]);
			}
			highCard = this.sortedHandD[this.sortedHandD.Count - 1].val;
			return true;
		}
		if (this.sortedHandH.Count >= 5)
		{
			for (int k = 0; k < 5; k++)
			{
				models.Add(this.sortedHandH[this.sortedHandH.Count - (1 + k)]);
			}
			highCard = this.sortedHandH[this.sortedHandH.Count - 1].val;
			return true;
		}
		if (this.sortedHandS.Count >= 5)
		{
			for (int l = 0; l < 5; l++)
			{
				models.Add(this.sortedHandS[this.sortedHandS.Count - (1 + l)]);
			}
			highCard = this.sortedHandS[this.sortedHandS.Count - 1].val;
			return true;
		}
		return false;
	}

	private bool handHasStraight(ref Card.Value highCard, List<Card> models)
	{
		return this.stackHasStraight(this.sortedHandUniqueVals, false, ref highCard, models);
	}

	/// <summary>
	/// Finds the highest value with at least target copies, trying the ace before King down to Two.
	/// For the ace it takes the last target cards of sortedHand, which are aces because aces sort
	/// last; other values are picked by scanning from the top for matching cards. Example: three
	/// sevens with target 3 give highCard Seven and three sevens in models.
	/// </summary>
	private bool handHasRun(int target, ref Card.Value highCard, List<Card> models)
	{
		if (this.cardCounts[0] >= target)
		{
			for (int i = 0; i < target; i++)
			{
				models.Add(this.sortedHand[this.sortedHand.Count - (1 + i)]);
			}
			highCard = Card.Value.Ace;
			return true;
		}
		for (int j = 12; j > 0; j--)
		{
			if (this.cardCounts[j] >= target)
			{
				int added = 0;
				for (int k = this.sortedHand.Count - 1; k >= 0; k--)
				{
					// (int)val equals the count index plus one, matching how cardCounts is filled.
					if ((int)this.sortedHand[k].val == j + 1)
					{
						models.Add(this.sortedHand[k]);
						if (++added >= target)
						{
							break;
						}
					}
				}
				highCard = (Card.Value)(j + 1);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks for two different values, one with at least targetLg copies and one with at least
	/// targetSm, taking the ace first and then King down to Two. highCard is the large run's value
	/// and is written as soon as that run is found, even if the search then fails. Once both are
	/// found, cards of both values are taken from the top of sortedHand until five are held.
	/// Example for (2, 3): three queens and two fours give highCard Queen and models Q,Q,Q,4,4.
	/// </summary>
	private bool handHasSeparateRuns(int targetSm, int targetLg, ref Card.Value highCard, List<Card> models)
	{
		bool foundLarge = false;
		bool foundSmall = false;
		Card.Value smallVal = Card.Value.Two;
		// The ace fills the large slot if it can, otherwise the small slot.
		if (this.cardCounts[0] >= targetLg)
		{
			foundLarge = true;
			highCard = Card.Value.Ace;
		}
		else if (this.cardCounts[0] >= targetSm)
		{
			foundSmall = true;
			smallVal = Card.Value.Ace;
		}
		for (int i = 12; i > 0; i--)
		{
			bool takenAsLarge = false;
			if (!foundLarge && this.cardCounts[i] >= targetLg)
			{
				takenAsLarge = true;
				foundLarge = true;
				highCard = (Card.Value)(i + 1);
			}
			// takenAsLarge keeps a value that was just taken as the large run from also counting as
			// the small one.
			if (!takenAsLarge && !foundSmall && this.cardCounts[i] >= targetSm)
			{
				foundSmall = true;
				smallVal = (Card.Value)(i + 1);
			}
			if (foundSmall && foundLarge)
			{
				for (int j = this.sortedHand.Count - 1; j >= 0; j--)
				{
					if (this.sortedHand[j].val == highCard)
					{
						models.Add(this.sortedHand[j]);
					}
					if (this.sortedHand[j].val == smallVal)
					{
						models.Add(this.sortedHand[j]);
					}
					if (models.Count >= 5)
					{
						break;
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Inserts card by PokerValue without a full sort. The backwards branch keeps an ascending
	/// list: it scans from the end and inserts after the last lower card, so [3,5,9] with a new 5
	/// becomes [3,5,5,9] with the new 5 ahead of the old one. The forward branch inserts before the
	/// first lower card, which keeps a descending list in order.
	/// </summary>
	private void addSorted(List<Card> list, Card card, bool backwards = true)
	{
		if (backwards)
		{
			int count = list.Count;
			for (int i = count - 1; i >= 0; i--)
			{
				if (list[i].PokerValue < card.PokerValue)
				{
					list.Insert(i + 1, card);
					return;
				}
			}
			list.Insert(0, card);
		}
		else
		{
			int j = 0;
			int count = list.Count;
			while (j < count)
			{
				if (list[j].PokerValue < card.PokerValue)
				{
					list.Insert(j, card);
					return;
				}
				j++;
			}
			list.Add(card);
		}
	}

	/// <summary>
	/// Spreads the candidate cards into the Optimal buffers the way fillSortedStack does for table
	/// cards, so candidates get their own suit lists and their own one-card-per-value list.
	/// </summary>
	private void fillOptimalStacks(List<Card> allCards)
	{
		int i = 0;
		int count = allCards.Count;
		while (i < count)
		{
			Card card = allCards[i];
			this.sortedHandOptimal.Add(card);
			int valueIndex = card.val - Card.Value.Ace;
			// Capped at 2 because the searches use at most two candidate cards; a value held three
			// times still counts 2.
			this.cardCountsOptimal[valueIndex] = Mathf.Min(2, this.cardCountsOptimal[valueIndex] + 1);
			switch (card.suit)
			{
			case Card.Suit.Clubs:
				this.sortedHandCOptimal.Add(card);
				break;
			case Card.Suit.Diamonds:
				this.sortedHandDOptimal.Add(card);
				break;
			case Card.Suit.Hearts:
				this.sortedHandHOptimal.Add(card);
				break;
			case Card.Suit.Spades:
				this.sortedHandSOptimal.Add(card);
				break;
			}
			if (!this.containsValue(this.sortedHandUniqueValsOptimal, card.val))
			{
				this.sortedHandUniqueValsOptimal.Add(card);
			}
			i++;
		}
	}

	/// <summary>
	/// Unlike setupSortedHand, the plain buffers here hold only the shared stacks' cards and the
	/// candidates go into the Optimal buffers; both sets are sorted ascending so each search can
	/// merge table cards with chosen candidates.
	/// </summary>
	private void setupOptimalSortedHand(List<Card> allCards)
	{
		this.sortedHand.Clear();
		this.sortedHandC.Clear();
		this.sortedHandD.Clear();
		this.sortedHandH.Clear();
		this.sortedHandS.Clear();
		this.sortedHandUniqueVals.Clear();
		this.sortedHandOptimal.Clear();
		this.sortedHandCOptimal.Clear();
		this.sortedHandDOptimal.Clear();
		this.sortedHandHOptimal.Clear();
		this.sortedHandSOptimal.Clear();
		this.sortedHandUniqueValsOptimal.Clear();
		for (int i = 0; i < this.cardCounts.Length; i++)
		{
			this.cardCounts[i] = 0;
			this.cardCountsOptimal[i] = 0;
		}
		for (int j = 0; j < this.sharedStacks.Length; j++)
		{
			this.fillSortedStack(this.sharedStacks[j]);
		}
		this.fillOptimalStacks(allCards);
		this.sortedHand.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandC.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandD.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandH.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandS.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandUniqueVals.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandCOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandDOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandHOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandSOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
		this.sortedHandUniqueValsOptimal.Sort(new Comparison<Card>(Card.CompareByValue));
	}

	/// <summary>
	/// Finds the strongest category the shared cards reach with at most two cards from allCards,
	/// testing from royal flush down and returning at the first success. The HighCard fallback
	/// reads only shared cards, so at least one must exist.
	/// </summary>
	public void getOptimalHand(List<Card> allCards, ref PokerGameSession.HandType handType, ref Card.Value highCard, List<Card> models)
	{
		this.setupOptimalSortedHand(allCards);
		handType = PokerGameSession.HandType.HighCard;
		highCard = this.sortedHand[this.sortedHand.Count - 1].val;
		Card.Value val = highCard;
		if (this.handHasRoyalFlushOptimal(ref val, models))
		{
			handType = PokerGameSession.HandType.RoyalFlush;
			highCard = val;
			return;
		}
		if (this.handHasStraightFlushOptimal(ref val, models))
		{
			handType = PokerGameSession.HandType.StraightFlush;
			highCard = val;
			return;
		}
		if (this.handHasRunOptimal(4, ref val, models))
		{
			handType = PokerGameSession.HandType.FourOfAKind;
			highCard = val;
			return;
		}
		if (this.handHasSeparateRunsOptimal(2, 3, ref val, models))
		{
			handType = PokerGameSession.HandType.FullHouse;
			highCard = val;
			return;
		}
		if (this.handHasFlushOptimal(ref val, models))
		{
			handType = PokerGameSession.HandType.Flush;
			highCard = val;
			return;
		}
		if (this.handHasStraightOptimal(ref val, models))
		{
			handType = PokerGameSession.HandType.Straight;
			highCard = val;
			return;
		}
		if (this.handHasRunOptimal(3, ref val, models))
		{
			handType = PokerGameSession.HandType.ThreeOfAKind;
			highCard = val;
			return;
		}
		if (this.handHasSeparateRunsOptimal(2, 2, ref val, models))
		{
			handType = PokerGameSession.HandType.TwoPair;
			highCard = val;
			return;
		}
		if (this.handHasRunOptimal(2, ref val, models))
		{
			handType = PokerGameSession.HandType.OnePair;
			highCard = val;
			return;
		}
		models.Add(this.sortedHand[this.sortedHand.Count - 1]);
	}

	/// <summary>
	/// For one suit, needs at least three shared cards and five in total. tempStack starts as the
	/// shared suit cards; with no candidates they are tested alone, with one it is added and
	/// tested, and otherwise each pair of candidates is inserted, tested and removed, so exactly
	/// two are used in that case. Success also needs an ace on top.
	/// </summary>
	private bool stackHasRoyalFlushOptimal(List<Card> sharedStack, List<Card> stackOptimal, ref Card.Value highCard, List<Card> models)
	{
		int sharedCount = sharedStack.Count;
		int optimalCount = stackOptimal.Count;
		if (sharedCount >= 3 && sharedCount + optimalCount >= 5)
		{
			this.tempStack.Clear();
			for (int i = 0; i < sharedCount; i++)
			{
				this.tempStack.Add(sharedStack[i]);
			}
			if (optimalCount == 0)
			{
				return this.tempStack[this.tempStack.Count - 1].val == Card.Value.Ace && this.stackHasStraight(this.tempStack, true, ref highCard, models);
			}
			for (int j = 0; j < optimalCount; j++)
			{
				this.addSorted(this.tempStack, stackOptimal[j], true);
				if (optimalCount == 1)
				{
					if (this.tempStack[this.tempStack.Count - 1].val == Card.Value.Ace && this.stackHasStraight(this.tempStack, true, ref highCard, models))
					{
						return true;
					}
				}
				else
				{
					for (int k = j + 1; k < optimalCount; k++)
					{
						this.addSorted(this.tempStack, stackOptimal[k], true);
						if (this.tempStack[this.tempStack.Count - 1].val == Card.Value.Ace && this.stackHasStraight(this.tempStack, true, ref highCard, models))
						{
							return true;
						}
						// Removing k and then j returns tempStack to the shared cards before the
						// next pair is tried.
						this.tempStack.Remove(stackOptimal[k]);
					}
					this.tempStack.Remove(stackOptimal[j]);
				}
			}
		}
		return false;
	}

	private bool handHasRoyalFlushOptimal(ref Card.Value highCard, List<Card> models)
	{
		if (this.stackHasRoyalFlushOptimal(this.sortedHandC, this.sortedHandCOptimal, ref highCard, models) || this.stackHasRoyalFlushOptimal(this.sortedHandD, this.sortedHandDOptimal, ref highCard, models) || this.stackHasRoyalFlushOptimal(this.sortedHandH, this.sortedHandHOptimal, ref highCard, models) || this.stackHasRoyalFlushOptimal(this.sortedHandS, this.sortedHandSOptimal, ref highCard, models))
		{
			highCard = Card.Value.Ace;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The same search as stackHasRoyalFlushOptimal without the ace requirement, so any five-step
	/// run in the suit counts, a wheel included.
	/// </summary>
	private bool stackHasStraightOptimal(List<Card> sharedStack, List<Card> stackOptimal, ref Card.Value highCard, List<Card> models)
	{
		int sharedCount = sharedStack.Count;
		int optimalCount = stackOptimal.Count;
		if (sharedCount >= 3 && sharedCount + optimalCount >= 5)
		{
			this.tempStack.Clear();
			for (int i = 0; i < sharedCount; i++)
			{
				this.tempStack.Add(sharedStack[i]);
			}
			if (optimalCount == 0)
			{
				return this.stackHasStraight(this.tempStack, false, ref highCard, models);
			}
			for (int j = 0; j < optimalCount; j++)
			{
				this.addSorted(this.tempStack, stackOptimal[j], true);
				if (optimalCount == 1)
				{
					if (this.stackHasStraight(this.tempStack, false, ref highCard, models))
					{
						return true;
					}
				}
				else
				{
					for (int k = j + 1; k < optimalCount; k++)
					{
						this.addSorted(this.tempStack, stackOptimal[k], true);
						if (this.stackHasStraight(this.tempStack, false, ref highCard, models))
						{
							return true;
						}
						this.tempStack.Remove(stackOptimal[k]);
					}
					this.tempStack.Remove(stackOptimal[j]);
				}
			}
		}
		return false;
	}

	private bool handHasStraightFlushOptimal(ref Card.Value highCard, List<Card> models)
	{
		return this.stackHasStraightOptimal(this.sortedHandC, this.sortedHandCOptimal, ref highCard, models) || this.stackHasStraightOptimal(this.sortedHandD, this.sortedHandDOptimal, ref highCard, models) || this.stackHasStraightOptimal(this.sortedHandH, this.sortedHandHOptimal, ref highCard, models) || this.stackHasStraightOptimal(this.sortedHandS, this.sortedHandSOptimal, ref highCard, models);
	}

	/// <summary>
	/// Builds the flush in models from all shared cards of the suit plus up to the two highest
	/// candidates of that suit, then trims from the low end to five. Example: shared clubs 4,8,9,J
	/// and candidate clubs 2,K give 2,4,8,9,J,K, the 2 is dropped and highCard is K. Unlike
	/// handHasFlush, models ends lowest first.
	/// </summary>
	private bool stackHasFlushOptimal(List<Card> sharedStack, List<Card> stackOptimal, ref Card.Value highCard, List<Card> models)
	{
		int sharedCount = sharedStack.Count;
		int optimalCount = stackOptimal.Count;
		if (sharedCount >= 3 && sharedCount + optimalCount >= 5)
		{
			models.Clear();
			for (int i = 0; i < sharedCount; i++)
			{
				models.Add(sharedStack[i]);
			}
			for (int j = 0; j < optimalCount && j < 2; j++)
			{
				this.addSorted(models, stackOptimal[optimalCount - (1 + j)], true);
			}
			int modelCount = models.Count;
			if (modelCount > 5)
			{
				models.RemoveRange(0, modelCount - 5);
			}
			// At least five cards were present, so after trimming models holds exactly five and
			// the last is the highest.
			highCard = models[4].val;
			return true;
		}
		return false;
	}

	private bool handHasFlushOptimal(ref Card.Value highCard, List<Card> models)
	{
		// The first suit meeting the three-shared, five-total rule wins, in the order clubs,
		// diamonds, hearts, spades.
		return this.stackHasFlushOptimal(this.sortedHandC, this.sortedHandCOptimal, ref highCard, models) || this.stackHasFlushOptimal(this.sortedHandD, this.sortedHandDOptimal, ref highCard, models) || this.stackHasFlushOptimal(this.sortedHandH, this.sortedHandHOptimal, ref highCard, models) || this.stackHasFlushOptimal(this.sortedHandS, this.sortedHandSOptimal, ref highCard, models);
	}

	/// <summary>
	/// Tries pairs of candidate values from the highest down, skipping values already on the table,
	/// and keeps the straight with the highest high card. When no two candidates off the table are
	/// left to pair, the shared cards are tried with the one such candidate, or with none.
	/// </summary>
	private bool handHasStraightOptimal(ref Card.Value highCard, List<Card> models)
	{
		bool foundStraight = false;
		Card.Value bestHighCard = Card.Value.Two;
		Card[] bestModels = null;
		this.tempStack.Clear();
		int i = 0;
		// tempStack starts as one card per shared value, so a candidate repeating a table value is
		// skipped instead of breaking a run.
		int sharedCount = this.sortedHandUniqueVals.Count;
		while (i < sharedCount)
		{
			this.tempStack.Add(this.sortedHandUniqueVals[i]);
			i++;
		}
		int optimalCount = this.sortedHandUniqueValsOptimal.Count;
		int j = 0;
		int pairStartLimit = optimalCount - 1;
		while (j < pairStartLimit)
		{
			int firstIndex = optimalCount - (1 + j);
			if (!this.containsValue(this.tempStack, this.sortedHandUniqueValsOptimal[firstIndex].val))
			{
				this.addSorted(this.tempStack, this.sortedHandUniqueValsOptimal[firstIndex], true);
				int k = j + 1;
				while (k < optimalCount)
				{
					int secondIndex = optimalCount - (1 + k);
					if (!this.containsValue(this.tempStack, this.sortedHandUniqueValsOptimal[secondIndex].val))
					{
						this.addSorted(this.tempStack, this.sortedHandUniqueValsOptimal[secondIndex], true);
						if (this.stackHasStraight(this.tempStack, false, ref highCard, models))
						{
							// The search stops at once when CompareValue(first candidate,
							// straight's high card) is at most 0. Otherwise the straight is kept
							// if it is the first found or not lower than the best so far, so a tie
							// goes to the later one.
							if (Card.CompareValue(this.sortedHandUniqueValsOptimal[firstIndex].val, highCard) <= 0)
							{
								return true;
							}
							if (!foundStraight)
							{
								foundStraight = true;
								bestHighCard = highCard;
								// ToArray copies the cards because later stackHasStraight calls
								// rewrite models.
								bestModels = models.ToArray();
							}
							else if (Card.CompareValue(highCard, bestHighCard) >= 0)
							{
								bestHighCard = highCard;
								bestModels = models.ToArray();
							}
						}
						this.tempStack.Remove(this.sortedHandUniqueValsOptimal[secondIndex]);
					}
					k++;
				}
				this.tempStack.Remove(this.sortedHandUniqueValsOptimal[firstIndex]);
			}
			j++;
		}
		if (foundStraight)
		{
			// stackHasStraight writes highCard only on success, so highCard holds the last
			// straight found; when that is not the best, the saved cards are copied back.
			if (highCard != bestHighCard)
			{
				highCard = bestHighCard;
				models.Clear();
				for (int l = 0; l < bestModels.Length; l++)
				{
					models.Add(bestModels[l]);
				}
			}
			return true;
		}
		// With no pair giving a straight, every off-table candidate is added, and the count test
		// accepts only when at most one was added. Example: shared values 5,6,7,8 and candidates 6
		// and 9: the pair loop never pairs 9 with a free value, then 9 alone is added, making five
		// cards, and 5 to 9 is a straight.
		for (int m = 0; m < optimalCount; m++)
		{
			if (!this.containsValue(this.tempStack, this.sortedHandUniqueValsOptimal[m].val))
			{
				this.addSorted(this.tempStack, this.sortedHandUniqueValsOptimal[m], true);
			}
		}
		return this.tempStack.Count <= sharedCount + 1 && this.stackHasStraight(this.tempStack, false, ref highCard, models);
	}

	/// <summary>
	/// Tries to make target cards of targetVal from shared cards plus at most limitOpt candidates,
	/// taking shared cards first and reporting in usedOpt how many candidates were used.
	/// availableCount &gt;= target means target minus the shared count is at most min(limitOpt,
	/// candidate count), so the candidate loop never exceeds limitOpt. Example: target 3, two
	/// shared sevens, two candidate sevens, limit 2: available 4, models gets both shared sevens
	/// and one candidate, usedOpt 1. A failure adds nothing.
	/// </summary>
	private bool handHasRunOfValueOptimal(int target, Card.Value targetVal, List<Card> models, int limitOpt, out int usedOpt)
	{
		int valueIndex = (targetVal == Card.Value.Ace) ? 0 : (targetVal - Card.Value.Ace);
		usedOpt = 0;
		int availableCount = this.cardCounts[valueIndex] + Mathf.Min(limitOpt, this.cardCountsOptimal[valueIndex]);
		if (availableCount >= target)
		{
			int stillNeeded = target;
			if (this.cardCounts[valueIndex] > 0)
			{
				for (int i = 0; i < this.sortedHand.Count && stillNeeded > 0; i++)
				{
					if (this.sortedHand[i].val == targetVal)
					{
						models.Add(this.sortedHand[i]);
						stillNeeded--;
					}
				}
			}
			if (this.cardCountsOptimal[valueIndex] > 0)
			{
				for (int j = 0; j < this.sortedHandOptimal.Count && stillNeeded > 0; j++)
				{
					if (this.sortedHandOptimal[j].val == targetVal)
					{
						models.Add(this.sortedHandOptimal[j]);
						usedOpt++;
						stillNeeded--;
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries the ace, then King down to Two, returning the first value that
	/// handHasRunOfValueOptimal can complete with up to two candidates; failed values add nothing
	/// to models.
	/// </summary>
	private bool handHasRunOptimal(int target, ref Card.Value highCard, List<Card> models)
	{
		int valueIndex = 0;
		int usedOpt = 0;
		do
		{
			// valueIndex 0 stands for the ace and is checked first. After it comes 12 (King) down to
			// 1 (Two), and the loop ends when valueIndex returns to 0.
			Card.Value val = (Card.Value)((valueIndex != 0) ? (valueIndex + 1) : 1);
			if (this.handHasRunOfValueOptimal(target, val, models, 2, out usedOpt))
			{
				highCard = val;
				return true;
			}
			valueIndex = ((valueIndex != 0) ? (valueIndex - 1) : 12);
		}
		while (valueIndex > 0);
		return false;
	}

	/// <summary>
	/// Pairs a large run with a different small run that share the two-candidate budget. For each
	/// large value (ace, then King down to Two) models is cleared and refilled with the large run.
	/// For a full house the small search starts at the ace; for two pair it starts at the large
	/// value and moves down, so each pair of values is tried once with the higher as the large run.
	/// Example: two pair with large King tries Queen down to Two as small.
	/// </summary>
	private bool handHasSeparateRunsOptimal(int targetSm, int targetLg, ref Card.Value highCard, List<Card> models)
	{
		int largeIndex = 0;
		do
		{
			Card.Value largeVal = (Card.Value)((largeIndex != 0) ? (largeIndex + 1) : 1);
			int largeUsedOpt = 0;
			models.Clear();
			if (this.handHasRunOfValueOptimal(targetLg, largeVal, models, 2, out largeUsedOpt))
			{
				highCard = largeVal;
				int smallIndex = (targetLg == targetSm) ? largeIndex : 0;
				do
				{
					if (smallIndex != largeIndex)
					{
						Card.Value smallVal = (Card.Value)((smallIndex != 0) ? (smallIndex + 1) : 1);
						int smallUsedOpt = 0;
						// The small run may use only the candidate cards the large run left unused
						// (2 - largeUsedOpt), keeping the total at two.
						if (this.handHasRunOfValueOptimal(targetSm, smallVal, models, 2 - largeUsedOpt, out smallUsedOpt))
						{
							return true;
						}
					}
					smallIndex = ((smallIndex != 0) ? (smallIndex - 1) : 12);
				}
				while (smallIndex > 0);
			}
			largeIndex = ((largeIndex != 0) ? (largeIndex - 1) : 12);
		}
		while (largeIndex > 0);
		// Clearing drops the large run left in models by the last attempt whose small run failed.
		models.Clear();
		return false;
	}

	/// <summary>
	/// Table stacks held by reference from setupStacks; each evaluation reads their current cards.
	/// </summary>
	private CardStack[] sharedStacks;

	/// <summary>
	/// Cards under evaluation, ascending: stack plus shared cards in getBestHand, shared cards only
	/// in getOptimalHand.
	/// </summary>
	private List<Card> sortedHand;

	/// <summary>
	/// Copies per value for the same cards as sortedHand: index 0 is the ace, index n value n + 1.
	/// </summary>
	private int[] cardCounts;

	private List<Card> sortedHandUniqueVals;

	/// <summary>
	/// Ascending per-suit lists (H, C, S, D) of the same cards, read by the flush and
	/// straight-flush checks.
	/// </summary>
	private List<Card> sortedHandH;

	private List<Card> sortedHandC;

	private List<Card> sortedHandS;

	private List<Card> sortedHandD;

	/// <summary>
	/// The Optimal buffers mirror the plain ones but hold only the candidate cards passed to
	/// getOptimalHand.
	/// </summary>
	private List<Card> sortedHandOptimal;

	/// <summary>
	/// Candidate copies per value, indexed like cardCounts and capped at 2.
	/// </summary>
	private int[] cardCountsOptimal;

	private List<Card> sortedHandUniqueValsOptimal;

	private List<Card> sortedHandHOptimal;

	private List<Card> sortedHandCOptimal;

	private List<Card> sortedHandSOptimal;

	private List<Card> sortedHandDOptimal;

	/// <summary>
	/// Scratch list the optimal searches fill with shared cards plus the candidates under trial.
	/// </summary>
	private List<Card> tempStack;
}
