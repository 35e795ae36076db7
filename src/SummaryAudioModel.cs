/*
 * Holds the score summary sounds: tick and row sounds plus arrays of chip-stack and card-flop
 * variants.
 */
using UnityEngine;


public class SummaryAudioModel : AudioModel {
    public AudioSource	scoreTick;
    public AudioSource	scoreRow;
    public AudioSource	bonusRow;
    public AudioSource	separatorRow;
    public AudioSource	finalScoreRow;
    public AudioSource	highScoreRow;
    public AudioSource	highScoreRowNewHigh;
    public AudioSource[] chipStacks;
    public AudioSource[] cardFlop;
}
