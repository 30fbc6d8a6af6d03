using UnityEngine;

/// <summary>
/// What the round managers need of one round, built from the game snapshot (GameInfoArgs, the
/// current round with every hand) or from a round reply (RoundDataArgs, any round, no hands).
/// </summary>
public class RoundGameData
{
	public RoundPhase phaseNumber;
	public long questionId;
	public long judgeId;
	public long winnerId;
	public long winnerCardId;
	// The answer cards played and, at the same index, who played each.
	public long[] answersArray;
	protected long[] answerPlayers;
	// This player's cards.
	public long[] playerHand;

	protected float timeRemaining;
	protected float receivedAt;

	public RoundGameData(GameInfoArgs info, long playerId)
	{
		phaseNumber = (RoundPhase)info.phaseNumber;
		questionId = info.questionId;
		judgeId = info.judge;
		winnerId = info.winnerPlayerId;
		winnerCardId = info.winnerCardId;
		SetAnswers(info.answers);
		SetTime(info.timeRemaining);

		playerHand = new long[0];
		foreach (PlayerArgs player in info.players)
		{
			if (player.profileId == playerId && player.cards != null)
			{
				playerHand = player.cards;
			}
		}
	}

	/// <param name="playerHand">this player's cards in that round if known (the reply has none), or null</param>
	public RoundGameData(RoundDataArgs round, long[] playerHand)
	{
		phaseNumber = (RoundPhase)round.phase;
		questionId = round.question;
		judgeId = round.judge;
		winnerId = round.winnerPlayer;
		winnerCardId = round.winnerCard;
		SetAnswers(round.answers);
		SetTime(round.time);

		this.playerHand = playerHand ?? new long[0];
	}

	protected void SetAnswers(AnswerEntry[] answers)
	{
		if (answers == null)
		{
			answers = new AnswerEntry[0];
		}
		answersArray = new long[answers.Length];
		answerPlayers = new long[answers.Length];
		for (int i = 0; i < answers.Length; i++)
		{
			answersArray[i] = answers[i].answerId;
			answerPlayers[i] = answers[i].playerId;
		}
	}

	protected void SetTime(float time)
	{
		timeRemaining = time;
		receivedAt = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The round's time left now: the server's figure less the time since it arrived.
	/// </summary>
	public float accurateTime
	{
		get { return timeRemaining - (Time.realtimeSinceStartup - receivedAt); }
	}

	/// <summary>
	/// Names of the answers' players, from the loaded profiles ("" for one not loaded yet).
	/// </summary>
	public string[] playerNames
	{
		get
		{
			string[] names = new string[answerPlayers.Length];
			for (int i = 0; i < names.Length; i++)
			{
				ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(answerPlayers[i]);
				names[i] = entry != null ? entry.name : string.Empty;
			}
			return names;
		}
	}

	public override string ToString()
	{
		return string.Format("phase {0}, question {1}, judge {2}, answers [{3}], winner {4} card {5}, hand [{6}], time {7}",
			phaseNumber, questionId, judgeId, string.Join(",", answersArray), winnerId, winnerCardId,
			string.Join(",", playerHand), accurateTime);
	}
}
