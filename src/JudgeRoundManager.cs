/*
 * Runs the judge's side of a round through its answer, judge and aftermath phases, each of which
 * first looks up the round's data and stops with a logged error if none exists. While others
 * answer, the judge holds no cards and sees a wait block. In the judge phase the submitted answers
 * are dealt as movable cards, and the first one played becomes the pick, reported as a CardJudged
 * event. The aftermath either moves straight to the next round when no pick was made, or shows the
 * winner and rewards.
 */
using System;
using System.Collections.Generic;

public class JudgeRoundManager : RoundManager
{
	public JudgeRoundManager(GameplayManager manager, int roundNumber) : base(manager, roundNumber)
	{
	}

	public override void StartAnswerPhase(int roundNumber)
	{
		Logger.Log("<b>JUDGE ANSWER PHASE</b>");

		gameplay.SetNextRoundVisible(false);

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		// Round 1 sets the question directly; later rounds clear the previous answer and animate
		// the question change.
		if (roundNumber == 1)
		{
			gameplay.question.ChangeQuestion(roundInfo.questionId);
		}
		else
		{
			gameplay.answer.ClearAnswer();
			gameplay.question.ChangeQuestionAnimated(roundInfo.questionId);
		}

		// Empty id and name arrays leave the judge with no cards during the answer phase.
		gameplay.hand.ChangeCardsAnimated(new long[0], new string[0], true);
		gameplay.waitBlock.Show(true, true);
		gameplay.SetTimerVisible(false);

		phase = RoundPhase.Answering;
	}

	public override void StartJudgePhase(int roundNumber)
	{
		Logger.Log("<b>JUDGE JUDGE PHASE</b>");

		gameplay.SetNextRoundVisible(false);

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		gameplay.hand.ChangeCardsAnimated(roundInfo.answersArray, roundInfo.playerNames, isMovable: true);
		gameplay.waitBlock.Hide();
		gameplay.SetTimerVisible(true);

		// Currency panel updates stay off from judging until the aftermath sets them back to true.
		gameplay.currencyPanel.mayUpdate = false;

		phase = RoundPhase.Judging;
	}

	public override void StartAftermathPhase(int roundNumber)
	{
		Logger.Log("<b>JUDGE AFTERMATH PHASE</b>");

		var roundInfo = gameplay.GetRoundInfo(roundNumber);
		if (roundInfo == null)
		{
			Logger.LogError("no round data " + roundNumber);
			return;
		}

		// didPlayCard is set only by OnCardPlayed, so a judge who never picked skips the winner
		// display, rewards and currency refresh.
		if (!didPlayCard)
		{
			Logger.Log("No answer");
			gameplay.OnRoundChanged(roundNumber);
			return;
		}

		gameplay.OnRoundOver(roundInfo.winnerId);
		gameplay.ShowRewards(roundInfo.winnerId);

		gameplay.hand.ShowPlayerNames();
		gameplay.hand.canDragCards = false;

		CurrencyManager.UpdateValues();

		gameplay.currencyPanel.mayUpdate = true;

		phase = RoundPhase.Aftermath;
	}

	public override void OnTimeOut(bool completed)
	{
		base.OnTimeOut(completed);
	}

	public override void OnCardPlayed(long answerId)
	{
		Logger.Log(phase + " " + didPlayCard);
		// Only the first card played while phase is Judging counts; any later card, or any card in
		// another phase, is ignored.
		if (phase == RoundPhase.Judging && !didPlayCard)
		{
			didPlayCard = true;

			gameplay.PlayWinner(answerId, roundNumber);

			// Dragging is locked once the pick is made, so no second card can be moved.
			gameplay.hand.canDragCards = false;
			gameplay.hand.canShowLikePanel = true;

			var data = new Dictionary<string, object>();

			data.Add("cardId", answerId);
			data.Add("deckId", TextsDatabase.GetDeckId(answerId));
			data.Add("isQuestion", gameplay.isReverseMode);
			data.Add("timeRemaining", gameplay.sessionTimer.timeRemaining);

			EventManager.OnEvent(GameEvent.CardJudged, data, answerId.ToString());
		}
	}

	protected override bool isJudge()
	{
		return true;
	}
}
