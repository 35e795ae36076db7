/*
 * Adds Cribbage game-done and scoring sounds to the solitaire set. isUsed is extended so that a
 * source counts as used when it is one of these fields or sits in any of these arrays.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CribbageAudioModel : SolitaireAudioModel
{
	[FoldoutGroup("Game Done")]
	public AudioSource outOfCards;

	[FoldoutGroup("Game Done")]
	public AudioSource gameDoneOutOfCards;

	[FoldoutGroup("Scoring")]
	public AudioSource scoreGo;
	[FoldoutGroup("Scoring")]
	public AudioSource scoreLastCard;
	/// <summary>
	/// The arrays hold variants, and AudioModel's array overloads pick one of them, either at
	/// random or by clamped index.
	/// </summary>
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreScaleHand;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreScaleCrib;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreMugginsHand;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreMugginsCrib;
	[FoldoutGroup("Scoring")]
	public AudioSource[] score15;
	[FoldoutGroup("Scoring")]
	public AudioSource[] score31;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scorePair;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreTriple;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreQuad;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreRun;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreFlush;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreNibs;
	[FoldoutGroup("Scoring")]
	public AudioSource[] scoreNobs;

	public override bool isUsed(AudioSource src)
	{
		// Single sources are compared by reference first, and the first match returns true.
		if (src == scoreGo) return true;
		if (src == scoreLastCard) return true;
		if (src == outOfCards) return true;
		if (src == gameDoneOutOfCards) return true;
		// Each array is then searched in turn. Every array must be non-null, because Array.IndexOf
		// throws ArgumentNullException on a null array.
		if (System.Array.IndexOf(scoreScaleHand, src) >= 0) return true;
		if (System.Array.IndexOf(scoreScaleCrib, src) >= 0) return true;
		if (System.Array.IndexOf(scoreMugginsHand, src) >= 0) return true;
		if (System.Array.IndexOf(scoreMugginsCrib, src) >= 0) return true;
		if (System.Array.IndexOf(score15, src) >= 0) return true;
		if (System.Array.IndexOf(score31, src) >= 0) return true;
		if (System.Array.IndexOf(scorePair, src) >= 0) return true;
		if (System.Array.IndexOf(scoreTriple, src) >= 0) return true;
		if (System.Array.IndexOf(scoreQuad, src) >= 0) return true;
		if (System.Array.IndexOf(scoreRun, src) >= 0) return true;
		if (System.Array.IndexOf(scoreFlush, src) >= 0) return true;
		if (System.Array.IndexOf(scoreNibs, src) >= 0) return true;
		if (System.Array.IndexOf(scoreNobs, src) >= 0) return true;
		// Anything not matched here is decided by the SolitaireAudioModel check.
		return base.isUsed(src);
	}

}
