/*
 * A plain class, not a MonoBehaviour, that follows one round's phases in the order None,
 * Answering, Judging, Aftermath as round data arrives through GameplayManager. OnRoundDataChanged
 * compares the stored phase with the round data's phase and moves one step at a time using
 * GetNextPhase. SwitchToPhase starts the round timer, calls the matching virtual Start*Phase hook
 * and raises a PhaseChanged event. While the hand is in a transition, the work is postponed: a
 * coroutine on DelayManager waits and then calls gameplay.OnRoundInfoChanged again. Subclasses
 * supply the phase hooks and isJudge.
 */
using System;
using System.Collections;
using UnityEngine;

public class RoundManager
{
	public GameplayManager gameplay;
	public int roundNumber { get; protected set; }

	protected RoundPhase phase;
	protected bool didPlayCard;
	
	public float postTransitionDelay = 1.0f;

	public RoundManager(GameplayManager manager, int roundNumber)
	{
		gameplay = manager;
		this.roundNumber = roundNumber;
		// isJudge is virtual and called from this constructor, so a subclass override runs before
		// the subclass's own constructor body.
		Logger.Log(string.Format("Init round manager : round {0}, isJudge {1}", roundNumber, isJudge()));

		phase = RoundPhase.None;
	}

	public virtual void OnRoundDataChanged(int newRoundNumber)
	{
		// Data is read for the round this manager owns. Data for any other round number only
		// triggers UpdateRoundInformation.
		RoundGameData roundData = gameplay.GetRoundInfo(roundNumber);
		if (roundData == null)
		{
			Logger.LogError("no round data "+roundNumber);
			return;
		}
		
		Logger.Log(roundNumber + " : " + roundData);
		Logger.Log(newRoundNumber + " : " + gameplay.GetRoundInfo(newRoundNumber));
		if (roundNumber == newRoundNumber)
		{
			if (phase == roundData.phaseNumber)
			{
				// Just update cards and timer, switch phase is not needed
				gameplay.UpdateStatuses(newRoundNumber, phase);
				UpdateCurrentTime();
			}
			else
			{
				// Moves exactly one step from the stored phase, even when the data is further
				// ahead. For example, a stored None with data at Judging switches to Answering.
				// From Aftermath the next phase is None, so nothing happens.
				RoundPhase nextPhase = GetNextPhase(phase);
				Logger.LogWarning("Next phase "+phase+" -> "+nextPhase);
				if (nextPhase != RoundPhase.None)
				{
					SwitchToPhase(nextPhase, roundNumber);
					gameplay.UpdateStatuses(roundNumber, phase);
				}
			}
		}
		else
		{
			Logger.Log("Ignore it");
			gameplay.UpdateRoundInformation(roundNumber);
		}
	}
    
	/// <summary>
	/// The parameters hide the phase field and the roundNumber property. Inside this method, phase
	/// means the requested phase.
	/// </summary>
	protected void SwitchToPhase(RoundPhase phase, int roundNumber)
	{
		if (gameplay.hand.isTransitionInProgress)
		{
			Logger.LogWarning("Wait for transition to end");
			// This class can't run coroutines itself, so it uses DelayManager's instance. The
			// switch is dropped, and round info is re-requested after the transition plus
			// postTransitionDelay.
			DelayManager.instance.StartCoroutine( WaitForTransitionCoroutine(() => gameplay.OnRoundInfoChanged(
				roundNumber)) );
			return;
		}
		
		RoundGameData roundData = gameplay.GetRoundInfo(roundNumber);
		if (roundData == null)
		{
			Logger.LogError("no round data "+roundNumber);
			return;
		}

		Logger.Log("Switch " + phase+" "+roundData.phaseNumber);
		
		// Starts the timer before the phase hook, and only when the round's accurateTime is above
		// zero.
		StartTimer(roundNumber);

		switch (phase)
		{
			case RoundPhase.Answering:
				StartAnswerPhase(roundNumber);
				EventManager.OnEvent(GameEvent.PhaseChanged, new System.Collections.Generic.Dictionary<string, object>{
					{ "phase", (int)RoundPhase.Answering },
					{ "isJudge", isJudge() },
				}, ((int)RoundPhase.Answering).ToString());
				break;

			case RoundPhase.Judging:
				StartJudgePhase(roundNumber);
				EventManager.OnEvent(GameEvent.PhaseChanged, new System.Collections.Generic.Dictionary<string, object>{
					{ "phase", (int)RoundPhase.Judging },
					{ "isJudge", isJudge() },
				}, ((int)RoundPhase.Judging).ToString());
				break;

			case RoundPhase.Aftermath:
				StartAftermathPhase(roundNumber);
				// UpdateCurrentTime reads the phase field. It uses the next round's time only when
				// that field is Aftermath.
				UpdateCurrentTime();
				EventManager.OnEvent(GameEvent.PhaseChanged, new System.Collections.Generic.Dictionary<string, object>{
					{ "phase", (int)RoundPhase.Aftermath },
					{ "isJudge", isJudge() },
				}, ((int)RoundPhase.Aftermath).ToString());
				break;
		}

		// If the phase hook started a hand transition, a refresh is queued for after it, so data
		// that arrives meanwhile is read again.
		if (gameplay.hand.isTransitionInProgress)
		{
			DelayManager.instance.StartCoroutine(
				WaitForTransitionCoroutine(() => gameplay.OnRoundInfoChanged(this.roundNumber))
			);
		}
	}
	
