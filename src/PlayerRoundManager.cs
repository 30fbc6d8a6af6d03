/*
 * Runs a non-judge player's side of a round through its answer, judge and aftermath phases, each
 * of which first looks up the round's data and stops with a logged error if none exists. The
 * answer phase deals or swaps the player's hand. The first card played while answering is
 * submitted and reported as a CardPlayed event. The judge phase then shows every submitted answer
 * with player names, and the aftermath marks the winning card and shows rewards, or moves on when
 * there is no winner.
 */
using System;
using System.Collections.Generic;

public class PlayerRoundManager : RoundManager
{
	public PlayerRoundManager(GameplayManager manager, int roundNumber) : base(manager, roundNumber)
	{
	}

	public override void StartAnswerPhase(int roundNumber)
	{
		Logger.Log("<b>PLAYER ANSWER PHASE</b>");

		gameplay.SetNextRoundVisible(false);
		gameplay.SetTimerVisible(true);

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		if (roundNumber == 1)
		{
			gameplay.question.ChangeQuestion(roundInfo.questionId);
			// The name array has the hand's length but holds only nulls, so the player's own cards
			// carry no names.
			gameplay.hand.DealCards(roundInfo.playerHand, new string[roundInfo.playerHand.Length]);
		}
		else
		{
			gameplay.answer.ClearAnswer();
			gameplay.question.ChangeQuestionAnimated(roundInfo.questionId);

			Logger.Log(roundInfo.playerHand);
			// Later rounds animate from the old hand to the new one, passing this round's new
			// cards from GetNewCards.
			gameplay.hand.ChangeCardsAnimated(roundInfo.playerHand, new string[roundInfo.playerHand.Length], true,
				gameplay.GetNewCards(roundNumber));

		}

		phase = RoundPhase.Answering;
	}

	public override void StartJudgePhase(int roundNumber)
	{
		Logger.Log("<b>PLAYER JUDGE PHASE</b>");

		gameplay.SetNextRoundVisible(false);
		gameplay.SetTimerVisible(false);

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		gameplay.answer.ClearAnswer();
		gameplay.hand.ChangeCardsAnimated(roundInfo.answersArray, roundInfo.playerNames);

		// The wait block switches to its judge state for a player who answered and is shown
		// plainly for one who did not.
		if (didPlayCard)
		{
			gameplay.waitBlock.SwitchToJudge();
		}
		else
		{
			gameplay.waitBlock.Show();
		}

		gameplay.currencyPanel.mayUpdate = false;

		phase = RoundPhase.Judging;
	}

	public override void StartAftermathPhase(int roundNumber)
	{
		Logger.Log("<b>PLAYER AFTERMATH PHASE</b>");

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		gameplay.waitBlock.Hide();

		// A winnerId of 0 stands for a round with no winner, which moves straight on to the next
		// round.
		if (roundInfo.winnerId == 0)
		{
			Logger.Log("No answer");
			gameplay.OnRoundChanged(roundNumber);
			return;
		}

		gameplay.OnRoundOver(roundInfo.winnerId);

		gameplay.hand.SetWinnerCard(roundInfo.winnerCardId);
		gameplay.ShowRewards(roundInfo.winnerId);
		CurrencyManager.UpdateValues();

		phase = RoundPhase.Aftermath;
	}

	public override void OnTimeOut(bool completed)
	{
		base.OnTimeOut(completed);
	}

	public override void OnCardPlayed(long answerId)
	{
		// Only the first card played while phase is Answering is submitted; later cards and cards
		// in other phases are ignored.
		if (phase == RoundPhase.Answering && !didPlayCard)
		{
			didPlayCard = true;

			gameplay.PlayAnswer(answerId, roundNumber);

			var data = new Dictionary<string, object>();

			data.Add("cardId", answerId);
			data.Add("deckId", TextsDatabase.GetDeckId(answerId));
			data.Add("isQuestion", gameplay.isReverseMode);
			data.Add("timeRemaining", gameplay.sessionTimer.timeRemaining);

			EventManager.OnEvent(GameEvent.CardPlayed, data, answerId.ToString());
		}
	}

	protected override bool isJudge()
	{
		return false;
	}
}
