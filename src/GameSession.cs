/*
 * Holds per-game scoring and identity state, with one static active session shared through
 * ActiveGame. Difficulty and per-cell point values come from addParamDifficulty, addClear and
 * addDrop add to score, and finishGame reports the final score only while MultiplayerModel says a
 * match is in progress.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameSession
{
	private static GameSession _activeGame;

	public static bool appInForeground = true;

	public float score;

	private float scoreDrop = 10f;

	private float scoreDropDefault = 10f;

	private float scoreClear = 10f;

	private float scoreClearDefault = 10f;

	public int difficulty;

	public int difficultyDefault;

	public bool multiplayer;

	public float roundTime = 300f;

	public float roundTimeDefault = 300f;

	public string gameId = string.Empty;

	public string playerId = string.Empty;

	public string entryId = string.Empty;

	/// <summary>
	/// Static accessor over _activeGame; subclasses hide it with typed versions that read and write
	/// this same slot.
	/// </summary>
	public static GameSession ActiveGame
	{
		get
		{
			return _activeGame;
		}
		set
		{
			_activeGame = value;
		}
	}

	public void updateFromJson(Dictionary<string, object> data)
	{
		gameId = Tools.parseJson("game", data, gameId);
		playerId = Tools.parseJson("player", data, playerId);
		entryId = Tools.parseJson("entry", data, entryId);
	}

	/// <summary>
	/// Zero or negative arguments fall back to the defaults, e.g. scoreClear 0 keeps 10 points per
	/// cell.
	/// </summary>
	public void addParamDifficulty(int difficulty, float scoreDrop, float scoreClear)
	{
		this.difficulty = ((difficulty <= 0) ? difficultyDefault : difficulty);
		this.scoreClear = ((!(scoreClear <= 0f)) ? scoreClear : scoreClearDefault);
		this.scoreDrop = ((!(scoreDrop <= 0f)) ? scoreDrop : scoreDropDefault);
	}

	public void addParam(string playerId, string entryId)
	{
		this.playerId = playerId;
		this.entryId = entryId;
	}

	public void finishGame()
	{
		if (MultiplayerModel.IsMatchInProgress())
		{
			MultiplayerModel.ReportScore(score);
		}
	}

	public void addClear(int cells)
	{
		// Points scale with the cell count, e.g. 3 cells at 10 points add 30.
		score += scoreClear * (float)cells;
	}

	public void addDrop(int cells)
	{
		score += scoreDrop * (float)cells;
	}

	/// <summary>
	/// Restores a score the caller saved before scoring, so an undo needs that earlier snapshot.
	/// </summary>
	public void undoScore(float prevScore)
	{
		score = prevScore;
	}

	public virtual void resetScore()
	{
		score = 0f;
	}
}
