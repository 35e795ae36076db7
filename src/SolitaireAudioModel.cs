/*
 * Holds the solitaire sound slots, set in the inspector and grouped by Odin foldouts into cards,
 * game end, scoring and music. Its overrides of the AudioModel hooks choose which sources stop as
 * trailing sounds and which belong to this model.
 */
using UnityEngine;
using Sirenix.OdinInspector;


public class SolitaireAudioModel : AudioModel {
	[FoldoutGroup("Cards")] public AudioSource	deckDealt;
	[FoldoutGroup("Cards")] public AudioSource	draw3;
	[FoldoutGroup("Cards")] public AudioSource	draw3Undo;
	[FoldoutGroup("Cards")] public AudioSource	dropCard;
	[FoldoutGroup("Cards")] public AudioSource	dropStack;
	[FoldoutGroup("Cards")] public AudioSource	flipCard;
	[FoldoutGroup("Cards")] public AudioSource highlightCard;



	[FoldoutGroup("Game Done")] public AudioSource  matchSolved;
	[FoldoutGroup("Game Done")] public AudioSource  endgameHide;
	[FoldoutGroup("Game Done")] public AudioSource  endgameShow;
	[FoldoutGroup("Game Done")] public AudioSource  outOfMoves;
	[FoldoutGroup("Game Done")] public AudioSource  outOfTime;
	[FoldoutGroup("Game Done")] public AudioSource  gameDoneComplete;
	[FoldoutGroup("Game Done")] public AudioSource  gameDoneManual;
	[FoldoutGroup("Game Done")] public AudioSource  gameDoneNoMoves;
	[FoldoutGroup("Game Done")] public AudioSource  gameDoneTimeout;



	[FoldoutGroup("Scoring")] public AudioSource	matchCards;



	[FoldoutGroup("Cards")] public AudioSource	moveCard;
	[FoldoutGroup("Cards")] public AudioSource	moveCollideStart;
	[FoldoutGroup("Cards")] public AudioSource	moveCollideReturn;
	[FoldoutGroup("Cards")] public AudioSource	moveCollideHit;
	[FoldoutGroup("Cards")] public AudioSource	moveStack;



	/// <summary>
	/// These two events take arrays of sources, and isUsed matches any element of either array.
	/// </summary>
	[FoldoutGroup("Scoring")] public AudioSource[]  moveToFoundation;
	[FoldoutGroup("Scoring")] public AudioSource[]  clearStack;



	[FoldoutGroup("Music")] public AudioSource	music;



	[FoldoutGroup("Cards")] public AudioSource	pairCards;
	[FoldoutGroup("Cards")] public AudioSource	pickupCard;
	[FoldoutGroup("Cards")] public AudioSource	placeCard;
	[FoldoutGroup("Cards")] public AudioSource	placeStack;
	[FoldoutGroup("Cards")] public AudioSource	redrawWaste;
	[FoldoutGroup("Cards")] public AudioSource	rejectMove;
	[FoldoutGroup("Cards")] public AudioSource	selectCard;
	[FoldoutGroup("Cards")] public AudioSource	shakeCard;


	[FoldoutGroup("Cards")] public AudioSource	throwCard;



	[FoldoutGroup("Scoring")] public AudioSource	bustedStack;



	/// <summary>
	/// Stops only the four gameDone sources; the endgame sounds and music are not touched by this
	/// override.
	/// </summary>
	public override void
	StopTrailingSounds() {
		Stop(gameDoneComplete);
		Stop(gameDoneManual);
		Stop(gameDoneNoMoves);
		Stop(gameDoneTimeout);
	}



	/// <summary>
	/// Answers by reference equality against every single-source field, so a new field must also be
	/// listed here or it will be reported as unused.
	/// </summary>
	public override bool
	isUsed(AudioSource src) {
		if(src == deckDealt)	return true;
		if(src == draw3)		return true;
		if(src == draw3Undo)	return true;
		if(src == dropCard)		return true;
		if(src == dropStack)	return true;
		if(src == endgameHide)	return true;
		if(src == endgameShow)	return true;
		if(src == flipCard)		return true;
		if(src == matchSolved)	return true;
		if(src == outOfMoves)	return true;
		if(src == outOfTime)	return true;
		if(src == gameDoneComplete)	return true;
		if(src == gameDoneManual)	return true;
		if(src == gameDoneNoMoves)	return true;
		if(src == gameDoneTimeout)	return true;
		if(src == highlightCard) return true;
		if(src == matchCards)	return true;
		if(src == moveCard)		return true;
		if(src == moveCollideStart)	return true;
		if(src == moveCollideReturn)	return true;
		if(src == moveCollideHit)	return true;
		if(src == moveStack)	return true;
		if(src == music)		return true;
		if(src == pairCards)	return true;
		if(src == pickupCard)	return true;
		if(src == placeCard)	return true;
		if(src == placeStack)	return true;
		if(src == redrawWaste)	return true;
		if(src == rejectMove)	return true;
		if(src == selectCard)	return true;
		if(src == shakeCard)	return true;
		if(src == throwCard)	return true;
		if(src == bustedStack)	return true;

		// Array.IndexOf throws on a null array, so both arrays must be assigned before this runs.
		if(System.Array.IndexOf(moveToFoundation, src) >= 0) {
			return true;
		}
		if(System.Array.IndexOf(clearStack, src) >= 0) {
			return true;
		}

		return false;
	}
}
