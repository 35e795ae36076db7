/*
 * Extends the solitaire sound set with per-hand-rank arrays for cleared stacks. copyFrom takes
 * over another model's solitaire fields, and isUsed also recognises the rank arrays before falling
 * back to the solitaire check.
 */
using UnityEngine;

public class PokerAudioModel : SolitaireAudioModel
{
	/// <summary>
	/// One array per hand rank, from high card to royal flush. Any entry can be played through
	/// AudioModel's array overloads.
	/// </summary>
	public AudioSource[] clearStackHighCard;
	public AudioSource[] clearStackOnePair;
	public AudioSource[] clearStackTwoPair;
	public AudioSource[] clearStackThreeOfAKind;
	public AudioSource[] clearStackStraight;
	public AudioSource[] clearStackFlush;
	public AudioSource[] clearStackFullHouse;
	public AudioSource[] clearStackFourOfAKind;
	public AudioSource[] clearStackStraightFlush;
	public AudioSource[] clearStackRoyalFlush;

	/// <summary>
	/// Assigns each listed solitaire field from other. This model's rank arrays, pitch and fade
	/// settings and baseVolume are left untouched, and a null other throws NullReferenceException.
	/// </summary>
	public void copyFrom(SolitaireAudioModel other)
	{
		deckDealt = other.deckDealt;
		draw3 = other.draw3;
		draw3Undo = other.draw3Undo;
		dropCard = other.dropCard;
		dropStack = other.dropStack;
		endgameHide = other.endgameHide;
		endgameShow = other.endgameShow;
		flipCard = other.flipCard;
		matchSolved = other.matchSolved;
		outOfMoves = other.outOfMoves;
		outOfTime = other.outOfTime;
		gameDoneComplete = other.gameDoneComplete;
		gameDoneManual = other.gameDoneManual;
		gameDoneNoMoves = other.gameDoneNoMoves;
		gameDoneTimeout = other.gameDoneTimeout;
		highlightCard = other.highlightCard;
		matchCards = other.matchCards;
		moveCard = other.moveCard;
		moveCollideStart = other.moveCollideStart;
		moveCollideReturn = other.moveCollideReturn;
		moveCollideHit = other.moveCollideHit;
		moveStack = other.moveStack;
		moveToFoundation = other.moveToFoundation;
		clearStack = other.clearStack;
		music = other.music;
		pairCards = other.pairCards;
		pickupCard = other.pickupCard;
		placeCard = other.placeCard;
		placeStack = other.placeStack;
		redrawWaste = other.redrawWaste;
		rejectMove = other.rejectMove;
		selectCard = other.selectCard;
		shakeCard = other.shakeCard;
		throwCard = other.throwCard;
		bustedStack = other.bustedStack;
	}


	/// <summary>
	/// Searches the ten rank arrays with Array.IndexOf, so each array must be non-null. The first
	/// match returns true, and the solitaire fields are left to the base check.
	/// </summary>
	public override bool isUsed(AudioSource src)
	{
		if (System.Array.IndexOf(clearStackHighCard, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackOnePair, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackTwoPair, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackThreeOfAKind, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackStraight, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackFlush, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackFullHouse, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackFourOfAKind, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackStraightFlush, src) >= 0) return true;
		if (System.Array.IndexOf(clearStackRoyalFlush, src) >= 0) return true;
		return base.isUsed(src);
	}




}