	public void OnSwitchPhaseComplete()
	{
	}
	
	/// <summary>
	/// Checks at each frame's end until the transition ends, then waits postTransitionDelay (1 s by
	/// default) before the callback.
	/// </summary>
	protected IEnumerator WaitForTransitionCoroutine(DelayAction callback)
	{
		while (gameplay.hand.isTransitionInProgress)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(postTransitionDelay);
		
		if (callback != null)
		{
			callback();
		}
	}

	public virtual void StartAnswerPhase(int roundNumber) { }
	public virtual void StartJudgePhase(int roundNumber) { }
	public virtual void StartAftermathPhase(int roundNumber) { }
	public virtual void StartNextRound(int roundNumber) { }
	public virtual void OnTimeOut(bool completed) { }
	
	public virtual void OnCardPlayed(long answerId) { }

	public virtual void OnNextPressed()
	{
		Logger.Log(phase);
		if (phase == RoundPhase.Aftermath)
		{
			if (gameplay.isGameOver)
			{
				Logger.LogError("Game already over");
				// Once the game is over, Next re-runs the Aftermath switch instead of moving to
				// another round.
				SwitchToPhase(RoundPhase.Aftermath, roundNumber);
				return;
			}
			
			// switch to next round
			gameplay.OnRoundChanged(roundNumber);
		}
	}

	public void OnGameEnded()
	{
		Logger.Log("Oooh, a game ended "+phase);
		if (phase == RoundPhase.Aftermath)
		{
			// end round!
			RoundGameData roundData = gameplay.GetCurrentRoundInfo();
			// In Aftermath the current round's winner is reported. In any other phase the round
			// info is only refreshed.
			gameplay.OnRoundOver(roundData.winnerId);
			return;
		}
		
		gameplay.UpdateRoundInformation(roundNumber);
	}

	public bool isNextPhase(RoundPhase currentPhase, RoundPhase nextPhase)
	{
		RoundPhase n = GetNextPhase(currentPhase);
		// False when there is no next phase, so nothing counts as following Aftermath.
		return n != RoundPhase.None && nextPhase == n;
	}

	/// <summary>
	/// None leads to Answering, and Aftermath is terminal. Any value outside the four known phases
	/// throws.
	/// </summary>
	public RoundPhase GetNextPhase(RoundPhase phase)
	{
		RoundPhase returnValue = RoundPhase.None;

		switch (phase)
		{
			case RoundPhase.Answering:
				returnValue = RoundPhase.Judging;
				break;
			case RoundPhase.Judging:
				returnValue = RoundPhase.Aftermath;
				break;
			case RoundPhase.Aftermath:
				returnValue = RoundPhase.None;
				break;
			case RoundPhase.None:
				returnValue = RoundPhase.Answering;
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		return returnValue;
	}

	protected virtual bool isJudge()
	{
		return false;
	}

	public void StartTimer(int roundNumber)
	{
		// Round info for roundNumber has to exist here, since it is read without a null check. The
		// same holds for UpdateTimer.
		float time = gameplay.GetRoundInfo(roundNumber).accurateTime;
		if (time > 0f)
			gameplay.sessionTimer.StartTimer(time, OnTimeOut);
	}
	
	public void UpdateCurrentTime()
	{
		Logger.Log("Try to update timer");
		if (phase != RoundPhase.Aftermath)
		{
			Logger.Log("Updating timer " + roundNumber);
			UpdateTimer(roundNumber);
		}
		else
		{
			// In Aftermath the timer follows the next round, but only once that round's data has
			// arrived.
			RoundGameData round = gameplay.GetRoundInfo(roundNumber + 1);
			if (round != null)
			{
				Logger.Log("Updating timer aftermath "+(roundNumber + 1));
				UpdateTimer(roundNumber + 1);
			}
			else
			{
				Logger.Log("Ooops, no next round");
			}
		}
	}

	public void UpdateTimer(int roundNumber)
	{
		float time = gameplay.GetRoundInfo(roundNumber).accurateTime;
		if (time > 0f)
			gameplay.sessionTimer.UpdateTimer(time);
	}
}
